/*
 * Supplies the per-user, MSI-based pending installer. GetAllTask returns 19 tasks, several of them
 * PU versions, and the overrides report "USER" for InstallType, true for UseMsi and false for
 * IsPerMachine. PendingPackageInstallerPULessMsi derives from this class, inherits IsPerMachine
 * and replaces both the task list and UseMsi. IsPendingInstaller is not overridden here, so its
 * value comes from PendingPackageInstaller.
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
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation
{
    /// <summary>
    /// Pending Package Installer which install the product per user
    /// </summary>
    internal class PendingPackageInstallerPU : PendingPackageInstaller
    {
        /// <summary>
        /// Gets the package installer tasks for pplication installation process.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // Disposed after the list is constructed, so every task constructor runs inside this
            // scope.
            using (BlocLog log = new BlocLog("PendingPackageInstallerPU.GetAllTask"))
            {
                // Compared with the machine-wide LessMsi list, this list uses PU versions of the
                // process check, root-file replacement, uninstall, install and final cleanup. It
                // leaves out UpdateUpdateServiceTask and RunSwitchoverToolTask and uses the plain
                // MigrateWindowShortcutsTask. The remaining entries keep the same relative order.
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
                    new ManageInstallForPendingAndRollbackTaskPU(),
                    new ManageRelatedXmlFilesAfterInstallationTask(),
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateInstallRootFolderPermissionTask(),
                    new ConfigureProductTask(),
                    new MigrateWindowShortcutsTask(),
                    new StartProductForPendingTask(),
                    new StopSwitchTimeTask(),
                    new CleanUpAfterSuccessToUpgrade4XTaskPU()
                };
            }
        }

        /// <summary>
        /// Returns true if it is a per machine installation.
        /// </summary>
        /// <returns>True/False</returns>
        protected override bool IsPerMachine()
        {
            // Writes an information line through the ILogger fetched from ObjectProvider on every
            // call, before the per-user result is returned.
            ObjectProvider.GetInstance<ILogger>().Information("PerUser Installation.");
            // False marks the per-user layout; PendingPackageInstallerPULessMsi inherits this
            // override, log line included.
            return false;
        }

        /// <summary>
        /// Returns the type of the installation
        /// </summary>
        /// <returns>MACHINE/USER</returns>
        protected override string InstallType()
        {
            // Fixed "USER" value, consistent with IsPerMachine returning false.
            return "USER";
        }

        /// <summary>
        /// Returns the UseMsi value
        /// </summary>
        /// <returns>True/False</returns>
        protected override bool UseMsi()
        {
            // The only UseMsi override in these classes that returns true;
            // PendingPackageInstallerPULessMsi overrides it back to false.
            return true;
        }
    }
}
