// Stand-in for the time-series COM interop (type library TSI6): a data request asks the session's
// server for "<server>/<feed>/<ric>[?interval=<type><length>]" and raises the request status events from
// the answer.
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace TSI6
{
    public enum TsiResult { No_Error, Request_Failed }

    public enum TsiTsRetType { Table }

    public enum TsiReqStatus { Complete }

    public enum TsiIntervalType { T }

    public interface TsiTable { }

    public interface TsiResponseInfo { }

    public class TsiRicFeed
    {
        public string Name { get; set; }
        public string Feed { get; set; }
    }

    public class TsiInterval
    {
        public TsiIntervalType Type { get; set; }
        public int Length { get; set; }
        internal bool IsSet { get { return Length > 0; } }
    }

    public interface TsiReqInfo
    {
        TsiRicFeed RicFeed { get; }
        TsiInterval Interval { get; }
    }

    public class TsiReqInfoClass : TsiReqInfo
    {
        private readonly TsiRicFeed _ricFeed = new TsiRicFeed();
        private readonly TsiInterval _interval = new TsiInterval();
        public TsiRicFeed RicFeed { get { return _ricFeed; } }
        public TsiInterval Interval { get { return _interval; } }
    }

    public delegate void TsiRequestEventHandler(TsiGetDataRequest request);
    public delegate void TsiResponseEventHandler(TsiGetDataRequest request, TsiResponseInfo responseInfo);
    public delegate void TsiInitialStatusEventHandler(TsiGetDataRequest request, TsiResult result, TsiTsRetType returnType);
    public delegate void TsiTableEventHandler(TsiGetDataRequest request, TsiTable table);
    public delegate void TsiProgressEventHandler(TsiGetDataRequest request, int progress);
    public delegate void TsiStatusChangeEventHandler(TsiGetDataRequest request, TsiReqStatus status);

    public interface TsiGetDataRequest
    {
        void GetData(TsiSession session, TsiReqInfo reqInfo);
        void Close();
        event TsiResponseEventHandler OnResponse;
        event TsiInitialStatusEventHandler OnInitialStatus;
        event TsiRequestEventHandler OnLoadStart;
        event TsiTableEventHandler OnLoadData;
        event TsiRequestEventHandler OnLoadEnd;
        event TsiProgressEventHandler OnLoadProgress;
        event TsiRequestEventHandler OnCorrectionStart;
        event TsiTableEventHandler OnCorrectionData;
        event TsiRequestEventHandler OnCorrectionEnd;
        event TsiTableEventHandler OnCorrectionNewPoint;
        event TsiProgressEventHandler OnCorrectionProgress;
        event TsiTableEventHandler OnNewPoint;
        event TsiStatusChangeEventHandler OnStatusChange;
        event TsiTableEventHandler OnUpdate;
    }

    public class TsiGetDataRequestClass : TsiGetDataRequest
    {
        private bool _closed;

        public event TsiResponseEventHandler OnResponse;
        public event TsiInitialStatusEventHandler OnInitialStatus;
        public event TsiRequestEventHandler OnLoadStart;
        public event TsiTableEventHandler OnLoadData;
        public event TsiRequestEventHandler OnLoadEnd;
        public event TsiProgressEventHandler OnLoadProgress;
        public event TsiRequestEventHandler OnCorrectionStart;
        public event TsiTableEventHandler OnCorrectionData;
        public event TsiRequestEventHandler OnCorrectionEnd;
        public event TsiTableEventHandler OnCorrectionNewPoint;
        public event TsiProgressEventHandler OnCorrectionProgress;
        public event TsiTableEventHandler OnNewPoint;
        public event TsiStatusChangeEventHandler OnStatusChange;
        public event TsiTableEventHandler OnUpdate;

        public void GetData(TsiSession session, TsiReqInfo reqInfo)
        {
            var httpSession = session as TsiHttpSession;
            if (_closed || httpSession == null || !httpSession.IsConnected())
                throw new COMException("The request is closed or the session is not connected.");
            string path = Uri.EscapeDataString(reqInfo.RicFeed.Feed ?? "") + "/" + Uri.EscapeDataString(reqInfo.RicFeed.Name ?? "");
            if (reqInfo.Interval.IsSet) path += "?interval=" + reqInfo.Interval.Type + reqInfo.Interval.Length;
            TsiResult result;
            try
            {
                var request = WebRequest.Create(httpSession.Server.ToString().TrimEnd('/') + "/" + path);
                request.Headers["X-Tsi-Client"] = httpSession.Client;
                using (request.GetResponse()) { }
                result = TsiResult.No_Error;
            }
            catch (WebException)
            {
                result = TsiResult.Request_Failed;
            }
            if (OnInitialStatus != null) OnInitialStatus(this, result, TsiTsRetType.Table);
            if (result != TsiResult.No_Error) return;
            if (OnLoadStart != null) OnLoadStart(this);
            if (OnLoadEnd != null) OnLoadEnd(this);
            if (OnStatusChange != null) OnStatusChange(this, TsiReqStatus.Complete);
        }

        public void Close()
        {
            _closed = true;
        }
    }
}
