/*
 * Defines the pending rollback installer, which derives directly from PendingPackageInstaller and
 * overrides only GetAllTask. Install type, MSI use and the other values that the sibling classes
 * override therefore come from the base class. Its 16-task list uses rollback versions of the
 * version condition check, the running-process check, root-file replacement and related XML
 * handling. It ends with CleanUpAfterSuccessToInstallTask rather than an upgrade cleanup.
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
using QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PendingRollbackInstallation
{
    /// <summary>
    /// Class which will rollback the product.
    /// </summary>
    internal class PendingRollbackInstaller : PendingPackageInstaller
    {
        /// <summary>
        /// Gets the package installer tasks for pending rollback installation process.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // Disposed after the list is constructed and before the method returns.
            using (BlocLog log = new BlocLog("PendingRollbackInstaller.GetAllTask"))
            {
                // Unlike the pending upgrade lists, this one has no Activate3XCleanupTask,
                // CopyConfigurationFilesForUpgradeTask,
                // ManageRelatedXmlFilesAfterInstallationTask,
                // UpdateInstallRootFolderPermissionTask or ConfigureProductTask. It reuses the
                // same UninstallPreviousPackageForUpgradeTask as PendingPackageInstallerLessMsi,
                // along with the unsuffixed ManageInstallForPendingAndRollbackTask and
                // MigrateWindowShortcutsTask.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                {
                    new InitPendingInstallationTask(),
                    new ManageVersionConditionForRollbackTask(),
                    new StartSwitchTimeTask(),
                    new CheckRunningProcessesForPendingRollbackTask(),
                    new ReplaceRootFilesForPendingRollbackTask(),
                    new ActivateProductRecoveryTask(),
                    new ManageRelatedXmlFilesForRollbackTask(),
                    new UninstallPreviousPackageForUpgradeTask(),
                    new ManageInstallForPendingAndRollbackTask(),
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateUpdateServiceTask(),
                    new MigrateWindowShortcutsTask(),
                    new RunSwitchoverToolTask(),
                    new StartProductForPendingTask(),
                    new StopSwitchTimeTask(),
                    new CleanUpAfterSuccessToInstallTask()
                };
            }
        }
    }
}
