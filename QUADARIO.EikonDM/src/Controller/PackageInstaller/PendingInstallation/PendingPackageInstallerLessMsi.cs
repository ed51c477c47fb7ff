/*
 * Supplies the machine-wide, non-MSI pending installer. GetAllTask builds a new ordered list of 21
 * task objects on every call, so no task instance is shared between calls. Three small overrides
 * fix the values this class reports: "MACHINE" for InstallType, false for UseMsi and true for
 * IsPendingInstaller. PendingPackageInstallerLessMsiLessPrivileges derives from this class, keeps
 * those three values and replaces only the task list.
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
    /// Pending Package Installer which install the product LessMsi
    /// </summary>
    internal class PendingPackageInstallerLessMsi : PendingPackageInstaller
    {
        /// <summary>
        /// Gets the package installer tasks for pplication installation process.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The using block disposes the BlocLog after the whole list expression has been
            // evaluated and before the value reaches the caller, so every task constructor runs
            // inside this scope.
            using (BlocLog log = new BlocLog("PendingPackageInstallerLessMsi.GetAllTask"))
            {
                // The list keeps insertion order, so each entry's position fixes where it stands
                // relative to the others. The version condition task comes before the
                // running-process check and root-file replacement, the previous package is
                // uninstalled before ManageInstallForPendingAndRollbackTaskLessMsi, and
                // StartSwitchTimeTask and StopSwitchTimeTask sit third and second to last.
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
                    new UninstallPreviousPackageForUpgradeTask(),
                    new ManageInstallForPendingAndRollbackTaskLessMsi(),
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

        /// <summary>
        /// Returns the type of the installation
        /// </summary>
        /// <returns>MACHINE/USER</returns>
        protected override string InstallType()
        {
            // Fixed string value; the per-user classes return "USER" instead, and the
            // reduced-privilege subclass keeps "MACHINE" because it does not override this method.
            return "MACHINE";
        }

        /// <summary>
        /// Returns the UseMsi value
        /// </summary>
        /// <returns>True/False</returns>
        protected override bool UseMsi()
        {
            // False, in line with the LessMsi install and shortcut tasks chosen in GetAllTask;
            // PendingPackageInstallerPU, the MSI-based per-user variant, returns true.
            return false;
        }

        /// <summary>
        /// Returns that it is Pending Installer
        /// </summary>
        /// <returns>True</returns>
        protected override bool IsPendingInstaller()
        {
            // Constant true, inherited unchanged by PendingPackageInstallerLessMsiLessPrivileges.
            return true;
        }
    }
}
