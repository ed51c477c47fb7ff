/*
 * Runs the fresh installation through an install workflow controller. Each package entry first
 * gets a runner picked by the virtual GetEikRunner, and the direct workflow file is loaded and
 * handed to the controller. Four event handlers turn the controller's events into one installer
 * step with a nested sub-step bar, progress text and log lines. Add-in registry values are written
 * to the trace log before and after the install. A non-zero controller result ends in
 * InstallationException, and subclasses change only the choice of runner.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    #region The using directives that contain some type we use.

    using System;
    using EikRunner;
    using QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Data.Xml;
    using QUADARIO.EikonDM.EikonDMException;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.Reg;
    using QUADARIO.EikonDM.UI;
    #endregion

    /// <summary>
    ///     This class executes the logic to manament package installation for fresh installation
    /// </summary>
    internal class ManageInstallFreshPackageTask : PackageInstallerTask
    {
        #region Public Methods

        /// <summary>
        ///     The method executes the logic for fresh package installation.
        /// </summary>
        /// <returns>The return code of the installation operation.</returns>
        internal override int Run()
        {
            using (var bloc = new BlocLog("ManageInstallFreshPackageTask.Run"))
            {
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var logger = ObjectProvider.GetInstance<ILogger>();
                logger.Trace("Collect Eikon Office Add-In registry keys before installation");
                // This is logged before any runner is set, so the trace holds the registry state
                // from before the install.
                this.WriteOfficeAddInRegistryKeysToLogFile();

                // Each entry's Runner is set before the workflow starts. Because GetEikRunner is
                // virtual, the subclass in use decides the runner type for every entry.
                foreach (var eikInfo in packageInstallationInfo.EikInfos)
                {
                    eikInfo.Runner = this.GetEikRunner(eikInfo);
                }

                // prepare implementation for Direct Workflow.
                var directWorkFlowPath = packageInstallationInfo.PathToDirectWorkflow;
                // The direct workflow is loaded from the path held in the installation info, and
                // it is the workflow the controller runs.
                var directWorkFlow = InstallWorkflow.Get(directWorkFlowPath);
                var controller = ObjectProvider.GetInstance<IInstallWorflowController>();

                // The handlers are attached before Install so that the start, end and per-task
                // events of this run reach the UI. StartProcessing raises the progress level and
                // EndProcessing lowers it again.
                controller.StartProcessing += this.Controller_StartProcessing;
                controller.EndProcessing += this.Controller_EndProcessing;
                controller.StartProcessingTask += this.Controller_StartProcessingTask;
                controller.EndProcessingTask += this.Controller_EndProcessingTask;

                var result = controller.Install(directWorkFlow);

                logger.Trace("Collect Eikon Office Add-In registry keys after installation");
                // The second snapshot is taken before the result is checked, so it is logged even
                // when the install failed.
                this.WriteOfficeAddInRegistryKeysToLogFile();

                // The controller reports failure as a return code, which is turned into an
                // exception here, so Run itself returns only 0.
                if (result != 0)
                {
                    throw new InstallationException("Error in processing DirectWorkflow.xml.");
                }

                return 0;
            }
        }

        /// <summary>
        /// Writes the office add in registry keys to log file.
        /// </summary>
        protected void WriteOfficeAddInRegistryKeysToLogFile()
        {
            using (var bloc = new BlocLog("ManageInstallFreshPackageTask.WriteOfficeAddInRegistryKeysToLogFile"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                // All the reads sit inside one try, so any failure here is only traced and never
                // stops the install. For example, an empty core list makes the [0] index throw,
                // and that too is only traced.
                try
                {
                    var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    // The registry view flag follows the core's Excel target: only the exact
                    // string "x64" passes true, and any other value passes false.
                    var is64Bit = packageInstallationInfo.EikInfos.GetCoreList()[0].InstallWorkflow.ExcelTarget == "x64"; // x64            
                    var registryTool = ObjectProvider.GetInstance<IRegistryTool>();

                    // HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{7cd13945-5a9b-4a9d-a43e-20d288a78dea}\InprocServer32 [CLASS_ID = 7cd13945-5a9b-4a9d-a43e-20d288a78dea]                
                    if (registryTool.ReadValue("HKEY_CURRENT_USER\\SOFTWARE\\Classes\\CLSID\\{7cd13945-5a9b-4a9d-a43e-20d288a78dea}\\InprocServer32", "", out var officeAddinPowerlinkCOMaddIn2013CLSIDInprocServer32, is64Bit))
                    {
                        logger.Trace("Value of \"{0}\" key is \"{1}\"", "HKEY_CURRENT_USER\\SOFTWARE\\Classes\\CLSID\\{7cd13945-5a9b-4a9d-a43e-20d288a78dea}\\InprocServer32", officeAddinPowerlinkCOMaddIn2013CLSIDInprocServer32);
                    }
                    else
                    {
                        // Both outcomes are only traced, so a missing key is not treated as an
                        // error.
                        logger.Trace("Could not read value of \"{0}\" key", "HKEY_CURRENT_USER\\SOFTWARE\\Classes\\CLSID\\{7cd13945-5a9b-4a9d-a43e-20d288a78dea}\\InprocServer32");
                    }

                    // HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Excel\Addins\PowerlinkCOMAddIn.COMAddIn\ [LoadBehavior]
                    // HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\PowerPoint\Addins\PowerlinkCOMAddIn.COMAddIn\ [LoadBehavior]
                    // HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Word\Addins\PowerlinkCOMAddIn.COMAddIn\ [LoadBehavior]
                    var registryKeysToCheck = new string[] {
                        "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Office\\Excel\\Addins\\PowerlinkCOMAddIn.COMAddIn",
                        "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Office\\PowerPoint\\Addins\\PowerlinkCOMAddIn.COMAddIn",
                        "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Office\\Word\\Addins\\PowerlinkCOMAddIn.COMAddIn",
                        }; 

                    // Each of the three add-in keys is checked for its LoadBehavior value, and the
                    // outcome is traced whether or not the value can be read.
                    foreach (var registryKeyToCheck in registryKeysToCheck)
                    {
                        if (registryTool.ReadValue(registryKeyToCheck, "LoadBehavior", out var registryValueToRead, is64Bit))
                        {
                            logger.Trace("LoadBehavior of \"{0}\" key is \"{1}\"", registryKeyToCheck, registryValueToRead);
                        }
                        else
                        {
                            logger.Trace("Could not read value of \"{0}\" key", registryKeyToCheck);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is traced, so a failure here leaves no stack
                    // trace in the log.
                    logger.Trace("Unexpected result : {0}", ex.Message);
                }
            }
        }

        #endregion

        #region Event Handling Methods

        /// <summary>
        ///     Occurs when end processing task event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void Controller_EndProcessingTask(object sender, EndProcessingTaskEventArgs e)
        {
            // Set error message.
            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();

            // Only failed tasks that are RunTask instances get an error message; any successful
            // task, and a failed task of another type, produce nothing here.
            if (e.ReturnCode != 0)
            {
                var runTask = e.Task as RunTask;
                if (runTask != null)
                {
                    // The message names just the task's file name, and it goes both to the UI
                    // error display and to the error log.
                    var fileName = ObjectProvider.GetInstance<IPath>().GetFileName(runTask.Filename);
                    var messageManager = ObjectProvider.GetInstance<IMessagesManager>();
                    var msg = messageManager.GetMessage("PROCESS_FILE_FAILED_PROGRESS_MSG", fileName);

                    uiObject.Error(msg);
                    ObjectProvider.GetInstance<ILogger>().Error(msg);
                }
            }
        }

        /// <summary>
        ///     Occurs when start processing task event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void Controller_StartProcessingTask(object sender, StartProcessingTaskEventArgs e)
        {
            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
            var messageManager = ObjectProvider.GetInstance<IMessagesManager>();
            var ph = ObjectProvider.GetInstance<IPath>();

            // The sub-step bar follows the controller's own counting; for example, task index 2 of
            // 4 tasks sets sub-step 2 of 4.
            uiObject.SetProgressValueSubStep(e.CurrentTaskIndex, e.NumberOfTasks);

            var runTask = e.Task as RunTask;
            if (runTask != null)
            {
                // Progress text is set only for RunTask tasks; other task types advance the bar
                // without changing the text.
                var msg = messageManager.GetMessage("PROCESS_FILE_PROGRESS_MSG", ph.GetFileName(runTask.Filename));
                uiObject.SetProgressText(msg, true);
                ObjectProvider.GetInstance<ILogger>().Information(msg);
            }
        }

        /// <summary>
        ///     Controllers the end processing.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void Controller_EndProcessing(object sender, EndProcessingEventArgs e)
        {
            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
            // Lowers the progress level raised in Controller_StartProcessing, which closes the
            // nested bar.
            uiObject.DecreaseProgressLevel();
            // A return code of 0 logs the pass string, and any other code logs the fail string.
            var rsult = e.ReturnCode == 0 ? SystemTestResult.PassString : SystemTestResult.FailString;
            ObjectProvider.GetInstance<ILogger>()
                .Information("The ManageInstall process has been completed with result: " + rsult);
        }

        /// <summary>
        ///     Occurs when start processing workflow event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void Controller_StartProcessing(object sender, StartProcessingEventArgs e)
        {
            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
            IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            var messageManager = ObjectProvider.GetInstance<IMessagesManager>();

            // The pre-increment advances the shared CurrentStep, so the whole workflow counts as a
            // single installer step.
            uiObject.StartProcessing(++packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep);

            uiObject.SetProgressText(messageManager.GetMessage("PROCESS_PROGRESS_MSG"), true);
            uiObject.IncreaseProgressLevel();
        }

        #endregion

        /// <summary>
        /// Picks the runner by checking in order: package type "Product" first, then a string id
        /// starting with "DFO", then one starting with "INSL", and otherwise the generic add-on
        /// runner. A Product entry whose string id starts with "DFO" still gets the product runner,
        /// and each new runner holds the entry as Information.
        /// </summary>
        internal virtual EikRunner GetEikRunner(EikInformation eikInfo)
        {
            if (eikInfo.InstallWorkflow.PackageType == "Product")
            {
                return new EikRunnerForFreshProduct
                {
                    Information = eikInfo
                };
            }
            else if(eikInfo.InstallWorkflow.StringId.StartsWith("DFO"))
            {
                return new EikRunnerForDFOAddon
                {
                    Information = eikInfo
                };
            }
            else if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
            {
                return new EikRunnerForINSLAddon
                {
                    Information = eikInfo
                };
            }
            else
            {
                return new EikRunnerForAddOnFreshInstallation
                {
                    Information = eikInfo
                };
            }
        }
    }
}
