/*
 * Builds the ordered task list for a rollback that runs without MSI and with reduced privileges;
 * everything else comes from RollbackInstallerLessMsi. Compared with the per-user lists in
 * RollbackInstallerPU.cs, this list adds a less-privilege validation of the package right after
 * initialisation and adds an update-service step after the history entry. It also uses the
 * LessPrivileges variants for uninstalling the previous package and for the install step.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Rerun;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation
{
    class RollbackInstallerLessMsiLessPrivileges : RollbackInstallerLessMsi
    {
        /// <summary>
        /// A new list of new task instances is built on every call, so no task object is shared
        /// between calls; the BlocLog scope covers only the list construction.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (new BlocLog("RollbackInstallerLessMsiLessPrivileges.GetAllTask"))
            {
                // The order brackets the work: the switch-time timer starts before the
                // running-process check and stops after the switchover tool, and cleanup after
                // success is the last entry.
                return new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new RerunTaskLessMsi(),
                    new InitRollbackInstallationTask(),
                    new ValidateToBeInstalledPackageForLessPrivilege(),
                    new ManageVersionConditionForRollbackTask(),
                    new StartSwitchTimeTask(),
                    new CheckRunningProcessesForRollbackTask(),
                    new ReplaceRootFilesForRollbackTask(),
                    new ActivateProductRecoveryTask(),
                    new ManageRelatedXmlFilesForRollbackTask(),
                    new UninstallPreviousPackageForUpgradeTaskLessPrivileges(),
                    new ManageInstallForPendingAndRollbackTaskLessMsiLessPrivileges(),
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateUpdateServiceTask(),
                    new MigrateWindowShortcutsTaskLessMsi(),
                    new RunSwitchoverToolTask(),
                    new StopSwitchTimeTask(),
                    new CleanUpAfterSuccessToInstallTask()
                };
            }
        }
    }
}
