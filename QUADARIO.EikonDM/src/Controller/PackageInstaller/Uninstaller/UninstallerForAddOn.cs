/*
 * Removes an installed add-on. Run uninstalls the add-on's MSI package, clears its registry keys,
 * deletes the files it installed and its setup folder, drops its id from Eikon.xml, and appends an
 * Uninstall entry to the shared update history. RunForUpgrade does the same but leaves the files,
 * the setup folder and Eikon.xml untouched. Failures are raised as InstallationException or
 * PreprationFailedException, so both entry points return 0 whenever they return at all. The DFO
 * and INSL uninstallers override the virtual steps, and the Before events let listeners see each
 * action before it is carried out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Msi;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    internal class UninstallerForAddOn : Uninstaller
    {
        /// <summary>
        /// Any step that throws aborts the steps after it, so the 0 result means all four steps
        /// finished.
        /// </summary>
        internal override int Run()
        {
            using (var blocLog = new BlocLog("UninstallerForAddOn.RunForUpgrade"))
            {
                ////Shortcut and control panel are uninstalled with Windows uninstaller so nothing to do here
                UninstallMsi();
                UninstallRegistryKeys();
                // RemoveFiles must come after the MSI and registry steps. It recursively deletes
                // SetupFolder\StringId, which holds the MSI folder and the Registration .reg files
                // those earlier steps read.
                RemoveFiles();
                AppendUpdateHistoryInformation();
                
                return 0;
            }
        }

        /// <summary>
        /// Reads the add-on's installation XML, deletes each file it lists under targetInstallPath,
        /// and then prunes folders left empty. A file that fails to delete throws at once, so later
        /// files stay on disk and no folder is pruned.
        /// </summary>
        protected void RemoveFilesFromAddOnInstallationXml(string addOnInstallationXmlPath, string targetInstallPath)
        {
            var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            var path = ObjectProvider.GetInstance<IPath>();
            var file = ObjectProvider.GetInstance<IFile>();

            AddOnInstallationXml addOnInstallationXml;
            if (!xmlSerializer.TryLoad(addOnInstallationXmlPath, out addOnInstallationXml))
            {
                throw new PreprationFailedException(string.Format("Failed to load add-on installation XML for {0}", addOnInstallationXmlPath));
            }

            // Folders are only collected here and examined after every file is gone, so a folder
            // holding several listed files is not tested for emptiness too early.
            var directories = new List<string>();
            foreach (var fileNode in addOnInstallationXml.Files)
            {
                // Entries in Files are relative paths: for example, text Sub\a.dll under C:\App
                // gives C:\App\Sub\a.dll, and its folder C:\App\Sub is recorded.
                var fileToRemove = path.Combine(targetInstallPath, fileNode.Text);
                var folder = path.GetDirectoryName(fileToRemove);
                // Listeners are notified before each deletion, including one that then fails.
                this.OnBeforeRemoveFile(new BeforeRemoveFileEventArgs(fileToRemove));
                if (!file.Delete(fileToRemove))
                {
                    throw new PreprationFailedException(string.Format("Failed to deleted file {0}", targetInstallPath));
                }

                if (!directories.Contains(folder))
                {
                    directories.Add(folder);
                }
            }

            var directoryCheck = ObjectProvider.GetInstance<IDirectory>();
            // installRoot always ends in exactly one separator: both C:\App and C:\App\ become
            // C:\App\ (length 7). Folder C:\App\Sub normalises to length 11 and passes the loop
            // test, while its parent C:\App gives length 7 and ends the walk.
            var installRoot = targetInstallPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var directory in directories.Distinct())
            {
                var folderToDelete = directory;
                // Walks from each file's folder up through its parents, deleting each one that is
                // empty. The loop continues only while the folder lies inside targetInstallPath,
                // compared ignoring case and trailing separators, so the install folder itself is
                // never deleted.
                while (folderToDelete != null && (folderToDelete.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar).Length > installRoot.Length
                       && folderToDelete.StartsWith(installRoot, StringComparison.OrdinalIgnoreCase))
                {
                    this.OnBeforeRemoveFolder(new BeforeRemoveFolderEventArgs(folderToDelete));
                    // The result of DeleteIfEmpty is not checked, so the walk moves up to the
                    // parent whether or not this folder was removed.
                    directoryCheck.DeleteIfEmpty(folderToDelete);
                    folderToDelete = directoryCheck.GetParentDirectory(folderToDelete);
                }
            }
        }

        /// <summary>
        /// Removes the add-on's files from InstallFolder, then its setup folder, then its Eikon.xml
        /// entry. The installation XML is read from SetupFolder\StringId before that folder is
        /// deleted, so these steps cannot be reordered.
        /// </summary>
        protected virtual void RemoveFiles()
        {
            using(new BlocLog("UninstallerForAddOn.RemoveFiles"))
            {
                var path = ObjectProvider.GetInstance<IPath>();
                var eikonPath = Component.Product.ProductInfo.Paths;
                var setupFolder = eikonPath.SetupFolder; 

                var file = ObjectProvider.GetInstance<IFile>();
                // Only the first file matching Add-on*Installation.xml is used.
                var addOnInstallationXml = file.SearchFileByPattern(path.Combine(setupFolder, Component.StringId), "Add-on*Installation.xml", false).FirstOrDefault();
                this.RemoveFilesFromAddOnInstallationXml(addOnInstallationXml, Component.Product.ProductInfo.Paths.InstallFolder);

                var directory = ObjectProvider.GetInstance<IDirectory>();
                var targetDirectory = path.Combine(setupFolder, Component.StringId);
                OnBeforeRemoveFolder(new BeforeRemoveFolderEventArgs(targetDirectory));
                // Recursively deletes SetupFolder\StringId, including its MSI and Registration
                // subfolders. A false result throws before Eikon.xml is touched.
                if (!directory.Delete(targetDirectory, true))
                {
                    throw new PreprationFailedException(string.Format("Failed to deleted folder {0}", targetDirectory));
                }


                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonXml eikonXml;
                if (!xmlSerializer.TryLoad(eikonPath.EikonXmlFile, out eikonXml))
                {
                    throw new PreprationFailedException("Failed to load the Eikon.xml file");
                }
                
                // Entries are matched to the component id ignoring case under the current culture.
                var addons = eikonXml.Version.AddOns;
                foreach (var addon in addons)
                {
                    if (string.Equals(addon.Text, Component.StringId, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Leaving the loop right after Remove means the enumeration does not go on
                        // over the list it just changed. A Remove that reports false throws
                        // instead.
                        if (eikonXml.Version.AddOns.Remove(addon))
                        {
                            break;
                        }
                        
                        throw new PreprationFailedException(string.Format("Failed to remove add-on stringId from Eikon.xml file: {0}", Component.StringId));
                    }
                }

                // Eikon.xml is rewritten even when no entry matched; a missing id is not treated
                // as an error.
                if (!xmlSerializer.Save<EikonXml>(eikonPath.EikonXmlFile, eikonXml))
                {
                    throw new PreprationFailedException(string.Format("Failed to save the Eikon.xml file for stringID: {0}", Component.StringId));
                }
                
                // A second copy is written to Bin64Folder\Eikon.xml only when that folder exists,
                // and a failed save there also throws.
                if (directory.Exists(eikonPath.Bin64Folder) && !xmlSerializer.Save<EikonXml>(Path.Combine(eikonPath.Bin64Folder, "Eikon.xml"), eikonXml))
                {
                    throw new PreprationFailedException(string.Format("Failed to save the Eikon.xml in binx64 file for stringID: {0}", Component.StringId));
                }
            }
        }

        /// <summary>
        /// Same sequence as Run but without RemoveFiles, so the add-on's files, setup folder and
        /// Eikon.xml entry stay in place.
        /// </summary>
        internal override int RunForUpgrade()
        {
            using (var blocLog = new BlocLog("UninstallerForAddOn.RunForUpgrade"))
            {
                UninstallMsi();
                UninstallRegistryKeys();
                AppendUpdateHistoryInformation();
                
                return 0;
            }
        }

        /// <summary>
        /// Uninstalls the first .msi found in SetupFolder\StringId\MSI. A missing package file, a
        /// null package object or an uninstall returning false each throw InstallationException
        /// tagged FailedToRemoveAddOns, which stops the run before the registry and file steps.
        /// </summary>
        protected override void UninstallMsi()
        {
            using (var blocLog = new BlocLog("UninstallerForAddOn.UninstallMsi"))
            {
                var path = ObjectProvider.GetInstance<IPath>();
                var directory = ObjectProvider.GetInstance<IDirectory>();
                var msiTool = ObjectProvider.GetInstance<IMsiTool>();

                string addOnFolder = path.Combine(Component.Product.ProductInfo.Paths.SetupFolder, this.Component.StringId);
                // TopDirectoryOnly means packages in subfolders of MSI are not found.
                var msiFiles = directory.GetFiles(path.Combine(addOnFolder, "MSI"), "*.msi", SearchOption.TopDirectoryOnly);

                if (msiFiles.Length <= 0)
                {
                    throw new InstallationException(string.Format("Could not find {0} for {1}", "*.msi", this.Component.StringId)) { CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns };
                }

                // When several packages are present, only the first one returned is uninstalled.
                string msiPath = msiFiles.FirstOrDefault();

                var parameters = ObjectProvider.GetInstance<IParameters>();
                // The package object is disposed when this block ends, on success and when one of
                // the exceptions below is thrown.
                using (IMsiPackage msiPack = msiTool.GetMsiPackage(msiPath, parameters.GetLogsPath()))
                {
                    if(msiPack == null)
                    {
                        throw new InstallationException("Failed to remove msi for " + this.Component.StringId) { CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns };
                    }

                    if (!string.IsNullOrWhiteSpace(msiPath))
                    {
                        this.OnBeforeUninstallMSI(new BeforeUninstallMSIEventArgs(msiPath));
                    }

                    // DATAEIKONINTSW-36982 : pass the property CALLEDBYDM from DM to upgrade component to find that if upgrade component is called by DM or not
                    var isSuccessful = msiPack.Uninstall("CALLEDBYDM=1");
                    if (!isSuccessful)
                    {
                        throw new InstallationException("Failed to remove msi for " + this.Component.StringId) { CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns };
                    }
                }
            }
        }

        /// <summary>
        /// The base add-on has no registration file, so this only logs; the DFO and INSL
        /// uninstallers override it to remove keys.
        /// </summary>
        protected override void UninstallRegistryKeys()
        {
            ObjectProvider.GetInstance<ILogger>().Information("There is no registration file for this addon: " + this.Component.StringId);
        }

        /// <summary>
        /// Listeners see the setup folder and id before the shortcut manager removes the shortcuts,
        /// and its bool is returned unchanged.
        /// </summary>
        protected override bool UninstallShortcuts()
        {
            var shortcut = ObjectProvider.GetInstance<IShortcutManagerEx>();
            this.OnBeforeUninstallShortcuts(new BeforeUninstallShortcutsEventArgs(new ShortcutInfo
                                                                         {
                                                                             SetupFolder = Component.Product.ProductInfo.Paths.SetupFolder,
                                                                             StringId = Component.StringId
                                                                         }));
            return shortcut.RemoveCurrentlyInstalledShortcutsAddOn(Component.Product.ProductInfo.Paths.SetupFolder, Component.StringId);
        }

        /// <summary>
        /// Per-machine is decided by an exact, case-sensitive comparison of InstallType with
        /// MACHINE. Any other value, lowercase machine included, is passed on as per-user.
        /// </summary>
        protected override bool UninstallControlPanel()
        {
            using (var blocLog = new BlocLog("UninstallerForAddOn.UninstallControlPanel"))
            {
                var controlPanel = ObjectProvider.GetInstance<IControlPanelManagerEx>();

                OnBeforeUninstallControlPanel(new BeforeUninstallControlPanelEventArgs(new ControlPanelInfo
                                                                            {
                                                                                InstallFolder = Component.Product.ProductInfo.Paths.InstallFolder,
                                                                                SetupFolder = Component.Product.ProductInfo.Paths.SetupFolder,
                                                                                StringId = Component.StringId,
                                                                                IsPerMachine = Component.Product.ProductInfo.InstallType == "MACHINE",
                                                                            }));

                return controlPanel.UninstallAddOnProperties(Component.Product.ProductInfo.Paths.InstallFolder, Component.Product.ProductInfo.Paths.SetupFolder, Component.StringId, Component.Product.ProductInfo.InstallType == "MACHINE");
            }
        }

        /// <summary>
        /// Adds the uninstall record only to the in-memory UpdateHistoryList; nothing here writes
        /// it to disk.
        /// </summary>
        protected void AppendUpdateHistoryInformation()
        {
            var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

            var now = DateTime.Now;
            // ActionDate uses the current culture's short date and short time patterns. Type is
            // always Add-on, even when a DFO or INSL subclass runs this.
            var update = new UpdateNode
            {
                Action = "Uninstall",
                ActionDate = String.Format("{0:d} {1:t}", now, now),
                Build = Component.BuildNumber,
                InstallMethod = packageInstallationInfo.InstallMethod,
                Name = Component.Name,
                Type = "Add-on",
                Version = Component.Version
            };

            packageInstallationInfo.UpdateHistoryList.Add(update);
        }
        /// <summary>
        /// Picks the first install workflow whose StringId contains the subclass prefix and returns
        /// SetupFolder\thatId\Registration. The match is ordinal and case-sensitive and can fall
        /// anywhere in the id, so prefix INSL also matches XINSL. The setup folder comes from the
        /// package info, not from the component, and string.Empty is returned when nothing matches.
        /// </summary>
        protected override string GetTargetRegistrationFolder()
        {
            using (var blocLog = new BlocLog("UninstallerForINSLAddOn.GetTargetRegistrationFolder"))
            {
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var eikInfo = packageInstallationInfo.EikInfos.FirstOrDefault(p => !string.IsNullOrEmpty(p.InstallWorkflow.StringId) && p.InstallWorkflow.StringId.Contains(this.GetAddOnStringIdPrefix()));
                if (eikInfo == null)
                {
                    return string.Empty;
                }

                var installWorkflowStringId = eikInfo.InstallWorkflow.StringId;

                return ObjectProvider.GetInstance<IPath>().Combine(packageInstallationInfo.Path.SetupFolder, installWorkflowStringId, "Registration");
            }
        }
        /// <summary>
        /// Supplies the text matched in GetTargetRegistrationFolder; the DFO and INSL uninstallers
        /// return DFO and INSL.
        /// </summary>
        protected virtual string GetAddOnStringIdPrefix()
        {
            throw new System.NotImplementedException();
        }
    }
}
