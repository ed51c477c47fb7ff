/*
 * Checks for running processes under the product's data folder and its temp folder. When none run,
 * it kills two helper processes and returns. When some run, it calls the StartProductIfRequired
 * hook, runs the pending-elements task that GetCreatePendingElementsTask supplies, and then throws
 * so the switch happens later. Subclasses change only these two virtual hooks. Ops-console timing
 * for "EKNCHKPROC" is stopped only on the path where no processes run.
 */
using System.Collections.Generic;
using System.Windows;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.ErrorHandling;
using QUADARIO.EikonDM.ErrorHandling.ReturnCode;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckRunningProcessesTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("CheckRunningProcessesTask.Run"))
            {
                var collectDataOfOpsConsole = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                collectDataOfOpsConsole.StartCollectTimeForProcess("EKNCHKPROC");
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
                var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                var directory = ObjectProvider.GetInstance<IDirectory>();

                uiObject.SetProgressText(messagesManager.GetMessage("CHECKINGPROCESS_MSG"), true);

                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                // The data folder is the parent of InstallFolder: an InstallFolder of "Eikon\App"
                // gives "Eikon".
                var eikonDataDirectory = directory.GetParentDirectory(product.EikonXml.InstallFolder);
                var eikonTempDirectory = product.EikonXml.AppTempFolder;
                var installationPath = new List<string>() { eikonDataDirectory, eikonTempDirectory };

                //Checking any running processes under the above paths
                var eikonProcess = ObjectProvider.GetInstance<IEikonDMProcess>();
                // Office processes are excluded only when both checks return true. If either check
                // returns false, includeOffice is true.
                var includeOffice = !eikonProcess.CheckSwitchNotDependOfficeParam() || !eikonProcess.CheckEikonOfficeShimBaselineVersion();
                ObjectProvider.GetInstance<ILogger>(string.Concat("includeOffice: ", includeOffice));
                var result = systemTool.CheckRunningProcesses(installationPath, includeOffice);
                // A result of 0 means nothing is running, and that 0 is returned as the task
                // result.
                if (result == 0)
                {
                    systemTool.KillDacsSnkdProcess();
                    systemTool.KillEikonOfficeDaemonProcess();
                    collectDataOfOpsConsole.StopCollectTimeForProcess("EKNCHKPROC");
                    return result; //No processes are running
                }

                // The hook runs before the pending elements are created, so a subclass's product
                // start happens even if creating the elements then fails.
                StartProductIfRequired();

                var task = GetCreatePendingElementsTask();
                // A failed pending-elements task raises UpgradeException -111 instead of the
                // running-process exception below.
                if (task.Run() != ReturnCodeCollection.NoError)
                    throw new UpgradeException(-111, "Failed to create the pending elements.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Switch Elements Failed)"
                    };

                // Even after the pending elements succeed the task throws, so callers see the
                // running-process case only as this exception tagged "OK (Switch Later)", never as
                // a return code.
                throw new CheckRunningProcessesException(messagesManager.GetMessage("PROCESS_RUNNING"))
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.BlockingProcessOtherProcess,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "OK (Switch Later)"
                };
            }
        }

        /// <summary>
        /// The base version starts nothing; pending and rollback variants override it.
        /// </summary>
        protected virtual void StartProductIfRequired()
        {
            //do nothing
        }

        protected virtual CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            using (new BlocLog("CheckRunningProcessesTask.GetCreatePendingElementsTask"))
            {
                return new CreatePendingElementsTask();
            }
        }
    }
}
