using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Addresses of the platform's request analyzer service that the network tests measure.
    /// </summary>
    public static class URLProvider
    {
        /// <summary>
        /// Signed on, the platform's configuration gives the service's address.
        /// </summary>
        public static string GetConnectedPlatformUrl()
        {
            return Kobra.CpUrlToHttpUrl(Kobra.GetKobraConfigPropertyValue("COMMON.WEBSERVICES.URL.RSTSERVER.RAS"));
        }

        /// <summary>
        /// Not signed on, the address for a data center and a network type (DT_MPLS_MAIN,
        /// DT_INTERNET_FAILOVER...) comes from the platformUrls of Config\CountryDataCenter.xml;
        /// null when it has none.
        /// </summary>
        public static string GetNotConnectedPlatformUrl(string dataCenter, string urlType)
        {
            try
            {
                string path = Path.Combine(Directory.GetParent(SystemTestProxy.Instance.EikonDMInfo.ExePath).FullName, @"Config\CountryDataCenter.xml");
                return XDocument.Load(path).Descendants("platformUrls")
                    .Where(p => string.Equals((string)p.Attribute("dataCenter"), dataCenter, StringComparison.OrdinalIgnoreCase))
                    .Elements("url").Where(u => (string)u.Attribute("type") == urlType)
                    .Select(u => u.Value.Trim()).FirstOrDefault();
            }
            catch (Exception e)
            {
                Logger.Error("URLProvider.GetNotConnectedPlatformUrl(): {0}", e.Message);
                return null;
            }
        }
    }
}
