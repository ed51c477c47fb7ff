/*
 * Checks real-time streaming through a desktop proxy and returns true or false. The test fails at
 * once unless a proxy agent URI is set. It then creates a download manager with UI dialogs turned
 * off, starts the real-time plugin, picks a random ric and asks the plugin whether that ric can
 * stream. Any exception makes the result false. The finally block disposes both objects and turns
 * dialogs back on.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using QUADARIO.EikonUpdater.Utilities;
using QUADARIO.SystemTest.CLR;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.OpsConsole.TestCases.DesktopProxy
{
    public class RealTimeViaDesktopProxy : BaseTestCase<bool>
    {
        public RealTimeViaDesktopProxy()
            : base("DPRTSVC")
        {
        }

        protected override bool RunTestCase()
        {
            var ret = false;

            Logger.Trace("{0}.{1}", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Declared outside the try so the finally block can release whichever objects were
            // created before a failure; either may still be null there.
            FileDownloadMgr fileDownloadMgr = null;
            RstPluginCLR rstPluginCLR = null;
            try
            {
                var proxyAgentUri = ProxyAgentUtilsForSystemTest.ProxyAgentUri;
                if (string.IsNullOrEmpty(proxyAgentUri))
                {
                    throw new Exception("Empty proxy agent Uri.");
                }

                fileDownloadMgr = new FileDownloadMgr();
                fileDownloadMgr.allowUIDialogBox(false);

                rstPluginCLR = new RstPluginCLR();
                // Real-time starts before a ric is chosen, so if this step fails the ric lookup
                // never runs.
                rstPluginCLR.InitRealTime();

                // An empty result is thrown as an exception, which the catch turns into a false
                // result.
                var ric = RicSelection.GetRandomRic("TSI");
                if (string.IsNullOrEmpty(ric))
                {
                    throw new Exception("Unable to find a random ric.");
                }

                var s = rstPluginCLR.TestStreamingAvailability(ric);
                // Only the exact, case-sensitive string "OK" passes; "ok" or any error text gives
                // false.
                ret = s == "OK";
            }
            catch (Exception ex)
            {
                Logger.Error("{0}.{1}, an exception was thrown {2}.", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
                ret = false;
            }
            finally
            {
                if (rstPluginCLR != null)
                {
                    rstPluginCLR.Dispose();
                    rstPluginCLR = null;
                }
                if (fileDownloadMgr != null)
                {
                    // Dialogs are turned back on before disposal, so the setting is restored even
                    // when the test failed.
                    fileDownloadMgr.allowUIDialogBox(true);
                    fileDownloadMgr.Dispose();
                    fileDownloadMgr = null;
                }
            }
            
            Logger.Trace("{0}.{1}, result: {2}.", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ret);
            return ret;
        }
    }
}
