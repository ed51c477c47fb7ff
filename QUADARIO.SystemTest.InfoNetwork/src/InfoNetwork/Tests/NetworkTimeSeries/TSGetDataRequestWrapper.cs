/*
 * Wraps a COM time-series get-data request so a test can set it up, send it over a session and
 * release it afterwards. The base class drives the flow through the overrides. OnSetupRequest
 * creates the request-info object and fills in the instrument name, the feed and an optional tick
 * interval. OnSendRequest then attaches the event handlers and calls GetData only when the session
 * reports a connection. Of the handlers, only the initial-status one changes state: it sets
 * SendRequestStatus from the result, while the rest just trace. Dispose detaches the handlers,
 * closes the request and releases both COM objects.
 */
using System;
using System.Runtime.InteropServices;
using TSI6;

namespace QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries
{
    internal class TSGetDataRequestWrapper : TSRequestWrapper
    {
        /// <summary>
        /// COM request object that issues GetData and raises the events handled below. It is set by
        /// the constructor and nulled once Dispose has released it.
        /// </summary>
        private TsiGetDataRequest _tsiRequest;
        /// <summary>
        /// Request parameters created in OnSetupRequest and passed to GetData in OnSendRequest, so
        /// setup has to run before sending; until then the field is null.
        /// </summary>
        private TsiReqInfo _tsiRequestInfo;
        private readonly string _ric;
        private readonly string _feed;

        /// <summary>
        /// Keeps the handler removal, Close and COM release in Dispose to a single pass, while
        /// base.Dispose is still called on every call.
        /// </summary>
        private bool _disposed;

        public TSGetDataRequestWrapper(TsiGetDataRequest tsiRequest, int requestId, Session session, string ric, string feed)
            : base(requestId, session)
        {
            // Only the request object is checked; ric and feed are stored unchecked, and a null or
            // empty feed only shows up as a false result during setup.
            if (tsiRequest == null)
            {
                throw new ArgumentNullException("tsiRequest");
            }
            _tsiRequest = tsiRequest;
            _ric = ric;
            _feed = feed;
        }

        public static TSGetDataRequestWrapper Create(int requestId, Session session, string ric, string feed)
        {
            // This factory catches nothing, so any exception from creating the COM request
            // instance reaches the caller.
            return new TSGetDataRequestWrapper(new TsiGetDataRequestClass(), requestId, session, ric, feed);
        }

        protected override bool OnSetupRequest(bool useTickInterval)
        {
            try
            {
                // Each setup call replaces the info object with a new one; a COM failure while
                // creating it is logged and reported as false instead of thrown.
                _tsiRequestInfo = new TsiReqInfoClass();
            }
            catch (COMException ex)
            {
                Logger.Error("TSGetDataRequestWrapper.OnSetupRequest(): [ErrorCode={0}, Message={1} ]", ex.ErrorCode, ex.Message);
                return false;
            }

            // The interval is set only after the name and feed succeeded; with useTickInterval the
            // result is that of SetupInterval with type T and length 1, otherwise true.
            if (SetupRicFeed(_ric, _feed))
            {
                if (useTickInterval)
                    return SetupInterval(TsiIntervalType.T, 1);
                else
                    return true;
            }
            else
                return false;
        }

        protected override bool OnSendRequest()
        {
            // Handlers are attached before the connection check, so they remain attached even when
            // this returns false; Dispose removes them.
            ListenToTsiRequestEvents();

            try
            {

                // True only means GetData was issued on a connected session; whether the request
                // succeeded arrives later through tsiReq_OnInitialStatus. A disconnected session
                // gives false without any log entry.
                if (Session.GetTsiSession().IsConnected())
                {
                    _tsiRequest.GetData(Session.GetTsiSession(), _tsiRequestInfo);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (COMException ex)
            {
                Logger.Error("TSGetDataRequestWrapper.OnSendRequest(): [ErrorCode={0}, Message={1} ]", ex.ErrorCode, ex.Message);
            }

            return false;
        }

        private bool SetupRicFeed(string ric, string feed)
        {
            try
            {
                // The name is written first, but the result depends only on the feed check and on
                // COM errors.
                _tsiRequestInfo.RicFeed.Name = ric;
                // A null or empty feed makes the method fall through to false without logging,
                // even though the name has already been set, so setup needs a non-empty feed.
                if (!string.IsNullOrEmpty(feed)) 
                {
                    _tsiRequestInfo.RicFeed.Feed = feed;
                    return true;
                }
            }
            catch (COMException ex)
            {
                Logger.Error("TSGetDataRequestWrapper.SetupRicFeed(): [ErrorCode={0}, Message={1} ]", ex.ErrorCode, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Sets type and length on the request's interval; a COM error on either assignment is
        /// logged and gives false.
        /// </summary>
        private bool SetupInterval(TsiIntervalType intervalType, int intervalLength)
        {
            try
            {
                _tsiRequestInfo.Interval.Type = intervalType;
                _tsiRequestInfo.Interval.Length = intervalLength;

                return true;
            }
            catch (COMException ex)
            {
                Logger.Error("TSGetDataRequestWrapper.SetupInterval(): [ErrorCode={0}, Message={1} ]", ex.ErrorCode, ex.Message);
            }
            return false;
        }

        #region TsiRequest events handlers

        /// <summary>
        /// Like every handler in this region except tsiReq_OnInitialStatus, this only traces that
        /// the event arrived and reads none of its arguments.
        /// </summary>
        private void tsiReq_OnResponse(TsiGetDataRequest request, TsiResponseInfo responseInfo)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnResponse(): called");
        }

        private void tsiReq_OnInitialStatus(TsiGetDataRequest tsiRequest, TsiResult result, TsiTsRetType returnType)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnInitialStatus(): [TsiResult={0}]", result);
            // Only TsiResult.No_Error counts as success; every other result sets SendRequestStatus
            // to false.
            SendRequestStatus = (result == TsiResult.No_Error);

        }

        private void tsiReq_OnLoadStart(TsiGetDataRequest request)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnLoadStart(): called");
        }

        private void tsiReq_OnLoadData(TsiGetDataRequest tsiRequest, TsiTable tsiTable)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnLoadData(): called");
        }

        private void tsiReq_OnLoadEnd(TsiGetDataRequest tsiRequest)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnLoadEnd(): called");
        }

        private void tsiReq_OnCorrectionData(TsiGetDataRequest tsiRequest, TsiTable tsiTable)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnCorrectionData(): called");
        }

        private void tsiReq_OnCorrectionEnd(TsiGetDataRequest tsiRequest)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnCorrectionEnd(): called");
        }

        private void tsiReq_OnCorrectionNewPoint(TsiGetDataRequest tsiRequest, TsiTable tsiTable)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnCorrectionNewPoint(): called");
        }

        private void tsiReq_OnLoadProgress(TsiGetDataRequest request, int progress)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnLoadProgress(): called");
        }

        private void tsiReq_OnCorrectionStart(TsiGetDataRequest request)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnCorrectionStart(): called");
        }

        private void tsiReq_OnCorrectionProgress(TsiGetDataRequest request, int progress)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnCorrectionProgress(): called");
        }

        private void tsiReq_OnNewPoint(TsiGetDataRequest tsiRequest, TsiTable tsiTable)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnNewPoint(): called");
        }

        private void tsiReq_OnStatusChange(TsiGetDataRequest tsiRequest, TsiReqStatus tsiReqStatus)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnStatusChange(): called");
        }

        private void tsiReq_OnUpdate(TsiGetDataRequest tsiRequest, TsiTable tsiTable)
        {
            Logger.Trace("TSGetDataRequestWrapper.tsiReq_OnUpdate(): called");
        }

        #endregion

        /// <summary>
        /// Wires every request event to its handler on this wrapper.
        /// </summary>
        private void ListenToTsiRequestEvents()
        {
            _tsiRequest.OnResponse += tsiReq_OnResponse;
            _tsiRequest.OnInitialStatus += tsiReq_OnInitialStatus;
            _tsiRequest.OnLoadStart += tsiReq_OnLoadStart;
            _tsiRequest.OnLoadData += tsiReq_OnLoadData;
            _tsiRequest.OnLoadEnd += tsiReq_OnLoadEnd;
            _tsiRequest.OnLoadProgress += tsiReq_OnLoadProgress;
            _tsiRequest.OnCorrectionStart += tsiReq_OnCorrectionStart;
            _tsiRequest.OnCorrectionData += tsiReq_OnCorrectionData;
            _tsiRequest.OnCorrectionEnd += tsiReq_OnCorrectionEnd;
            _tsiRequest.OnCorrectionNewPoint += tsiReq_OnCorrectionNewPoint;
            _tsiRequest.OnCorrectionProgress += tsiReq_OnCorrectionProgress;
            _tsiRequest.OnNewPoint += tsiReq_OnNewPoint;
            _tsiRequest.OnStatusChange += tsiReq_OnStatusChange;
            _tsiRequest.OnUpdate += tsiReq_OnUpdate;
        }

        /// <summary>
        /// Removes the handlers ListenToTsiRequestEvents added.
        /// </summary>
        private void UnlistenToTsiRequestEvents()
        {
            _tsiRequest.OnResponse -= tsiReq_OnResponse;
            _tsiRequest.OnInitialStatus -= tsiReq_OnInitialStatus;
            _tsiRequest.OnLoadStart -= tsiReq_OnLoadStart;
            _tsiRequest.OnLoadData -= tsiReq_OnLoadData;
            _tsiRequest.OnLoadEnd -= tsiReq_OnLoadEnd;
            _tsiRequest.OnLoadProgress -= tsiReq_OnLoadProgress;
            _tsiRequest.OnCorrectionStart -= tsiReq_OnCorrectionStart;
            _tsiRequest.OnCorrectionData -= tsiReq_OnCorrectionData;
            _tsiRequest.OnCorrectionEnd -= tsiReq_OnCorrectionEnd;
            _tsiRequest.OnCorrectionNewPoint -= tsiReq_OnCorrectionNewPoint;
            _tsiRequest.OnCorrectionProgress -= tsiReq_OnCorrectionProgress;
            _tsiRequest.OnNewPoint -= tsiReq_OnNewPoint;
            _tsiRequest.OnStatusChange -= tsiReq_OnStatusChange;
            _tsiRequest.OnUpdate -= tsiReq_OnUpdate;
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    // Removing handlers and closing the request happen only on explicit disposal,
                    // and in that order, so no handler is still attached when the request is
                    // closed; the COM release below runs on both paths.
                    if (disposing)
                    {
                        Logger.Trace("TSGetDataRequestWrapper.Dispose(): force disposing [RequestId={0}]...", RequestId);
                        UnlistenToTsiRequestEvents();
                        if (_tsiRequest != null)
                        {
                            _tsiRequest.Close();
                        }
                    }
                    if (_tsiRequestInfo != null)
                    {
                        // Each field is nulled right after its release so that no later code in
                        // this object touches a released COM object.
                        Marshal.ReleaseComObject(_tsiRequestInfo);
                        _tsiRequestInfo = null;
                    }
                    if (_tsiRequest != null)
                    {
                        Marshal.ReleaseComObject(_tsiRequest);
                        _tsiRequest = null;
                    }
                }
                catch (Exception e)
                {
                    // Any failure during teardown is logged as a warning and swallowed, and
                    // _disposed is still set to true, so the cleanup is not attempted again.
                    Logger.Warning("TSGetDataRequestWrapper.Dispose(): exception [{0}]", e.Message);
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }

    }


}
