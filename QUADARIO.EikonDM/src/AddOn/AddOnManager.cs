/*
 * Runs the add-on clean-up steps of an uninstall and checks whether an MSPRET add-on may be
 * installed. Each public method looks in setupFolder\stringId for Add-on*.xml files and works from
 * what they list. DeleteExistingAddonFiles deletes the listed files, drops the add-on's StringID
 * from Eikon.xml, writes an "Uninstall" entry to the updates history and then removes the setup
 * folder. RemoveFoldersInAddOnInstallationXmlFile deletes the listed folders, but only those that
 * hold no files. CanInstallMetaStockProRetail compares Eikon.xml with the *PropertiesDefault.xml
 * files to keep conflicting variants apart.
 */
using System;
using System.IO;
using System.Linq;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.AddOn
{
    /// <summary>
    /// Add-on manager class to perform addon tasks such as update, uninstall
    /// </summary>
    public class AddOnManager
    {
        /// <summary>
        /// File utility.
        /// </summary>
        private readonly IFile _file;

        /// <summary>
        /// Path utility.
        /// </summary>
        private readonly IPath _path;

        /// <summary>
        /// Directory utility.
        /// </summary>
        private readonly IDirectory _directory;

        /// <summary>
        /// Xml serializer utility.
        /// </summary>
        private readonly IXmlSerializer _xmlSerializer;

        /// <summary>
        /// Logger utility.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AddOnManager()
        {
            // All five helpers are resolved once here through ObjectProvider, and every method
            // uses them for file, XML and log access.
            _file = ObjectProvider.GetInstance<IFile>();
            _path = ObjectProvider.GetInstance<IPath>();
            _directory = ObjectProvider.GetInstance<IDirectory>();
            _xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            _logger = ObjectProvider.GetInstance<ILogger>();
        }

        /// <summary>
        /// This method deletes all setup files related to the given addon.
        /// </summary>
        /// <param name="setupFolder">The setup folder path</param>
        /// <param name="installFolder">The install folder path</param>
        /// <param name="stringId">The StringID of addon to be uninstalled</param>
        /// <param name="uninstallNow">Call this function just to delete addon setup files or not,
        /// by default this is set to uninstall now.</param>
        /// <returns></returns>
        public int DeleteExistingAddonFiles(string setupFolder, string installFolder, string stringId, bool uninstallNow = true)
        {
            // BlocLog wraps the whole call in a named log block that closes when the using block
            // ends.
            using (new BlocLog("AddOnManager.DeleteExistingAddonFiles"))
            {
                try
                {
                    // Each add-on's setup files sit in a subfolder of the setup folder named after
                    // its StringID.
                    var updateFolder = _path.Combine(setupFolder, stringId);
                    // The search does not go into subfolders, so only Add-on*.xml files at the top
                    // of that folder are handled.
                    var xmlFiles = _file.SearchFileByPattern(updateFolder, "Add-on*.xml", false);
                    foreach (var addonXmlPath in xmlFiles)
                    {
                        AddOnInstallationXml addonXml;
                        // A path that no longer exists is skipped here. This happens once the
                        // folder is deleted at the end of an earlier pass, because xmlFiles was
                        // listed before the loop began.
                        if (!_file.Exists(addonXmlPath) || !_xmlSerializer.TryLoad<AddOnInstallationXml>(addonXmlPath, out addonXml) || addonXml == null)
                        {
                            _logger.Trace("{0} does not exists or could not be loaded.", addonXmlPath);
                        }
                        else
                        {
                            _logger.Information("Uninstall Add-on using : {0}", addonXmlPath);
                            // The ID in the XML is compared to the parameter without regard to
                            // case. On a mismatch nothing is deleted for that XML; only a warning
                            // is logged.
                            if (String.Compare(addonXml.Id, stringId, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                _logger.Warning("StringID in parameter [{0}] does not match the one inside xml [{1}].", stringId, addonXml.Id);
                            }
                            else
                            {
                                if (addonXml.Files != null)
                                {
                                    foreach (var file in addonXml.Files)
                                    {
                                        // Each listed file path is taken relative to the install
                                        // folder.
                                        var addonToBeUninstalled = _path.Combine(installFolder, file.Text);
                                        _file.Delete(addonToBeUninstalled);
                                    }
                                }

                                //Delete StringID under the node AddOn in Eikon.xml in order to detect the uninstallation
                                RemoveStringIdInEikonXml(installFolder, stringId);

                                // When uninstallNow is false, the files are deleted and Eikon.xml
                                // is updated, but no history entry is written and the setup folder
                                // is kept.
                                if (uninstallNow)
                                {
                                    //Save to the updates history
                                    //To track eikon addon changes in history before directory removal of string Id directory.
                                    UpdateUpdatesHistoryXml(addonXml);

                                    // The setup folder is deleted recursively, together with the
                                    // Add-on XML just read. The history entry was built earlier
                                    // from the in-memory addonXml.
                                    _directory.Delete(updateFolder, true);
                                }
                            }
                        }
                    }

                    // Returns 0 even when no XML was found or none matched stringId, so 0 does not
                    // prove that anything was removed.
                    return 0;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.Message);
                    // Any exception stops the rest of the loop and returns -2 after logging only
                    // its message.
                    return -2;
                }
            }            
        }

        /// <summary>
        /// This method removes specified folders in AddOn-installation xml including 
        /// foldersOnlyToDelete and FoldersOnlyToCreate.
        /// </summary>
        /// <param name="setupFolder">the setup folder</param>
        /// <param name="installFolder">the install foler</param>
        /// <param name="stringId">the string id of addon to be uninstalled</param>
        public void RemoveFoldersInAddOnInstallationXmlFile(string setupFolder, string installFolder, string stringId)
        {
            using (new BlocLog("AddOnManager.RemoveFoldersInAddOnInstallationXmlFile"))
            {
                // The XML files are found in the same way as in DeleteExistingAddonFiles: at the
                // top of setupFolder\stringId only.
                var updateFolder = _path.Combine(setupFolder, stringId);
                var xmlFiles = _file.SearchFileByPattern(updateFolder, "Add-on*.xml", false);
                foreach (var addonXmlPath in xmlFiles)
                {
                    AddOnInstallationXml addonXml;
                    if (!_file.Exists(addonXmlPath) || !_xmlSerializer.TryLoad<AddOnInstallationXml>(addonXmlPath, out addonXml) || addonXml == null)
                    {
                        _logger.Trace("{0} does not exists or could not be loaded.", addonXmlPath);
                        // Unlike DeleteExistingAddonFiles, this does not check the XML's Id
                        // against stringId.
                        continue;
                    }

                    if (addonXml.Folders == null)
                    {
                        _logger.Trace("There is no folders to be deleted for {0}", stringId);
                        continue;
                    }

                    // Each entry under Folders.Remove is joined to the install folder.
                    foreach (var folder in addonXml.Folders.Remove.Folder)
                    {
                        var folderToBeUninstalled = _path.Combine(installFolder, folder);
                        // A folder that still holds files is left in place and only traced. This
                        // keeps user or shared data from being removed.
                        if (!_directory.IsThereAnyFilesInDirectory(folderToBeUninstalled))
                        {
                            // An empty folder is deleted recursively, and a false return is logged
                            // as a warning rather than thrown.
                            if (!_directory.Delete(folderToBeUninstalled, true))
                            {
                                _logger.Warning("{0} could not be deleted.", folderToBeUninstalled);
                            }
                        }
                        else
                        {
                            _logger.Trace("{0} could not be deleted because it contains some files.", folderToBeUninstalled);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method checks if MetaStockProRetail add-ons can be installed.
        /// Existing MSPRET(MetaStock PRO RETAIL) can not be installed together with MSREALTIME(MetaStock REAL TIME SERVICE)
        /// </summary>
        /// <param name="setupFolder">Current Eikon setup folder</param>
        /// <param name="installFolder">Current Eikon install folder</param>
        /// <param name="pathRootSetupFolder">Root Path of setup folder</param>
        /// <param name="stringId">StringID to install add-on</param>
        /// <returns></returns>
        public bool CanInstallMetaStockProRetail(string setupFolder, string installFolder, string pathRootSetupFolder, string stringId)
        {
            using (new BlocLog("AddOnManager.CanInstallMetaStockProRetail"))
            {
                // Looks for Eikon.xml anywhere under the install folder, including subfolders, and
                // takes the first match.
                var eikonSetupFile = _file.SearchFileByPattern(installFolder, "Eikon.xml", true).FirstOrDefault();

                if (string.IsNullOrEmpty(eikonSetupFile))
                {
                    // If Eikon.xml is not found, the current product's Eikon.xml supplies new
                    // setup and install folders. The setup folder chosen here is the one used in
                    // the loop further down.
                    var productManager = ObjectProvider.CreateInstance<IProductManager>();
                    var currentProduct = productManager.GetCurrentProduct();

                    if (currentProduct != null)
                    {
                        setupFolder = currentProduct.EikonXml.SetupCacheFolder;
                        installFolder = currentProduct.EikonXml.InstallFolder;
                        eikonSetupFile = _file.SearchFileByPattern(installFolder, "Eikon.xml", true).FirstOrDefault();
                    }
                }

                EikonXml eikonSetupXml;

                // Can install if Eikon.xml doesn't exist or can't be loaded
                if (string.IsNullOrEmpty(eikonSetupFile) || !_xmlSerializer.TryLoad(eikonSetupFile, out eikonSetupXml) || eikonSetupXml == null)
                {
                    _logger.Trace("CanInstallMetaStockProRetail -> true");
                    return true;
                }
                // Can install if there is no MSPRET in Eikon.xml
                if (eikonSetupXml.Version.AddOns.Count(addonStringId => addonStringId.Text.StartsWith("MSPRET")) <= 0)
                {
                    _logger.Trace("CanInstallMetaStockProRetail -> true");
                    return true;
                }

                // The root setup folder's properties file is looked for without going into
                // subfolders. If it is missing or cannot be loaded, installation is allowed.
                var rootSetupFileProperties = _file.SearchFileByPattern(pathRootSetupFolder, "*PropertiesDefault.xml", false).FirstOrDefault();
                InstallPropertiesXml rootSetupPropertiesXml;

                if (string.IsNullOrEmpty(rootSetupFileProperties) || !_xmlSerializer.TryLoad(rootSetupFileProperties, out rootSetupPropertiesXml))
                {
                    _logger.Trace("CanInstallMetaStockProRetail -> true");
                    return true;
                }

                // The component whose name equals the Prefix of the requested StringID, ignoring
                // case, marks this request as maintenance of an existing install.
                var mpretStringId = new StringID(stringId);
                var mpretComponent = rootSetupPropertiesXml.Components.FirstOrDefault(comp =>
                    string.Compare(comp.ComponentName, mpretStringId.Prefix, StringComparison.OrdinalIgnoreCase) == 0);

                // If we can't find MSPRET in root setup then we're installing it
                // and can do so without further checks
                if (mpretComponent == null)
                {
                    _logger.Trace("CanInstallMetaStockProRetail -> true");
                    return true;
                }

                // At this point we're in maintenance mode for an existing MSPRET.
                // Iterate through all existing add-ons checking to see if they are MR and if MR is installed.
                var addonsInitiallyInstalled = eikonSetupXml.Version.AddOns.Where(addonStringId => addonStringId.Text.StartsWith("MSPRET"));

                // For each installed MSPRET add-on, that add-on's own setup folder is searched for
                // its *PropertiesDefault.xml.
                foreach (var addonStringId in addonsInitiallyInstalled)
                {
                    var addonSetupFolder = _path.Combine(setupFolder, addonStringId.Text);
                    var addonSetupFileProperties = _file.SearchFileByPattern(addonSetupFolder, "*PropertiesDefault.xml", false).FirstOrDefault();
                    InstallPropertiesXml addonSetupPropertiesXml;

                    // Add-ons without a readable properties file are skipped, so they can never
                    // cause a false result.
                    if (!string.IsNullOrEmpty(addonSetupFileProperties) && _xmlSerializer.TryLoad(addonSetupFileProperties, out addonSetupPropertiesXml))
                    {
                        var existingAddon = addonSetupPropertiesXml.Components.FirstOrDefault(comp =>
                            string.Compare(comp.ComponentName, new StringID(addonStringId.Text).Prefix, StringComparison.OrdinalIgnoreCase) == 0);

                        if (existingAddon != null)
                        {
                            var existingProprties = new StringID(existingAddon.StringID.Text);

                            // These add-ons are mutually exclusive
                            // Cannot reinstall an existing MSPRET with MR or the reverse
                            if (mpretStringId.Prefix != existingProprties.Prefix)
                            {
                                _logger.Trace("CanInstallMetaStockProRetail -> false");
                                return false;
                            }
                        }
                    }                            
                }
                // Reached when no installed MSPRET add-on's properties list a StringID with a
                // different Prefix.
                return true;
            }
        }

        #region Private methods
        /// <summary>
        /// Remove StringID in Eikon.xml
        /// </summary>
        /// <param name="installFolder"></param>
        /// <param name="stringId"></param>
        private void RemoveStringIdInEikonXml(string installFolder, string stringId)
        {
            // Unlike CanInstallMetaStockProRetail, this looks only in installFolder\Bin\Eikon.xml.
            var eikonXmlFile = _path.Combine(installFolder, "Bin", "Eikon.xml");

            EikonXml eikonXml;
            // A missing or unreadable Eikon.xml is only logged, so the caller goes on with the
            // uninstall.
            if (!_file.Exists(eikonXmlFile) || !_xmlSerializer.TryLoad(eikonXmlFile, out eikonXml) || eikonXml == null)
            {
                _logger.Warning("The uninstllation process cannot delete string ID [{0}] in [{1}].", stringId, eikonXmlFile);
                return;
            }

            try
            {
                // RemoveAll takes out every entry that matches without regard to case, duplicates
                // included. The file is saved even when nothing matched.
                eikonXml.Version.AddOns.RemoveAll(addon => String.Compare(addon.Text, stringId, StringComparison.OrdinalIgnoreCase) == 0);
                if (!_xmlSerializer.Save(eikonXmlFile, eikonXml))
                {
                    _logger.Warning("The uninstllation process cannot save [{0}].", eikonXmlFile);
                }
            }
            catch (Exception e)
            {
                _logger.Warning("The uninstllation process cannot delete string ID {0} with error {1}", stringId, e.Message);
            }
        }

        /// <summary>
        /// Update AddOn install xml
        /// </summary>
        /// <param name="addonXml"></param>
        private void UpdateUpdatesHistoryXml(AddOnInstallationXml addonXml)
        {
            try
            {
                // The history file path comes from the product manager's install info.
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                // If GetInstallInfo or its paths are null, the exception is caught below and only
                // a warning is logged.
                var updateHistoryXmlFilePath = productManager.GetInstallInfo().InstallingPaths.UpdatesHistoryXmlFile;
                var eikonPayloadConfig = ObjectProvider.GetInstance<IInstallMethod>();
                var installMethod = eikonPayloadConfig.GetDisplayMessage();
                // The date and time are formatted with the current culture's short date ("d") and
                // short time ("t") patterns.
                var date = DateTime.Now;

                var newUpdate = new UpdateNode
                {
                    Action = "Uninstall",
                    ActionDate = String.Format("{0:d} {1:t}", date, date),
                    InstallMethod = installMethod,
                    Type = addonXml.Type,
                    Name = addonXml.Name,
                    Version = addonXml.Version,
                    Build = addonXml.Build
                };

                UpdateHistoryXml updatesHistoryXml;

                // If the history file exists and loads, the new node is appended to its entries.
                if (_file.Exists(updateHistoryXmlFilePath) && _xmlSerializer.TryLoad<UpdateHistoryXml>(updateHistoryXmlFilePath, out updatesHistoryXml))
                {
                    updatesHistoryXml.AppendNode(newUpdate);
                }
                else
                {
                    // Otherwise a new history is built that holds only this entry. It is saved to
                    // the same path, so a history file that could not be loaded is replaced.
                    updatesHistoryXml = new UpdateHistoryXml
                    {
                        Updates = new[] { newUpdate }
                    };
                }

                if (!_xmlSerializer.Save(updateHistoryXmlFilePath, updatesHistoryXml))
                {
                    _logger.Warning("Unable to save UpdatesHistory.xml.");
                }
            }
            catch (Exception e)
            {
                // Don't let failing to save history block the uninstall of an addon.
                _logger.Warning("Unable to save UpdatesHistory.xml for Addon {0} with error {1}", addonXml.Id, e.Message);
            }
        }
        #endregion
    }
}
