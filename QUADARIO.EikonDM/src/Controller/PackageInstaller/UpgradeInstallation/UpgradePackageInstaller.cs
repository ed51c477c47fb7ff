/*
 * Works out where an upgrade installs and which steps it runs, for a per-machine upgrade that uses
 * MSI. GetPathObject first calls GetTargetFolderName, which clears pending elements, loads the
 * root XML and returns the first install folder name that is neither listed there nor present on
 * disk. It then checks the app temp folder and builds the EikonPath4X. It also writes INSTALLDIR,
 * and the Citrix mode if the product XML has one, into the shared IParameters that later code
 * reads. GetAllTask returns the fixed, ordered task list, and every preparation failure is raised
 * as an UpgradeException tagged PreprarationFailed with step "EKNUPGPRST".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDeltaRegistration;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.RemovePendingElements;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation
{
    /// <summary>
    /// Per-machine MSI upgrade installer; UpgradePackageInstallerLessMsi derives from it and keeps
    /// GetPathObject and the folder selection below.
    /// </summary>
    internal class UpgradePackageInstaller : PackageInstaller
    {
        /// <summary>
        /// Picks the target folder name before anything else, so a locked-folder or bad-root-XML
        /// exception stops the work before any temp folder check or parameter write. The install
        /// root is the parent of the product XML's InstallFolder, which makes the chosen name a
        /// sibling of the current install folder.
        /// </summary>
        protected override EikonPath4X GetPathObject()
        {
            var param = ObjectProvider.GetInstance<IParameters>();
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            string targetFolder = GetTargetFolderName();
            var installRootFolder = ObjectProvider.GetInstance<IDirectory>().GetParentDirectory(product.EikonXml.InstallFolder);
            string commandTempFolder = GetAppTempFolderFromCommandline();

            var epm = ObjectProvider.GetInstance<IEikonDMProcess>();
            // The command-line value is checked before the empty test below, so
            // ValidateAppTempFolder is called even when no folder was passed; a false result
            // throws.
            if (!epm.ValidateAppTempFolder(commandTempFolder))
                ThrowAppTempFolderException(commandTempFolder);

            // The product XML's temp folder matters only when the command line gives none, and its
            // check is skipped when "_calledByCheckUpdate" is exactly "1".
            if (String.IsNullOrEmpty(commandTempFolder))
            {
                var xmlAppTempFolder = product.EikonXml.AppTempFolder;
                if (!String.IsNullOrEmpty(xmlAppTempFolder))
                {
                    bool isCallFromCheckUpdate = param.GetValue("_calledByCheckUpdate") == "1";
                    if (!isCallFromCheckUpdate && !epm.ValidateAppTempFolder(xmlAppTempFolder))
                        ThrowAppTempFolderException(xmlAppTempFolder);
                }
            }
            // The command-line temp folder wins when non-empty; otherwise the XML value is passed
            // on as is, including null or empty.
            var path = new EikonPath4X(IsPerMachine(), targetFolder, installRootFolder, String.IsNullOrEmpty(commandTempFolder) ? product.EikonXml.AppTempFolder : commandTempFolder, "");

            //Specification:When upgrading, set INSTALLDIR
            param.SetValue("INSTALLDIR", path.InstallFolder, "n/a");
            // Only a null CitrixMode is skipped; an empty string is still copied into
            // "_setCitrixMode".
            if (product.EikonXml.CitrixMode != null)
            {
                param.SetValue("_setCitrixMode", product.EikonXml.CitrixMode, "n/a");
            }
            return path;
        }

        /// <summary>
        /// Virtual and always true here; the value becomes the first EikonPath4X argument and is
        /// logged on every call.
        /// </summary>
        protected virtual bool IsPerMachine()
        {
            ObjectProvider.GetInstance<ILogger>().Information("PerMachine Installation.");
            return true;
        }

        /// <summary>
        /// Returns an InstallFolderNameEnum name that is free to use as the new install folder, or
        /// throws -331 (root XML unreadable), -70 (reboot-delete entry not cancelled) or -75 (no
        /// free name).
        /// </summary>
        protected string GetTargetFolderName()
        {
            using (var blocLog = new BlocLog("UpgradePackageInstaller.GetTargetFolderName"))
            {
                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                string eikonRootXmlLocation = product.EikonXml.EikonRootXmlLocation;

                var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                var messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
                var logger = ObjectProvider.GetInstance<ILogger>();

                var path = ObjectProvider.GetInstance<IPath>();
                var dir = ObjectProvider.GetInstance<IDirectory>();

                // Runs before the root XML is loaded, so its effects stay even if the load fails.
                new RemoveCurrentPendingElementTask().Run();

                EikonRootXml root;
                // Any load failure ends the upgrade with code -331 and the "EIKONROOT_INVALID"
                // message.
                if (!serializer.TryLoad<EikonRootXml>(eikonRootXmlLocation, out root))
                {
                    logger.Error("Cannot load the EikonRoot.xml");

                    throw new UpgradeException(-331, 
                        messagesManager.GetMessage("EIKONROOT_INVALID"))
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.PreprarationFailed,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }

                // Each candidate name is tested in two places: under the parent of the exe
                // location and under the parent of the root XML location.
                var folderPath1 = dir.GetParentDirectory(root.EikonExeLocation);
                var folderPath2 = dir.GetParentDirectory(eikonRootXmlLocation);
                // A null Folders list gives an empty list, so no enum name counts as already used
                // by the root XML.
                var rootXmlFolderNames = root.Folders != null
                            ? root.Folders.Select((folderNode) => { return folderNode.Name; }).ToList()
                            : new List<string>();

                // Remove unused 4X folders and its backup folders on user host
                ObjectProvider.GetInstance<IEikonDMProcess>().RemoveUnusedFolders();

                // Enum.GetNames yields names sorted by underlying value, so the first usable name
                // in that order wins. For example, if the root XML lists the first name, the
                // second is tried, and it is returned only when neither of its two folders exists.
                foreach (var folder in Enum.GetNames(typeof(InstallFolderNameEnum)))
                {
                    // Calling ToString with a culture on a string returns the same string, so the
                    // name is compared exactly as declared.
                    string folderName = folder.ToString(CultureInfo.InvariantCulture);

                    if (!rootXmlFolderNames.Contains(folderName))
                    {
                        var installFolderPath = path.Combine(folderPath1, folderName);
                        var installBackupFolderPath = path.Combine(folderPath2, folderName);

                        // Both folders must be absent; if either one exists, this name is skipped
                        // and the loop goes on.
                        if (!dir.Exists(installFolderPath) && !dir.Exists(installBackupFolderPath))
                        {
                            var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                            // Before the name is reused, both paths are removed from the
                            // to-be-deleted-after-reboot list; a false result aborts with -70 and
                            // no other name is tried.
                            if (!systemTool.CancelToBeDeletedAfterRebootFile(new List<string>() { installFolderPath, installBackupFolderPath }))
                            {
                                throw new UpgradeException(-70, "Failed to cancel the ToBeDeletedAfterReboot file.")
                                                {
                                                    CollectDataBlockedByState = UpgradeBlockedByState.PreprarationFailed,
                                                    OpsConsoleStep = "EKNUPGPRST",
                                                    OpsConsoleStatus = "Error (Folder Locked)"
                                                };
                            }
                            return folderName; // Found valid install root folder name
                        }
                    }
                }

                // Reached when every enum name is either listed in the root XML or has one of its
                // folders on disk.
                logger.Error("All folders were locked.");
                throw new UpgradeException(-75, messagesManager.GetMessage("FOLDER_LOCKED"))
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.PreprarationFailed,
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Folder Locked)"
                };
            }
        }

        /// <summary>
        /// The list order is the run order of the upgrade. Preparation time is measured between
        /// StartPreparationTimeTask and StopPreparationTimeTask. Switch time is measured from
        /// StartSwitchTimeTask to StopSwitchTimeTask, which covers root file replacement, uninstall
        /// of the previous package, the MSI install and shortcut migration.
        /// CleanUpAfterSuccessToUpgrade4XTask comes last, after everything else in the list.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (new BlocLog("UpgradePackageInstaller.GetAllTask"))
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
                    new ManageInstallUpgradePackageTask(),
                    //Update Installed
                    new ManageRelatedXmlFilesAfterInstallationTask(),
                    //History Installed
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateUpdateServiceTask(),
                    new UpdateInstallRootFolderPermissionTask(), // Realize the install path permission.
                    new ConfigureProductTask(),
                    //New 4X Shortcuts migration
                    new MigrateWindowShortcutsTask(),
                    new RunSwitchoverToolTask(),
                    new StopSwitchTimeTask(),

                    new CleanUpAfterSuccessToUpgrade4XTask(),
                };
            }
        }

        /// <summary>
        /// Fixed to "MACHINE", matching IsPerMachine returning true.
        /// </summary>
        protected override string InstallType()
        {
            return "MACHINE";
        }

        /// <summary>
        /// True selects the MSI path; the LessMsi subclass overrides this to false.
        /// </summary>
        protected override bool UseMsi()
        {
            return true;
        }
    }
}
