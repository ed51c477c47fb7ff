// Stand-in for the platform's real-time plug-in bridge (QUADARIO.SystemTest.CLR.dll), which is not
// available here. It talks plain HTTP to the real-time server named by the RDE_P2PS_LIST setting
// (the product's configuration store, "host:port[,host:port...]"): the first server that answers is used.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace QUADARIO.SystemTest.CLR
{
    public class RstPluginCLR : IDisposable
    {
        private const int TIMEOUT_MS = 10000;
        private string _server;

        public void InitRealTime()
        {
            var store = (KobraProviderManager.IKobraPropertyProvider)new KobraProviderManager.KobraProviderManagerClass().FindProvider("Configuration");
            string list = store.GetPropertyValue("RDE_P2PS_LIST");
            foreach (string entry in (list ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string server = "http://" + entry.Trim() + "/";
                try
                {
                    Get(server);
                    _server = server;
                    return;
                }
                catch (WebException ex)
                {
                    if (ex.Response != null) { _server = server; return; }
                }
            }
            throw new Exception("Cannot initialize Real-time");
        }

        public void InitTestPermissionUploader()
        {
            if (_server == null) InitRealTime();
        }

        public string GetDacsService()
        {
            return Get(Server + "dacsservice").Trim();
        }

        public string TestNewsHeadlineStreaming(string ric)
        {
            return Subscribe("news/", ric);
        }

        public string TestStreamingAvailability(string ric)
        {
            return Subscribe("streaming/", ric);
        }

        public string TestDataRetrieval(string instruments, string fields, string requestParams, string displayParams)
        {
            return Get(Server + "data?instruments=" + Uri.EscapeDataString(instruments ?? "") + "&fields=" + Uri.EscapeDataString(fields ?? "")
                + "&requestParams=" + Uri.EscapeDataString(requestParams ?? "") + "&displayParams=" + Uri.EscapeDataString(displayParams ?? ""));
        }

        public RstPluginClrResponse TestPermissionUploader(string uploadEntitlements, string dacsUserName, string dacsPosition, string dacsApplicationId, string dacsService)
        {
            if (!string.Equals(uploadEntitlements, "true", StringComparison.OrdinalIgnoreCase))
                return new RstPluginClrResponse("Deactivated", string.Empty);
            string body = "user=" + Uri.EscapeDataString(dacsUserName ?? "") + "&position=" + Uri.EscapeDataString(dacsPosition ?? "")
                + "&application=" + Uri.EscapeDataString(dacsApplicationId ?? "") + "&service=" + Uri.EscapeDataString(dacsService ?? "");
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(Server + "permissions");
                request.Method = "POST";
                request.Timeout = TIMEOUT_MS;
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
                using (request.GetResponse()) { }
                return new RstPluginClrResponse("Pass", string.Empty);
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.Timeout) return new RstPluginClrResponse("Timeout", ex.Message);
                return new RstPluginClrResponse("Fail", ex.Response != null ? ReadBody(ex.Response) : ex.Message);
            }
        }

        public void Dispose()
        {
            _server = null;
        }

        private string Server
        {
            get
            {
                if (_server == null) throw new Exception("Cannot initialize Real-time");
                return _server;
            }
        }

        /// <summary>Asks the server for the item; "OK" when it sends data, else the server's answer.</summary>
        private string Subscribe(string service, string ric)
        {
            try
            {
                return Get(Server + service + Uri.EscapeDataString(ric ?? "")).Length > 0 ? "OK" : "Fail";
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                return ReadBody(ex.Response).Trim();
            }
        }

        private static string Get(string url)
        {
            var request = WebRequest.Create(url);
            request.Timeout = TIMEOUT_MS;
            using (WebResponse response = request.GetResponse()) return ReadBody(response);
        }

        private static string ReadBody(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
        }
    }
}
