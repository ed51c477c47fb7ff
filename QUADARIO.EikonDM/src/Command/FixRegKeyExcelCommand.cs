/*
 * Decides whether to repair the Excel registry keys hit by the Skype 2016 conflict, then either
 * repairs them in this process or hands the repair to an elevated process. An explicit parameter
 * or, failing that, a machine setting turns the repair on. An admin or service-run process calls
 * the checker directly, records the outcome in the ops console, then stops the update service or
 * shows an Office restart dialog. A non-admin process relaunches this same executable with the
 * repair arguments, through the update service when it is installed or with a "runas" start
 * otherwise.
 */
using System;
using System.Text;

using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Command
{
    #region FixRegKeyExcelCommand

    /// <summary>
    /// Command class fixing the Excel registry keys
    /// </summary>
    public class FixRegKeyExcelCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// Get Command Name
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return "Fix Registry Key for Eikon Excel";
        }

        /// <summary>
        /// Get command help
        /// </summary>
        /// <returns></returns>
        public string GetHelp()
        {
            return "This is to fix invalid registry key for Eikon Excel (ex. after install Skype2016)";
        }

        /// <summary>
        /// Get an example of command
        /// </summary>
        /// <returns></returns>
        public string GetExample()
        {
            return "_execute=FIXREGKEY_EXCEL _silentMode=1";
        }

        /// <summary>
        /// Export command execution status to XML file
        /// </summary>
        /// <returns></returns>
        public string ExportToXML()
        {
            return String.Empty;
        }

        /// <summary>
        /// Low level command execution
        /// </summary>
        /// <param name="theEikonDM">EikonDM intereface main bus</param>
        /// <returns>An int return status</returns>
        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        /// <summary>
        /// Module Initialization
        /// </summary>
        /// <param name="theEikonDM">System interface main bus</param>
        public void Initialize(IEikonDM theEikonDM)
        {
        }

        /// <summary>
        /// Execution
        /// </summary>
        /// <param name="theEikonDM">EikonDM interface main bus</param>
        /// <returns>An int return status</returns>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Created outside the try so that the finally block disposes it on every exit,
            // including the returns inside the inner try.
            BlocLog Bl = new BlocLog("FixRegKeyExcelCommand.Execute");
            try
            {
                // Fetched before the inner try so the catch block below can log with it.
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                try
                {
                    IConfigurationManager configMgr = ObjectProvider.GetInstance<IConfigurationManager>();
                    // The current configuration is loaded before any of the setting lookups below.
                    configMgr.LoadCurrentConfiguration();

                    // check input
                    bool fixRegKey = Parameters.Instance.GetValue("_forceFixRegKey", string.Empty) == "1";
                    // An explicit "_forceFixRegKey=1" turns the repair on without reading the
                    // machine setting. The "runas" relaunch further down passes it, so the
                    // elevated child does not depend on that setting.
                    if (!fixRegKey)
                    {
                        string strSkype2016WorkaroundValue = String.Empty;
                        SettingProvider.Instance.GetValue(
                            "Machine", QUADARIO.EikonDM.Data.Constants.SettingName.EIKONDM_FIXREGKEY_SKYPE2016,
                            ref strSkype2016WorkaroundValue, String.Empty);

                        fixRegKey = QUADARIO.EikonDM.Utilities.StringUtilities.ConvertToBoolean(strSkype2016WorkaroundValue);
                    }

                    // When the repair is off, nothing else runs and the method returns 0.
                    if (fixRegKey)
                    {
                        IUpdateService updateSvc = ObjectProvider.GetInstance<IUpdateService>();

                        bool isAdmin = QUADARIO.EikonDM.Utilities.SystemUtilities.IsAdmin();
                        // The update-service relaunch below passes "_runByService=1" so that the
                        // child process can be recognised here.
                        bool runByService = QUADARIO.EikonDM.Utilities.StringUtilities.GetNotLocalizedBooleanValue(QUADARIO.EikonDM.Configuration.Parameters.Instance.GetValue("_runByService"), "false", "true") == "true";

                        // When application is being installed without service, it is safe to run fixing even it is Light install because fixing regkey doesn't rely on service.
                        if (isAdmin || runByService)
                        {
                            string warningMsg = string.Empty;
                            // If the checker returns true, the outcome is logged as TRUE. If it
                            // returns false with a warning, the warning is logged and FALSE is
                            // written. If it returns false with no warning, nothing is written.
                            if (QUADARIO.SystemTest.Utils.OfficeInfoUtils.CheckFixRegKeySkype(true, out warningMsg))
                            {
                                LogSkypeFixToOpsConsole(true);
                                // A service-run child shows no dialog. The non-admin parent shows
                                // it instead, once ExecuteMessage returns 0.
                                if (runByService)
                                {
                                    QUADARIO.EikonDM.Update.UpdateService.Instance.StopService();
                                }
                                else
                                {
                                    ShowOfficeWarning();
                                }
                            }
                            else if (!string.IsNullOrEmpty(warningMsg))
                            {
                                theEikonDM.logger.Warning(warningMsg);
                                LogSkypeFixToOpsConsole(false);
                            }
                        }
                        else
                        {
                            // User account who is currently not an admin isn't allowed to fix Skype2016 issue.
                            // Execute 
                            // 1. UpdateService for Light user account exists. Execute command by UpdateService
                            // 2. RunAs and execute updateservice command by command line. (light account doesn't have UpdateService)
                            // 2-1. In this case, UAC prompt appears to request to grant administrator permission.

                            string warningMsg = string.Empty;
                            // The non-admin path calls the checker with false and relaunches only
                            // when it returns true, so no elevation is requested otherwise.
                            if (QUADARIO.SystemTest.Utils.OfficeInfoUtils.CheckFixRegKeySkype(false, out warningMsg))
                            {
                                // The relaunch targets the entry assembly, so the same executable
                                // runs this command again with elevated rights.
                                string eikondmUpdaterModulePath = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.System.IAssemblyTool>().GetEntryAssembly().Location;
                                bool isUpdateServiceInstalled = updateSvc != null && updateSvc.IsInstalled();
                                if (isUpdateServiceInstalled)
                                {
                                    // Produces "_execute=FIXREGKEY_EXCEL _silentMode=1
                                    // _runByService=1", which sends the child into the service
                                    // branch above.
                                    string arguments = string.Format("{0}={1} {2}={3} {4}={5}",
                                        "_execute", "FIXREGKEY_EXCEL", "_silentMode", "1", "_runByService","1");

                                    var messageXml = new QUADARIO.EikonDM.Data.Xml.StartProceessMessageXml
                                    {
                                        Path = eikondmUpdaterModulePath,
                                        Argument = arguments
                                    };

                                    // A nonzero result is not reported: no dialog is shown, and
                                    // the method still returns 0.
                                    int ret = updateSvc.ExecuteMessage(messageXml.GetXml(), true);
                                    if (ret == 0)
                                    {
                                        ShowOfficeWarning();
                                    }
                                }
                                else
                                {
                                    // With no update service installed, elevation is requested
                                    // through a UAC prompt. The ops log path is forwarded so that
                                    // the elevated child's console entry goes to the same file.
                                    StringBuilder sbArguments = new StringBuilder();
                                    sbArguments.Append("_execute=FIXREGKEY_EXCEL _silentMode=1 _forceFixRegKey=1");
                                    string eikondmOpsPath = string.Empty;
                                    QUADARIO.EikonDM.Configuration.SettingProvider.Instance.GetValue(
                                        "Machine", QUADARIO.EikonDM.Data.Constants.SettingName.EIKONDM_TEMP_OPS_LOG_PATH,
                                        ref eikondmOpsPath, string.Empty);
                                    if (!string.IsNullOrEmpty(eikondmOpsPath))
                                    {
                                        sbArguments.AppendFormat(" {0}={1}", "_opsConsoleLocation", eikondmOpsPath);
                                    }

                                    System.Diagnostics.ProcessStartInfo procStartInfo = new System.Diagnostics.ProcessStartInfo();
                                    procStartInfo.FileName = eikondmUpdaterModulePath;
                                    procStartInfo.Arguments = sbArguments.ToString();
                                    procStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                                    procStartInfo.CreateNoWindow = true;
                                    // The "runas" verb only takes effect when the shell starts the
                                    // process, so UseShellExecute must stay true. The child is not
                                    // awaited and its exit code is not read.
                                    procStartInfo.UseShellExecute = true;
                                    procStartInfo.Verb = "runas";
                                    QUADARIO.EikonDM.Tools.System.SecureProcess.Start(procStartInfo);
                                }
                            }
                        }
                    }

                    return 0;
                }
                catch (Exception ex)
                {
                    // An exception from any step above, including the configuration load and the
                    // relaunch, is logged by its message and turned into -2.
                    logger.Error("Unexpected error : {0}", ex.Message);
                    return (int)InstallUpdateStatus.DM_ERR_INSTALL;    // -2
                }
            }
            finally
            {
                if (Bl != null) Bl.Dispose();
            }
        }

        /// <summary>
        /// Looks for the ops console path first in the "_opsConsoleLocation" parameter, which a
        /// "runas" relaunch receives, and then in the machine setting. If both are empty, nothing
        /// is written.
        /// </summary>
        private void LogSkypeFixToOpsConsole(bool isFixed)
        {
            string opsPath = Parameters.Instance.GetValue("_opsConsoleLocation", string.Empty);
            if (string.IsNullOrEmpty(opsPath))
            {
                SettingProvider.Instance.GetValue(
                    "Machine", QUADARIO.EikonDM.Data.Constants.SettingName.EIKONDM_TEMP_OPS_LOG_PATH,
                    ref opsPath, string.Empty);
            }

            if (!string.IsNullOrEmpty(opsPath))
            {
                var opsConsoleWrapper = new QUADARIO.EikonDM.Utilities.OpsConsoleWrapper(opsPath);
                // Writes the stat as the string "TRUE" or "FALSE" rather than as a boolean.
                opsConsoleWrapper.WriteStatResult<string>("EDMSKYPFIX", isFixed ? "TRUE" : "FALSE");
            }
        }

        /// <summary>
        /// Shows a modal OK dialog, set topmost so it is not hidden behind other windows, asking
        /// the user to restart the Office applications.
        /// </summary>
        private void ShowOfficeWarning()
        {
            string caption = "Solneto Eikon - Microsoft Office";
            string message =
                "We have detected a known conflict affecting Solneto - Microsoft Office that requires a restart of Microsoft Office."
                + "\r\n" + "To solve this issue, please close Microsoft Office applications (Excel, Word, PowerPoint) and restart them.";
            // Topmost is set before Show so that it applies to this dialog.
            QUADARIO.EikonDM.Pages.MessageDialog.SetShowTopmost(true);
            QUADARIO.EikonDM.Pages.MessageDialog.Show(message, caption, System.Windows.MessageBoxButton.OK);
        }

        #endregion
    }
    #endregion
}
