// Stand-in for the platform's CommonPlatformProtocol COM server. A cp URL names a platform
// service by a host that ends with a dot ("cpurl://customers./rph/x.aspx"); the http URL puts the
// platform domain after that host. The domain is the "Platform.Domain" property of the
// configuration store stand-in; without one the host keeps its trailing dot (a rooted name).
using System;
using System.Runtime.InteropServices;
using KobraProviderManager;

namespace CommonPlatformProtocol
{
    public interface ICommonPlatformProtocol
    {
        string GetPlatformIndependentUrl(string cpUrl);
    }

    [ComImport, Guid("7A1C2E44-9B1D-4C6E-8F3A-0D2E5B7C9A11"), CoClass(typeof(CCommonPlatformProtocolClass))]
    public interface CCommonPlatformProtocol : ICommonPlatformProtocol
    {
    }

    public class CCommonPlatformProtocolClass : CCommonPlatformProtocol
    {
        private const string Scheme = "cpurl://";

        public string GetPlatformIndependentUrl(string cpUrl)
        {
            if (cpUrl == null || !cpUrl.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return cpUrl;
            }
            string rest = cpUrl.Substring(Scheme.Length);
            int slash = rest.IndexOf('/');
            string host = slash < 0 ? rest : rest.Substring(0, slash);
            string path = slash < 0 ? string.Empty : rest.Substring(slash);
            string domain = new KobraConfigurationStore().GetPropertyValue("Platform.Domain");
            if (host.EndsWith(".") && !string.IsNullOrEmpty(domain))
            {
                host += domain;
            }
            return "https://" + host + path;
        }
    }
}
