/*
 * Installs, removes, restores and customizes shortcuts described by XML files in product setup
 * folders. ManageShortcuts dispatches on the _execute parameter. Each path first removes the
 * shortcuts listed in the current product's file, then picks the custom or default XML file,
 * rewrites its placeholder paths and hands it to the shortcut tool. PrepareEikonShortcuts and
 * ConfigureShortcuts turn the _shortcuts parameter ("hide", "default" or a file path) into a
 * custom XML file. Component names map to a folder and a file prefix: the desktop uses the setup
 * folder root with "Eikon", and an add-on uses its own subfolder with its app name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Shortcut;

namespace QUADARIO.EikonDM.Controller
{
    internal class ShortcutManager : IShortcutManager
    {
        private readonly IParameters _param;
        private readonly ILogger _logger;
        private readonly IProductManager _productManager;
        private readonly IPath _path;
        private readonly IFile _file;
        private readonly IDirectory _directory;
        private readonly IShortcutTool _shortcutTool;
        private readonly IXmlSerializer _xmlSerializer;
        private readonly IEikonDM _eikonDM;
        /// <summary>
        /// These product fields are loaded from the product manager on first use and never
        /// refreshed, so an instance keeps the product state it first read.
        /// </summary>
        private Product _currentProduct;
        private Product _targetProduct;
        private Product _pendingProduct;
        private Product _backupProduct;

        public ShortcutManager()
        {
            _param = ObjectProvider.GetInstance<IParameters>();
            _logger = ObjectProvider.GetInstance<ILogger>();
            _productManager = ObjectProvider.GetInstance<IProductManager>();
            _path = ObjectProvider.GetInstance<IPath>();
            _shortcutTool = ObjectProvider.GetInstance<IShortcutTool>();
            _file = ObjectProvider.GetInstance<IFile>();
            _xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            _directory = ObjectProvider.GetInstance<IDirectory>();
            _eikonDM = ObjectProvider.GetInstance<IEikonDM>();
        }

        public bool ManageShortcuts(string componentName)
        {
            using (var blocLog = new BlocLog("ShortcutManager.ManageShortcuts"))
            {
                var exe = _param.GetValue("_execute");

                // IsDesktop already treats "Product" as the desktop. The rename makes the value
                // passed on equal "DESKTOP", which NoShortcuts writes as the node name.
                if (componentName ==  "Product")
                {
                    componentName = "DESKTOP";
                }

                // componentName is ignored by "CONFIG", which handles the desktop and every
                // current add-on. An unknown or empty _execute is logged and yields false.
                switch (exe)
                {
                    case "INSTALL":
                    case "INSTALL_LOCALIZATION_ADDON":
                    case "INSTALLUPDATE":
                        return this.InstallShortcuts(componentName);

                    case "ROLLBACK":
                        return this.RollbackShortcuts(componentName);

                    case "UNINSTALL":
                    case "UNINSTALLADDON":
                    case "UNINSTALLDFO":
                        return this.UninstallShortcuts(componentName);

                    case "CONFIG":
                        return this.ConfigureShortcuts();

                    default:
                        _logger.Information("Invalid command for ShortcutManager: _execute=" + exe);
                        return false;
                }
            }
        }

        /// <summary>
        /// Does nothing and returns true when there is no current product or _shortcuts is empty.
        /// For each component it removes the installed shortcuts and rewrites the custom file:
        /// "hide" writes an empty file, "default" deletes it, and a path is filtered into it. It
        /// then applies whichever file SelectEikonShortcutFilePath picks and stops at the first
        /// failure.
        /// </summary>
        private bool ConfigureShortcuts()
        {
            var result = true;
            var shortcutFile = _param.GetValue("_shortcuts");

            if (this._currentProduct == null)
            {
                this._currentProduct = this._productManager.GetCurrentProduct();
            }
            
            if (this._currentProduct == null || string.IsNullOrEmpty(shortcutFile))
            {
                return true;
            }

            // DESKTOP is placed ahead of the add-on string IDs, so the desktop is always handled
            // first.
            var currentAddonComponents = this._currentProduct.AddOnComponents.Select(addonComponent => addonComponent.StringId).ToList();
            var componentNames = new List<string>{ "DESKTOP" };
            componentNames.AddRange(currentAddonComponents);
            var setupFolder = this._currentProduct.Info.Paths.SetupFolder;

            foreach (var componentName in componentNames)
            {
                switch (shortcutFile.ToLowerInvariant())
                {
                    case "hide":
                        RemoveCurrentlyInstalledShortcuts(componentName);
                        NoShortcuts(setupFolder, componentName);
                        break;

                    case "default":
                        RemoveCurrentlyInstalledShortcuts(componentName);
                        ResetShortcuts(setupFolder, componentName);
                        break;

                    default:
                        // On the first pass this check runs before anything is removed, so a
                        // missing file returns false with no shortcuts changed.
                        if (!_file.Exists(shortcutFile))
                        {
                            _logger.Error("Invalid parameters: _shortcuts=" + shortcutFile);
                            return false;
                        }

                        RemoveCurrentlyInstalledShortcuts(componentName);

                        if (!PrepareCustomShortcutsFile(setupFolder, shortcutFile, componentName))
                        {
                            _logger.Error("Failed to prepare ShortcutsCustom.xml");
                            return false;
                        }

                        break;
                }

                // After "default" the custom file is gone, so the default file is picked. After
                // "hide" the empty custom file is picked, so no shortcuts are set. If neither file
                // exists, result keeps its earlier value.
                var shortcutsFile = SelectEikonShortcutFilePath(setupFolder, componentName);
                
                if (_file.Exists(shortcutsFile))
                {
                    result = SetShortcutsInfo(shortcutsFile, componentName) && _shortcutTool.Set(shortcutsFile);

                    if (!result)
                    {
                        _logger.Warning("Failed to configure shortcuts: " + componentName);
                        // Leaves the loop with result false, so the remaining add-ons are not
                        // configured.
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the current shortcuts and applies the backup product's file from its setup
        /// cache. Returns true with no change when there is no backup product. Returns true after
        /// removal alone when the backup is a Product3X or has no shortcut file.
        /// </summary>
        private bool RollbackShortcuts(string componentName)
        {
           
            using (var blocLog = new BlocLog("ShortcutManager.RollbackShortcuts"))
            {
                if (this._backupProduct == null)
                {
                    this._backupProduct = this._productManager.GetBackupProduct();
                }

                if (this._backupProduct != null)
                {
                    RemoveCurrentlyInstalledShortcuts(componentName);

                    if (this._backupProduct is Product3X)
                    {
                        return true;
                    }

                    var rollbackShortcutsFile = SelectEikonShortcutFilePath(_backupProduct.EikonXml.SetupCacheFolder, componentName);

                    if (!_file.Exists(rollbackShortcutsFile))
                    {
                        return true;
                    }

                    return SetShortcutsInfo(rollbackShortcutsFile, componentName) && _shortcutTool.Set(rollbackShortcutsFile);
                }
            }

            return true;
        }

        public bool UninstallShortcuts(string componentName)
        {
            using (new BlocLog("ShortcutManager.UninstallShortcuts"))
            {
                return RemoveCurrentlyInstalledShortcuts(componentName);
            }
        }

        /// <summary>
        /// Returns true when there is no current product or no shortcut file to remove. For an
        /// add-on, the name is replaced by the existing add-on string ID when the product manager
        /// returns one, so the installed variant's file is found.
        /// </summary>
        private bool RemoveCurrentlyInstalledShortcuts(string componentName)
        {
            using (new BlocLog("ShortcutManager.RemoveCurrentlyInstalledShortcuts"))
            {
                if (this._currentProduct == null)
                {
                    this._currentProduct = this._productManager.GetCurrentProduct();
                }

                if (this._currentProduct != null)
                {
                    if (!IsDesktop(componentName))
                    {
                        var existingAddOnStringID = _productManager.GetExistingAddOnStringID(componentName);

                        if (!string.IsNullOrEmpty(existingAddOnStringID))
                        {
                            componentName = existingAddOnStringID;
                        }
                    }

                    var currentShortcutFilePath = SelectEikonShortcutFilePath(this._currentProduct.EikonXml.SetupCacheFolder, componentName);

                    if (!_file.Exists(currentShortcutFilePath))
                    {
                        return true;
                    }

                    if (!_shortcutTool.Remove(currentShortcutFilePath))
                    {
                        _logger.Warning("Failed to remove the currently installed Shortcuts file.");
                        // Applies the same file again to restore the shortcuts that failed to be
                        // removed. The result of Set is not checked, and false is still returned.
                        _shortcutTool.Set(currentShortcutFilePath);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The result of the removal is ignored, so installation continues even if old shortcuts
        /// could not be removed. The target's custom or default file is then applied, and a missing
        /// file counts as success.
        /// </summary>
        private bool InstallShortcuts(string componentName)
        {
            using (new BlocLog("ShortcutManager.InstallShortcuts"))
            {
                var targetSetupFolder = _productManager.GetTargetSetupFolderPath();

                this.RemoveCurrentlyInstalledShortcuts(componentName);

                var toBeInstalledShortcutsFile = SelectEikonShortcutFilePath(targetSetupFolder, componentName);
                
                if (!_file.Exists(toBeInstalledShortcutsFile))
                {
                    return true;
                }

                return SetShortcutsInfo(toBeInstalledShortcutsFile, componentName) && _shortcutTool.Set(toBeInstalledShortcutsFile);
            }
        }

        /// <summary>
        /// Deletes the component's custom XML file and its Shortcuts\Custom icon folder, so
        /// SelectEikonShortcutFilePath falls back to the default file. The desktop uses the setup
        /// folder root, and an add-on uses its subfolder.
        /// </summary>
        private bool ResetShortcuts(string targetSetupCache, string componentName)
        {
            return RemoveCustomShortcutFiles(_path.Combine(targetSetupCache, IsDesktop(componentName) ? string.Empty : componentName), componentName);
        }

        /// <summary>
        /// Writes a custom file with one component node and no Shortcuts list, so applying it sets
        /// no shortcuts. The node is named with the component name for the desktop and with the
        /// app-name prefix for an add-on. The result of ResetShortcuts is ignored.
        /// </summary>
        private bool NoShortcuts(string targetSetupCache, string componentName)
        {
            ResetShortcuts(targetSetupCache, componentName);
            
            var prefix = GetPrefixFromComponentName(componentName);
            var customShortcutsFilePath = _path.Combine(targetSetupCache,
                                                        IsDesktop(componentName) ? string.Empty : componentName,
                                                        "Shortcuts",
                                                        prefix + "ShortcutsCustom.xml");

            var emptyShortcutsXml = new EikonShortcutsXml
                                        {
                                            Components = new[]
                                                             {
                                                                 new EikonShortcutsComponentNode
                                                                     {
                                                                         Name = IsDesktop(componentName) ? componentName : prefix
                                                                     }
                                                             }
                                        };

            return _xmlSerializer.Save(customShortcutsFilePath, emptyShortcutsXml);
        }

        /// <summary>
        /// Fills placeholders in the file and saves it in place. Folders come from the pending
        /// product first, then the to-be-installed product, then the running EikonDM. Example:
        /// install folder C:\Apps\Suite\Current gives parent C:\Apps\Suite, so the target
        /// "[INSTALLDIR]\bin\a.exe" becomes "C:\Apps\Suite\bin\a.exe". After saving no placeholders
        /// remain, so a second call changes nothing.
        /// </summary>
        private bool SetShortcutsInfo(string toBeInstalledShortcutsFile, string componentName)
        {
            using (new BlocLog("ShortcutManager.SetShortcutsInfo"))
            {
                EikonShortcutsXml shortcutsXml;

                if (!_xmlSerializer.TryLoad(toBeInstalledShortcutsFile, out shortcutsXml))
                {
                    _logger.Warning("Failed to load " + toBeInstalledShortcutsFile);
                    return false;
                    }

                if (this._pendingProduct == null)
                {
                    this._pendingProduct = this._productManager.GetPendingProduct();
                }

                if (this._targetProduct == null)
                {
                    this._targetProduct = this._productManager.GetToBeInstalledProduct();
                }

                string installFolderPath;
                string setupFolderPath;

                if (_pendingProduct != null)
                {
                    installFolderPath = _directory.GetParent(this._pendingProduct.Info.Paths.InstallFolder).FullName;
                    setupFolderPath = this._pendingProduct.Info.Paths.SetupFolder;
                }
                else if (this._targetProduct != null)
                {
                    installFolderPath = _directory.GetParent(this._targetProduct.Info.Paths.InstallFolder).FullName;
                    setupFolderPath = this._targetProduct.Info.Paths.SetupFolder;
                }
                else
                {
                    installFolderPath = this._directory.GetParent(this._eikonDM.InstallFolder).FullName;
                    setupFolderPath = this._eikonDM.SetupCacheFolder;
                }

                // An add-on's icons live under its own subfolder, so [SETUPCACHEDIR] expands to
                // setupFolder\componentName.
                if (!IsDesktop(componentName))
                {
                    setupFolderPath = _path.Combine(setupFolderPath, componentName);
                }

                // A file with no Components is left unsaved and counts as success.
                if (shortcutsXml.Components == null)
                {
                    return true;
                }
                    
                foreach (var component in shortcutsXml.Components)
                {
                    if (component.Shortcuts == null)
                    {
                        // A component with no shortcuts is skipped, and the others are still
                        // processed and saved.
                        continue;
                    }

                    foreach (var shortcut in component.Shortcuts)
                    {
                        shortcut.Target = shortcut.Target.Replace("[INSTALLDIR]", installFolderPath);
                        shortcut.Icon = shortcut.Icon.Replace("[SETUPCACHEDIR]", setupFolderPath);
                    }
                }

                return _xmlSerializer.Save(toBeInstalledShortcutsFile, shortcutsXml);
            }
        }

        /// <summary>
        /// Keeps only the nodes of the user-supplied file that match the component, then saves the
        /// result as the component's custom XML under the target setup cache. Before saving, it
        /// deletes the old custom file and the icon cache, then copies icons into Shortcuts\Custom.
        /// When no node matches, nothing is written and true is returned, so any earlier custom
        /// file stays. When Components is null, the file is saved as loaded.
        /// </summary>
        private bool PrepareCustomShortcutsFile(string targetSetupCache, string shortCutsFilePath, string componentName)
        {
            using (new BlocLog("ShortcutManager.PrepareEikonShortcuts"))
            {
                if (!IsDesktop(componentName))
                {
                    targetSetupCache = _path.Combine(targetSetupCache, componentName);
                }

                EikonShortcutsXml shortcutsXml;

                if (!_xmlSerializer.TryLoad(shortCutsFilePath, out shortcutsXml))
                {
                    _logger.Warning("Failed to load " + shortCutsFilePath);
                    return false;
                }

                var prefix = GetPrefixFromComponentName(componentName);
                var targetEikonShortcutFilePath = _path.Combine(targetSetupCache, "Shortcuts", prefix + "ShortcutsCustom.xml");

                if (shortcutsXml.Components != null)
                {
                    // The match ignores case. Example: for an add-on with prefix "Foo", nodes
                    // named "foo" or "FOO" are kept and "DESKTOP" is dropped. For the desktop,
                    // only nodes named DESKTOP are kept.
                    shortcutsXml.Components = shortcutsXml.Components.Where(component => string.Equals(component.Name, IsDesktop(componentName) ? "DESKTOP" : prefix, StringComparison.InvariantCultureIgnoreCase)).ToArray();

                    if (shortcutsXml.Components == null || shortcutsXml.Components.Length == 0)
                    {
                        this._logger.Trace("There is no shortcut configuration for this component" + componentName);
                        return true;
                    }

                    if (!RemoveCustomShortcutFiles(targetSetupCache, componentName))
                    {
                        this._logger.Error("Failed to remove the custom shortcuts files");
                        return false;
                    }

                    // Only the icons of the first matching node are cached. Any further matching
                    // nodes are saved with their original icon paths.
                    if (shortcutsXml.Components.Length > 0 && shortcutsXml.Components[0].Shortcuts != null)
                    {
                        foreach (var eikonShortcut in shortcutsXml.Components[0].Shortcuts)
                        {
                            eikonShortcut.Icon = this.CacheIconFiles(shortCutsFilePath, eikonShortcut.Icon, targetSetupCache);
                        }
                    }
                    else
                    {
                        this._logger.Information("There is no shortcut information for " + componentName);
                    }
                }

                return this._xmlSerializer.Save(targetEikonShortcutFilePath, shortcutsXml);
            }
        }

        /// <summary>
        /// Uses the icon path as given if that file exists, otherwise resolves it against the
        /// folder of the supplied XML. Example: XML D:\cfg\s.xml with icon "icons\a.ico" gives
        /// D:\cfg\icons\a.ico, which is copied over &lt;cache&gt;\Shortcuts\Custom\a.ico. An icon
        /// that is not found keeps its original path, and a failed copy yields an empty string.
        /// </summary>
        internal string CacheIconFiles(string shortCutsFilePath, string iconPath, string targetSetupCache)
        {
            var targetPath = _path.Combine(targetSetupCache, "Shortcuts", "Custom", _path.GetFileName(iconPath));
            var cachePathCached = this._file.Exists(iconPath) ? iconPath : this._path.Combine(this._path.GetDirectoryName(shortCutsFilePath), iconPath);

            if (!this._file.Exists(cachePathCached))
            {
                return iconPath;
            }

            if (!this._file.Copy(cachePathCached, targetPath, true))
            {
                return string.Empty;
            }

            return targetPath;
        }

        internal bool RemoveCustomShortcutFiles(string targetSetupCache, string componentName)
        {
            var shortcutCacheFolder = _path.Combine(targetSetupCache, "Shortcuts", "Custom");
            var prefix = GetPrefixFromComponentName(componentName); 
            var targetEikonShortcutFilePath = _path.Combine(targetSetupCache, "Shortcuts", prefix + "ShortcutsCustom.xml");

            // Because of &&, the icon folder is deleted only if the file delete reports success,
            // and true needs both deletes to succeed.
            return _file.Delete(targetEikonShortcutFilePath) && _directory.Delete(shortcutCacheFolder, true);
        }

        /// <summary>
        /// The custom file takes precedence. The default path is returned even when that file is
        /// absent, so callers check existence. Example: for the desktop with setup folder S, this
        /// gives S\Shortcuts\EikonShortcutsCustom.xml if present, else
        /// S\Shortcuts\EikonShortcutsDefault.xml.
        /// </summary>
        private string SelectEikonShortcutFilePath(string setupFolder, string componentName)
        {
            var desktop = IsDesktop(componentName);
            var shortcutFolder = desktop ? setupFolder : _path.Combine(setupFolder, componentName);
            var prefix = GetPrefixFromComponentName(componentName);
            var defaultShortcutsFilePath = _path.Combine(shortcutFolder, "Shortcuts", prefix + "ShortcutsDefault.xml");
            var customShortcutsFilePath = _path.Combine(shortcutFolder, "Shortcuts", prefix + "ShortcutsCustom.xml");

            if (!_file.Exists(customShortcutsFilePath))
            {
                return defaultShortcutsFilePath;
            }

            return customShortcutsFilePath;
        }

        private bool IsDesktop(string componentName)
        {
            // The comparison is case-sensitive, so "desktop" in lower case is treated as an add-on
            // name.
            return string.IsNullOrEmpty(componentName) || componentName == "Product" || componentName == "DESKTOP";
        }

        private string GetPrefixFromComponentName(string componentName)
        {
            var isEikonORTool = IsDesktop(componentName);

            if (isEikonORTool)
            {
                return "Eikon";
            }

            string appName;
            string appGroup;
            // Only the app name part of the string ID is used as the prefix, and the group part is
            // discarded.
            this._productManager.SplitStringId(componentName, out appName, out appGroup);

            return appName;
        }

        /// <summary>
        /// Prepares the custom file in the target setup folder before installation and returns true
        /// when there is nothing to do. When _shortcuts is empty, the current product's existing
        /// custom file is reused, so a customization carries over to the new version. "hide" and
        /// "default" are matched without regard to case.
        /// </summary>
        public bool PrepareEikonShortcuts(string componentName, string previousComponentName = "")
        {
            using (new BlocLog("ShortcutManager.PrepareEikonShortcuts"))
            {
                if (componentName == "Product")
                {
                    componentName = "DESKTOP";
                }

                var shortcutFile = _param.GetValue("_shortcuts");
                var prefix = GetPrefixFromComponentName(componentName);

                if (this._currentProduct == null)
                {
                    this._currentProduct = this._productManager.GetCurrentProduct();
                }

                if (this._currentProduct != null && string.IsNullOrEmpty(shortcutFile))
                {
                    // For an add-on, the old folder is previousComponentName when given and
                    // componentName otherwise. The file prefix still comes from componentName.
                    var oldCustomFile = this._path.Combine(this._currentProduct.EikonXml.SetupCacheFolder,
                                                           IsDesktop(componentName) ? string.Empty : string.IsNullOrEmpty(previousComponentName) ? componentName : previousComponentName,
                                                            "Shortcuts",
                                                            prefix + "ShortcutsCustom.xml");
                    
                    if (_file.Exists(oldCustomFile))
                    {
                        shortcutFile = oldCustomFile;
                    }
                }

                if (!string.IsNullOrEmpty(shortcutFile))
                {
                    var targetSetupFolder = this._productManager.GetTargetSetupFolderPath();

                    switch (shortcutFile.ToLowerInvariant())
                    {
                        case "hide":
                            return NoShortcuts(targetSetupFolder, componentName);

                        case "default":
                            return ResetShortcuts(targetSetupFolder, componentName);
                    }

                    if (!_file.Exists(shortcutFile))
                    {
                        _logger.Error("Invalid parameters: _shortcuts=" + shortcutFile);
                        return false;
                    }
                    
                    if (!PrepareCustomShortcutsFile(targetSetupFolder, shortcutFile, componentName))
                    {
                        _logger.Error("Failed to prepare " + prefix + "ShortcutsCustom.xml");
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Rewrites both the default and custom files of the target setup folder. Missing files
        /// count as success, so false means a load or save failed, and the custom file is skipped
        /// if the default one fails.
        /// </summary>
        public bool UpdateShortcutsInfoToTargetVersion(string componentName)
        {
            using (new BlocLog("ShortcutManager.UpdateShortcutsInfoToTargetVersion"))
            {
                var eikonToolSetupFolder = this._productManager.GetTargetSetupFolderPath();

                if (!IsDesktop(componentName))
                {
                    eikonToolSetupFolder = _path.Combine(eikonToolSetupFolder, componentName);
                }

                var prefix = GetPrefixFromComponentName(componentName);
                var defaultShortcutsFilePath = this._path.Combine(eikonToolSetupFolder, "Shortcuts", prefix + "ShortcutsDefault.xml");
                var customShortcutsFilePath = this._path.Combine(eikonToolSetupFolder, "Shortcuts", prefix + "ShortcutsCustom.xml");

                return UpdateShortcutsProperty(defaultShortcutsFilePath) && UpdateShortcutsProperty(customShortcutsFilePath);
            }
        }

        /// <summary>
        /// Passes every target and icon path through the shortcut tool's replace methods and saves
        /// the file in place. A missing file, or one with no Components, returns true without
        /// saving.
        /// </summary>
        private bool UpdateShortcutsProperty(string shortcutsFile)
        {
            using (new BlocLog("ShortcutManager.UpdateShortcutsProperty"))
            {
                if (!_file.Exists(shortcutsFile))
                {
                    return true;
                }

                EikonShortcutsXml shortcutsXml;
                
                if (!_xmlSerializer.TryLoad(shortcutsFile, out shortcutsXml)) 
                {
                    _logger.Warning("Failed to load " + shortcutsFile);
                    return false;
                }

                if (shortcutsXml.Components == null)
                {
                    return true;
                }

                foreach (var component in shortcutsXml.Components)
                {
                    if (component.Shortcuts == null)
                    {
                        // As in SetShortcutsInfo, a component without shortcuts is skipped.
                        continue;
                    }

                    foreach (var shortcut in component.Shortcuts)
                    {
                        shortcut.Target = this._shortcutTool.ReplaceBinLocationToTarget(shortcut.Target);
                        shortcut.Icon = this._shortcutTool.ReplaceIconFilePathToTarget(shortcut.Icon);
                    }
                }

                return _xmlSerializer.Save(shortcutsFile, shortcutsXml);
            }
        }
    }
}
