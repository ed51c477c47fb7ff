using System;
using System.Net;

namespace QUADARIO.EikonUpdater.Utilities
{
    /// <summary>
    /// The local proxy agent: on when the environment variable EnableProxyAgentEnvVar is "true",
    /// reached at the address in the environment variable ProxyAgentUri.
    /// </summary>
    public static class ProxyAgentUtils
    {
        public static bool IsProxyAgentEnabled
        {
            get { return string.Equals(Environment.GetEnvironmentVariable("EnableProxyAgentEnvVar"), "true", StringComparison.OrdinalIgnoreCase); }
        }

        public static string ProxyAgentUri
        {
            get { return Environment.GetEnvironmentVariable("ProxyAgentUri"); }
        }

        /// <summary>
        /// Makes the proxy agent the default proxy of this process when it is enabled and known.
        /// </summary>
        public static void installProxyAgentAsDefaultProxy()
        {
            if (IsProxyAgentEnabled && !string.IsNullOrEmpty(ProxyAgentUri))
            {
                WebRequest.DefaultWebProxy = new WebProxy(ProxyAgentUri);
            }
        }
    }
}
