using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDeltaRegistration;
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

namespace QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation
{
    /// <summary>
    /// Per-user upgrade that still uses MSI; the non-MSI per-user variant derives from this class
    /// and overrides the task list and UseMsi.
    /// </summary>
    class UpgradePackageInstallerPU : UpgradePackageInstaller
    {
        // CO-2065 to support PerUser mode installation.
        protected override bool IsPerMachine()
        {
            // Logged so the per-user path can be told apart in the log from per-machine runs.
            QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<ILogger>().Information("PerUser Installation.");
            // Returning false makes the base installer treat this upgrade as per-user rather than
            // per-machine.
            return false;
        }

        /// <summary>
        /// Per-user task list: it uses the PU variants of the condition check, file copy, process
        /// check, root file copy, uninstall and cleanup tasks. It registers the install base
        /// through the delta registration task instead of the shortcut cleanup and install
        /// properties tasks, and it has neither the 3.x standalone uninstall nor the update service
        /// step.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (BlocLog trci = new BlocLog("UpgradePackageInstallerPU.GetAllTask"))
            {

                // Order matters as in the other upgrade lists: version and package validation run
                // before any files are switched, and the PU cleanup stays last.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                {
                //First, check if upgrade to 4.0 is supported
                new UpgradeTo4XConditionCheckTaskPU(), 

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
                new ManageFilesForUpgradePackageTaskPU(),

                //(Step 5) V&V new eik files
                new ValidateTobeInstalledPackagesTask(),

                //(Step 6) Register EIKON_DIRECT_INSTALL_BASE with new master eik folder path
                new ManageDeltaRegistrationTask(),

                //Collect Preparation End time.
                new StopPreparationTimeTask(),
                // ###############  Preparation time End. ###############

                // ###############  Switch time start. ###############

                //Collect Switch Start time.
                new StartSwitchTimeTask(),

                //(Steps all around) Check any process running if not ask user to kill
                new CheckRunningProcessesTaskPU(),

                //Copy Jar, PPTM, and Help to "%APPDAT%\Minerex Calleria\EIKON"
                new ReplaceRootFilesTaskPU(),

                //(Step ...) Activate development cycle reset performance feature setting. 
                new ActivateProductRecoveryTask(),

                //Activate the 3.x cleanup.
                new Activate3XCleanupTask(),

                //Copy the configuration files for the upgrade.
                new CopyConfigurationFilesForUpgradeTask(),

                //Upgrade and clean up in the installation root folder
                new ManageRelatedXmlFilesForUpgradeTask(),

                //(STEPS) 10) Manage the installation of the 4.1 (or upgrading existing one)
                //a. Uninstall any previous packages & clean them.
                new UninstallPreviousPackageForUpgradeTaskPU(),

                //b. Update & upgrade the files in %COMMONPROGRAMFILES%\Instllation Manager
                //c. Extract eik bundles & Install them.
                new ManageInstallUpgradePackageTaskPU(),
                //d. Upgrade and clean up in the installation root folder
                new ManageRelatedXmlFilesAfterInstallationTask(),

                //(STEPS 11) Append update history information.
                new AppendUpdateHistoryInformationTask(),

                //(STEPS 12) Update the install root folder permission
                new UpdateInstallRootFolderPermissionTask(),

                //(14) Do the final product configuration after the whole new installation is finished.
                //This is the only way to guarantee the expected setting in all scanario.
                new ConfigureProductTask(),

                //(15) Migration windows shortkut
                new MigrateWindowShortcutsTask(),

                // Attempting to run switchover tool and wait (if failed, ignored)
                new RunSwitchoverToolTask(),

                // Collect time, stop counting switch time
                new StopSwitchTimeTask(),

                // ###############  Switch time end. ###############

                //After all the code is fine, remove all duplcate files - user, 2nd to 4th folders
                //Under C:\ProgramData\Minerex Calleria\..., TRA, Master files
                new CleanUpAfterSuccessToUpgrade4XTaskPU()
                };
            }
        }

        /// <summary>
        /// Install type string reported for this mode; the non-MSI subclass returns the same value.
        /// </summary>
        protected override string InstallType()
        {
            return "USER";
        }

        /// <summary>
        /// True selects the MSI path in the base installer; the non-MSI subclass overrides this to
        /// false.
        /// </summary>
        protected override bool UseMsi()
        {
            return true;
        }
    }
}
