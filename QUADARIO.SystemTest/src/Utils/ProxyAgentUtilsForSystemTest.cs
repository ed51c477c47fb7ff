using QUADARIO.EikonUpdater.Utilities;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// The desktop proxy agent as the updater knows it.
    /// </summary>
    public static class ProxyAgentUtilsForSystemTest
    {
        public static string ProxyAgentUri
        {
            get { return ProxyAgentUtils.ProxyAgentUri; }
        }
    }
}
