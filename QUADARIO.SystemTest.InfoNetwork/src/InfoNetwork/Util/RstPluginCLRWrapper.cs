using System;
using QUADARIO.SystemTest.CLR;

namespace QUADARIO.SystemTest.InfoNetwork.Util
{
    internal class RstPluginCLRWrapper :IDisposable
    {
        public const string CANNOT_INITIALREALTIME = "Cannot initialize Real-time";
        private const int UNINITIALIZE_DELAY = 5;
        private RstPluginCLR _clr;

        #region wrapper instance
        /// <summary>
        /// There is one shared instance for all callers. It is created on first use by any public
        /// static method and cleared by DoDispose.
        /// </summary>
        private static RstPluginCLRWrapper _wrapper;

        #endregion

        #region wrapper dispose flag
        private bool _disposed;
        #endregion wrapper dispose flag

        #region private static methods

        private RstPluginCLRWrapper()
        {
            if (_clr == null)
            {
                _clr = new RstPluginCLR();
            }
        }



        /// <summary>
        /// the private method to create the wrapper instance
        /// </summary>
        private static void GetWrapperInstance()
        {
            if (_wrapper == null)
            {
                _wrapper = new RstPluginCLRWrapper();
            }
        }

        #endregion

        #region public static methods
        /// <summary>
        /// Initialize Real-time for RstPluginCLRWrapper object
        /// </summary>
        public static void InitRealTime()
        {
            // This makes sure _wrapper is non-null before it is dereferenced. Every public static
            // method repeats this call.
            GetWrapperInstance();
            try
            {
                _wrapper._clr.InitRealTime();
            }
            catch (Exception ex)
            {
                Logger.Error("RstPluginCLRWrapper.InitRealTime(): cannot initial realtime, error message from CLR is [{0}]", ex.Message);
                // The bare throw keeps the original stack trace. The log holds only the message.
                throw;
            }          
        }

        /// <summary>
        /// Initialize Permission Uploader for RstPluginCLRWrapper object
        /// </summary>
        public static void InitPermissionUploader()
        {
            GetWrapperInstance();
            try
            {
                _wrapper._clr.InitTestPermissionUploader();
            }
            catch (Exception ex)
            {
                Logger.Error("RstPluginCLRWrapper.InitTestPermissionUploader(): cannot initial PermissionUploader, error message from CLR is [{0}]", ex.Message);
                throw;
            }
            
        }

        /// <summary>
        /// Get Dacs service from CLR assembly
        /// </summary>
        /// <returns>Dacs service</returns>
        public static string GetDacsService()
        {
            GetWrapperInstance();
            // Unlike the two Init methods, the query and test methods do not log exceptions from
            // the CLR object before they reach the caller.
            return _wrapper._clr.GetDacsService();
        }

        /// <summary>
        /// Test news headline streaming by given ric name
        /// </summary>
        /// <returns>Response message</returns>
        public static string TestNewsHeadlineStreaming(string ric)
        {
            GetWrapperInstance();
            return _wrapper._clr.TestNewsHeadlineStreaming(ric);
        }

        /// <summary>
        /// Test streaming availability by given ric name
        /// </summary>
        /// <returns>Response message</returns>
        public static string TestStreamingAvailability(string ric)
        {
            GetWrapperInstance();
            return _wrapper._clr.TestStreamingAvailability(ric);
        }

        /// <summary>
        /// Test data retrieval by given request parameters
        /// </summary>
        public static string TestDataRetrieval(string instruments, string fields, string requestParams, string displayParams)
        {
            GetWrapperInstance();
            return _wrapper._clr.TestDataRetrieval(instruments, fields, requestParams, displayParams);
        }

        /// <summary>
        /// testing Permission Uploader 
        /// </summary>
        public static RstPluginClrResponse TestPermissionUploader(string uploadEntitlements, string dacsUserName, string dacsPosition, string dacsApplicationId, string dacsService)
        {
            GetWrapperInstance();
            return _wrapper._clr.TestPermissionUploader(uploadEntitlements, dacsUserName, dacsPosition, dacsApplicationId, dacsService);
        }

        #endregion

        #region IDispose implement

        /// <summary>
        /// Do dispose, which calls clr object's dispose method
        /// </summary>
        public static void DoDispose()
        {
            Logger.Trace("RstPluginCLRWrapper.DoDispose(): force disposing ...");
            if (_wrapper != null)
            {
                _wrapper.Dispose();
                // Clearing the shared reference means the next static call builds a new wrapper
                // and a new RstPluginCLR instead of reaching a disposed one.
                _wrapper = null;
            }
        }

        /// <summary>
        /// Deconstructor. Dispose the unmanaged resoure (the CLR instance)
        /// </summary>
        ~RstPluginCLRWrapper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Inner dispose method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The finalizer passes false, so _clr is disposed only through Dispose or
                // DoDispose. The finalizer path only sets the flag.
                if (disposing)
                {
                    Logger.Trace("RstPluginCLRWrapper.Dispose(): force disposing ...");
                    if (_clr != null)
                    {
                        _clr.Dispose();
                        _clr = null;
                    }
                }
                // The flag is set on both paths, so any later Dispose call does nothing.
                _disposed = true;
            }
        }

        /// <summary>
        /// Implement the IDispose interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
