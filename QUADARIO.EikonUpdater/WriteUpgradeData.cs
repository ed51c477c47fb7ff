using QUADARIO.EikonUpdater.Interface;

namespace QUADARIO.EikonUpdater
{
    /// <summary>
    /// Reports the upgrade record (JSON made by the caller) to the update server.
    /// </summary>
    public class WriteUpgradeData
    {
        /// <summary>
        /// Connection settings for one send; the cookie and proxy are copied onto a new
        /// ServerRequest on every call.
        /// </summary>
        public class WriteUpgradeInfo
        {
            public string Uuid { get; set; }
            public string CookieName { get; set; }
            public string CookieValue { get; set; }
            public string ProxyServer { get; set; }
            public string ProxyUsername { get; set; }
            public string ProxyPassword { get; set; }
            public string UpdateServerUrl { get; set; }
        }

        private readonly IUpdaterLogger _logger;

        public WriteUpgradeData(IUpdaterLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Posts data to "&lt;UpdateServerUrl&gt;/UpgradeData?uuid=&lt;Uuid&gt;"; true when the server
        /// accepted it.
        /// </summary>
        public bool SendData(WriteUpgradeInfo info, string data)
        {
            var server = new ServerRequest(_logger)
            {
                CookieName = info.CookieName,
                CookieValue = info.CookieValue,
                Proxy = ServerRequest.CreateProxy(info.ProxyServer, info.ProxyUsername, info.ProxyPassword)
            };
            // EscapeDataString throws on null, so a missing Uuid goes out as an empty uuid value.
            // Any non-null result from Post counts as accepted.
            var sent = server.Post(info.UpdateServerUrl, "UpgradeData?uuid=" + System.Uri.EscapeDataString(info.Uuid ?? string.Empty), data) != null;
            _logger.Trace("Upgrade data sent: {0}", sent);
            return sent;
        }
    }
}
