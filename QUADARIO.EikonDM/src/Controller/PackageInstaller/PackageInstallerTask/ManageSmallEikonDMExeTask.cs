/*
 * Runs the customized Core package as a nested install when the package list contains exactly one
 * such entry. The workflow is loaded from the DirectWorkflow path, and the matching EikInformation
 * is given an EikRunnerForSmallEikonDM. The install workflow controller then executes the
 * workflow, and its result becomes this task's return value. All four controller event handlers
 * are subscribed but empty.
 */
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

// NOTE Run the small EikonDM.exe customized installation package.

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class ManageSmallEikonDMExeTask : PackageInstallerTask
    {
        #region implements IInstallTask

        internal override int Run()
        {
            using (new BlocLog("ManageSmallEikonDMExeTask.Run"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> smallEikonDMExeList = installationInfo.EikInfos.Where(item => item.IsSmallEikonDM()).ToList();
                var logger = ObjectProvider.GetInstance<ILogger>();

                // Zero matches and several matches are both treated as nothing to run and return
                // success.
                if (smallEikonDMExeList.Count != 1)
                {
                    logger.Information("There is no customized Core package.");
                    return 0;
                }

                logger.Information("Run the customized Core package.");

                string smallEikonWorkflowPath = installationInfo.DirectWorkflow.Path;
                // The workflow comes from the DirectWorkflow path, not from the matched entry.
                var workflow = InstallWorkflow.Get(smallEikonWorkflowPath);
                var installController = ObjectProvider.GetInstance<IInstallWorflowController>();
                installController.StartProcessing += Controller_StartProcessing;
                installController.EndProcessing += Controller_EndProcessing;
                installController.StartProcessingTask += Controller_StartProcessingTask;
                installController.EndProcessingTask += Controller_EndProcessingTask;

                EikInformation eik = smallEikonDMExeList[0];
                // The runner is set on the EikInformation held in the installation info before
                // Install is called.
                eik.Runner = new EikRunnerForSmallEikonDM { Information = eik };

                return installController.Install(workflow);
            }
        }

        #endregion

        #region Controller Event Handlers

        private void Controller_EndProcessingTask(object sender, EndProcessingTaskEventArgs e)
        {
        }

        private void Controller_StartProcessingTask(object sender, StartProcessingTaskEventArgs e)
        {
        }

        private void Controller_EndProcessing(object sender, EndProcessingEventArgs e)
        {
        }

        private void Controller_StartProcessing(object sender, StartProcessingEventArgs e)
        {
        }

        #endregion
    }
}
