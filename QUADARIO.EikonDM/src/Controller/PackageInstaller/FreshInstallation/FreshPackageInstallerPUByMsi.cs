/*
 * Supplies the shortest fresh-install task list. The "USER" install type, the true UseMsi answer
 * and the false IsPerMachine answer with its log line are all inherited unchanged from
 * FreshPackageInstallerPU, and only GetAllTask is overridden. Compared with its base, the list has
 * no DownloadDirectWorkflowTask, no extraction step and no small exe step.
 * BuildPackageInstallationFromExtractFolderTask follows ManageDirectWorkflowTask instead, and it
 * is followed by the PUByMsi file task and later by ManageInstallFreshPackageTaskPUByMsi.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation
{
    /// <summary>
    ///     Coordinates steps that we need to do for installing at the first time
    /// </summary>
    internal class FreshPackageInstallerPUByMsi : FreshPackageInstallerPU
    {
        /// <summary>
        /// The list holds fifteen tasks and is built fresh per call. ManageDirectWorkflowTask is
        /// still listed here even though no download task precedes it.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The log scope closes once the list is returned.
            using (BlocLog log = new BlocLog("FreshPackageInstallerPUByMsi.GetAllTask"))
            {
                // From the first related xml task through CleanUpAfterSuccessToInstallTaskPU, the
                // tail matches FreshPackageInstallerPU except for the install task.
                // CreateEikonRootXmlForFreshInstallTask is absent.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                           {
                               new ManageExcelTargetForFreshInstallTask(),
                               new OfficeRegKeyCheckTask(),
                               new PrerequisitesCheckTask(),
                               new KillDependentProcessesTask(),
                               new ManageDirectWorkflowTask(),
                               new BuildPackageInstallationFromExtractFolderTask(),
                               new ManageFilesForFreshPackagePUByMsiTask(),
                               new CopyRootFilesTask(),
                               new ManageRelatedXmlFilesForFreshInstallationTask(),
                               new ManageInstallFreshPackageTaskPUByMsi(),
                               new ManageRelatedXmlFilesAfterInstallationTask(),
                               new AppendUpdateHistoryInformationTask(),
                               new ConfigureProductTask(),
                               new RunSwitchoverToolTask(),
                               new CleanUpAfterSuccessToInstallTaskPU()
                           };
            }
        }
    }
}
