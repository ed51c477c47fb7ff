/*
 * Blocks an uninstall until no monitored processes are running. In silent mode it checks once and
 * throws if anything is running. Otherwise it loops: when nothing is running it hides the
 * running-process notice and returns NoError; when something is, it shows the close-processes
 * message and asks the user whether to continue. Continuing rechecks, declining exits the loop and
 * throws the same exception as silent mode.
 */
using System.Windows;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.ErrorHandling;
using QUADARIO.EikonDM.ErrorHandling.ReturnCode;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Configuration;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckingRunningProcessesUntilAllProcessesEnddedTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("CheckingRunningProcessesUntilAllProcessesEnddedTask.Run"))
            {
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
                var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                var parameters = ObjectProvider.GetInstance<IParameters>();
                var logger = ObjectProvider.GetInstance<ILogger>();
                uiObject.SetProgressText(messagesManager.GetMessage("CHECKINGPROCESS_MSG"), true);
                // Only the exact value "1" selects silent mode; any other value, including null,
                // goes to the interactive loop.
                if (parameters.GetValue("_silentMode") == "1")
                    if (string.IsNullOrWhiteSpace(systemTool.GetRunningProcesses(string.Empty, true, false)))
                        return ReturnCodeCollection.NoError;
                    else
                    {
                        logger.Error("Cannot uninstall product. Eikon processes and/or Excel are running");
                        throw new CheckRunningProcessesException("Cannot uninstall product. Eikon processes and/or Excel are running");
                    }
                else
                {
                    var repeat = true;
                    while (repeat)
                    {
                        // The list is fetched again on every pass, so processes the user closed
                        // are noticed on the next iteration.
                        var runningProcess = systemTool.GetRunningProcesses(string.Empty, true, false);
                        if (string.IsNullOrWhiteSpace(runningProcess))
                        {
                            uiObject.SetData("HIDE_PROCESS_RUNNING", "");
                            return ReturnCodeCollection.NoError;
                        }
                        uiObject.SetProgressText(messagesManager.GetMessage("CLOSE_PROCESS_UNINSTALL_MSG"), false);
                        uiObject.SetData("PROCESS_RUNNING", string.Empty);
                        // A true answer loops again at once; the only wait between checks is the
                        // user's response.
                        var continueChosen = uiObject.ShouldContinueWhenFailed("PROCESS_CHECK", ReturnCodeCollection.NoError);
                        if (!continueChosen)
                        {
                            repeat = false;
                        }
                    }
                }
                // Reached only after the user declines to continue.
                logger.Error("Cannot uninstall product. Eikon processes and/or Excel are running");
                throw new CheckRunningProcessesException("Cannot uninstall product. Eikon processes and/or Excel are running");
            }
        }
    }
}
