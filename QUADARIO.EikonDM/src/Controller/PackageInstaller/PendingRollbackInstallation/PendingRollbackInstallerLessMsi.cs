/*
 * Supplies the ordered task lists for four pending-rollback installers, each deriving from a
 * matching pending installer and overriding only GetAllTask. Each list starts by initialising the
 * pending installation and checking version conditions for rollback, and places
 * StartSwitchTimeTask and StopSwitchTimeTask around the main work. Between them it checks running
 * processes, replaces root files, activates recovery, handles related XML files, uninstalls the
 * previous package, installs, records update history, migrates shortcuts and starts the product,
 * and each list ends with a post-success cleanup. The classes differ only in which variants of
 * those steps they pick, so the list is all that each class adds.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PendingRollbackInstallation
{
    /// <summary>
    /// 	pending rollback installation
    /// </summary>
    internal class PendingRollbackInstallerLessMsi : PendingInstallation.PendingPackageInstallerLessMsi
    {
        /// <summary>
        /// 	get all task
        /// </summary>
        /// <returns>
        /// 	task list
        /// </returns>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The using block covers only the construction of the task objects; the log scope is
            // disposed as soon as the list is returned.
            using (BlocLog oLog = new BlocLog("PendingRollbackInstallerLessMsi.GetAllTask"))
            {
                // Sixteen tasks, built fresh on every call, so no task instance is shared between
                // calls. Root files and related XML files come before the uninstall of the
                // previous package and the rollback install. StartSwitchTimeTask sits before the
                // running-process check, and StopSwitchTimeTask comes after
                // StartProductForPendingTask, just before cleanup.
                List<PackageInstallerTask.PackageInstallerTask> lst = new List<PackageInstallerTask.PackageInstallerTask>()
                    {
                        new InitPendingInstallationTask(),
                        new PackageInstallerTask.ManageVersionCondition.ManageVersionConditionForRollbackTask(),
                        new StartSwitchTimeTask(),
                        new PackageInstallerTask.CheckRunningProcess.CheckRunningProcessesForPendingRollbackTask(),
                        new PackageInstallerTask.ManageRootFiles.ReplaceRootFilesForPendingRollbackTask(),
                        new ActivateProductRecoveryTask(),
                        new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesForRollbackTask(),
                        new UninstallPreviousPackageForUpgradeTask(),
                        new PackageInstallerTask.ManageInstall.ManageInstallForPendingAndRollbackTaskLessMsi(),
                        new AppendUpdateHistoryInformationTask(),
                        new UpdateUpdateServiceTask(),
                        new MigrateWindowShortcutsTaskLessMsi(),
                        new RunSwitchoverToolTask(),
                        new StartProductForPendingTask(),
                        new StopSwitchTimeTask(),
                        new CleanUpAfterSuccessToInstallTask()
                    };
                // A new list is returned on each call, so a caller that changes it does not affect
                // later calls.
                return lst;
            }
        }
    }

    /// <summary>
    /// <c>PendingRollbackInstallerLessMsi</c> Run by privilege process.
    /// </summary>
    internal class PendingRollbackInstallerLessMsiLessPrivileges : PendingRollbackInstallerLessMsi
    {
        /// <summary>
        /// Gets the all task.
        /// </summary>
        /// <returns>task list.</returns>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The list is rebuilt in full rather than derived from base.GetAllTask(), so edits to
            // the parent's list are not picked up here.
            using (BlocLog oLog = new BlocLog("PendingRollbackInstallerLessMsiLessPrivileges.GetAllTask"))
            {
                // Only the uninstall and install steps differ from the parent list, using their
                // LessPrivileges variants; every other position holds the same task type in the
                // same order.
                List<PackageInstallerTask.PackageInstallerTask> lst = new List<PackageInstallerTask.PackageInstallerTask>()
                    {
                        new InitPendingInstallationTask(),
                        new PackageInstallerTask.ManageVersionCondition.ManageVersionConditionForRollbackTask(),
                        new StartSwitchTimeTask(),
                        new PackageInstallerTask.CheckRunningProcess.CheckRunningProcessesForPendingRollbackTask(),
                        new PackageInstallerTask.ManageRootFiles.ReplaceRootFilesForPendingRollbackTask(),
                        new ActivateProductRecoveryTask(),
                        new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesForRollbackTask(),
                        new UninstallPreviousPackageForUpgradeTaskLessPrivileges(),
                        new PackageInstallerTask.ManageInstall.ManageInstallForPendingAndRollbackTaskLessMsiLessPrivileges(),
                        new AppendUpdateHistoryInformationTask(),
                        new UpdateUpdateServiceTask(),
                        new MigrateWindowShortcutsTaskLessMsi(),
                        new RunSwitchoverToolTask(),
                        new StartProductForPendingTask(),
                        new StopSwitchTimeTask(),
                        new CleanUpAfterSuccessToInstallTask()
                    };
                // The list is fresh per call, as in the parent class.
                return lst;
            }
        }
    }

    /// <summary>
    /// 	pending rollback installation
    /// </summary>
    internal class PendingRollbackInstallerPU : PendingInstallation.PendingPackageInstallerPU
    {
        /// <summary>
        /// 	get all task
        /// </summary>
        /// <returns>
        /// 	task list
        /// </returns>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // Derives from PendingPackageInstallerPU, so this class sits outside the LessMsi chain
            // above and shares nothing with it but the task types it names.
            using (BlocLog oLog = new BlocLog("PendingRollbackInstallerPU.GetAllTask"))
            {
                // Fourteen tasks. The process check, root-file replacement, uninstall, install and
                // cleanup steps use their PU variants. UpdateUpdateServiceTask and
                // RunSwitchoverToolTask are absent, and shortcut migration uses
                // MigrateWindowShortcutsTask rather than the LessMsi variant.
                List<PackageInstallerTask.PackageInstallerTask> lst = new List<PackageInstallerTask.PackageInstallerTask>()
                    {
                        new InitPendingInstallationTask(),
                        new PackageInstallerTask.ManageVersionCondition.ManageVersionConditionForRollbackTask(),
                        new StartSwitchTimeTask(),
                        new PackageInstallerTask.CheckRunningProcess.CheckRunningProcessesForPendingRollbackTaskPU(),
                        new PackageInstallerTask.ManageRootFiles.ReplaceRootFilesForPendingRollbackTaskPU(),
                        new ActivateProductRecoveryTask(),
                        new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesForRollbackTask(),
                        new UninstallPreviousPackageForUpgradeTaskPU(),
                        new PackageInstallerTask.ManageInstall.ManageInstallForPendingAndRollbackTaskPU(),
                        new AppendUpdateHistoryInformationTask(),
                        new MigrateWindowShortcutsTask(),
                        new StartProductForPendingTask(),
                        new StopSwitchTimeTask(),
                        new CleanUpAfterSuccessToInstallTaskPU()
                    };
                // A new list is built on every call.
                return lst;
            }
        }
    }

    /// <summary>
    /// 	pending rollback installation
    /// </summary>
    internal class PendingRollbackInstallerPULessMsi : PendingInstallation.PendingPackageInstallerPULessMsi
    {
        /// <summary>
        /// 	get all task
        /// </summary>
        /// <returns>
        /// 	task list
        /// </returns>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (BlocLog oLog = new BlocLog("PendingPackageInstallerPULessMsi.GetAllTask"))
            {
                // Fifteen tasks. The process check, root files, uninstall and cleanup steps are
                // the same PU variants as in PendingRollbackInstallerPU, but the install step is
                // the PULessMsi variant and shortcut migration is the LessMsi variant.
                // RunSwitchoverToolTask is included again, while UpdateUpdateServiceTask is still
                // left out.
                List<PackageInstallerTask.PackageInstallerTask> lst = new List<PackageInstallerTask.PackageInstallerTask>()
                    {
                        new InitPendingInstallationTask(),
                        new PackageInstallerTask.ManageVersionCondition.ManageVersionConditionForRollbackTask(),
                        new StartSwitchTimeTask(),
                        new PackageInstallerTask.CheckRunningProcess.CheckRunningProcessesForPendingRollbackTaskPU(),
                        new PackageInstallerTask.ManageRootFiles.ReplaceRootFilesForPendingRollbackTaskPU(),
                        new ActivateProductRecoveryTask(),
                        new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesForRollbackTask(),
                        new UninstallPreviousPackageForUpgradeTaskPU(),
                        new PackageInstallerTask.ManageInstall.ManageInstallForPendingAndRollbackTaskPULessMsi(),
                        new AppendUpdateHistoryInformationTask(),
                        new MigrateWindowShortcutsTaskLessMsi(),
                        new RunSwitchoverToolTask(),
                        new StartProductForPendingTask(),
                        new StopSwitchTimeTask(),
                        new CleanUpAfterSuccessToInstallTaskPU()
                    };
                // As with the other classes, each call returns its own list.
                return lst;
            }
        }
    }
}
