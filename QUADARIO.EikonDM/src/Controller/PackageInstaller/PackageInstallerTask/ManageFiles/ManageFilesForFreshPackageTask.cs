/*
 * Builds the installed file layout for a fresh package from its extracted folders. Run first
 * checks that there is at least one package and registers the install and data folders with the
 * cleanup manager. It then lays down the core files, lays down the add-on files, deletes the setup
 * folder, and rewrites Eikon.xml and two location XML files. ManageFileForAddons and
 * UpdateEikonXml both load and save the same Eikon.xml at EikonXmlFile, so the add-on entries
 * saved first stay in the file when UpdateEikonXml later sets the path, version and feature
 * fields. Every failure is thrown as an exception carrying the OpsConsole step and status, and
 * success records an OK status for the step.
 */
using System;
using System.Collections.Generic;
using System.IO;

using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Configuration;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles
{
    class ManageFilesForFreshPackageTask : PackageInstallerTask
    {
        #region PackageInstallerTask Members

        /// <summary>
        /// Either returns Succeeded or throws. No other return code is produced, so callers learn
        /// of a failure only through the exception.
        /// </summary>
        internal override int Run()
        {
            using (new BlocLog("ManageFilesForFreshPackageTask.Run"))
            {
                // Get installation information to get the install path
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                // Runs before any UI or file change, so an empty package list fails with
                // ErrorInvalidDirectWorkflow and touches nothing. It checks only for zero
                // packages; the rule of exactly one core package is enforced later in
                // ManageFileForCore.
                CheckEikInfosList();

                IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
                uiObject.SetProgressText(ObjectProvider.GetInstance<IMessagesManager>().GetMessage("PREPARE_PROGRESS_MSG"), true);
                // Opens a nested progress level for the three sub-steps below. It is closed by
                // DecreaseProgressLevel only on the success path, because an exception thrown in
                // between skips that call.
                uiObject.IncreaseProgressLevel();

                EikonPath4X eikonPath4X = info.Path;

                // Asks the cleanup manager to delete those folders at the end of the installation
                ObjectProvider.GetInstance<ICleanupManager>().AddTask(eikonPath4X.InstallFolder);
                ObjectProvider.GetInstance<ICleanupManager>().AddTask(eikonPath4X.EikonDataFolder);

                // Manage files for core install
                ManageFileForCore();
                
                // The sub-step values go 1, 2 and 3 out of 3: core done, add-ons done, setup
                // folder removed.
                uiObject.SetProgressValueSubStep(1, 3);

                // Manage files for addons install
                ManageFileForAddons();
                
                uiObject.SetProgressValueSubStep(2, 3);

                // Recursive delete of EikonSetupFolder. Its boolean result is ignored here, unlike
                // the install folder delete in ManageFileForCore, so a failed delete does not stop
                // the install.
                ObjectProvider.GetInstance<IDirectory>().Delete(info.Path.EikonSetupFolder, true);
                
                uiObject.SetProgressValueSubStep(3, 3);

                uiObject.DecreaseProgressLevel();

                // Eikon.xml is finished first. The two location files then only record the paths
                // of EikonXmlFile and EikonRootXmlFile.
                UpdateEikonXml();
                UpdateTRDLocationXml();
                UpdateEikonRootXmlLocationXml();

                ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>().SetStepStatus(OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleInstallStatusEnum.OK);

                logger.Information("The ManageFiles process has been completed.");
                    
                return (int)ProcessReturnEnum.Succeeded;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Requires exactly one core package. It clears any existing install folder, makes sure the
        /// data root folder exists, hands the extracted files to the virtual MoveFiles and then
        /// adds the Files.LAS content. Subclasses change how the files arrive by overriding
        /// MoveFiles, which moves them in this class and copies them in the MSI variant.
        /// </summary>
        protected virtual void ManageFileForCore()
        {
            using (new BlocLog("ManageFilesForFreshPackageTask.ManageFileForCore"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                EikonPath4X eikPath = info.Path;

                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                string installDir = eikPath.InstallFolder;
                IPath path = ObjectProvider.GetInstance<IPath>();

                List<EikInformation> coreList = info.EikInfos.GetCoreList();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                // Zero or two or more core packages are both rejected. This keeps coreList[0]
                // below unambiguous.
                if (coreList.Count != 1)
                {
                    throw new PreprationFailedException(string.Format("Failed to prepare product.")) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorInvalidDirectWorkflow };
                }

                // The install folder is wiped so that the new core files are not mixed with
                // earlier content. A delete that returns false is reported as a locked folder and
                // stops the install before anything is moved in.
                if (directory.Exists(installDir))
                {
                    if (directory.Delete(installDir, true) == false)
                    {
                        string exceptionTxt = string.Format("Preparation failed as the folder was locked: {0}", installDir);
                        logger.Error(exceptionTxt);
                        throw new PreprationFailedException(exceptionTxt) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFolderLocked };
                    }
                }

                EikInformation core = coreList[0];

                // Only the file name part of the package path is shown. For example, a Filename of
                // C:\pkg\core.eik gives core.eik in the message.
                string msg = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("PREPARE_FILE_PROGRESS_MSG", path.GetFileName(core.Filename));
                ObjectProvider.GetInstance<IUIObject>().SetProgressText(msg, true);
                logger.Information(msg);

                if (!directory.Exists(eikPath.EikonDataRootFolder)) {
                    directory.CreateDirectory(eikPath.EikonDataRootFolder);
                }

                // Runs after the install folder was emptied, so the Files content arrives in an
                // empty folder. The LAS copy that follows writes into the same install folder that
                // MoveFiles filled.
                MoveFiles(core);

                // CopyLAS files.
                string extractedFilesLasFolder = path.Combine(core.ExtractedFolder, "Files.LAS");
                CopyLASFiles(extractedFilesLasFolder, installDir);

                logger.Information("The ManageFileForCore process has been completed.");
            }
        }

        /// <summary>
        /// Moves Setup, ConfigMachine, Files, Root.EXE and Root.XML out of the extracted folder,
        /// chained with &amp;&amp;, so the first move that returns false skips the rest and leads
        /// to the generic -113 exception. After all five succeed, the ExcelTarget parameter selects
        /// the extra architecture-specific content.
        /// </summary>
        protected virtual void MoveFiles(EikInformation eikInfo)
        {
            EikonPath4X eikonPath4X = ObjectProvider.GetInstance<IPackageInstallationInfo>().Path;
            IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
            IPath path = ObjectProvider.GetInstance<IPath>();

            if (directory.Move(path.Combine(eikInfo.ExtractedFolder, "Setup"), eikonPath4X.SetupFolder, true, true)
                && directory.Move(path.Combine(eikInfo.ExtractedFolder, "ConfigMachine"), eikonPath4X.ConfigMachineFolder, true, true)
                && directory.Move(path.Combine(eikInfo.ExtractedFolder, "Files"), eikonPath4X.InstallFolder, true, true)
                && directory.Move(path.Combine(eikInfo.ExtractedFolder, "Root.EXE"), path.Combine(eikonPath4X.SetupFolder, "Root.EXE"), true, true)
                && directory.Move(path.Combine(eikInfo.ExtractedFolder, "Root.XML"), path.Combine(eikonPath4X.SetupFolder, "Root.XML"), true, true))
            {
                // Move files for specific os build here.
                string excelTarget = ObjectProvider.GetInstance<IParameters>().GetValue(Parameters.ExcelTargetKey);
                bool x64 = excelTarget == Parameters.VerExcelTargetX64;

                // Trace of the branch: with x64 and a successful Files_x64 copy, the condition is
                // false and the else branch runs. Without x64, the else branch also runs. So
                // CopySetupFilesForSingleDesktop runs in every case except a failed x64 copy,
                // which throws. A missing Files_x64 folder counts as success.
                if (x64 && !CopyFolderIfExist(path.Combine(eikInfo.ExtractedFolder, "Files_x64"), eikonPath4X.InstallFolder))
                {
                    throw new PreprationFailedException(-113, string.Format("Failed to move the product files: Files_x64")) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
                }
                else
                {
                    CopySetupFilesForSingleDesktop(eikInfo);
                }
                
                return;
            }

            throw new PreprationFailedException(-113, string.Format("Failed to move the product files.")) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
        }

        /// <summary>
        /// Reads ExcelTarget again and copies Setup_x64 or Setup_x86 into the setup folder, then
        /// Root.EXE_x64 or Root.EXE_x86 to SetupFolder\Root.EXE, the same path MoveFiles filled
        /// from Root.EXE. Both sources are optional, because CopyFolderIfExist treats a missing
        /// source as success. The exception text ends with the ExcelTarget value.
        /// </summary>
        protected void CopySetupFilesForSingleDesktop(EikInformation eikInfo)
        {
            IPath path = ObjectProvider.GetInstance<IPath>();
            EikonPath4X eikonPath4X = ObjectProvider.GetInstance<IPackageInstallationInfo>().Path;
            string excelTarget = ObjectProvider.GetInstance<IParameters>().GetValue(Parameters.ExcelTargetKey);
            bool x64 = excelTarget == Parameters.VerExcelTargetX64;

            if (CopyFolderIfExist(path.Combine(eikInfo.ExtractedFolder, x64 ? "Setup_x64" : "Setup_x86"), eikonPath4X.SetupFolder)
                && CopyFolderIfExist(path.Combine(eikInfo.ExtractedFolder, x64 ? "Root.EXE_x64" : "Root.EXE_x86"), path.Combine(eikonPath4X.SetupFolder, "Root.EXE")))
            {
                return;
            }
            
            throw new PreprationFailedException(-113, string.Format("Failed to move the product files for "+excelTarget)) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };      
        }

        /// <summary>
        /// Returns true when the source does not exist, so optional package folders never fail the
        /// install. Otherwise it returns the result of the copy.
        /// </summary>
        protected bool CopyFolderIfExist(string source, string destination)
        {
            IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
            if (directory.Exists(source))
            {
                return directory.Copy(source, destination, true, true);
            }
            return true;
        }

        /// <summary>
        /// The LAS content is optional in two ways. It is skipped when the system tool reports no
        /// large address space support, and skipped when Files.LAS is absent. Only a copy that
        /// returns false throws.
        /// </summary>
        protected void CopyLASFiles(string sourceLasFolder, string installDir)
        {
            ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();
            if (!systemTool.IsSupportLargeAddressSpace())
            {
                return;
            }

            IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
            if (!directory.Exists(sourceLasFolder))
            {
                return;
            }

            if (!directory.Copy(sourceLasFolder, installDir, true, true))
            {
                throw new PreprationFailedException(-113, string.Format("Failed to save the LAS product file.")) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
            }

        }

        /// <summary>
        /// Supplies the value of the UpdateService feature written by UpdateEikonXml. It is
        /// virtual, so a subclass can return something other than "true".
        /// </summary>
        protected virtual string GetUpdateServiceValue()
        {
            return "true";
        }

        /// <summary>
        /// Requires exactly one core package, the same check as in ManageFileForCore. It loads
        /// Eikon.xml from EikonXmlFile, fills its path fields from the install paths, the Excel
        /// target and desktop version from the core workflow, the install type and Citrix mode from
        /// the install info, and the MSI fields from the registration file, then saves it back. A
        /// failed load throws ErrorOthers; a failed save throws ErrorFileCopyFailed.
        /// </summary>
        protected void UpdateEikonXml()
        {
            IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            List<EikInformation> coreList = info.EikInfos.GetCoreList();
            if (coreList.Count != 1)
            {
                throw new PreprationFailedException(string.Format("Failed to prepare product.")) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorInvalidDirectWorkflow };
            }


            EikInformation eikInfo = coreList[0];


            EikonPath4X eikonPath4X = info.Path;

            IXmlSerializer xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            EikonXml eikonXmlInExtractedFolder;
            if (!xmlSerializer.TryLoad<EikonXml>(eikonPath4X.EikonXmlFile, out eikonXmlInExtractedFolder))
            {
                throw new PreprationFailedException("Failed to load the Eikon.xml file") { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorOthers };

            }

            // The result can be null, and the three MSI-related assignments below test for that.
            EikonDMProductInfomation registeredData = EikonDMProductInfomation.InitializeFromRegFilePath(eikonPath4X.EikonRegistrationFile, "");

            eikonXmlInExtractedFolder.InstallFolder = eikonPath4X.InstallFolder;
            eikonXmlInExtractedFolder.BinFolder = eikonPath4X.BinFolder;
            eikonXmlInExtractedFolder.BinFolderX64 = eikonPath4X.Bin64Folder;
            // ProgramFolder is given the same value as BinFolder.
            eikonXmlInExtractedFolder.ProgramFolder = eikonPath4X.BinFolder;
            eikonXmlInExtractedFolder.ConfigFolder = eikonPath4X.ConfigFolder;
            eikonXmlInExtractedFolder.ConfigMachineFolder = eikonPath4X.ConfigMachineFolder;
            eikonXmlInExtractedFolder.SetupCacheFolder = eikonPath4X.SetupFolder;
            eikonXmlInExtractedFolder.LogFolder = eikonPath4X.LogsFolder;
            eikonXmlInExtractedFolder.EikonRootXmlLocation = eikonPath4X.EikonRootXmlFile;
            eikonXmlInExtractedFolder.UpdatesHistoryXmlLocation = eikonPath4X.UpdatesHistoryXmlFile;
            eikonXmlInExtractedFolder.ExcelTarget = eikInfo.InstallWorkflow.ExcelTarget;
            eikonXmlInExtractedFolder.InstallType = info.InstallType;
            eikonXmlInExtractedFolder.CitrixMode = info.CitrixMode;
            // The prefix is joined directly to the version. For example, a PackageVersion of 4.0.1
            // gives EIKON4.0.1.
            eikonXmlInExtractedFolder.Version.Desktop = "EIKON" + eikInfo.InstallWorkflow.PackageVersion;
            // When there is no registration data, FriendlyVersionName, MsiProductCode and
            // MsiProductVersion all become empty strings rather than null.
            eikonXmlInExtractedFolder.FriendlyVersionName = registeredData != null ? registeredData.FriendlyVersionName : string.Empty;
            eikonXmlInExtractedFolder.MsiProductCode = registeredData != null ? registeredData.ProductCode : string.Empty;
            eikonXmlInExtractedFolder.MsiProductVersion = registeredData != null ? registeredData.ProductVersion : string.Empty;
            eikonXmlInExtractedFolder.AppTempFolder = eikonPath4X.CacheFolder;
            // The whole array is replaced, so any feature entries already in the file are dropped.
            // Exactly two are written: UpdateService from the virtual hook, and PublicAPI fixed to
            // "false".
            eikonXmlInExtractedFolder.Features = new EikonFeatureNode[]{
                        new EikonFeatureNode{ 
                            Name="UpdateService", 
                            Value=GetUpdateServiceValue()
                        },
                        new EikonFeatureNode{ 
                            Name="PublicAPI", 
                            Value="false"
                        }
                    };

            if (!xmlSerializer.Save<EikonXml>(eikonPath4X.EikonXmlFile, eikonXmlInExtractedFolder))
            {
                throw new PreprationFailedException("Failed to update the Eikon.xml file.") { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };

            }
        }

        /// <summary>
        /// Loads Eikon.xml once, even when there are no add-ons, and a failed load throws. Then,
        /// for each add-on that needs its files copied, it lays down the files and records the
        /// add-on's StringId in the file.
        /// </summary>
        protected virtual void ManageFileForAddons()
        {
            using (new BlocLog("ManageFilesForFreshPackageTask.ManageFileForAddons"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                EikonPath4X eikonPath4X = info.Path;
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                string installFolder = eikonPath4X.InstallFolder;
                string eikonDataFolder = eikonPath4X.EikonDataFolder;
                IPath path = ObjectProvider.GetInstance<IPath>();

                List<EikInformation> addons = info.EikInfos.GetAddonList("");
                IXmlSerializer xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                EikonXml eikonXmlInExtractedFolder;
                if (!xmlSerializer.TryLoad<EikonXml>(eikonPath4X.EikonXmlFile, out eikonXmlInExtractedFolder))
                {
                    throw new PreprationFailedException("Failed to load the Eikon.xml file") { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorOthers };

                }

                // With an empty list nothing is saved. Add-ons whose IsCopyFilesRequired is false
                // are skipped completely, so they are not added to Version.AddOns either.
                foreach (EikInformation info1 in addons)
                {
                    string extractedFolder = info1.ExtractedFolder;
                    if (info1.IsCopyFilesRequired)
                    {
                        string stringId = info1.InstallWorkflow.StringId;
                        string msg = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("PREPARE_FILE_PROGRESS_MSG", path.GetFileName(info1.Filename));
                        ObjectProvider.GetInstance<IUIObject>().SetProgressText(msg, true);
                        logger.Information(msg);

                        // Files is copied into the shared install folder, Setup is moved into
                        // EikonDataFolder\Setup\<StringId>, and ConfigMachine is copied. The ||
                        // chain stops at the first step that returns false and throws with the
                        // package file name.
                        if (!directory.Copy(path.Combine(extractedFolder, "Files"), installFolder, true, true) ||
                            !directory.Move(path.Combine(extractedFolder, "Setup"), path.Combine(eikonDataFolder, "Setup", stringId), true, true) ||
                            !directory.Copy(path.Combine(extractedFolder, "ConfigMachine"), eikonPath4X.ConfigMachineFolder, true, true))
                        {
                            throw new PreprationFailedException(-113, string.Format("Failed to move files for {0}", path.GetFileName(info1.Filename))) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
                        }

                        // update Eikon.xml file
                        eikonXmlInExtractedFolder.Version.AddOns.Add(new EikonAddOnNode { Text = stringId });
                        // Saved after every add-on, so when a later add-on fails, the file already
                        // lists the add-ons that completed before it.
                        if (!xmlSerializer.Save<EikonXml>(eikonPath4X.EikonXmlFile, eikonXmlInExtractedFolder))
                        {
                            throw new PreprationFailedException(string.Format("Failed to save the Eikon.xml file for stringID: {0}", stringId)) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
                        }
                    }
                }
                logger.Information("The ManageFileForAddons process has been completed.");
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change the pre-check. This version rejects only an empty
        /// list.
        /// </summary>
        protected virtual void CheckEikInfosList()
        {
            IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            if (info.EikInfos.Count == 0)
            {
                throw new InstallationException("There is no product to be installed.") { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorInvalidDirectWorkflow };
            }
        }

        /// <summary>
        /// Writes a location file at TrdLocationXmlFile whose Location is the path of Eikon.xml. A
        /// failed save also sets CollectDataBlockedByState to FailedInRunStep.
        /// </summary>
        protected void UpdateTRDLocationXml()
        {
            using (new BlocLog("ManageFilesForFreshPackageTask.UpdateTRDLocationXml"))
            {
                IPackageInstallationInfo installInfo = GetInstallationInfo();
                var eikonPath4X = installInfo.Path;
                IXmlSerializer xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                var locationXml = new LocationXml { Location = eikonPath4X.EikonXmlFile };

                if (!xmlSerializer.Save<LocationXml>(eikonPath4X.TrdLocationXmlFile, locationXml))
                {
                    throw new PreprationFailedException("Failed to update TRD_Location.xml file.") { CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep, OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
                }
            }
        }

        /// <summary>
        /// Same pattern as UpdateTRDLocationXml, but it points EikonRootXmlLocationXmlFile at the
        /// root XML file. It is private, so subclasses cannot replace it.
        /// </summary>
        private void UpdateEikonRootXmlLocationXml()
        {
            using (new BlocLog("ManageFilesForFreshPackageTask.UpdateEikonRootXmlLocationXml"))
            {
                IPackageInstallationInfo installInfo = GetInstallationInfo();
                var eikonPath4X = installInfo.Path;
                IXmlSerializer xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                var locationXml = new LocationXml { Location = eikonPath4X.EikonRootXmlFile };

                if (!xmlSerializer.Save<LocationXml>(eikonPath4X.EikonRootXmlLocationXmlFile, locationXml))
                {
                    throw new PreprationFailedException("Failed to update EikonRootXmlLocation.xml file.") { CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep, OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
                }
            }
        }
        #endregion
    }
}
