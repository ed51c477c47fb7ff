/*
 * Prepares the files of a fresh installation. Run moves the extracted core package into the
 * install, setup and machine configuration folders and records those paths in Eikon.xml. It then
 * places each add-on and lists it in Eikon.xml, and finally deletes the package's setup folder.
 * Progress runs as three sub-steps inside one installer step, and every failure throws
 * PreprationFailedException instead of returning a code. The core, add-on, permission and
 * update-service stages are virtual so subclasses can drop or change them, and all state comes
 * from the shared IPackageInstallationInfo instance.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    #region The using directives that contain some type we use.

    using System.IO;
    using QUADARIO.EikonDM.Data.Xml;
    using QUADARIO.EikonDM.EikonDMException;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.System;
    using QUADARIO.EikonDM.UI;

    #endregion

    /// <summary>
    ///     This class manages to prepare files for new installation (Eikon.xml and Eikon\Setup\*)
    /// </summary>
    internal class ManageFilesForFreshPackageTask : PackageInstallerTask
    {
        #region Public Methods

        /// <summary>
        ///     Runs the task.
        /// </summary>
        /// <returns>The return code.</returns>
        internal override int Run()
        {
            // The BlocLog scope wraps the whole run, so it is disposed on the early return, on the
            // normal return and when a stage throws.
            using (var bloc = new BlocLog("ManageFilesForFreshPackageTask.Run"))
            {
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var logger = ObjectProvider.GetInstance<ILogger>();

                // A package whose only entry is the customized small EikonDM has no files to place
                // here. The task returns 0 before the step counter is incremented, so it uses no
                // installer step in that case.
                if (packageInstallationInfo.EikInfos.Count == 1 &&
                    packageInstallationInfo.EikInfos[0].IsSmallEikonDM())
                {
                    logger.Information(
                        "Stop preparing the files since customized Core package is in the package.");
                    return 0;
                }

                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                // The pre-increment writes the new step number back to the shared installation
                // info, so later tasks continue counting from it; for example, CurrentStep 2 with
                // TotalStep 5 shows step 3 of 5.
                uiObject.StartProcessing(++packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep);
                uiObject.SetProgressText(
                    ObjectProvider.GetInstance<IMessagesManager>().GetMessage("PREPARE_PROGRESS_MSG"), true);

                // Raises the progress level so the SetProgressValueSubStep calls below fill a
                // nested bar split into three parts; the level is lowered again once all three
                // parts finish.
                uiObject.IncreaseProgressLevel();

                // prepare files for core. It's different for PhScan, Core and Core+PhScan
                this.ManageFileForCore();
                uiObject.SetProgressValueSubStep(1, 3);

                // prepare files for add-ons
                this.ManageFileForAddons();
                uiObject.SetProgressValueSubStep(2, 3);

                // Remove setup folder in the package                
                ObjectProvider.GetInstance<IDirectory>().Delete(packageInstallationInfo.Path.EikonSetupFolder, true);
                // The package's setup folder is deleted recursively only after both the core and
                // add-on stages have taken what they need from the package; this marks sub-step 3
                // of 3.
                uiObject.SetProgressValueSubStep(3, 3);

                uiObject.DecreaseProgressLevel();
                logger.Information("The ManageFiles process has been completed.");
                // Returns 0 only on success, because the stages report failures as exceptions
                // rather than codes.
                return
                    0;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        ///     The class executes the implementation logic for Core.
        /// </summary>
        protected virtual void ManageFileForCore()
        {
            using (var bloc = new BlocLog("ManageFilesForFreshPackageTask.ManageFileForCore"))
            {
                var packagInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var path = packagInstallationInfo.Path;
                var dto = ObjectProvider.GetInstance<IDirectory>();
                var installPath = path.InstallFolder;
                var ph = ObjectProvider.GetInstance<IPath>();
                var coreEikInfos = packagInstallationInfo.EikInfos.GetCoreList();

                var logger = ObjectProvider.GetInstance<ILogger>();

                // Exactly one core entry is required, because every move below reads from that
                // single extracted folder; zero cores, or two or more, throw.
                if (coreEikInfos.Count != 1)
                {
                    throw new PreprationFailedException(string.Format("Failed to prepare product."));
                }

                // An existing install folder must be removed before the core's Files folder is
                // moved to that path. A false result from Delete is reported as a locked folder
                // and stops preparation. When the folder is absent, Delete is not attempted.
                if (dto.Exists(installPath) && !dto.Delete(installPath))
                {
                    var errMsg = string.Format("Preparation failed as the folder was locked: {0}", installPath);
                    logger.Error(errMsg);
                    throw new PreprationFailedException(errMsg);
                }

                var coreEikInfo = coreEikInfos[0];

                // The progress text and the log both carry the same message, built from the core
                // package's file name.
                string progressMsgForFile =
                    ObjectProvider.GetInstance<IMessagesManager>()
                        .GetMessage("PREPARE_FILE_PROGRESS_MSG", ph.GetFileName(coreEikInfo.Filename));
                ObjectProvider.GetInstance<IUIObject>().SetProgressText(progressMsgForFile, true);
                logger.Information(progressMsgForFile);

                // move the folder from the temp folder to the local appdatalocal tr\eikon folder. (Temp9.4.000.000\Setup ==> Eikon\Setup)
                ObjectProvider.GetInstance<ISystemTool>();

                // The data root is created if it is missing, ahead of the moves into the data
                // folders.
                if (!dto.Exists(path.EikonDataRootFolder))
                {
                    dto.CreateDirectory(path.EikonDataRootFolder);
                }

                // The five moves run in order, and the && chain stops at the first one that
                // returns false. Moves already done are not undone: if the ConfigMachine move
                // fails, Setup has already been moved, while Files, Root.EXE and Root.XML stay in
                // the extracted folder.
                var isMoved =
                    dto.Move(ph.Combine(coreEikInfo.ExtractedFolder, "Setup"), path.SetupFolder) &&
                    dto.Move(ph.Combine(coreEikInfo.ExtractedFolder, "ConfigMachine"), path.ConfigMachineFolder) &&
                    // move the folder from the temp folder to the install folder. (Temp9.4.000.000\Files ==> install folder)
                    dto.Move(ph.Combine(coreEikInfo.ExtractedFolder, "Files"), installPath) &&
                    // move Root.EXE file from the temp folder ti the local appdatalocal tr\eikon folder. (Temp9.4.000.000\Root.EXE ==> Eikon\Setup\Root.EXE)
                    dto.Move(ph.Combine(coreEikInfo.ExtractedFolder, "Root.EXE"),
                        ph.Combine(path.SetupFolder, "Root.EXE")) &&
                    dto.Move(ph.Combine(coreEikInfo.ExtractedFolder, "Root.XML"),
                        ph.Combine(path.SetupFolder, "Root.XML"));

                if (!isMoved)
                {
                    throw new PreprationFailedException(string.Format("Failed to move the product files."));
                }

                // Files.LAS is optional. When it is absent nothing happens; when it is present it
                // is copied, not moved, into the install folder, and a failed copy stops
                // preparation.
                if (dto.Exists(ph.Combine(coreEikInfo.ExtractedFolder, "Files.LAS")))
                {
                    if (!dto.Copy(ph.Combine(coreEikInfo.ExtractedFolder, "Files.LAS"), installPath))
                    {
                        throw new PreprationFailedException(
                            string.Format("Failed to save the LAS product file."));
                    }
                }

                // Permissions are set after the moves, and SearchOption.AllDirectories extends
                // them to every subfolder of the data root.
                this.SetPermissionForEikonDataFolder();

                // Eikon.xml is written last, so its paths are recorded only after all files are in
                // place and the permission step has succeeded.
                this.SaveEikonXmlWithInstallationInfo(packagInstallationInfo, coreEikInfo);

                logger.Information("The ManageFileForCore process has been completed.");
            }
        }

        /// <summary>
        ///     The class executes the logic to set the directory permission.
        /// </summary>
        protected virtual void SetPermissionForEikonDataFolder()
        {
            using (var bloc = new BlocLog("ManageFilesForFreshPackageTask.SetPermissionForEikonDataFolder"))
            {
                var systemTool = ObjectProvider.GetInstance<ISystemTool>();

                var path = ObjectProvider.GetInstance<IPackageInstallationInfo>().Path;
                // Grants the account named "authenticateduser" access on the data root and all its
                // subdirectories; a false result stops preparation. The PU subclass overrides this
                // method to do nothing.
                if (!systemTool.SetDirectoryForAccount(path.EikonDataRootFolder, "authenticateduser",
                    SearchOption.AllDirectories))
                {
                    throw new PreprationFailedException(
                        string.Format("Failed to set permission for the Eikon Data folder."));
                }
            }
        }

        /// <summary>
        ///     The virtual method to get the update service value.
        /// </summary>
        /// <returns>The value of update service feature</returns>
        protected virtual string GetUpdateServiceValue()
        {
            // This is the default value written as the UpdateService feature in Eikon.xml; the PU
            // subclass returns "false" instead.
            return "true";
        }

        /// <summary>
        ///     The method execute the logic to save the information in Eikon.xml file for new installation.
        /// </summary>
        /// <param name="packageInstallationInfo">The instance of current package installation info.</param>
        /// <param name="coreEikInfo"> The core Eikon package information subset from package installation info.</param>
        protected void SaveEikonXmlWithInstallationInfo(IPackageInstallationInfo packageInstallationInfo,
            EikInformation coreEikInfo)
        {
            // Called by ManageFileForCore after the moves. It loads the existing Eikon.xml,
            // overwrites its folder and install fields, and saves the document back to the same
            // file.
            var eikonDataPath = packageInstallationInfo.Path;

            var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
            EikonXml eikonXml;
            // Eikon.xml must already exist and load, because there is no fallback that creates a
            // new document.
            if (!serializer.TryLoad(eikonDataPath.EikonXmlFile, out eikonXml))
            {
                throw new PreprationFailedException("Failed to load the Eikon.xml file");
            }

            eikonXml.InstallFolder = eikonDataPath.InstallFolder;
            eikonXml.BinFolder = eikonDataPath.BinFolder;
            eikonXml.BinFolderX64 = eikonDataPath.Bin64Folder;
            // ProgramFolder is given the same value as BinFolder, so both fields point to one
            // folder.
            eikonXml.ProgramFolder = eikonDataPath.BinFolder;
            eikonXml.ConfigFolder = eikonDataPath.ConfigFolder;
            eikonXml.ConfigMachineFolder = eikonDataPath.ConfigMachineFolder;
            eikonXml.SetupCacheFolder = eikonDataPath.SetupFolder;
            eikonXml.LogFolder = eikonDataPath.LogsFolder;
            eikonXml.EikonRootXmlLocation = eikonDataPath.EikonRootXmlFile;
            eikonXml.UpdatesHistoryXmlLocation = eikonDataPath.UpdatesHistoryXmlFile;
            // The Excel target comes from the core's install workflow, while the install type and
            // mode come from the package as a whole.
            eikonXml.ExcelTarget = coreEikInfo.InstallWorkflow.ExcelTarget;
            eikonXml.InstallType = packageInstallationInfo.InstallType;
            eikonXml.CitrixMode = packageInstallationInfo.CitrixMode;
            // The desktop version is the fixed prefix "EIKON" joined to the package version with
            // no separator; for example, a PackageVersion of 1.2 gives "EIKON1.2".
            eikonXml.Version.Desktop = "EIKON" + coreEikInfo.InstallWorkflow.PackageVersion;

            // This array replaces any features already in the file, so exactly two remain:
            // UpdateService from the virtual getter, and PublicAPI fixed to "false".
            eikonXml.Features = new[]
            {
                new EikonFeatureNode
                {
                    Name = "UpdateService", Value = this.GetUpdateServiceValue()
                },
                new EikonFeatureNode
                {
                    Name = "PublicAPI", Value = "false"
                },
            };

            // The fields set above exist only in memory until this save succeeds; a false result
            // stops preparation.
            if (!serializer.Save(eikonDataPath.EikonXmlFile, eikonXml))
            {
                throw new PreprationFailedException("Failed to update the Eikon.xml file.");
            }
        }

        /// <summary>
        ///     The class executes the implementation logic for Add-Ons.
        /// </summary>
        protected virtual void ManageFileForAddons()
        {
            // For each add-on, this stage places the extracted Files, Setup and ConfigMachine
            // folders and then appends the add-on's string id to Eikon.xml.
            using (var bloc = new BlocLog("ManageFilesForFreshPackageTask.ManageFileForAddons"))
            {
                var packagInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var path = packagInstallationInfo.Path;

                var dto = ObjectProvider.GetInstance<IDirectory>();

                var installPath = path.InstallFolder;
                var dataPath = path.EikonDataFolder;
                var ph = ObjectProvider.GetInstance<IPath>();

                var addonEikInfos = packagInstallationInfo.EikInfos.GetAddonList();

                var serializer = ObjectProvider.GetInstance<IXmlSerializer>();

                var logger = ObjectProvider.GetInstance<ILogger>();

                EikonXml eikonXml;
                // Eikon.xml is loaded once, after the core stage has saved it, and every add-on is
                // appended to this one in-memory document. With no add-ons the loop is skipped,
                // but the load must still succeed.
                if (!serializer.TryLoad(path.EikonXmlFile, out eikonXml))
                {
                    throw new PreprationFailedException("Failed to load the Eikon.xml file");
                }

                foreach (var item in addonEikInfos)
                {
                    var itemExtractedFolder = item.ExtractedFolder;
                    var itemStringId = item.InstallWorkflow.StringId;

                    string progressMsgForFile =
                        ObjectProvider.GetInstance<IMessagesManager>()
                            .GetMessage("PREPARE_FILE_PROGRESS_MSG", ph.GetFileName(item.Filename));
                    ObjectProvider.GetInstance<IUIObject>().SetProgressText(progressMsgForFile, true);
                    logger.Information(progressMsgForFile);

                    // copy the files to the install folder, move the setup folder to Setup\<string id> in the data folder
                    // and copy the machine configuration to the config machine folder.
                    var isMoved =
                        dto.Copy(ph.Combine(itemExtractedFolder, "Files"), installPath) &&
                        dto.Move(ph.Combine(itemExtractedFolder, "Setup"),
                            ph.Combine(dataPath, "Setup", itemStringId)) &&
                        dto.Copy(ph.Combine(itemExtractedFolder, "ConfigMachine"), path.ConfigMachineFolder);

                    // Files and ConfigMachine are copied, so each add-on joins what already sits
                    // in the shared install and machine configuration folders. Setup is moved into
                    // its own folder named by the string id; for example, StringId ABC goes to the
                    // data folder's Setup\ABC. The chain stops at the first false, and earlier
                    // steps stay done.
                    if (!isMoved)
                    {
                        throw new PreprationFailedException(
                            string.Format("Failed to move files for {0}", ph.GetFileName(item.Filename)));
                    }

                    // update Eikon.xml
                    eikonXml.Version.AddOns.Add(new EikonAddOnNode {Text = itemStringId});
                    // Saving after every add-on means that, if a later add-on fails, Eikon.xml
                    // already lists each add-on processed before it.
                    if (!serializer.Save(path.EikonXmlFile, eikonXml))
                    {
                        throw new PreprationFailedException(
                            string.Format("Failed to save the Eikon.xml file for stringID: {0}", itemStringId));
                    }
                }

                logger.Information("The ManageFileForAddons process has been completed.");
            }
        }

        #endregion
    }
}
