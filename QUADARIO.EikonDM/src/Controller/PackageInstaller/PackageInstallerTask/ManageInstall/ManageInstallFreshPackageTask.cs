/*
 * Base fresh-install step. Run sets up progress, calls DoInstallPackage, logs the Office add-in
 * registry keys, and turns a non-zero result into an InstallationException. DoInstallPackage
 * attaches a runner to every package and then hands the DirectWorkflow file to the workflow
 * controller. Its events drive the progress bar, error messages and log lines through the private
 * handlers. Subclasses replace DoInstallPackage or GetEikRunner to change how packages are run or
 * which runner classes are used.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using System;
    using System.ServiceProcess;

    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Data.Xml;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.EikonDMProcess;
    using QUADARIO.EikonDM.Model;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using EikonDMException;

    /// <summary>
    /// Manage Install Fresh Package
    /// </summary>
    internal class ManageInstallFreshPackageTask : PackageInstallerTask
    {
        /// <summary>
        /// Run the task
        /// </summary>
        /// <returns>valid return code</returns>
        internal override int Run()
        {
            using (var traceBloc = new BlocLog("ManageInstallFreshPackageTask.Run"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messageManager = ObjectProvider.GetInstance<IMessagesManager>();

                // An empty argument array is passed because this message takes no parameters.
                uiObject.SetProgressText(messageManager.GetMessage("PROCESS_PROGRESS_MSG", new object[0]), true);
                // Opens a nested progress level so per-task sub-steps from the controller show
                // inside this step.
                uiObject.IncreaseProgressLevel();

                // Virtual: here it processes DirectWorkflow.xml; the pending-and-rollback
                // subclasses run the packages directly.
                var result = DoInstallPackage();
                // The registry keys are logged before the result is checked, so they are captured
                // even when installation failed.
                logger.Trace("Collect Eikon Office Add-In registry keys after installation");
                var eikonDMProcess = ObjectProvider.GetInstance<IEikonDMProcess>();
                eikonDMProcess.WriteOfficeAddInRegistryKeysToLogFile();
                
                // Any non-zero result aborts the upgrade. The exception is tagged with a blocked
                // state and an operations-console step and status, which the code that catches it
                // reads.
                if (result != 0)
                {
                    throw new InstallationException("Error in processing DirectWorkflow.xml.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }

                // Only reached on success; when the exception is thrown, the progress level raised
                // above is not lowered here.
                uiObject.DecreaseProgressLevel();

                return 0;
            }
        }

        /// <summary>
        /// Install Package
        /// </summary>
        /// <returns>valid return code</returns>
        protected virtual int DoInstallPackage()
        {
            using (var traceBloc = new BlocLog("ManageInstallFreshPackageTask.DoInstallPackage"))
            {
                // Create EikRunners
                IPackageInstallationInfo filesInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                // Every package gets its runner before the workflow starts, so each EikInformation
                // already carries one while DirectWorkflow.xml is processed.
                foreach (var eikInfo in filesInfo.EikInfos)
                {
                    eikInfo.Runner = GetEikRunner(eikInfo);
                }

                // Process DirectWorkflow.xml
                string path = filesInfo.DirectWorkflow.Path;
                // Loads the workflow definition from the path held in the installation info.
                InstallWorkflow directWorkflow = InstallWorkflow.Get(path);
                var dwController = ObjectProvider.GetInstance<IInstallWorflowController>();
                // The handlers are attached on every call, before Install, so they see the first
                // events of the run.
                dwController.StartProcessing += Controller_StartProcessing;
                dwController.EndProcessing += Controller_EndProcessing;
                dwController.StartProcessingTask += Controller_StartProcessingTask;
                dwController.EndProcessingTask += Controller_EndProcessingTask;
                // The controller's return code becomes this method's result, and Run checks it for
                // non-zero.
                return dwController.Install(directWorkflow);
            }
        }

        /// <summary>
        /// Handler of end procound task event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EndProcessingTaskEventArgs</param>
        private void Controller_EndProcessingTask(object sender, EndProcessingTaskEventArgs e)
        {
            var uiObject = ObjectProvider.GetInstance<IUIObject>();
            // if running failed -> show error message
            if (e.ReturnCode != 0)
            {
                // Only RunTask failures produce a message. A failing task of another kind is
                // reported only through the overall return code.
                var currentTask = e.Task as RunTask;
                if (currentTask != null)
                {
                    var path = ObjectProvider.GetInstance<IPath>();
                    // Only the file name, not its full path, is shown and logged.
                    var fileName = path.GetFileName(currentTask.Filename);
                    var messageManager = ObjectProvider.GetInstance<IMessagesManager>();
                    var errorMessage = messageManager.GetMessage("PROCESS_FILE_FAILED_PROGRESS_MSG", new[] { fileName });
                    uiObject.Error(errorMessage);
                    ObjectProvider.GetInstance<ILogger>().Error(errorMessage);
                }
            }
        }

        /// <summary>
        /// Handler of start procound task event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">StartProcessingTaskEventArgs</param>
        private void Controller_StartProcessingTask(object sender, StartProcessingTaskEventArgs e)
        {
            var uiObject = ObjectProvider.GetInstance<IUIObject>();
            var messageManager = ObjectProvider.GetInstance<IMessagesManager>();
            var path = ObjectProvider.GetInstance<IPath>();

            // Runs for every task, RunTask or not, so the sub-step bar advances through all
            // NumberOfTasks tasks.
            uiObject.SetProgressValueSubStep(e.CurrentTaskIndex, e.NumberOfTasks);
            var currentTask = e.Task as RunTask;
            if (currentTask != null)
            {
                // Example: a task whose Filename is a path ending in "setup.exe" shows the
                // progress message with "setup.exe".
                var message = messageManager.GetMessage("PROCESS_FILE_PROGRESS_MSG", new[] { path.GetFileName(currentTask.Filename) });
                uiObject.SetProgressText(message, true);
                ObjectProvider.GetInstance<ILogger>().Information(message);
            }
        }

        /// <summary>
        /// Handler of end procound event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EndProcessingEventArgs</param>
        private void Controller_EndProcessing(object sender, EndProcessingEventArgs e)
        {
            // 0 maps to the pass string; any other code maps to the fail string.
            var result = (e.ReturnCode == 0) ? SystemTestResult.PassString : SystemTestResult.FailString;
            ObjectProvider.GetInstance<ILogger>().Information("The ManageInstall process has been completed with result: " + result);
        }

        /// <summary>
        /// Handler of start procound event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">StartProcessingEventArgs</param>
        private void Controller_StartProcessing(object sender, StartProcessingEventArgs e)
        {
        }

        /// <summary>
        /// Get EikRunner for task
        /// </summary>
        /// <param name="eikInfo">EikInformation</param>
        /// <returns>EikRunner</returns>
        internal virtual EikRunner GetEikRunner(EikInformation eikInfo)
        {
            using (new BlocLog("ManageInstallFreshPackageTask.GetEikRunner"))
            {
                // Branch order decides ties. A "Product" package never reaches the prefix tests,
                // and a StringId starting with "DFO" is matched before "INSL".
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProduct()
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("DFO"))
                {
                    return new EikRunnerForDFOAddon()
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                {
                    return new EikRunnerForINSLAddon()
                    {
                        Information = eikInfo
                    };
                }

                // Fallback for add-ons whose StringId starts with neither "DFO" nor "INSL".
                return new EikRunnerForAddOn()
                {
                    Information = eikInfo
                };
            }
        }
    }
}
