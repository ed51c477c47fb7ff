/*
 * Per-user, non-MSI pending installer built on PendingPackageInstallerPU. It inherits
 * IsPerMachine, which logs and returns false, keeps InstallType at "USER" and sets UseMsi to
 * false. GetAllTask does not call the parent's version; it rebuilds a 20-entry list that adds
 * RunSwitchoverToolTask back and picks the LessMsi install and shortcut tasks.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation
{
    /// <summary>
    /// Pending Package Installer which install the PU installtype product LessMsi
    /// </summary>
    internal class PendingPackageInstallerPULessMsi : PendingPackageInstallerPU
    {
        /// <summary>
        /// Gets the package installer tasks for pplication installation process.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The BlocLog scope bears this class's own name and closes once the list is built,
            // before the result is handed back.
            using (BlocLog log = new BlocLog("PendingPackageInstallerPULessMsi.GetAllTask"))
            {
                // Differs from the PU list in three places.
                // ManageInstallForPendingAndRollbackTaskPULessMsi replaces the PU install task,
                // MigrateWindowShortcutsTaskLessMsi replaces the plain shortcut task, and
                // RunSwitchoverToolTask follows it, ahead of StartProductForPendingTask.
                // UpdateUpdateServiceTask stays absent, as in the parent.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                {
                    new InitPendingInstallationTask(),
                    new ManageVersionConditionTask(),
                    new StartSwitchTimeTask(),
                    new CheckRunningProcessesForPendingTaskPU(),
                    new ReplaceRootFilesForPendingTaskPU(),
                    new ActivateProductRecoveryTask(),
                    new Activate3XCleanupTask(),
                    new CopyConfigurationFilesForUpgradeTask(),
                    new ManageRelatedXmlFilesForUpgradeTask(),
                    new UninstallPreviousPackageForUpgradeTaskPU(),
                    new ManageInstallForPendingAndRollbackTaskPULessMsi(),
                    new ManageRelatedXmlFilesAfterInstallationTask(),
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateInstallRootFolderPermissionTask(),
                    new ConfigureProductTask(),
                    new MigrateWindowShortcutsTaskLessMsi(),
                    new RunSwitchoverToolTask(),
                    new StartProductForPendingTask(),
                    new StopSwitchTimeTask(),
                    new CleanUpAfterSuccessToUpgrade4XTaskPU()
                };
            }
        }

        /// <summary>
        /// Returns the type of the installation
        /// </summary>
        /// <returns>MACHINE/USER</returns>
        protected override string InstallType()
        {
            // Returns the same "USER" value as PendingPackageInstallerPU, so this subclass leaves
            // the per-user install type unchanged.
            return "USER";
        }

        /// <summary>
        /// Returns the UseMsi value
        /// </summary>
        /// <returns>True/False</returns>
        protected override bool UseMsi()
        {
            // False replaces the parent's true, in line with the LessMsi install and shortcut
            // tasks listed in GetAllTask.
            return false;
        }
    }
}
