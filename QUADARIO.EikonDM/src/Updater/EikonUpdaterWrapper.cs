using QUADARIO.EikonUpdater.Utilities;

namespace QUADARIO.EikonDM.Updater
{
    /// <summary>
    /// Prepares the updater library before update checks and downloads: its requests go through
    /// the platform's proxy agent when that one is enabled.
    /// </summary>
    internal class EikonUpdaterWrapper : IEikonUpdater
    {
        public void Initialize()
        {
            ProxyAgentUtils.installProxyAgentAsDefaultProxy();
        }
    }
}
