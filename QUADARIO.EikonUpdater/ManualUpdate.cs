using System.Collections.Generic;
using AdminPortal.ModelsClient;
using QUADARIO.EikonUpdater.Interface;

namespace QUADARIO.EikonUpdater
{
    /// <summary>
    /// Lists the add-ons the update server offers for manual installation.
    /// </summary>
    public class ManualUpdate
    {
        public class ManualUpdateInfo
        {
            public string UUID { get; set; }
            public string CookieName { get; set; }
            public string CookieValue { get; set; }
            public string UpdateServerURL { get; set; }
            public string ProxyServer { get; set; }
            public string ProxyUserName { get; set; }
            public string ProxyPassword { get; set; }
            public bool IsSilentMode { get; set; }
        }

        private readonly IUpdaterLogger _logger;

        public ManualUpdate(IUpdaterLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// An empty list when the server cannot be asked.
        /// </summary>
        public List<PackageInfoForGetNewAddons> GetManualUpdateList(ManualUpdateInfo info)
        {
            var server = new ServerRequest(_logger)
            {
                CookieName = info.CookieName,
                CookieValue = info.CookieValue,
                Proxy = ServerRequest.CreateProxy(info.ProxyServer, info.ProxyUserName, info.ProxyPassword)
            };
            var answer = server.Ask(info.UpdateServerURL, "ManualUpdateList", new UpdateRequest { UUID = info.UUID });
            return answer == null ? new List<PackageInfoForGetNewAddons>() : answer.Packages;
        }
    }
}
