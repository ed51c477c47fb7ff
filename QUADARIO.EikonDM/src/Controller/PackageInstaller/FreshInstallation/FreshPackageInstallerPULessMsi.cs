/*
 * Supplies the fresh-install task list for the "USER" install type without Msi. It derives from
 * FreshPackageInstallerPU, so it inherits the false IsPerMachine answer with its "PerUser
 * Installation." log line; it restates InstallType as "USER" and overrides UseMsi back to false.
 * Its task list is the "MACHINE" list of FreshPackageInstallerLessMsi with the PU file, PULessMsi
 * install and PU cleanup tasks swapped in. The Eikon data folder permission, DFO standalone
 * uninstall and update service tasks are left out.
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
    internal class FreshPackageInstallerPULessMsi : FreshPackageInstallerPU
    {
        /// <summary>
        /// The list holds twenty tasks. Unlike FreshPackageInstallerPU, it keeps the shortcut task,
        /// the install property task and SetInstallRootFolderPermissionTask, and it has no root xml
        /// creation step.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The log scope closes once the list is returned.
            using (BlocLog log = new BlocLog("FreshPackageInstallerPULessMsi.GetAllTask"))
            {
                // SetInstallRootFolderPermissionTask sits after the history append and before
                // product configuration, the same position it has in the "MACHINE" list.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                           {
                               new ManageExcelTargetForFreshInstallTask(),
                               //Installation by Direct Workflow
                               new DownloadDirectWorkflowTask(),
                               new OfficeRegKeyCheckTask(),
                               new PrerequisitesCheckTask(),
                               new KillDependentProcessesTask(),
                               new ManageDirectWorkflowTask(),
                               //Extract each eik package into network folder
                               new ExtractEikPackagesForFreshInstallationTask(),
                               new ManageSmallEikonDMExeTask(),
                               new ManageFilesForFreshPackageTaskPU(),
                               new ManageFilesShortcutsForFreshPackageTask(),
                               new ManageInstallPropertiesForFreshPackageTask(),
                               new CopyRootFilesTask(),
                               new ManageRelatedXmlFilesForFreshInstallationTask(),
                               new ManageInstallFreshPackageTaskPULessMsi(),
                               new ManageRelatedXmlFilesAfterInstallationTask(),
                               new AppendUpdateHistoryInformationTask(),
                               new SetInstallRootFolderPermissionTask(),
                               new ConfigureProductTask(),
                               new RunSwitchoverToolTask(),
                               new CleanUpAfterSuccessToInstallTaskPU()
                           };
            }
        }

        /// <summary>
        /// Returns the same value as the inherited FreshPackageInstallerPU override, so removing it
        /// would not change the result.
        /// </summary>
        protected override string InstallType()
        {
            return "USER";
        }

        /// <summary>
        /// Overrides the base class's true; without this override the class would report that Msi
        /// is used.
        /// </summary>
        protected override bool UseMsi()
        {
            return false;
        }
    }
}
