using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.SystemTest;

namespace QUADARIO.EikonDM.Communication
{
    /// <summary>
    /// Starts the system test when EikonDM runs it instead of a command.
    /// </summary>
    static class SystemTestRunner
    {
        /// <summary>
        /// The system test runs when the start page asks for the simple diagnostics page.
        /// </summary>
        public static bool IsToRunSystemTest
        {
            get
            {
                var parameters = ObjectProvider.GetInstance<IParameters>();
                return parameters.GetValue("_startPage") == "Diagnostics_PAGE"
                       && parameters.GetValue("_diagnosticsPage") == "DiagnosticsSimple_PAGE";
            }
        }

        /// <summary>
        /// Silent: runs the tests without window, then writes and submits the results. Otherwise
        /// shows the tests window, or first the country selection when that window is not asked
        /// for. Signed on, the tests cover the platform; else the not-connected network suite.
        /// </summary>
        public static void Run(bool silentMode, bool isSystemTestWindowRequired = false)
        {
            var proxy = SystemTestProxy.Instance;
            proxy.EikonDMInfo = new SystemTestInfo(EikonDM.Instance, null, ObjectProvider.GetInstance<IParameters>().GetValue("_title"));
            var mode = silentMode ? SystemTestMode.Silent
                : isSystemTestWindowRequired ? SystemTestMode.StandaloneStartTest
                : SystemTestMode.StandaloneSelectCountry;
            proxy.Run(mode, EikonDM.Instance.IsSignedOn ? SystemTestSuite.CommonPlatform : SystemTestSuite.NetworkNotConnected);
        }
    }
}
