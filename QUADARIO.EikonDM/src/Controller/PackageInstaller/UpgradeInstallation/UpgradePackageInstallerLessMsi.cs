/*
 * Same upgrade as UpgradePackageInstaller, but without MSI. It inherits the folder selection, temp
 * folder checks and INSTALLDIR/Citrix parameter writes unchanged, and IsPerMachine is not
 * overridden, so it stays true. Only the task list and UseMsi differ.
 * ManageFilesShortcutsForUpgradeTask and ManageInstallPropertiesForUpgradeTask are added right
 * after ManageDeltaRegistrationTask. The install step and the shortcut migration step are swapped
 * for their LessMsi versions, and every other task keeps the same position. UseMsi returns false,
 * while InstallType stays "MACHINE".
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDeltaRegistration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.RemovePendingElements;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation
{
    /// <summary>
    /// Inherits GetPathObject and GetTargetFolderName, so it fails with the same -331, -70 and -75
    /// upgrade exceptions during folder selection.
    /// </summary>
    internal class UpgradePackageInstallerLessMsi : UpgradePackageInstaller
    {
        /// <summary>
        /// Runs in the same order as the MSI list. The two added tasks come before
        /// UninstallDFOStandAloneTask, inside the preparation-time window, so their time counts
        /// toward preparation and not toward the switch. ManageInstallUpgradePackageTaskLessMsi and
        /// MigrateWindowShortcutsTaskLessMsi sit where the MSI versions sat, so they still run
        /// after UninstallPreviousPackageForUpgradeTask and inside the switch-time window. A new
        /// step should go in the matching place in both lists unless the two flows are meant to
        /// differ.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (new BlocLog("UpgradePackageInstallerLessMsi.GetAllTask"))
            {
                return new List<PackageInstallerTask.PackageInstallerTask>()
                {
                    //Check Before Processing the Upgrade
                    new UpgradeTo4XConditionCheckTask(),
                    //Manage EikonExcel Target
                    new ManageExcelTargetForUpgradeTask(),
                    //Prepare for workflow
                    new DownloadDirectWorkflowTask(),
                    new OfficeRegKeyCheckTask(),
                    new PrerequisitesCheckTask(),
                    new KillDependentProcessesTask(),
                    new ManageDirectWorkflowTask(),
                    new StartPreparationTimeTask(),
                    new ExtractEikPackagesForUpgradeTask(),
                    new ManageSmallEikonDMExeTask(),
                    new ManageVersionConditionTask(),
                    new ManageFilesForUpgradePackageTask(),
                    new SetEikonDataFolderPermissionTask(), //Realize the secure path for Eikon Update
                    new ValidateTobeInstalledPackagesTask(),
                    new ManageDeltaRegistrationTask(),
                    new ManageFilesShortcutsForUpgradeTask(),
                    new ManageInstallPropertiesForUpgradeTask(),
                    new UninstallDFOStandAloneTask(), //Stand alone DataFO in Eikon installation path should not exist (ignore all possible errors)
                    new StopPreparationTimeTask(),
                    new StartSwitchTimeTask(),
                    new CheckRunningProcessesTask(),
                    new ReplaceRootFilesTask(),
                    new ActivateProductRecoveryTask(),
                    new Activate3XCleanupTask(),
                    new CopyConfigurationFilesForUpgradeTask(),
                    new ManageRelatedXmlFilesForUpgradeTask(),
                    new UninstallPreviousPackageForUpgradeTask(),
                    //Download and install with EikonDM
                    new ManageInstallUpgradePackageTaskLessMsi(),
                    //Update Installed
                    new ManageRelatedXmlFilesAfterInstallationTask(),
                    //History Installed
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateUpdateServiceTask(),
                    new UpdateInstallRootFolderPermissionTask(), // Realize the install path permission.
                    new ConfigureProductTask(),
                    //New 4X Shortcuts migration
                    new MigrateWindowShortcutsTaskLessMsi(),
                    new RunSwitchoverToolTask(),
                    new StopSwitchTimeTask(),

                    new CleanUpAfterSuccessToUpgrade4XTask()
                };
            }
        }

        /// <summary>
        /// Same value as the base class; this override changes nothing.
        /// </summary>
        protected override string InstallType()
        {
            return "MACHINE";
        }

        /// <summary>
        /// False is the only behavioural override outside the task list; the base class returns
        /// true.
        /// </summary>
        protected override bool UseMsi()
        {
            return false;
        }
    }
}
