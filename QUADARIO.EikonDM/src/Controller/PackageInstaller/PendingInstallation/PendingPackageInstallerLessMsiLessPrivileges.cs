/*
 * Reduced-privilege variant of the machine-wide non-MSI pending installer. Because it derives from
 * PendingPackageInstallerLessMsi, InstallType stays "MACHINE", UseMsi stays false and
 * IsPendingInstaller stays true, and only GetAllTask is replaced. The new list keeps the parent's
 * 21 entries in the same order and swaps just two of them, the uninstall of the previous package
 * and the install step, for their LessPrivileges versions.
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
    /// Pending Package Installer which install the product LessMsiLessPrivileges
    /// </summary>
    internal class PendingPackageInstallerLessMsiLessPrivileges : PendingPackageInstallerLessMsi
    {
        /// <summary>
        /// Gets the package installer tasks for pplication installation process.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The scope carries this class's own name rather than the parent's; as in the parent,
            // it is disposed once the list has been built and before the result is returned.
            using (BlocLog log = new BlocLog("PendingPackageInstallerLessMsiLessPrivileges.GetAllTask"))
            {
                // Positions ten and eleven hold
                // UninstallPreviousPackageForUpgradeTaskLessPrivileges and
                // ManageInstallForPendingAndRollbackTaskLessMsiLessPrivileges; every other entry
                // matches the parent, including UpdateUpdateServiceTask and
                // MigrateWindowShortcutsTaskLessMsi. This override does not call base.GetAllTask,
                // so a change to a shared step has to be made in both lists.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                {
                    new InitPendingInstallationTask(),
                    new ManageVersionConditionTask(),
                    new StartSwitchTimeTask(),
                    new CheckRunningProcessesForPendingTask(),
                    new ReplaceRootFilesForPendingTask(),
                    new ActivateProductRecoveryTask(),
                    new Activate3XCleanupTask(),
                    new CopyConfigurationFilesForUpgradeTask(),
                    new ManageRelatedXmlFilesForUpgradeTask(),
                    new UninstallPreviousPackageForUpgradeTaskLessPrivileges(),
                    new ManageInstallForPendingAndRollbackTaskLessMsiLessPrivileges(),
                    new ManageRelatedXmlFilesAfterInstallationTask(),
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateUpdateServiceTask(),
                    new UpdateInstallRootFolderPermissionTask(),
                    new ConfigureProductTask(),
                    new MigrateWindowShortcutsTaskLessMsi(),
                    new RunSwitchoverToolTask(),
                    new StartProductForPendingTask(),
                    new StopSwitchTimeTask(),
                    new CleanUpAfterSuccessToUpgrade4XTask()
                };
            }
        }
    }
}
