using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using TSI6;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries
{
    /// <summary>
    /// This holds up to REQUEST_NUMBER data requests on one shared Session. It is used as a single
    /// instance through CreateInstace and DisposeInstace.
    /// </summary>
    internal class TimeSeriesCaller : IDisposable
    {
        const int REQUEST_NUMBER = 20;
        TSRequestWrapper[] _getDataRequestWrappers = null;
        /// <summary>
        /// The session and the request index are static, so they are shared by every instance.
        /// Disposing any instance releases the shared session.
        /// </summary>
        static Session _session = null;
        static int _reqID = -1;
        bool _disposed = false;
        static TimeSeriesCaller _caller = null;
        private TimeSeriesCaller()
        {
            _reqID = -1;
            _getDataRequestWrappers = new TSRequestWrapper[REQUEST_NUMBER];
        }
        public static TimeSeriesCaller CreateInstace()
        {
            if (_caller == null)
            {
                _caller = new TimeSeriesCaller();
            }
            return _caller;
        }

        public static void DisposeInstace()
        {
            if (_caller != null)
            {
                _caller.Dispose();
                // This is cleared because a disposed instance has a null request array. The next
                // CreateInstace then builds a fresh one.
                _caller = null;
            }
        }

        /// <summary>
        /// This creates the shared instance on demand and returns false for a blank configuration
        /// or a failed connect.
        /// </summary>
        public static Boolean Initialize(String timeSeriesConfigXM)
        {        
            if (_caller == null)
            {
                _caller = CreateInstace();
            }
            return _caller.DoInitialize(timeSeriesConfigXM);
        }

        internal void DisposeDataRequest()
        {
            if (_getDataRequestWrappers != null)
            {
                // Requests are released newest first. The loop leaves _reqID at -1, so the next
                // CreateDataRequest fills slot 0 again.
                while (_reqID>=0)
                {
                    Logger.Trace("TimeSeriesCaller.DisposeDataRequest(): disposing TSRequestWrapper[{0}]...", _reqID);
                    _getDataRequestWrappers[_reqID].Dispose();
                    Logger.Trace("TimeSeriesCaller.DisposeDataRequest(): successfully dispose TSRequestWrapper[{0}]...", _reqID);
                    _getDataRequestWrappers[_reqID] = null;
                    _reqID--;
                }
                
            }
        }
        internal bool DoInitialize(String timeSeriesConfigXM)
        {
            if (String.IsNullOrWhiteSpace(timeSeriesConfigXM))
            {
                Logger.Error("TimeSeriesCaller.DoInitialize(): cannot get timeSeriesConfigXML from EikonDM");
                return false;
            }
            // An existing session is reused, and the new configuration string is then ignored.
            if (_session == null)
            {
                Logger.Trace("TimeSeriesCaller.DoInitialize(): creating Session ...");
                _session = new Session();
                // On failure the field is cleared so that a later DoInitialize call tries again
                // with a new Session.
                if (_session.Initialize(timeSeriesConfigXM) == false)
                {
                    _session = null;
                    return false;
                }
                Logger.Trace("TimeSeriesCaller.DoInitialize(): successfully created Session ...");
            }

            return true;
        }

        internal bool CreateDataRequest(String ric)
        {
            // _reqID indexes the newest filled slot, and -1 means none. It is advanced first and
            // rolled back on failure, so it never points at an empty slot.
            _reqID++;
            if (_getDataRequestWrappers != null)
            {
                Logger.Trace("TimeSeriesCaller.CreateDataRequest(): creating Data Request id {0}...", _reqID);
                try
                {
                    // More than REQUEST_NUMBER live requests make this store throw. The catch
                    // below then logs a warning and returns false.
                    _getDataRequestWrappers[_reqID] = TSGetDataRequestWrapper.Create(_reqID, _session, ric, "IDN");
                }
                catch (Exception e)
                {
                    Logger.Warning("TimeSeriesCaller.CreateDataRequest(): failed to created Data Request id {0}, exception msg [{1}] ", _reqID, e.Message);
                    _reqID--;
                    return false;
                }
                
            }
            else
            {
                Logger.Error("TimeSeriesCaller.CreateDataRequest(): _getDataRequestWrappers is null");
                return false;
            }
            Logger.Trace("TimeSeriesCaller.CreateDataRequest(): successfully created Data Request id {0}...", _reqID);
            return true;
        }
        internal bool TestTsi(bool useTickInterval)
        {
            // This always sends the most recently created request. It requires a prior successful
            // CreateDataRequest, since _reqID = -1 would index out of range.
            return Request(_getDataRequestWrappers[_reqID], useTickInterval);

        }
        private bool Request(TSRequestWrapper requestWrapper, bool useTickInterval)
        {
            return requestWrapper.SetupAndSend(useTickInterval);
        }
        // Use C# destructor syntax for finalization code.
        ~TimeSeriesCaller()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    Logger.Trace("TimeSeriesCaller.Dispose(): force disposing ...");
                    if (_getDataRequestWrappers!=null)
                    {
                        // The decrement is in finally so that one wrapper failing to dispose does
                        // not stop the rest from being released or leave the loop stuck.
                        while (_reqID >= 0)
                        {
                            Logger.Trace("TimeSeriesCaller.Dispose(): disposing TSRequestWrapper[{0}]...", _reqID);
                            try
                            {
                                if (_getDataRequestWrappers[_reqID] != null)
                                {
                                    _getDataRequestWrappers[_reqID].Dispose();
                                    _getDataRequestWrappers[_reqID] = null;
                                    Logger.Trace("TimeSeriesCaller.Dispose(): successfully dispose TSRequestWrapper[{0}]...", _reqID);
                                }
                                else
                                {
                                    Logger.Warning("TimeSeriesCaller.Dispose(): TSRequestWrapper[{0}] is null, cannot dispose.", _reqID);
                                }
                            
                            }
                            catch (Exception e)
                            {
                                Logger.Warning("TimeSeriesCaller.Dispose(): exception [{0}]", e.Message);
                            }
                            finally
                            {
                                _reqID--;
                            }
                            
                        }
                        _getDataRequestWrappers = null;
                    }
                    // The session is released only after every request built on it has been
                    // disposed.
                    if (_session != null)
                    {
                        _session.Dispose();
                        _session = null;
                    }
                }
                // Note disposing has been done.
                _disposed = true;
            }
        }
    }

    /// <summary>
    /// This wraps the COM connect request and the session it returns. Dispose disconnects, then
    /// releases both references.
    /// </summary>
    internal class Session : IDisposable
    {
        TsiConnectRequest _mSPConnectRequest = null;
        TsiSession _mSPTsiSession = null;
        bool _disposed = false;
        public Session()
        {
        }
        
        public bool Initialize(String tsi6Config)
        {
            try
            {
                TsiConnectInfo mSPConnectInfo = new TsiConnectInfoClass();

                mSPConnectInfo.Configuration = tsi6Config;
                mSPConnectInfo.Client = "EikonSystemTest";

                _mSPConnectRequest = new TsiConnectRequest();
                _mSPTsiSession = _mSPConnectRequest.Connect(mSPConnectInfo);
                // The connect info is only needed for the Connect call, so its COM reference is
                // released right after (a managed stand-in has no COM reference to release).
                if (System.Runtime.InteropServices.Marshal.IsComObject(mSPConnectInfo))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(mSPConnectInfo);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                Logger.Error("[TimeSeriesCaller]Session.Initialize(): Cannot initialize TsiConnectRequest object, [Message={0}]", e.Message);
            }
            // Success is judged by whether Connect returned a session. A COMException leaves it
            // null and yields false.
            return (_mSPTsiSession != null);
        }

        public TsiSession GetTsiSession()
        {
            return _mSPTsiSession;
        }
        // Use C# destructor syntax for finalization code.
        ~Session()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                try
                {
                    Logger.Trace("Session.Dispose(): force disposing ...");
                    if (_mSPConnectRequest != null)
                    {
                        // Disconnect is called before the COM references are released, while the
                        // connect request is still usable.
                        _mSPConnectRequest.Disconnect("Disconnect from SystemTest");
                    }

                    if (_mSPTsiSession!=null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(_mSPTsiSession);
                        _mSPTsiSession = null;
                    }
                    
                    // The connect request is released after the session it produced.
                    if (_mSPConnectRequest != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(_mSPConnectRequest);
                        _mSPConnectRequest = null;
                    }

                }
                catch (Exception e)
                {
                    Logger.Warning("Session.Dispose(): exception [{0}]", e.Message);
                }
                // Note disposing has been done.
                _disposed = true;

            }
        }
    }
    /// <summary>
    /// This is the base for one time-series request: setup and send are supplied by derived
    /// classes, and the wait for a reply is done here.
    /// </summary>
    internal abstract class TSRequestWrapper : IDisposable
    {
        private bool _disposed;
        public int RequestId { get; private set; }
        protected Session Session { get; private set; }
        /// <summary>
        /// Derived classes set this to signal a reply. SetupAndSend polls it from a worker thread.
        /// </summary>
        public bool SendRequestStatus {get; protected set;}

        abstract protected bool OnSetupRequest(bool useTickInterval);
        abstract protected bool OnSendRequest();

        protected TSRequestWrapper(int requestId, Session session)
        {
            RequestId = requestId;
            Session = session;
        }
        /// <summary>
        /// This is in seconds, and it is the upper bound of the one-second polling loop in
        /// SetupAndSend.
        /// </summary>
        public const int TimeSeiriesTimeOut= 20;
        public bool Setup(bool useTickInterval)
        {
            try
            {
                // Only a COMException counts as a failed setup.
                OnSetupRequest(useTickInterval);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                Logger.Error("TSRequestWrapper.Setup(): [ErrorCode={0}, Message={1} ]", e.ErrorCode, e.Message);
            }
            return false;
        }
        public bool Send()
        {
            return OnSendRequest();
        }
        public static void WaitWithPumping(Task task)
        {
            // The nested frame keeps the calling thread's dispatcher processing messages while the
            // task runs, so the UI stays responsive during the wait.
            var nestedFrame = new DispatcherFrame();
            // The continuation runs when the task ends in any state and clears Continue, which
            // makes PushFrame return.
            task.ContinueWith(_ => nestedFrame.Continue = false);
            Dispatcher.PushFrame(nestedFrame);
            // The task is already complete here, so Wait does not block. It rethrows a task fault
            // as AggregateException, which the COMException handler in SetupAndSend does not
            // catch.
            task.Wait();
        }
        public bool SetupAndSend(bool useTickInterval)
        {
            Logger.Trace("TSRequestWrapper.SetupAndSend(): sending request ...");
            try
            {
                // Send runs only if setup reported success. Any COMException from either step is
                // logged and turns into false.
                if (OnSetupRequest(useTickInterval) && OnSendRequest())
                {
                    Task workAwaitTask = Task.Factory.StartNew(() =>
                    {
                        // The loop checks 21 times (i = 0 to 20) and sleeps one second after each
                        // miss, so a reply that never comes blocks for about 21 seconds. A reply
                        // that lands after 3 seconds ends the wait on the check at i = 3.
                        for (int i=0;i<= TimeSeiriesTimeOut; i++)
                        {
                            Logger.Trace("TSRequestWrapper.SetupAndSend(): checking timeout {0}.", i);
                            if (SendRequestStatus==true)
                            {
                                Logger.Trace("TSRequestWrapper.SetupAndSend(): SendRequestStatus is OK now");
                                return;
                            }
                            Thread.Sleep(1000);
                        }
                        
                    });
                    WaitWithPumping(workAwaitTask);
                    // After a timeout this is still false, so the caller cannot tell a timeout
                    // from a refused request.
                    return SendRequestStatus;
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                Logger.Error("TSRequestWrapper.SetupAndSend(): [ErrorCode={0}, Message={1} ]", e.ErrorCode, e.Message);
            }
            return false;
        }

        // Use C# finalizer syntax for finalization code.
        // This finalizer will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide finalizer in types derived from this class.
        ~TSRequestWrapper()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        // this method is called by the public Dispose method and the finalizer.
        // When disposing==true, this method disposes all resources held by
        // any managed objects that this TSRequestWrapper references.
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Protect callers from accessing the freed members.
                if (disposing)
                {
                    Logger.Trace("TSRequestWrapper.Dispose(): [RequestId={0}]", RequestId);
                }

                // The Session reference is only dropped here and not disposed, because
                // TimeSeriesCaller owns it and disposes it.
                Session = null;

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SuppressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
    }
}
