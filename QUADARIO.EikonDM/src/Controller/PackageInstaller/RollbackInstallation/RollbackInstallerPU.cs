/*
 * Supplies two per-user rollback installers: RollbackInstallerPU runs an MSI-based rollback with
 * PU task variants, and RollbackInstallerPULessMsi inherits from it to run the same rollback
 * without MSI. Each class sets its behaviour through overrides: the ordered task list, whether the
 * install is per machine, the install type string and whether MSI is used. The LessMsi subclass
 * keeps the parent's IsPerMachine answer. It changes only the install step, the shortcut migration
 * and the UseMsi result.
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
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation
{
    class RollbackInstallerPU : RollbackInstaller
    {
        /// <summary>
        /// A fresh list is built on every call. Unlike the less-privilege rollback, it has no
        /// less-privilege package validation and no update-service task. The running-process check,
        /// root-file replacement, uninstall, install and cleanup steps use their PU variants.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (new BlocLog("RollbackInstallerPU.GetAllTask"))
            {
                return new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new RerunTaskPU(),
                    new InitRollbackInstallationTask(),
                    new ManageVersionConditionForRollbackTask(),
                    new StartSwitchTimeTask(),
                    new CheckRunningProcessesForRollbackTaskPU(),
                    new ReplaceRootFilesForRollbackTaskPU(),
                    new ActivateProductRecoveryTask(),
                    new ManageRelatedXmlFilesForRollbackTask(),
                    new UninstallPreviousPackageForUpgradeTaskPU(),
                    new ManageInstallForPendingAndRollbackTaskPU(),
                    new AppendUpdateHistoryInformationTask(),
                    new MigrateWindowShortcutsTask(),
                    new RunSwitchoverToolTask(),
                    new StopSwitchTimeTask(),
                    new CleanUpAfterSuccessToInstallTaskPU()
                };
            }
        }
        
        /// <summary>
        /// Logs the per-user choice every time it is asked and reports false;
        /// RollbackInstallerPULessMsi does not override this, so it also counts as per user.
        /// </summary>
        protected override bool IsPerMachine()
        {
            ObjectProvider.GetInstance<ILogger>().Information("PerUser Installation.");
            return false;
        }

        /// <summary>
        /// Returns the same string as the LessMsi subclass, so both variants report the USER
        /// install type.
        /// </summary>
        protected override string InstallType()
        {
            return "USER"; 
        }

        /// <summary>
        /// True here; RollbackInstallerPULessMsi overrides it to return false.
        /// </summary>
        protected override bool UseMsi()
        {
            return true;
        }
    }

    class RollbackInstallerPULessMsi : RollbackInstallerPU
    {
        /// <summary>
        /// Same sequence as the parent list except for two entries: the install step becomes
        /// ManageInstallForPendingAndRollbackTaskPULessMsi and shortcut migration becomes
        /// MigrateWindowShortcutsTaskLessMsi.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (new BlocLog("RollbackInstallerPULessMsi.GetAllTask"))
            {
                return new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new RerunTaskPU(),
                    new InitRollbackInstallationTask(),
                    new ManageVersionConditionForRollbackTask(),
                    new StartSwitchTimeTask(),
                    new CheckRunningProcessesForRollbackTaskPU(),
                    new ReplaceRootFilesForRollbackTaskPU(),
                    new ActivateProductRecoveryTask(),
                    new ManageRelatedXmlFilesForRollbackTask(),
                    new UninstallPreviousPackageForUpgradeTaskPU(),
                    new ManageInstallForPendingAndRollbackTaskPULessMsi(),
                    new AppendUpdateHistoryInformationTask(),
                    new MigrateWindowShortcutsTaskLessMsi(),
                    new RunSwitchoverToolTask(),
                    new StopSwitchTimeTask(),
                    new CleanUpAfterSuccessToInstallTaskPU()
                };
            }
        }

        protected override string InstallType()
        {
            return "USER";
        }

        /// <summary>
        /// This is the only override here whose value differs from RollbackInstallerPU, and it
        /// matches the non-MSI install and shortcut tasks chosen above.
        /// </summary>
        protected override bool UseMsi()
        {
            return false;
        }
    }
}
