using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDeltaRegistration;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation
{
    /// <summary>
    /// Upgrade variant for non-MSI installs run without full privileges; it reuses the non-MSI base
    /// and swaps in the LessPrivilege copy, validation, uninstall and install tasks.
    /// </summary>
    class UpgradePackageInstallerLessMsiLessPrivilege : UpgradePackageInstallerLessMsi
    {
        /// <summary>
        /// Tasks run in list order, so a reorder changes behavior: the timing tasks bracket the
        /// preparation and switch phases, and the cleanup task stays last so duplicate files are
        /// only removed after every earlier task has run.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The log block is disposed when the method returns; it covers only building the list,
            // not running the tasks.
            using (BlocLog trci = new BlocLog("UpgradePackageInstallerLessMsiLessPrivilege.GetAllTask"))
            {

                // Unlike the per-user lists, this one adds a LessPrivilege package validation
                // ahead of the common validation, and keeps the 3.x standalone uninstall and the
                // update service registry update.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                {
                //Check if upgrade to 4.0 is allowed
                new UpgradeTo4XConditionCheckTask(), 

                //Clean up excel target key.
                new ManageExcelTargetForUpgradeTask(),

                //# Run EikonDM.exe -i to ask for Direct Workflow if the Window Shortcut for Direct Workflow is removed. (Not in 4.0.3)
                new DownloadDirectWorkflowTask(),

                //# Check To see if common reg key is intact.
                new OfficeRegKeyCheckTask(),
                
                //# If any prerequisite is missing and non-elevated, the installation will abort.
                new PrerequisitesCheckTask(),

                // ###############  Preparation time start. ###############

                //(Step 1) Kill all dependent processes and stop all services before installing.
                new KillDependentProcessesTask(),

                //Prompt for Direct Workflow and start download if needed. 5 sec at least.
                new QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow.ManageDirectWorkflowTask(),


                //Collect Preparation Start time.
                new StartPreparationTimeTask(),
                
                //(Step 2) Extract embedded eik bundle packages to tempolary folder
                new ExtractEikPackagesForUpgradeTask(),

                //Kick off a small EikonDM.exe
                new ManageSmallEikonDMExeTask(),

                //(Step 3) Validate new EikonDesktop.eik version is higher than the exist master eik folder
                new ManageVersionConditionTask(),

                //(Step 4) Copy new eik to master eik folder
                new ManageFilesForUpgradePackageTaskLessPrivileges(),

                //(Step 5) V&V new eik files
                new ValidateToBeInstalledPackageForLessPrivilege(),
                new ValidateTobeInstalledPackagesTask(),

                //Create the delta registration files for a silent update
                new ManageDeltaRegistrationTask(),

                //(Step 6) Clean up the window shortcuts
                new ManageFilesShortcutsForUpgradeTask(),

                //(Step 7) Register EIKON_DIRECT_INSTALL_BASE with new master eik folder path
                new ManageInstallPropertiesForUpgradeTask(),

                //(Step 9) Remove 3.x version: Only one version is left now. Manual stay in this step for 3s.
                new UninstallDFOStandAloneTask(),

                //Collect Preparation End time.
                new StopPreparationTimeTask(),
                // ###############  Preparation time End. ###############

                // ###############  Switch time start. ###############

                //Collect Switch Start time.
                new StartSwitchTimeTask(),

                //(Steps all around) Check any process running if not ask user to kill
                new CheckRunningProcessesTask(),

                //Copy Jar, PPTM, and Help to "%APPDAT%\Minerex Calleria\EIKON"
                new ReplaceRootFilesTask(),

                //(Step ...) Activate development cycle reset performance feature setting. 
                new ActivateProductRecoveryTask(),

                //Activate the 3.x cleanup.
                new Activate3XCleanupTask(),

                //Copy the configuration files for the upgrade.
                new CopyConfigurationFilesForUpgradeTask(),

                //(Step 8) Upgrade and clean up in the installation root folder
                new ManageRelatedXmlFilesForUpgradeTask(),

                //(STEPS) 10) Manage the installation of the 4.1 (or upgrading existing one)
                //a. Uninstall any previous packages & clean them.
                new UninstallPreviousPackageForUpgradeTaskLessPrivileges(),

                //b. Update & upgrade the files in %COMMONPROGRAMFILES%\Instllation Manager
                //c. Extract eik bundles & Install them.
                new ManageInstallUpgradePackageTaskLessMsiLessPrivileges(),
                //d. Upgrade and clean up in the installation root folder
                new ManageRelatedXmlFilesAfterInstallationTask(),

                //(STEPS 11) Append update history information.
                new AppendUpdateHistoryInformationTask(),

                //(STEPS 12) Update the update service info in the registry
                new UpdateUpdateServiceTask(),

                //(STEPS 13) Update the install root folder permission
                new UpdateInstallRootFolderPermissionTask(),

                //(14) Do the final product configuration after the whole new installation is finished.
                //This is the only way to guarantee the expected setting in all scanario.
                new ConfigureProductTask(),

                //(15) Migration windows shortkut
                new MigrateWindowShortcutsTaskLessMsi(),

                // Attempting to run switchover tool and wait (if failed, ignored)
                new RunSwitchoverToolTask(),

                // Collect time, stop counting switch time
                new StopSwitchTimeTask(),

                // ###############  Switch time end. ###############

                //After all the code is fine, remove all duplcate files - user, 2nd to 4th folders
                //Under C:\ProgramData\Minerex Calleria\..., TRA, Master files
                new CleanUpAfterSuccessToUpgrade4XTask()
                };
            }
        }
    }
}
