using QUADARIO.EikonUpdater.Utilities;

namespace QUADARIO.EikonDM.Tools
{
    /// <summary>
    /// Provides information about the Proxy Agent
    /// </summary>
    internal class ProxyAgent : IProxyAgent
    {
        /// <summary>
        /// Gets a value  indicating whether the proxy agent is enabled in this application
        /// </summary>
        public bool Enabled
        {
            get
            {
                // Pass-through to the shared proxy agent settings.
                return ProxyAgentUtils.IsProxyAgentEnabled;
            }
        }

        /// <summary>
        /// Gets a value proxy agent uri
        /// </summary>
        public string Uri
        {
            get
            {
                return ProxyAgentUtils.ProxyAgentUri;
            }
        }
    }
}
