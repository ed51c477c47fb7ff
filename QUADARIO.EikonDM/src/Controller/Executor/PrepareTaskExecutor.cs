/*
 * Prepares a new installation folder from an unpacked package before the install runs. For a
 * product package, Execute first removes leftover EikonDM_* entries and requires that any existing
 * install folder can be deleted. It then moves or copies the Setup, ConfigMachine, Root.EXE and
 * Root.XML items into the installing paths and carries over MST transforms. Finally it lays down
 * the program files, either as a full copy or as a diff applied over a copy of the current
 * installation. MoveFiles copies when the run comes from an MSI and moves otherwise, and every
 * step reads the paths of the IInstallInfo given to the constructor. Add-on packages and a null
 * package type return 0 untouched; other failures give -2, and a locked install folder gives -125.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Msi;
using System.Windows.Interop;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Controller.Executor
{
    class PrepareTaskExecutor : InstallWorkflowTaskExecutor
    {
        private readonly IFile _fileTool;
        private readonly IPath _pathTool;
        private readonly IDiffTool _diffTool;
        private readonly IMsiTool _msiTool;
        private readonly ISystemTool _systemTool;
        private readonly IXmlSerializer _xmlSerializer;
        private readonly IProductManager _productMgr;
        private readonly IParameters _parameters;
        private readonly ILogger _logger;
        private readonly IInstallInfo _installInfo;

        /// <summary>
        /// Root of the unpacked package; the Setup, ConfigMachine, Files, Files.LAS and
        /// FilesDiff.xml paths are all built under it.
        /// </summary>
        private readonly string _sourcePath;
        private readonly string _stringId;
        private readonly string _packageType;
        private readonly string _binType;
        /// <summary>
        /// When true, package content is copied rather than moved, so the source stays in place.
        /// </summary>
        private readonly bool _isRunFromMsi;

        internal PrepareTaskExecutor(IInstallInfo installInfo,
                                     string sourcePath,
                                     string stringId,
                                     string packageType,
                                     string binType,
                                     bool isRunFromMsi)
        {
            // Only installInfo is checked; the string arguments may be null, and a null package
            // type or bin type just skips the matching step in Execute.
            if (installInfo == null)
                throw new ArgumentNullException("installInfo");

            // Every collaborator is resolved once here, so ObjectProvider must already be set up
            // before this executor is constructed.
            _fileTool = ObjectProvider.GetInstance<IFile>();
            _pathTool = ObjectProvider.GetInstance<IPath>();
            _diffTool = ObjectProvider.GetInstance<IDiffTool>();
            _msiTool = ObjectProvider.GetInstance<IMsiTool>();
            _systemTool = ObjectProvider.GetInstance<ISystemTool>();
            _xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            _productMgr = ObjectProvider.GetInstance<IProductManager>();
            _parameters = ObjectProvider.GetInstance<IParameters>();
            _logger = ObjectProvider.GetInstance<ILogger>();

            _installInfo = installInfo;
            _sourcePath = sourcePath;
            _stringId = stringId;
            _packageType = packageType;
            _binType = binType;
            _isRunFromMsi = isRunFromMsi;
        }

        public override int Execute()
        {
            int result = 0;

            // A package type other than "product" or "addon", or a null one, falls through and
            // returns 0.
            if (_packageType != null)
            {
                if (_packageType.Equals("product",
                                        StringComparison.OrdinalIgnoreCase))
                {
                    // delete temp directories before install
                    string[] tempDirectories = _fileTool.SearchFileByPattern(
                                                         _installInfo.InstallingPaths.EikonDataRootFolder,
                                                         "EikonDM_*",
                                                         false);
                    // Each match of EikonDM_* under the Eikon data root is deleted before anything
                    // is copied; a failed delete here is ignored.
                    foreach (string tempDirectory in tempDirectories)
                    {
                        _pathTool.Delete(tempDirectory, true, false);
                    }

                    //Check if the install folder is locked.
                    if (_pathTool.Exist(_installInfo.InstallingPaths.InstallFolder) &&
                        !_pathTool.Delete(_installInfo.InstallingPaths.InstallFolder, true, false))
                    {
                        _logger.Error("Preparation failed as the folder was locked: {0}",
                                      _installInfo.InstallingPaths.InstallFolder);
                        // The install folder is deleted up front, so a folder that exists but
                        // cannot be removed stops preparation before any file is moved.
                        return -125;
                    }

                    // These four paths are the fixed layout expected inside the package root.
                    string templateSetupFolder = _pathTool.Combine(_sourcePath, "Setup");
                    string templateConfigMachineFolder = _pathTool.Combine(_sourcePath, "ConfigMachine");
                    string templateRootExe = _pathTool.Combine(_sourcePath, "Root.EXE");
                    string templateRootXml = _pathTool.Combine(_sourcePath, "Root.XML");

                    //copy root setup to install
                    if (!MoveFiles(templateSetupFolder, _installInfo.InstallingPaths.SetupFolder) ||
                        !MoveFiles(templateConfigMachineFolder, _installInfo.InstallingPaths.ConfigMachineFolder) ||
                        !MoveFiles(templateRootExe, _pathTool.Combine(_installInfo.InstallingPaths.SetupFolder,
                                                                      "Root.EXE")) ||
                        !MoveFiles(templateRootXml, _pathTool.Combine(_installInfo.InstallingPaths.SetupFolder,
                                                                      "Root.XML")))
                    {
                        // The || chain short-circuits, so the first failed move stops the rest;
                        // items already moved are not put back.
                        return -2;
                    }

                    //Copy Transform, if any
                    CopyTransform();

                    // With a null bin type only the setup part is prepared and Execute returns 0.
                    if (_binType != null)
                    {
                        string sourceFiles = _pathTool.Combine(_sourcePath, "Files");
                        string sourceFilesLas = _pathTool.Combine(_sourcePath, "Files.LAS");

                        // The LAS variant is used only when the system supports a large address
                        // space and the package actually has a Files.LAS folder.
                        bool needToCopyLas = _systemTool.IsSupportLargeAddressSpace() &&
                                             _pathTool.Exist(sourceFilesLas);

                        if (_binType.Equals("full", StringComparison.OrdinalIgnoreCase))
                        {
                            // A full package writes straight into the install folder, which was
                            // emptied above.
                            if (!PrepareFullPackage(sourceFiles, sourceFilesLas, needToCopyLas))
                                result = -2;
                        }
                        else if (_binType.Equals("diff", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!PrepareDiffPackage(sourceFiles, sourceFilesLas, needToCopyLas))
                            {
                                // A failed diff leaves a half-built folder, so the new install
                                // folder is deleted before reporting -2.
                                _pathTool.Delete(_installInfo.InstallingPaths.InstallFolder, true, false);
                                result = -2;
                            }
                        }
                    }
                }
                else if (_packageType.Equals("addon",
                                        StringComparison.OrdinalIgnoreCase))
                {
                    //Nothing
                }
            }
            // Stays 0 when the bin type is neither "full" nor "diff", in which case no program
            // files are laid down.
            return result;
        }

        /// <summary>
        /// Both branches call the directory helpers, even for the Root.EXE and Root.XML files;
        /// returns false as soon as the chosen operation fails.
        /// </summary>
        private bool MoveFiles(string source, string destination)
        {
            if (_isRunFromMsi)
            {
                if (!_pathTool.CopyDirectory(source, destination, true, true))
                    return false;
            }
            else
            {
                if (!_pathTool.MoveDirectory(source, destination, true))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Puts the package Files folder into the install folder, then overlays Files.LAS if asked;
        /// returns false on the first failed step.
        /// </summary>
        private bool PrepareFullPackage(string sourceFiles, string sourceFilesLas, bool needToCopyLas)
        {
            if (!MoveFiles(sourceFiles, _installInfo.InstallingPaths.InstallFolder))
            {
                // From an MSI, MoveFiles has already tried a copy, so there is nothing left to
                // fall back to.
                if (_isRunFromMsi) return false;

                //If enough space as to move is not enabled yet, then try to copy directory.
                _logger.Information("Failed to move a folder. Try to copy it insteads.");
                // Outside an MSI run a failed move is retried as a copy into the same install
                // folder.
                if (!_pathTool.CopyDirectory(sourceFiles, _installInfo.InstallingPaths.InstallFolder, true, true))
                    return false;
            }

            // LAS files are copied after the base files, into the same install folder.
            if (needToCopyLas && !_pathTool.CopyDirectory(sourceFilesLas, _installInfo.InstallingPaths.InstallFolder, true, true))
                return false;

            return true;
        }

        /// <summary>
        /// Builds the new install folder as a copy of the current installation and then applies
        /// FilesDiff.xml: added files are copied in, removed files are deleted and RTPatch files
        /// are applied. Any failed step returns false at once, and the caller then deletes the
        /// install folder.
        /// </summary>
        private bool PrepareDiffPackage(string sourceFiles, string sourceFilesLas, bool needToCopyLas)
        {
            // With no current installation there is nothing to diff against, so this reports
            // success without copying any program files.
            if (_installInfo.Current == null)
                return true;

            //Copy files from existing installation into new installation folder
            if(!_pathTool.CopyDirectory(_installInfo.Current.Paths.InstallFolder,
                                       _installInfo.InstallingPaths.InstallFolder, true, true))
            {
                // The current install folder is copied whole before the add-on files are taken
                // back out of it.
                return false;
            }

            //Remove addons from current installation folder
            RemoveAddonFiles();

            //Copy Large Address Space files
            if (needToCopyLas &&
                !_pathTool.CopyDirectory(sourceFilesLas, sourceFiles, true, true))
            {
                // Files.LAS is copied over the package Files folder, not the install folder, so
                // diff entries that read from that folder pick up the LAS versions.
                return false;
            }

            // FilesDiff.xml must sit at the package root; if it fails to load, the diff fails.
            string filesDiffFile = _pathTool.Combine(_sourcePath, "FilesDiff.xml");
            FilesDiffXml filesDiffXml;
            if (!_xmlSerializer.TryLoad(filesDiffFile, out filesDiffXml))
                return false;

            // A diff file with no Folders element has nothing to apply and counts as success.
            if (filesDiffXml.Folders == null)
                return true;

            // Each folder node is handled in order: Add first, then Remove, then Patch, so a file
            // may be replaced and then patched within the same pass.
            foreach (DiffFolderNode diffFolderNode in filesDiffXml.Folders)
            {
                string sourceFolder = diffFolderNode.Name;
                string targetFolder = diffFolderNode.Target;

                // Browse files that have been added or Modified
                if (diffFolderNode.Add != null &&
                    diffFolderNode.Add.Files != null)
                {
                    // Blank entries are dropped so they never turn into a bare folder path.
                    string[] files = (from @file in diffFolderNode.Add.Files
                                      where !string.IsNullOrWhiteSpace(@file)
                                      select @file).ToArray();

                    foreach (string file in files)
                    {
                        // The source is taken from the node's Name under the package root, and the
                        // target from its Target with the file appended.
                        string sourceFile = _pathTool.Combine(_sourcePath,
                                                              sourceFolder,
                                                              file);
                        string targetFile = _pathTool.Combine(targetFolder,
                                                              file);
                        // Example: Target "[INSTALLDIR]\bin" with file "a.dll" gives
                        // "[INSTALLDIR]\bin\a.dll", which becomes "C:\New\bin\a.dll" when the
                        // install folder is "C:\New".
                        targetFile = targetFile.Replace("[INSTALLDIR]", _installInfo.InstallingPaths.InstallFolder);
                        if (!_fileTool.Copy(sourceFile, targetFile, true))
                            return false;
                    }
                }

                //Delete all files that are in "Remove" elements
                if (diffFolderNode.Remove != null &&
                    diffFolderNode.Remove.Files != null)
                {
                    // The Remove paths are built the same way as Add targets: Target plus file,
                    // with [INSTALLDIR] replaced by the new install folder.
                    string[] files = (from @file in diffFolderNode.Remove.Files
                                      where !string.IsNullOrWhiteSpace(@file)
                                      select @file).ToArray();

                    // Any stops at the first Delete that returns false, so later files in the list
                    // are left in place and the diff fails.
                    if (files.Select(removeFile => _pathTool.Combine(targetFolder, removeFile))
                        .Select(targetFile => targetFile.Replace("[INSTALLDIR]",
                                                       _installInfo.InstallingPaths.InstallFolder))
                        .Any(targetFile => !_fileTool.Delete(targetFile)))
                    {
                        return false;
                    }
                }

                //Patch the "modified" files
                if (diffFolderNode.Patch != null &&
                    diffFolderNode.Patch.Files != null)
                {
                    string[] files = (from @file in diffFolderNode.Patch.Files
                                      where !string.IsNullOrWhiteSpace(@file)
                                      select @file).ToArray();

                    // A missing Type counts as empty, and only "rtpatch" (in any case) is applied;
                    // any other type skips the whole Patch list without error.
                    string patchType = diffFolderNode.Patch.Type ?? string.Empty;
                    if (patchType.Equals("rtpatch", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (string file in files)
                        {
                            // Example: file "bin\a.dll" in folder node "Files" gives the patch
                            // file "<source>\Files\bin\a.dll.RTP".
                            string filePatchFileName = _pathTool.Combine(_sourcePath, sourceFolder, file);
                            filePatchFileName = filePatchFileName + ".RTP";

                            // The patch target is the directory part of the entry under the new
                            // install folder, not the file itself; for "bin\a.dll" it is
                            // "<install>\bin".
                            string filePathInNewInstall = _pathTool.GetDirectoryName(file);
                            filePathInNewInstall = _pathTool.Combine(_installInfo.InstallingPaths.InstallFolder,
                                                                     filePathInNewInstall);
                            if (!_diffTool.RtPatch(filePathInNewInstall, filePatchFileName))
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Carries MST transforms from the current installation into the new Setup folder and
        /// strips the transform from MSI_PARAMETERS. Nothing happens when there is no current
        /// installation.
        /// </summary>
        private void CopyTransform()
        {
            if (_installInfo.Current == null)
                return;

            string companyKey;
            string productKey;
            _productMgr.SplitStringId(_stringId, out companyKey, out productKey);

            // An existing Setup\MST folder of the current installation is copied whole into the
            // new Setup\MST folder; the copy result is not checked.
            string sourceTransformFolder  = _pathTool.Combine(_installInfo.Current.Paths.SetupFolder,
                                                              "MST");

            if (_pathTool.Exist(sourceTransformFolder))
            {
                _pathTool.CopyDirectory(sourceTransformFolder,
                                       _pathTool.Combine(_installInfo.InstallingPaths.SetupFolder,
                                                        "MST"), true, true);
            }

            string transformCommand;
            string newParamMsi = _parameters.GetValue("MSI_PARAMETERS");
            // RemoveTransformFromCommand returns the parameters without the transform and hands
            // back the removed fragment through transformCommand.
            string result = _msiTool.RemoveTransformFromCommand(newParamMsi, out transformCommand);

            // The stripped parameters replace MSI_PARAMETERS, so later steps read them without the
            // transform.
            _parameters.SetValue("MSI_PARAMETERS", result, "n/a");

            _logger.Trace("newParamMSI={0}", result);

            // Example: "TRANSFORMS=C:\t\x.mst" splits into two parts, and "C:\t\x.mst" becomes the
            // transform path; a fragment with no '=' gives one part and is skipped.
            string[] command = transformCommand.Split(new[]{'='});
            if (command.Length > 1)
            {
                string transformPath = command[1];

                _logger.Trace("transformPath={0}", transformPath);

                if (_fileTool.Exists(transformPath))
                {
                    string beSavedPath = _pathTool.Combine(_installInfo.InstallingPaths.SetupFolder,
                                                           "MST",
                                                           _pathTool.GetFileName(transformPath));
                    _fileTool.Copy(transformPath, beSavedPath, true);
                }
            }
        }

        /// <summary>
        /// Takes the current product's add-on files back out of the freshly copied install folder.
        /// It also removes now-empty folders and drops those add-ons from the new eikon XML, so the
        /// new installation does not list them. Every problem here is logged and never fails the
        /// diff.
        /// </summary>
        private void RemoveAddonFiles()
        {
            Product product = _productMgr.GetCurrentProduct();

            // Without an add-on list in the current product's eikon XML there is nothing to
            // remove.
            if (product == null ||
                product.EikonXml == null ||
                product.EikonXml.Version == null ||
                product.EikonXml.Version.AddOns == null)
            {
                return;
            }

            // Get the installed eikon.xml of new product
            EikonXml newEikonInstalledXml;
            // The load result is not checked directly; hasValidNewEikonXml decides whether the XML
            // is edited and saved later.
            _xmlSerializer.TryLoad(_installInfo.InstallingPaths.EikonXmlFile, out newEikonInstalledXml);
            bool hasValidNewEikonXml = newEikonInstalledXml != null &&
                                       newEikonInstalledXml.Version != null &&
                                       newEikonInstalledXml.Version.AddOns != null;
            // Directories of deleted files, each stored once, so they can be checked for emptiness
            // after all add-ons are handled.
            List<string> folders = new List<string>();
            // The nodes are collected here and removed only after the loop ends.
            List<EikonAddOnNode> removeEikonAddonNodes = new List<EikonAddOnNode>();
            // Null nodes and blank add-on IDs are skipped, and each remaining ID names a subfolder
            // of the current Setup folder.
            foreach (string addonStringId in from node in product.EikonXml.Version.AddOns
                                            where node != null && !string.IsNullOrWhiteSpace(node.Text)
                                            select node.Text)
            {
                // An exception while handling one add-on is logged and the loop moves on to the
                // next one.
                try
                {
                    //Load addon installation xml file
                    string addonSetupFolder = _pathTool.Combine(_installInfo.Current.Paths.SetupFolder,
                                                                addonStringId);
                    // The Add-on*Installation.xml manifests are read from the current
                    // installation's Setup folder, while the files are deleted from the new
                    // install folder.
                    string[] addonInstallXmlFiles = _fileTool.SearchFileByPattern(addonSetupFolder,
                                                                                  "Add-on*Installation.xml",
                                                                                  false);

                    if (addonInstallXmlFiles.Length <= 0)
                        continue;

                    foreach (string addonInstallXmlFile in addonInstallXmlFiles)
                    {
                        AddOnInstallationXml addonInstallXml;
                        // A manifest that fails to load, or whose ID differs from the folder's
                        // add-on ID, is skipped with a warning, and the other manifests are still
                        // tried.
                        if (!_xmlSerializer.TryLoad(addonInstallXmlFile, out addonInstallXml))
                        {
                            _logger.Warning("This file cannot load properly [{0}]. EikonDM cannot continue the process.",
                                            addonInstallXmlFile);
                            continue;
                        }
                        if (!addonInstallXml.Id.Equals(addonStringId,
                                                       StringComparison.OrdinalIgnoreCase))
                        {
                            _logger.Warning(
                                "String ID in parameter [{0}] does not equal inside xml [{1}].",
                                addonStringId,
                                addonInstallXml.Id);
                            continue;
                        }

                        if (addonInstallXml.Files != null)
                        {
                            foreach (FileNode addonFile in addonInstallXml.Files)
                            {
                                // Each listed file path is taken relative to the new install
                                // folder, which at this point holds a copy of the current
                                // installation.
                                string fileToBeCanceled = _pathTool.Combine(_installInfo.InstallingPaths.InstallFolder, addonFile.Text);
                                // A directory is recorded only when its file was actually deleted.
                                if (_fileTool.Delete(fileToBeCanceled))
                                {
                                    string directoryPath = _pathTool.GetDirectoryName(fileToBeCanceled);
                                    if (!folders.Contains(directoryPath))
                                        folders.Add(directoryPath);
                                }
                            }

                            // Every node in the new eikon XML whose text matches the add-on ID,
                            // ignoring case, is queued for removal.
                            if (hasValidNewEikonXml)
                            {
                                removeEikonAddonNodes.AddRange(newEikonInstalledXml.Version.AddOns.Where(
                                        node => node != null).Where(eikonAddOnNode => eikonAddOnNode.Text.Equals(addonStringId,
                                                                                        StringComparison.OrdinalIgnoreCase)));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e.Message);
                }
            }

            foreach (string folderToBeDeleted in folders)
            {
                // Only directories left empty are deleted, and only the file's own directory, not
                // its parents; a failed delete just logs a warning.
                if(_pathTool.IsDirectoryEmpty(folderToBeDeleted))
                {
                    if (!_pathTool.Delete(folderToBeDeleted, true, true))
                    {
                        _logger.Warning("Cannot remove this empty folder [{0}]", folderToBeDeleted);
                    }
                }
            }

            if (hasValidNewEikonXml)
            {
                foreach (EikonAddOnNode eikonAddNode in removeEikonAddonNodes)
                {
                    newEikonInstalledXml.Version.AddOns.Remove(eikonAddNode);
                }
                // The XML is saved whenever it is valid, even if no node was removed; a failed
                // save is only logged.
                if (!_xmlSerializer.Save(_installInfo.InstallingPaths.EikonXmlFile, newEikonInstalledXml))
                {
                    _logger.Warning("The uninstllation process cannot update addon string ID in [{0}].",
                                    _installInfo.InstallingPaths.EikonXmlFile);
                }
            }
        }
    }
}
