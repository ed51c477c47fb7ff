/*
 * Prepares the new install and setup folders for an upgrade, taking one of three paths according
 * to the first core entry in the package's EikInfos list. With no core entry only add-ons change:
 * the current installation is copied across, add-ons the package replaces are removed, and
 * placeholder entries for the installed core and untouched add-ons are added to EikInfos. A "Full"
 * core package falls back to the fresh-install logic of the base class. A delta package copies the
 * current installation, strips every add-on's files, stages LAS and architecture-specific files,
 * then applies FilesDiff.xml additions, removals and RTP patches. All methods share
 * IPackageInstallationInfo and the current product, fetched from Factory.ObjectProvider, and
 * report failures as PreprationFailedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.EikonDMException;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles
{
    /// <summary>
    /// Reuses the fresh-install task and overrides its core, add-on and EikInfos checks. The base
    /// class's core and add-on steps stay reachable through the virtual ManageFileForCoreFromBase
    /// and ManageFileForAddonsFromBase wrappers.
    /// </summary>
    class ManageFilesForUpgradePackageTask : ManageFilesForFreshPackageTask
    {
        #region Override Methods

        /// <summary>
        /// The first core entry decides the path. An empty core list means the package carries only
        /// add-ons. "Full" means complete binaries. Any other PackageBinaryType is handled as a
        /// delta. The runtime-library copy and the shortcut cleanup at the end run on all three
        /// paths.
        /// </summary>
        protected override void ManageFileForCore()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.ManageFileForCore"))
            {
                var installInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var coreFromInstallInfo = installInfo.EikInfos.GetCoreList();
                if (coreFromInstallInfo.Count == 0)
                {
                    // Must run before the entries below are added, because
                    // RemovePreviousAddOnsFilesFromTarget decides which add-ons to remove by the
                    // prefixes EikInfos lists. The next two calls add entries for prefixes that
                    // are not listed yet.
                    ManageFilesFromCurrent();
                    // Gives later steps a core entry to find. Without it, CopyConfigMachineFolder
                    // two lines below would throw, since it requires at least one core entry.
                    AddCoreInEikInfoListForUpgradeAddOnsOnly();
                    AddAddOnsInEikInfoListForUpgradeAddOnsOnly();
                    CopyConfigMachineFolder();
                }
                else if (coreFromInstallInfo[0].InstallWorkflow.PackageBinaryType == "Full")
                {
                    // The base fresh-install logic places the new files. The current product's
                    // ConfigMachine folder is then copied over them.
                    ManageFileForCoreFromBase();
                    CopyConfigMachineFolder();
                }
                else
                {
                    // No separate CopyConfigMachineFolder call here, because
                    // ManageEikonDataFilesForCore already makes it after moving the package's
                    // ConfigMachine folder in.
                    ManageFileForCoreDelta();
                }

                // Copy2013RuntimeLibToRootFolder reads from the new install folder's Bin, so it
                // must follow whichever branch filled that folder.
                Copy2013RuntimeLibToRootFolder();
                RemoveEikonOfficeShortCutsFolder();
            }
        }

        #endregion

        #region Virutual Methods

        /// <summary>
        /// Add-ons-only path: the old install folder and old setup data are carried over whole. The
        /// files of add-ons that the package replaces are then removed from the copy.
        /// </summary>
        protected virtual void ManageFilesFromCurrent()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.ManageFilesFromCurrent"))
            {
                CopyPreviousFolderToInstallFolder();
                CopyEikonDataFilesFromCurrent();
                RemovePreviousAddOnsFilesFromTarget();
            }
        }

        /// <summary>
        /// Copies the current product's SetupFolder into the new SetupFolder. A false return and an
        /// exception both end as PreprationFailedException.
        /// </summary>
        protected virtual void CopyEikonDataFilesFromCurrent()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.CopyEikonDataFilesFromCurrent"))
            {
                var currentProduct = GetCurrentProduct();
                IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();
                IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                try
                {
                    if (!directory.Copy(currentProduct.ProductInfo.Paths.SetupFolder, packageInstallationInfo.Path.SetupFolder, true, true))
                    {
                        throw new PreprationFailedException((int) EikonDMErrorCodeLegacy.CannotMoveFile, string.Format("Failed to move the product files."))
                        {
                            OpsConsoleStep = "EKNUPGPRST",
                            OpsConsoleStatus = "Error (File Copy Failed)"
                        };
                    }
                }
                catch (Exception e)
                {
                    // Every failure in the try block lands here, including the exception thrown
                    // just above for a false return. The caller therefore receives this exception,
                    // whose message ends with the inner one's, and it carries no legacy error
                    // code.
                    throw new PreprationFailedException(string.Format("Failed to move the product files. {0}", e.Message))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (File Copy Failed)"
                    };
                }
            }
        }

        /// <summary>
        /// Deletes a Shortcuts folder found under each local application data folder that
        /// ISystemTool reports. This happens only when the installed version is at least the
        /// minimum below.
        /// </summary>
        protected virtual void RemoveEikonOfficeShortCutsFolder()
        {

            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.RemoveEikonOfficeShortCutsFolder"))
            {
                const string minVersionOfficeInfo = "4.0.29000";

                var product = GetCurrentProduct();
                var minVersion = new Version(minVersionOfficeInfo);
                // Version compares component by component as numbers. For example, "4.0.28999" is
                // below "4.0.29000" and returns early, while "4.0.100000" is above it even though
                // it sorts lower as a string. MsiProductVersion must parse as a Version, or the
                // constructor throws.
                var fromCurrent = new Version(product.EikonXml.MsiProductVersion);
                if (fromCurrent < minVersion)
                    return;

                var path = Factory.ObjectProvider.GetInstance<IPath>();
                var logger = Factory.ObjectProvider.GetInstance<ILogger>();
                var directory = Factory.ObjectProvider.GetInstance<IDirectory>();

                var systemTools = Factory.ObjectProvider.GetInstance<ISystemTool>();
                var emList = systemTools.GetLocalAppDataFolders();

                // Each folder is handled on its own thread, so the shared path, logger and
                // directory instances are used concurrently. emList is accessed by index, so it
                // must be an indexable list.
                Parallel.For(0, emList.Count(), (index) =>
                {
                    // For a folder F the target is F, then a fixed subfolder, then "Shortcuts".
                    // The path is logged before the deletion.
                    var strFolderToDelete = path.Combine(emList[index], "Solneto", "Shortcuts");
                    logger.Information("FolderToDelete=" + strFolderToDelete);
                    directory.Delete(strFolderToDelete, true);
                });

            }
        }

        /// <summary>
        /// Copies the current product's ConfigMachineFolder onto the new path's
        /// ConfigMachineFolder. The first core entry is only checked for existence and is not
        /// otherwise used.
        /// </summary>
        protected virtual void CopyConfigMachineFolder()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.CopyConfigMachineFolder"))
            {
                var currentProduct = GetCurrentProduct();
                IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();
                EikonPath4X eikonPath = packageInstallationInfo.Path;
                var coreFromInstallInfo = packageInstallationInfo.EikInfos.GetCoreList().FirstOrDefault();

                if (coreFromInstallInfo == null)
                {
                    throw new PreprationFailedException("No product to be installed.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }

                if (!directory.Copy(currentProduct.ProductInfo.Paths.ConfigMachineFolder,
                    eikonPath.ConfigMachineFolder,
                    true, true))
                {
                    throw new PreprationFailedException((int) EikonDMErrorCodeLegacy.CannotMoveFile,
                        string.Format("Failed to copy the product files."))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (File Copy Failed)"
                    };
                }
            }
        }

        /// <summary>
        /// Order matters. The old install folder is copied first so that RTP patches have their
        /// base files. Add-on files are removed before patching. The LAS content and the Files_x64
        /// overlay are staged, and FilesDiff.xml is chosen, before PatchFilesInInstallFolder reads
        /// them from ExtractedFolder.
        /// </summary>
        protected virtual void ManageFileForCoreDelta()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.ManageFileForCoreDelta"))
            {
                CopyPreviousFolderToInstallFolder();
                ManageEikonDataFilesForCore();
                RemoveAllAddOnsFromInstallFolder();
                CopyLasFilesToInstallFolder();
                CopyFilesX64ForSingleDesktopDelta();
                PatchFilesInInstallFolder();
            }
        }

        /// <summary>
        /// Picks the architecture from the "_excelTarget" parameter. Only the exact, case-sensitive
        /// value "x64" selects x64. Any other value, including a missing one, selects x86.
        /// </summary>
        protected void CopyFilesX64ForSingleDesktopDelta()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.CopyFilesX64ForSingleDesktopDelta"))
            {
                string excelTarget = Factory.ObjectProvider.GetInstance<IParameters>().GetValue("_excelTarget");
                bool isX64 = excelTarget == "x64";

                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                IPath path = Factory.ObjectProvider.GetInstance<IPath>();
                // First() throws InvalidOperationException on an empty core list. This method is
                // reached only from the delta branch, which requires a core entry.
                var eikInformation = info.EikInfos.GetCoreList().First();

                if (isX64)
                {
                    // On x64, Files_x64 is laid over Files so that the later patch step, which
                    // reads the Files folder, sees the 64-bit binaries. CopyFolderIfExist
                    // returning false aborts the upgrade.
                    var filesX64Path = path.Combine(eikInformation.ExtractedFolder, "Files_x64");
                    if (!CopyFolderIfExist(filesX64Path, path.Combine(eikInformation.ExtractedFolder, "Files")))
                    {
                        throw new PreprationFailedException((int) EikonDMErrorCodeLegacy.CannotMoveFile,
                            string.Format("Failed to prepare files for delta: Files_x64"))
                        {
                            OpsConsoleStep = "EKNUPGPRST",
                            OpsConsoleStatus = "Error (File Copy Failed)"
                        };
                    }
                }

                var file = Factory.ObjectProvider.GetInstance<IFile>();
                // FilesDiff_x64.xml or FilesDiff_x86.xml is copied to the FilesDiff.xml name that
                // PrepareDelta looks for. If the architecture file is missing, nothing is copied,
                // and PrepareDelta fails later unless FilesDiff.xml is already present.
                var filesDiff = path.Combine(eikInformation.ExtractedFolder, isX64 ? "FilesDiff_x64.xml" : "FilesDiff_x86.xml");
                if (file.Exists(filesDiff))
                {
                    if (!file.Copy(filesDiff, path.Combine(eikInformation.ExtractedFolder, "FilesDiff.xml"), true))
                    {
                        throw new PreprationFailedException((int) EikonDMErrorCodeLegacy.CannotMoveFile,
                            string.Format("Failed to prepare files for delta: " + filesDiff))
                        {
                            OpsConsoleStep = "EKNUPGPRST",
                            OpsConsoleStatus = "Error (File Copy Failed)"
                        };
                    }
                }
            }
        }

        //As RTP file is only a part of the source file, it need the .LAS file and the file in target folder to rebuild the source file.
        protected virtual void CopyLasFilesToInstallFolder()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.CopyLasFilesToInstallFolder"))
            {
                // Passes Files.LAS from the extracted package and the extracted Files folder to
                // the base class's CopyLASFiles. The RTP patches applied later in PrepareDelta are
                // read from that folder.
                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                IPath path = Factory.ObjectProvider.GetInstance<IPath>();
                var eikInformation = info.EikInfos.GetCoreList().First();

                string lasPath = path.Combine(eikInformation.ExtractedFolder, "Files.LAS");
                CopyLASFiles(lasPath, path.Combine(eikInformation.ExtractedFolder, "Files"));
            }
        }

        //For each folder node in FilesDiff.xml, copy the added files, delete the removed files and folders in the target folder,
        //then apply each RTP file of the patch node to the related file in the target folder.
        protected virtual bool PrepareDelta(string sourceDir, string targetInstallDir)
        {
            ILogger logger = Factory.ObjectProvider.GetInstance<ILogger>();
            IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();
            IFile file = Factory.ObjectProvider.GetInstance<IFile>();
            IPath path = Factory.ObjectProvider.GetInstance<IPath>();
            Data.Xml.IXmlSerializer xmlSerializer = Factory.ObjectProvider.GetInstance<Data.Xml.IXmlSerializer>();
            IDiffTool diffTool = Factory.ObjectProvider.GetInstance<IDiffTool>();

            // sourceDir is the core entry's ExtractedFolder, where
            // CopyFilesX64ForSingleDesktopDelta placed FilesDiff.xml.
            string filesDiffPath = path.Combine(sourceDir, "FilesDiff.xml");

            // The || short-circuits, so TryLoad is skipped for a missing file. Failures return
            // false instead of throwing, and PatchFilesInInstallFolder turns that false into an
            // exception.
            if (!file.Exists(filesDiffPath) || !xmlSerializer.TryLoad(filesDiffPath, out FilesDiffXml filesDiffXml))
            {
                logger.Error("{0} does not exists or could not be loaded.", filesDiffPath);
                return false;
            }

            // Also treats a null result as a failure, even when TryLoad reported success.
            if (filesDiffXml == null)
            {
                logger.Error("{0} could not be loaded.", filesDiffPath);
                return false;
            }

            // Each folder node is processed in four steps: add files, remove files, remove
            // subfolders, then patch. The first failure returns false at once. Changes already
            // made to earlier folders, or earlier in this folder, are not undone.
            foreach (var folder in filesDiffXml.Folders)
            {
                // Nodes missing a Name or a Target are skipped without logging.
                if (string.IsNullOrEmpty(folder.Name) || string.IsNullOrEmpty(folder.Target))
                    continue;

                string sourceFolder = path.Combine(sourceDir, folder.Name);
                // For example, Target "[INSTALLDIR]\Bin" with targetInstallDir "D:\New" gives
                // "D:\New\Bin". Replace is ordinal and case-sensitive, so a Target without the
                // exact token is used unchanged.
                string targetFolder = folder.Target.Replace("[INSTALLDIR]", targetInstallDir);

                // Added files come from the node's Name subfolder under sourceDir. They overwrite
                // files with the same name in the target.
                if (folder.Add != null && folder.Add.Files != null)
                {
                    foreach (var fileName in folder.Add.Files)
                    {
                        string sourceFile = path.Combine(sourceFolder, fileName);
                        string targetFile = path.Combine(targetFolder, fileName);

                        if (!file.Copy(sourceFile, targetFile, true))
                        {
                            logger.Error("Failed to add file : {0}", targetFile);
                            return false;
                        }
                    }
                }

                // Files are removed after the additions, so a name listed under both Add and
                // Remove ends up deleted.
                if (folder.Remove != null && folder.Remove.Files != null)
                {
                    foreach (var fileName in folder.Remove.Files)
                    {
                        string targetFile = path.Combine(targetFolder, fileName);
                        if (!file.Delete(targetFile))
                        {
                            logger.Error("Failed to remove file : {0}", targetFile);
                            return false;
                        }
                    }
                }

                if (folder.Remove != null && folder.Remove.Folders != null)
                {
                    foreach (var folderName in folder.Remove.Folders)
                    {
                        string targetSubFolder = path.Combine(targetFolder, folderName);
                        // Missing subfolders are skipped. Only an existing subfolder that cannot
                        // be deleted fails the delta.
                        if (directory.Exists(targetSubFolder) && !directory.Delete(targetSubFolder, true))
                        {
                            logger.Error("{0} could not be deleted.", targetSubFolder);
                            return false;
                        }
                    }
                }

                if (folder.Patch != null && folder.Patch.Files != null)
                {
                    foreach (var fileName in folder.Patch.Files)
                    {
                        // For fileName "Lib.dll" under a node named "Files", the patch is
                        // sourceDir\Files\Lib.dll.RTP.
                        string patchFile = path.Combine(sourceFolder, fileName + ".RTP");
                        // Taking the parent of the combined path means a fileName that contains a
                        // subfolder, such as "sub\Lib.dll", is patched in targetFolder\sub and not
                        // in targetFolder.
                        string patchFolder = directory.GetParent(path.Combine(targetFolder, fileName)).FullName;
                        if (!diffTool.RtPatch(patchFolder, patchFile))
                        {
                            logger.Error("{0} could not be patched.", patchFile);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// it is for base task package installation(patch and upgrade)
        /// </summary>
        protected virtual void PatchFilesInInstallFolder()
        {
            // Applies FilesDiff.xml from the extracted core package to the new install folder. The
            // specific failing step is only written to the log, while the exception reports a
            // generic patch failure.
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.PatchFilesInInstallFolder"))
            {
                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var eikInformation = info.EikInfos.GetCoreList().First();

                string sourceDir = eikInformation.ExtractedFolder;
                if (!PrepareDelta(sourceDir, info.Path.InstallFolder))
                {
                    throw new PreprationFailedException("Failed to patch files.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Apply Patch Failed)"
                    };
                }
            }
        }

        //For each add-ons in the product, get all files for the folder list which related to the add-on, remove those files from the install folder.
        protected virtual void RemoveAllAddOnsFromInstallFolder()
        {
            // Unlike RemovePreviousAddOnsFilesFromTarget, this removes the files of every
            // installed add-on, whether or not the package carries it. It leaves the setup folders
            // and Eikon.xml untouched. The hash list is read from the current product's setup
            // folder and applied to the new install folder, which holds the copied files.
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.RemoveAllAddOnsFromInstallFolder"))
            {
                var currentProduct = GetCurrentProduct();
                IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                string targetInstallPath = packageInstallationInfo.Path.InstallFolder;

                IPath path = Factory.ObjectProvider.GetInstance<IPath>();
                string setupFolder = currentProduct.ProductInfo.Paths.SetupFolder;

                foreach (var addOn in currentProduct.AddOnComponents)
                {
                    // Despite its name, this variable holds the path of the add-on's files-hash
                    // XML, not a folder.
                    string SetupDataFolder = path.Combine(setupFolder, addOn.StringId,
                        QUADARIO.EikonDM.Data.Constants.Filename.FilesHashXml);
                    RemoveFilesFromFileHashXml(SetupDataFolder, targetInstallPath);
                }
            }
        }

        //1) Find files.hash.xml file in the folder
        //2) For each file node in the xml file, delete the file from the target application Folder
        //3) Ensure to delete the Target App Folder if empty
        protected void RemoveFilesFromFileHashXml(string fileHashXmlPath, string targetInstallPath)
        {
            // A file that cannot be deleted throws partway through. Files deleted before it stay
            // deleted, and no folder cleanup happens.
            var xmlSerializer = Factory.ObjectProvider.GetInstance<Data.Xml.IXmlSerializer>();

            if (!xmlSerializer.TryLoad(fileHashXmlPath, out FileHashXml fileHashXml))
                throw new PreprationFailedException(string.Format("Failed to load FileHash.xml for {0}", fileHashXmlPath))
                {
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (File Copy Failed)"
                };

            IPath path = Factory.ObjectProvider.GetInstance<IPath>();
            IFile file = Factory.ObjectProvider.GetInstance<IFile>();

            List<string> parentFolderList = new List<string>();

            foreach (var fileNodeForFileHash in fileHashXml.Files)
            {
                // Each Name is relative to targetInstallPath. For example, "Bin\AddOn\x.dll"
                // becomes targetInstallPath\Bin\AddOn\x.dll, and targetInstallPath\Bin\AddOn is
                // recorded for cleanup.
                string currentFilePath = path.Combine(targetInstallPath, fileNodeForFileHash.Name);
                string currentFileFoldePath = path.GetDirectoryName(currentFilePath);
                if (!file.Delete(currentFilePath))
                {
                    throw new PreprationFailedException(string.Format("Failed to deleted file {0}", currentFilePath))
                        {
                            OpsConsoleStep = "EKNUPGPRST",
                            OpsConsoleStatus = "Error (File Copy Failed)"
                        };
                }

                // Records each parent folder once, so that a folder holding many listed files is
                // cleaned up only once.
                if (!parentFolderList.Contains(currentFileFoldePath))
                    parentFolderList.Add(currentFileFoldePath);
            }

            IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();
            foreach (var currentFileFoldePath in parentFolderList.Distinct())
            {
                string sCurrentFolder = currentFileFoldePath;
                // Walks upward from each recorded folder, removing empty ones and stopping at
                // targetInstallPath, so the install folder itself is kept. For example, from
                // ...\Bin\AddOn it tries AddOn, then Bin. The walk ends only when
                // GetParentDirectory returns a string equal to targetInstallPath, so every Name
                // must resolve beneath that exact spelling.
                while (sCurrentFolder != targetInstallPath)
                {
                    directory.DeleteIfEmpty(sCurrentFolder);
                    sCurrentFolder = directory.GetParentDirectory(sCurrentFolder);
                }

            }
        }

        //For each add-on component in the Eikonxml, check if the current product contains it first. If yes, it is a update for this add-on,
        //it will remove installation folder related. otherwise, it is a new add-on, do nothing.
        protected virtual void RemovePreviousAddOnsFilesFromTarget()
        {
            // For each installed add-on that the package also carries, the method removes its
            // files from the new install folder and deletes its copied setup data. It then drops
            // it from the new Eikon.xml, so that the package's version replaces it. Add-ons that
            // the package does not carry stay as copied.
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.RemovePreviousAddOnsFilesFromTarget"))
            {
                IPath path = Factory.ObjectProvider.GetInstance<IPath>();
                var currentProduct = GetCurrentProduct();
                string currentSetupFolder = currentProduct.ProductInfo.Paths.SetupFolder;
                IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                string targetPath = packageInstallationInfo.Path.InstallFolder;
                foreach (var addOn in currentProduct.AddOnComponents)
                {
                    string addOnPrefix = new StringID(addOn.StringId).Prefix;
                    // A prefix match is enough, so an installed add-on counts as updated when the
                    // package carries any version with the same prefix.
                    if (packageInstallationInfo.EikInfos.GetAddonList(addOnPrefix).Count == 0)
                        continue;

                    // The hash list is read from the current product's setup folder because the
                    // matching copy in the new setup folder is deleted just below.
                    string addOnFilePath = path.Combine(currentSetupFolder, addOn.StringId, QUADARIO.EikonDM.Data.Constants.Filename.FilesHashXml);
                    RemoveFilesFromFileHashXml(addOnFilePath, targetPath);

                    IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();
                    string SetupDataFolder = path.Combine(packageInstallationInfo.Path.SetupFolder, addOn.StringId);
                    if (!directory.Delete(SetupDataFolder,true))
                    {
                        throw new PreprationFailedException(string.Format("Failed to deleted folder {0}", SetupDataFolder))
                            {
                                OpsConsoleStep = "EKNUPGPRST",
                                OpsConsoleStatus = "Error (File Copy Failed)"
                            };
                    }

                    IXmlSerializer serializer = Factory.ObjectProvider.GetInstance<IXmlSerializer>();
                    // Eikon.xml is loaded and saved once per removed add-on, so each save keeps
                    // the removals made in earlier iterations.
                    if (!serializer.TryLoad(packageInstallationInfo.Path.EikonXmlFile, out Data.Xml.EikonXml eikonXml))
                    {
                        throw new PreprationFailedException("Failed to load the Eikon.xml file")
                            {
                                OpsConsoleStep = "EKNUPGPRST",
                                OpsConsoleStatus = "Error (File Copy Failed)"
                            };
                    }
                    var eikonXmlAddOns = eikonXml.Version.AddOns;
                    foreach (var eikonxmlAddOn in eikonXmlAddOns)
                    {
                        // Matching is case-insensitive and removes only the first matching entry.
                        // Leaving the loop right after Remove also stops the foreach from going on
                        // over a collection it just changed.
                        if (string.Equals(eikonxmlAddOn.Text, addOn.StringId,
                            StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!eikonXml.Version.AddOns.Remove(eikonxmlAddOn))
                            {
                                throw new PreprationFailedException(string.Format("Failed to remove add-on stringId from Eikon.xml file: {0}", addOn.StringId))
                                    {
                                        OpsConsoleStep = "EKNUPGPRST",
                                        OpsConsoleStatus = "Error (File Copy Failed)"
                                    };
                            }
                            break;
                        }
                    }
                    // The file is saved even when no entry matched.
                    if (!serializer.Save(packageInstallationInfo.Path.EikonXmlFile, eikonXml))
                    {
                        throw new PreprationFailedException(string.Format("Failed to save the Eikon.xml file for stringID: {0}", addOn.StringId))
                            {
                                OpsConsoleStep = "EKNUPGPRST",
                                OpsConsoleStatus = "Error (File Copy Failed)"
                            };
                    }

                }
            }
        }

        /// <summary>
        /// The as-cast makes a product of another type fail the same way as having no product. Each
        /// call asks the product manager again, and many steps here call it.
        /// </summary>
        protected virtual Product4X GetCurrentProduct()
        {
            var productManager = Factory.ObjectProvider.GetInstance<IProductManager>();
            Product4X currentProduct = productManager.GetCurrentProduct() as Product4X;

            if (currentProduct == null)
            {
                throw new PreprationFailedException("No product installed.")
                {
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Others)"
                };
            }

            return currentProduct;
        }

        /// <summary>
        /// Copies the whole current install folder into the new one. This copy is the base that the
        /// delta path patches and that the add-ons-only path keeps.
        /// </summary>
        protected virtual void CopyPreviousFolderToInstallFolder()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.CopyPreviousFolderToInstallFolder"))
            {
                var currentProduct = GetCurrentProduct();
                IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                string sourceInstallFolder = currentProduct.ProductInfo.Paths.InstallFolder;
                string targetInstallFolder = packageInstallationInfo.Path.InstallFolder;
                IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();

                if (!directory.Copy(sourceInstallFolder, targetInstallFolder, true, true))
                {
                    throw new PreprationFailedException((int) EikonDMErrorCodeLegacy.CannotMoveFile,
                        string.Format("Cannot copy file from {0} to {1}", sourceInstallFolder, targetInstallFolder))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (File Copy Failed)"
                    };
                }
            }
        }

        //Move the Setup and ConfigMachine folders and the Root.EXE/Root.XML files from the extracted package into their right path.
        protected virtual void ManageEikonDataFilesForCore()
        {
            // The four moves are joined with ||, so they stop at the first false. For example, if
            // the ConfigMachine move fails, Setup has already moved and the two Root files are not
            // tried.
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.CopyPreviousFolderToInstallFolder"))
            {
                IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();
                EikonPath4X eikonPath = packageInstallationInfo.Path;
                IPath path = Factory.ObjectProvider.GetInstance<IPath>();

                var coreFromInstallInfo = packageInstallationInfo.EikInfos.GetCoreList().FirstOrDefault();
                if (coreFromInstallInfo == null)
                {
                    throw new PreprationFailedException("No product to be installed.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (File Copy Failed)"
                    };
                }
                if (!directory.Move(path.Combine(coreFromInstallInfo.ExtractedFolder, "Setup"),
                    eikonPath.SetupFolder, true, true)
                    || !directory.Move(path.Combine(coreFromInstallInfo.ExtractedFolder, "ConfigMachine"), 
                        eikonPath.ConfigMachineFolder, true, true)
                    || !directory.Move(path.Combine(coreFromInstallInfo.ExtractedFolder, "Root.EXE"),
                        path.Combine(eikonPath.SetupFolder, "Root.EXE"), true, true)
                    || !directory.Move(path.Combine(coreFromInstallInfo.ExtractedFolder, "Root.XML"),
                        path.Combine(eikonPath.SetupFolder, "Root.XML"), true, true))
                {
                    throw new PreprationFailedException(
                        string.Format("Failed to move the product files.")) { OpsConsoleStep = "EKNUPGPRST", OpsConsoleStatus = "Error (File Copy Failed)" };
                }
                CopySetupFilesForSingleDesktop(coreFromInstallInfo);
                // Runs after the package's ConfigMachine folder has been moved in, so the current
                // product's ConfigMachine content is copied on top of it.
                CopyConfigMachineFolder();
            }
        }

        protected virtual void ManageFileForCoreFromBase()
        {
            // Keeps the base fresh-install core step reachable as a virtual call, because this
            // class overrides ManageFileForCore.
            base.ManageFileForCore();
        }

        protected virtual void ManageFileForAddonsFromBase()
        {
            // Keeps the base add-on step reachable as a virtual call, because this class overrides
            // ManageFileForAddons.
            base.ManageFileForAddons();
        }

        protected override void ManageFileForAddons()
        {
            // The base add-on files are placed first. The installed transforms are then carried
            // into the setup folders.
            ManageFileForAddonsFromBase();
            ManageTransformForAddOn();
        }

        /// <summary>
        /// Carries MST transforms applied to installed add-ons into the setup folders, so that the
        /// upgraded add-on can reuse them. It returns early when no add-ons are installed or when
        /// GetUseMsiFromVersion is false for the installed version.
        /// </summary>
        protected virtual void ManageTransformForAddOn()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.ManageTransformForAddOn"))
            {
                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var eikInformationList = info.EikInfos.GetAddonList("");

                var currentProduct = GetCurrentProduct();
                var addOns = currentProduct.AddOnComponents;
                var productManager = Factory.ObjectProvider.GetInstance<IProductManager>();
                bool useLastMSIPackage = productManager.GetUseMsiFromVersion(currentProduct.Info.Version);

                // The add-ons are materialised into a list once, so that Any and the
                // FirstOrDefault inside the loop do not enumerate the source again.
                var componentInstances = addOns as IList<Data.Component.InstallComponent> ?? addOns.ToList();
                if (addOns == null || !componentInstances.Any() || !useLastMSIPackage)
                {
                    return;
                }

                foreach (var eikInformation in eikInformationList)
                {
                    StringID targetStringIdObj = new StringID(eikInformation.InstallWorkflow.StringId);
                    // Takes the first installed add-on whose StringId starts with the package
                    // entry's prefix. StartsWith here uses the current culture and is
                    // case-sensitive.
                    var existingAddOn1 = componentInstances.FirstOrDefault(item => item.StringId.StartsWith(targetStringIdObj.Prefix));
                    if (existingAddOn1 != null)
                    {
                        // Copies only when the version differs or the entry is flagged. Entries
                        // created by AddAddOnsInEikInfoListForUpgradeAddOnsOnly reuse the
                        // installed StringId and have IsCopyFilesRequired set to false, so they
                        // never copy.
                        if (!string.Equals(existingAddOn1.StringId, eikInformation.InstallWorkflow.StringId, StringComparison.CurrentCultureIgnoreCase)
                            || eikInformation.IsCopyFilesRequired)
                        {
                            IPath path = Factory.ObjectProvider.GetInstance<IPath>();

                            string currentSetupFolder = path.Combine(currentProduct.ProductInfo.Paths.SetupFolder, existingAddOn1.StringId);
                            string updateSetupFolder = path.Combine(info.Path.SetupFolder, eikInformation.InstallWorkflow.StringId);
                            // The MST files go both to the new setup folder of the package's
                            // StringId and back into the installed add-on's own setup folder.
                            CopyMSTFiles(currentSetupFolder, updateSetupFolder);
                            CopyMSTFiles(currentSetupFolder, currentSetupFolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs exactly one .msi file in sourceSetupFolder\MSI. Both zero and several files throw.
        /// The ProductCode read from that MSI is then used to ask Windows Installer for the
        /// product's Transforms and cache folder, and every .mst found there is copied to
        /// targetSetupFolder\MST.
        /// </summary>
        private void CopyMSTFiles(string sourceSetupFolder, string targetSetupFolder)
        {
            IMsiTool msiTool = Factory.ObjectProvider.GetInstance<IMsiTool>();
            IFile file = Factory.ObjectProvider.GetInstance<IFile>();
            IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
            IPath path = Factory.ObjectProvider.GetInstance<IPath>();
            IDirectory directory = Factory.ObjectProvider.GetInstance<IDirectory>();
            ILogger logger = Factory.ObjectProvider.GetInstance<ILogger>();

            string[] msiFiles = directory.GetFiles(path.Combine(sourceSetupFolder, "MSI"), "*.msi", SearchOption.TopDirectoryOnly);
            if (msiFiles == null || msiFiles.Length != 1)
            {
                throw new PreprationFailedException("There are more than one MSI files in the package.")
                {
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (File Copy Failed)"
                };
            }

            IParameters settings = Factory.ObjectProvider.GetInstance<IParameters>();
            string LogInstallDir = settings.GetLogsPath();

            var msiTool1 = Factory.ObjectProvider.GetInstance<IMsiTool>();
            string productCode = string.Empty;
            using (var msiPackage = msiTool1.GetMsiPackage(msiFiles[0], LogInstallDir))
            {
                if (msiPackage == null)
                {
                    throw new InstallationException("MSI information cannot be loaded.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.PreprarationFailed,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (File Copy Failed)"
                    };
                }
                msiPackage.GetProperty("ProductCode", out productCode);
            }

            // When the product has no transforms recorded, nothing is copied and only a trace is
            // written.
            string transformList = msiTool.GetProductInfo(productCode, "Transforms");
            if (string.IsNullOrEmpty(transformList))
            {
                logger.Trace("No MST files was applied for this product {0}", productCode);
                return;
            }

            // Per-machine installs, where InstallType is "MACHINE", and per-user installs have
            // different installer cache locations. A missing cache folder ends the method quietly.
            string mstInstallerCacheFolder = msiTool.GetWindowsInstallerCachePath(productCode, packageInstallationInfo.InstallType == "MACHINE");
            if (!directory.Exists(mstInstallerCacheFolder))
            {
                logger.Trace("Installer cache location does not exist {0}", mstInstallerCacheFolder);
                return;
            }

            string mstTargetInstallfolder = path.Combine(targetSetupFolder, "MST");

            // The MST folder is created on demand, because the target setup folder may not have
            // one yet.
            if (!directory.Exists(mstTargetInstallfolder))
                directory.CreateDirectory(mstTargetInstallfolder);

            string[] mstFiles = file.SearchFileByPattern(mstInstallerCacheFolder, "*.mst", false);
            foreach (var filePath in mstFiles)
            {
                // Files are copied flat by file name, and existing files with the same name are
                // overwritten.
                file.Copy(filePath, path.Combine(mstTargetInstallfolder, path.GetFileName(filePath)), true);
            }

        }

        /// <summary>
        /// Runs only when IsRequiredCopy2013Runtime is set. It copies msvcp120.dll and msvcr120.dll
        /// from the new install folder's Bin into the current product's InstallRootFolder,
        /// overwriting them. The || skips the second copy if the first fails.
        /// </summary>
        protected virtual void Copy2013RuntimeLibToRootFolder()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.Copy2013RuntimeLibToRootFolder"))
            {
                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                if (!info.IsRequiredCopy2013Runtime) return;

                var currentProduct = GetCurrentProduct();

                IFile file = Factory.ObjectProvider.GetInstance<IFile>();
                IPath path = Factory.ObjectProvider.GetInstance<IPath>();
                const string msvcp120Name = "msvcp120.dll";
                const string msvccr120Name = "msvcr120.dll";
                string targetFolder = info.Path.InstallFolder;
                string rootFolder = currentProduct.ProductInfo.Paths.InstallRootFolder;
                string msvcpSourceFilePath = path.Combine(targetFolder, "Bin", msvcp120Name);
                string msvcrSourceFilePath = path.Combine(targetFolder, "Bin", msvccr120Name);

                string msvcpTargetFilePath = path.Combine(rootFolder, msvcp120Name);
                string msvcrTargetFilePath = path.Combine(rootFolder, msvccr120Name);

                if (!file.Copy(msvcpSourceFilePath, msvcpTargetFilePath, true) || !file.Copy(msvcrSourceFilePath, msvcrTargetFilePath, true))
                {
                    throw new PreprationFailedException(string.Format("Failed to copy runtime files to {0}", rootFolder))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (File Copy Failed)"
                    };
                }
            }
        }

        /// <summary>
        /// An upgrade with no EikInfos entries has nothing newer to install. It throws an
        /// UpgradeException with the localised message and the ProductIsAlreadyInstalled state. The
        /// base check is not called.
        /// </summary>
        protected override void CheckEikInfosList()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.CheckEikInfosList"))
            {
                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var eiks = info.EikInfos;

                if (eiks.Count == 0)
                {
                    var messageManager = Factory.ObjectProvider.GetInstance<IMessagesManager>();
                    var message = messageManager.GetMessage("Version_IsAlreadyInstall_MSG");
                    throw new UpgradeException((int)EikonDMErrorCodeLegacy.ProductWorkflowNotContainsPackage, message)
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.ProductIsAlreadyInstalled,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)"
                    };
                }
            }
        }

        /// <summary>
        /// In an add-ons-only upgrade, builds a "Full" "Product" entry from the installed product's
        /// EikonXml, so that steps requiring a core entry still find one. It has no tasks, and
        /// IsCopyFilesRequired is set to false.
        /// </summary>
        protected void AddCoreInEikInfoListForUpgradeAddOnsOnly()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.AddCoreInEikInfoListForUpgradeAddOnsOnly"))
            {
                var currentProduct = GetCurrentProduct();
                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();


                var eikInformation = new EikInformation()
                {
                    InstallWorkflow = new InstallWorkflow()
                    {
                        PackageVersion = currentProduct.EikonXml.MsiProductVersion,
                        PackageType = "Product",
                        PackageBinaryType = "Full",
                        ExcelTarget = currentProduct.EikonXml.ExcelTarget,
                        PackageName = currentProduct.EikonXml.Name,
                        EikonVersion = currentProduct.EikonXml.MsiProductVersion,
                        StringId = currentProduct.EikonXml.FriendlyVersionName,
                        Tasks = new List<InstallWorkflowTask>()
                    },
                    IsCopyFilesRequired = false
                };
                // Inserted at the front, ahead of any add-on entries.
                info.EikInfos.Insert(0, eikInformation);
            }
        }

        /// <summary>
        /// Adds a "Full" "Addon" entry for each installed add-on that the package does not carry,
        /// using the installed version. The resulting list then describes the complete set of
        /// add-ons after the upgrade.
        /// </summary>
        protected void AddAddOnsInEikInfoListForUpgradeAddOnsOnly()
        {
            using (Log.BlocLog log = new Log.BlocLog("ManageFilesForUpgradePackageTask.AddAddOnsInEikInfoListForUpgradeAddOnsOnly"))
            {
                var currentProduct = GetCurrentProduct();
                var info = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();

                foreach (var addon in currentProduct.AddOnComponents)
                {
                    string addOnPrefix = new StringID(addon.StringId).Prefix;
                    // Prefixes the package already carries are skipped, so no add-on gets two
                    // entries.
                    if (info.EikInfos.GetAddonList(addOnPrefix).Count != 0)
                        continue;

                    var eikInformation = new EikInformation()
                    {
                        InstallWorkflow = new InstallWorkflow()
                        {
                            PackageVersion = addon.Version,
                            PackageType = "Addon",
                            PackageBinaryType = "Full",
                            ExcelTarget = currentProduct.EikonXml.ExcelTarget,
                            PackageName = addon.Name,
                            EikonVersion = currentProduct.EikonXml.MsiProductVersion,
                            StringId = addon.StringId,
                            Tasks = new List<InstallWorkflowTask>()
                        }, IsCopyFilesRequired = false
                    };
                    info.EikInfos.Add(eikInformation);
                }
            }
        }

        #endregion
    }
}
