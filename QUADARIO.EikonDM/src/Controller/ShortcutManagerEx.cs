using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Shortcut;

namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// The shortcuts manager.
    /// </summary>
    internal class ShortcutManagerEx : IShortcutManagerEx
    {
        #region IShortcutManagerEx Members

        /// <summary>
        /// prepare the required shortcuts for fresh install.
        /// </summary>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <returns>success: true, failed: false.</returns>
        public bool PrepareCoreShortcutsForFresh(string setupCacheFolder)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareCoreShortcutsForFresh"))
            {
                // The core product always uses the fixed component name "DESKTOP", which later
                // maps to the "Eikon" prefix for the custom shortcuts file name.
                return PrepareShortcutsForFresh(setupCacheFolder, "DESKTOP");
            }
        }

        /// <summary>
        /// prepare the required shortcuts for fresh install.
        /// </summary>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <returns>success: true, failed: false.</returns>
        public bool PrepareAddOnShortcutsForFresh(string setupCacheFolder, string componentName)
        {
            using (BlocLog bloc = new BlocLog("ShortcutManagerEx.PrepareAddOnShortcutsForFresh"))
            {
                IPath pathTool = ObjectProvider.GetInstance<IPath>();
                string targetSetupCache = pathTool.Combine(setupCacheFolder, componentName);
                // Add-on shortcuts live under a subfolder of the setup cache named after the
                // component, so the shared flow is pointed at that subfolder.
                return PrepareShortcutsForFresh(targetSetupCache, componentName);
            }
        }

        /// <summary>
        /// Core upgrade: carries a custom shortcuts choice from the current setup cache into the
        /// target one under the "DESKTOP" name.
        /// </summary>
        public bool PrepareCoreShortcutsForUpgrade(string currentSetupCacheFolder, string targetSetupCacheFolder)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareCoreShortcutsForUpgrade"))
            {
                return PrepareShortcutsForUpgrade(currentSetupCacheFolder, targetSetupCacheFolder, "DESKTOP");
            }
        }

        /// <summary>
        /// Rewrites paths in the shortcut files of the target core cache and of each installed
        /// add-on whose folder exists in the target cache. A null add-on list updates only the core
        /// folder.
        /// </summary>
        public bool PrepareShortcutsForUpgradeAddOnsOnly(string currentSetupCacheFolder, IEnumerable<InstallComponent> currentInstalleddAddOns, string targetSetupCacheFolder)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareShortcutsForUpgradeAddOnsOnly"))
            {
                List<string> shortcutsFolders = new List<string>();
                IPath pathTool = ObjectProvider.GetInstance<IPath>();

                // targetSetupCacheFolder.
                string targetShortcutsFolderPath = pathTool.Combine(targetSetupCacheFolder, "Shortcuts");
                shortcutsFolders.Add(targetShortcutsFolderPath);

                if (currentInstalleddAddOns != null)
                {
                    IDirectory directoryTool = ObjectProvider.GetInstance<IDirectory>();
                    foreach (InstallComponent addOn in currentInstalleddAddOns)
                    {
                        // targetSetupCacheFolder/AddOnStringId.
                        string addOnTargetSetupCachePath = pathTool.Combine(targetSetupCacheFolder, addOn.StringId);
                        // Add-ons that have no folder in the target cache are skipped rather than
                        // treated as a failure.
                        if (directoryTool.Exists(addOnTargetSetupCachePath))
                        {
                            string targetAddOnShortcutsFolderPath = pathTool.Combine(addOnTargetSetupCachePath, "Shortcuts");
                            shortcutsFolders.Add(targetAddOnShortcutsFolderPath);
                        }
                    }
                }

                // Any stops at the first folder that fails, so folders after it are left unchanged
                // and the method returns false.
                if (shortcutsFolders.Any(componentName => !DoUpdateShortcutsProperties(componentName)))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// search for the shortcut xml to update its target installation folder.
        /// </summary>
        /// <param name="shortcutsFolder">shortcuts path.</param>
        /// <returns>true: success to update properties for all shortcuts, false: fail to update one of shortcuts.</returns>
        protected bool DoUpdateShortcutsProperties(string shortcutsFolder)
        {
            using (new BlocLog("ShortcutManagerEx.DoUpdateShortcutsProperties"))
            {
                IFile fileTool = ObjectProvider.GetInstance<IFile>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                // Only the first match of each pattern is updated. The custom file and the default
                // file are both rewritten, because either one may be applied later.
                string customizedShortcuts = fileTool.SearchFileByPattern(shortcutsFolder, "*ShortcutsCustom.xml", false).FirstOrDefault();

                // A folder with neither file counts as success.
                if (!string.IsNullOrEmpty(customizedShortcuts))
                {
                    if (!UpdateShortcutsProperty(customizedShortcuts))
                    {
                        logger.Warning("Failed to update shortcut properties for {0}", (object)customizedShortcuts);
                        return false;
                    }
                }

                string installedShortcuts = fileTool.SearchFileByPattern(shortcutsFolder, "*ShortcutsDefault.xml", false).FirstOrDefault();

                if (!string.IsNullOrEmpty(installedShortcuts))
                {
                    if (!UpdateShortcutsProperty(installedShortcuts))
                    {
                        logger.Warning("Failed to update shortcut properties for {0}", (object)installedShortcuts);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// prepare the required shortcuts for upgrade.
        /// </summary>
        /// <param name="currentSetupCacheFolder">current setup cache folder.</param>
        /// <param name="targetSetupCacheFolder">target setup cache folder.</param>
        /// <returns>success: true, failed: false.</returns>
        public bool PrepareAddOnShortcutsForUpgrade(string currentSetupCacheFolder, string targetSetupCacheFolder, string componentName)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareAddOnShortcutsForUpgrade"))
            {
                IPath pathTool = ObjectProvider.GetInstance<IPath>();
                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();

                // The current cache folder is found by the existing add-on string id, while the
                // target folder uses componentName. If the add-on is not installed, the current
                // folder stays empty and only the configured option can be used.
                string currentAddOnStringId = productManager.GetExistingAddOnStringID(componentName);
                var currentSetupCacheFolderAddOn = string.Empty;

                if (!string.IsNullOrEmpty(currentAddOnStringId))
                {
                    currentSetupCacheFolderAddOn = pathTool.Combine(currentSetupCacheFolder, currentAddOnStringId);
                }

                var targetSetupCacheFolderAddOn = pathTool.Combine(targetSetupCacheFolder, componentName);
                return PrepareShortcutsForUpgrade(currentSetupCacheFolderAddOn, targetSetupCacheFolderAddOn, componentName);
            }
        }

        /// <summary>
        /// prepare bits of ShortcutsCustom.xml installation for fresh install.
        /// </summary>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <param name="componentName">component name.</param>
        /// <returns>true: success, false: fail.</returns>
        private bool PrepareShortcutsForFresh(string setupCacheFolder, string componentName)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareShortcutsForFresh"))
            {
                IParameters masterConfig = ObjectProvider.GetInstance<IParameters>();
                // An empty "_shortcuts" value means no option was given, so the installer's
                // default shortcuts apply unchanged.
                string customShortcuts = masterConfig.GetValue("_shortcuts");

                if (string.IsNullOrEmpty(customShortcuts))
                {
                    return true;
                }

                return PrepareShortcuts(customShortcuts, setupCacheFolder, componentName);
            }
        }

        /// <summary>
        /// prepare bits of ShortcutsCustom.xml installation for upgrade / re-install.
        /// </summary>
        /// <param name="currentSetupCacheFolder">current setup cache folder.</param>
        /// <param name="targetSetupCacheFolder">target setup cache folder.</param>
        /// <param name="componentName">target component name.</param>
        /// <returns>true: success, false: fail.</returns>
        private bool PrepareShortcutsForUpgrade(string currentSetupCacheFolder, string targetSetupCacheFolder, string componentName)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareShortcutsForUpgrade"))
            {
                IFile fileTool = ObjectProvider.GetInstance<IFile>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IParameters masterConfig = ObjectProvider.GetInstance<IParameters>();
                string customShortcuts = masterConfig.GetValue("_shortcuts");

                // On upgrade, a configured "_shortcuts" value wins. Only when it is empty is the
                // earlier choice reused, by taking the ShortcutsCustom.xml file from the current
                // cache as a custom file path.
                if (string.IsNullOrEmpty(customShortcuts) && !string.IsNullOrEmpty(currentSetupCacheFolder))
                {
                    // Get the Shortcuts folder inside of the current setup cache folder.
                    var currentShortcutsFolder = ObjectProvider.GetInstance<IPath>().Combine(currentSetupCacheFolder, "Shortcuts");
                    customShortcuts = fileTool.SearchFileByPattern(currentShortcutsFolder, "*ShortcutsCustom.xml", false).FirstOrDefault();
                }

                if (string.IsNullOrEmpty(customShortcuts))
                {
                    logger.Trace("There is no customized shortcuts file for {0}.", componentName);
                    return true;
                }

                return PrepareShortcuts(customShortcuts, targetSetupCacheFolder, componentName);
            }
        }

        /// <summary>
        /// process to prepare ShortcutsCustom.xml file.
        /// </summary>
        /// <param name="customShortcuts">custom shortcut option.</param>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <param name="componentName">target component.</param>
        /// <returns>success: true, failed: false.</returns>
        private bool PrepareShortcuts(string customShortcuts, string setupCacheFolder, string componentName)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareShortcuts"))
            {
                IFile fileTool = ObjectProvider.GetInstance<IFile>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IPath pathTool = ObjectProvider.GetInstance<IPath>();
                logger.Trace("Shortcut file to process: {0}", customShortcuts);

                // For the desktop, the file is named "EikonShortcutsCustom.xml". For an add-on it
                // is named after the StringID prefix, and entries in a custom file are matched
                // against that same prefix.
                string prefixOfComponentName = GetPrefixFromComponentName(componentName);
                string xmlName = IsDesktop(prefixOfComponentName) ? "Eikon" : prefixOfComponentName;
                string targetShortcutsFile = pathTool.Combine(setupCacheFolder, "Shortcuts", xmlName + "ShortcutsCustom.xml");

                // in advance and to understand, please keep the sequence.
                switch (customShortcuts.ToLowerInvariant())
                {
                    case "hide":
                        {
                            return NoShortcuts(setupCacheFolder, prefixOfComponentName, targetShortcutsFile);
                        }
                    case "default":
                        {
                            return ResetShortcuts(setupCacheFolder, targetShortcutsFile);
                        }
                }

                // A value that is neither keyword nor an existing file is a configuration error,
                // and it fails the preparation.
                if (!fileTool.Exists(customShortcuts))
                {
                    logger.Error("Invalid parameters: _shortcuts={0}", customShortcuts);
                    return false;
                }

                if (!PrepareCustomShortcutsFile(setupCacheFolder, customShortcuts, prefixOfComponentName, targetShortcutsFile))
                {
                    logger.Error("Failed to prepare {1} with custom file {0}", customShortcuts, componentName);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// create blank ShortcutsCustom.xml to hide all shortcuts.
        /// </summary>
        /// <param name="targetSetupCache">target SetupCache folder.</param>
        /// <param name="prefixComponentName">component prefix to set shortcuts.</param>
        /// <param name="customShortcutsFile">ShortcutsCustom.xml path.</param>
        /// <returns>true: success, false: failed.</returns>
        private bool NoShortcuts(string targetSetupCache, string prefixComponentName, string customShortcutsFile)
        {
            using (new BlocLog("ShortcutManagerEx.NoShortcuts"))
            {
                // The result of the reset is ignored, so the blank file is still written even if
                // the earlier files or icons could not be removed.
                ResetShortcuts(targetSetupCache, customShortcutsFile);

                // A component node that has a name but no shortcuts is what makes every shortcut
                // of that component hidden.
                var shortcutsChange = new EikonShortcutsXml()
                {
                    Components = new[]
                    {
                        new EikonShortcutsComponentNode()
                        {
                            Name = prefixComponentName,
                        },
                    },
                };

                return ObjectProvider.GetInstance<IXmlSerializer>().Save(customShortcutsFile, shortcutsChange);
            }
        }

        /// <summary>
        /// remove ShortcutsCustom.xml, so installer can create the default Eikon.ShortcutsDefault.xml and apply it.
        /// </summary>
        /// <returns>true: success, false: failed.</returns>
        private bool ResetShortcuts(string targetSetupCache, string customShortcutsFile)
        {
            using (new BlocLog("ShortcutManagerEx.ResetShortcuts"))
            {
                // With the custom file gone, the installer falls back to the default shortcuts
                // file.
                return RemoveCustomShortcutFiles(targetSetupCache, customShortcutsFile);
            }
        }

        /// <summary>
        /// try to prepare Eikon.CustomShortcuts.xml based on the preset files.
        /// </summary>
        /// <param name="shortcutsFilePath">preset shortcuts file name.</param>
        /// <param name="prefixComponentName">Dev or DTS.</param>
        /// <param name="targetShortcutsFile">target shortcuts file name.</param>
        /// <returns>success: true, failed: false.</returns>
        private bool PrepareCustomShortcutsFile(string targetSetupCache, string shortcutsFilePath, string prefixComponentName, string targetShortcutsFile)
        {
            using (new BlocLog("ShortcutManagerEx.PrepareCustomShortcutsFile"))
            {
                IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                EikonShortcutsXml componentSetting = null;
                // The source file is loaded into memory and filtered there. The caller's custom
                // file itself is never changed.
                if (!serializer.TryLoad(shortcutsFilePath, out componentSetting))
                {
                    logger.Warning("Failed to load " + shortcutsFilePath);
                    return false;
                }

                // A custom file with no entry for this component leaves the target cache as it was
                // and counts as success.
                if (componentSetting.Components == null || componentSetting.Components.Length == 0)
                {
                    logger.Trace("There is no shortcut configuration for this component " + prefixComponentName);
                    return true;
                }

                // filter out the shortcut information related to the target.
                componentSetting.Components = (from component in componentSetting.Components where string.Equals(component.Name, prefixComponentName, StringComparison.InvariantCultureIgnoreCase) select component).ToArray();
                if (componentSetting.Components == null || componentSetting.Components.Length == 0)
                {
                    logger.Trace("There is no shortcut configuration for this component " + prefixComponentName);
                    return true;
                }

                // Old custom files and cached icons are cleared before new icons are copied into
                // Shortcuts\Custom. Doing it in the other order would delete the new icons.
                if (!RemoveCustomShortcutFiles(targetSetupCache, targetShortcutsFile))
                {
                    logger.Error("Failed to remove the custom shortcuts files.");
                    return false;
                }

                // replace icon path if it belongs to shortcuts file folder.
                if (componentSetting.Components.Length > 0 && componentSetting.Components[0].Shortcuts != null)
                {
                    foreach (var shortcut in componentSetting.Components[0].Shortcuts)
                    {
                        // Each icon is replaced by its cached copy. It stays as it was if no file
                        // is found, and becomes empty if the copy fails.
                        shortcut.Icon = CacheIconFiles(shortcutsFilePath, shortcut.Icon, targetSetupCache);
                    }
                }
                else
                {
                    logger.Information("There is no shortcut information for " + prefixComponentName);
                }

                logger.Trace("Saving {0} for {1}", targetShortcutsFile, prefixComponentName);

                // there is a case that componentSetting does not have any shortcut information.
                // for this case, if installer copies Eikon.CustomShortcuts.xml, NoShortcuts() will be applied.
                return serializer.Save(targetShortcutsFile, componentSetting);
            }
        }

        /// <summary>
        /// judge whether is for DESKTOP or not.
        /// </summary>
        /// <param name="componentName">component name.</param>
        /// <returns>true: yes it is for DESKTOP, false: no.</returns>
        private static bool IsDesktop(string componentName)
        {
            // A null or empty name is treated as the desktop. The comparison is ordinal and case
            // sensitive, so "desktop" counts as an add-on.
            return (string.IsNullOrEmpty(componentName) || string.Equals(componentName, "DESKTOP"));
        }

        /// <summary>
        /// get prefix to check component switch between DESKTOP and SERVER.
        /// </summary>
        /// <param name="componentName">component name.</param>
        /// <returns>DESKTOP or SERVER.</returns>
        private static string GetPrefixFromComponentName(string componentName)
        {
            bool isDesktop = IsDesktop(componentName);
            if (!isDesktop)
            {
                // A non-desktop name is parsed as a StringID, and its prefix becomes both the file
                // name prefix and the component name to match.
                var existingStringId = new StringID(componentName);
                return existingStringId.Prefix;
            }

            return "DESKTOP";
        }

        /// <summary>
        /// remove the ShortcutsCustom.xml / Eikon.ShortcutsCustom.xml / Eikon.ShortcutsDefault.xml.
        /// </summary>
        /// <param name="customShortcutsFile">shortcut configuration file.</param>
        /// <returns>success: true, failed: false.</returns>
        protected virtual bool RemoveCustomShortcutFiles(string targetSetupCache, string customShortcutsFile)
        {
            IPath pathTool = ObjectProvider.GetInstance<IPath>();
            string customIconFolder = pathTool.Combine(targetSetupCache, "Shortcuts", "Custom");
            // The && stops early: if the file cannot be deleted, the icon folder is not touched
            // and the method returns false.
            return ObjectProvider.GetInstance<IFile>().Delete(customShortcutsFile) && ObjectProvider.GetInstance<IDirectory>().Delete(customIconFolder, true);
        }

        /// <summary>
        /// copy icon of custom shortcuts file to target setup cache folder.
        /// </summary>
        /// <param name="shortCutsFilePath">custom shortcuts file path.</param>
        /// <param name="iconPath">icon file path.</param>
        /// <param name="targetSetupCache">setup cache folder.</param>
        protected virtual string CacheIconFiles(string shortCutsFilePath, string iconPath, string targetSetupCache)
        {
            IPath pathTool = ObjectProvider.GetInstance<IPath>();
            IFile fileTool = ObjectProvider.GetInstance<IFile>();
            // Icons are flattened into Shortcuts\Custom by file name only, so two icons with the
            // same name overwrite each other.
            string targetCachePath = pathTool.Combine(targetSetupCache, "Shortcuts", "Custom", pathTool.GetFileName(iconPath));

            // An absolute or already existing path is used as it is. Otherwise the path is
            // resolved relative to the folder of the custom shortcuts file.
            string iconPathToCopy = (fileTool.Exists(iconPath)) ? iconPath : pathTool.Combine(pathTool.GetDirectoryName(shortCutsFilePath), iconPath);
            if (!fileTool.Exists(iconPathToCopy))
            {
                return iconPath;
            }

            if (!fileTool.Copy(iconPathToCopy, targetCachePath, true))
            {
                return string.Empty;
            }

            return targetCachePath;
        }

        /// <summary>
        /// install shortcuts about Eikon core.
        /// </summary>
        /// <returns>success return true, otherwise return false.</returns>
        public bool InstallCoreShortcuts(string installfolder, string setupCacheFolder)
        {
            using (new BlocLog("ShortcutManagerEx.InstallCoreShortcuts"))
            {
                return InstallShortcuts(installfolder, setupCacheFolder);
            }
        }

        /// <summary>
        /// install shortcuts about eikon add-ons.
        /// </summary>
        /// <param name="stringId">string id.</param>
        /// <returns>success return true, otherwise return false.</returns>
        public bool InstallAddOnShortcuts(string installfolder, string setupCacheFolder, string stringId)
        {
            using (new BlocLog("ShortcutManagerEx.InstallAddOnShortcuts"))
            {
                var targetAddOnSetupCacheFolder = ObjectProvider.GetInstance<IPath>().Combine(setupCacheFolder, stringId);
                return InstallShortcuts(installfolder, targetAddOnSetupCacheFolder);
            }
        }

        /// <summary>
        /// process to install shortcuts.
        /// </summary>
        /// <param name="installfolder">installation folder.</param>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <returns>success return true, otherwise return false.</returns>
        private bool InstallShortcuts(string installfolder, string setupCacheFolder)
        {
            using (new BlocLog("ShortcutManagerEx.InstallShortcuts"))
            {
                // A custom file takes priority over the default one. An empty result fails the
                // Exists check, so a cache with no shortcut file installs nothing and counts as
                // success.
                var shortcutPath = SelectEikonShortcutFilePath(setupCacheFolder);

                if (!ObjectProvider.GetInstance<IFile>().Exists(shortcutPath))
                {
                    return true;
                }

                // The placeholders are resolved and saved before the tool applies the file, so the
                // saved file holds the final paths.
                return SetShortcutsInfo(shortcutPath, installfolder, setupCacheFolder) && ObjectProvider.GetInstance<IShortcutTool>().Set(shortcutPath);
            }
        }

        /// <summary>
        /// select related shortcuts file.
        /// </summary>
        /// <param name="setupFolder">setup cache folder.</param>
        /// <returns>shortcuts file.</returns>
        public string SelectEikonShortcutFilePath(string setupFolder)
        {
            var fileTool = ObjectProvider.GetInstance<IFile>();
            var shortcutsFolder = ObjectProvider.GetInstance<IPath>().Combine(setupFolder, "Shortcuts");

            var shortcutPath = fileTool.SearchFileByPattern(shortcutsFolder, "*ShortcutsCustom.xml", false).FirstOrDefault();
            if (string.IsNullOrEmpty(shortcutPath))
            {
                shortcutPath = fileTool.SearchFileByPattern(shortcutsFolder, "*ShortcutsDefault.xml", false).FirstOrDefault();
            }

            if (string.IsNullOrEmpty(shortcutPath) || !fileTool.Exists(shortcutPath))
            {
                return string.Empty;
            }

            return shortcutPath;
        }

        /// <summary>
        /// replace special values in the shortcuts file.
        /// </summary>
        /// <param name="toBeInstalledShortcutsFile">path of shortcut file.</param>
        /// <param name="installfolder">folder of eikon desktop.</param>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <returns>success: true, failed: false.</returns>
        private static bool SetShortcutsInfo(string toBeInstalledShortcutsFile, string installfolder, string setupCacheFolder)
        {
            using (new BlocLog("ShortcutManagerEx.SetShortcutsInfo"))
            {
                IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IDirectory directoryTool = ObjectProvider.GetInstance<IDirectory>();

                EikonShortcutsXml componentSetting;
                if (!serializer.TryLoad(toBeInstalledShortcutsFile, out componentSetting))
                {
                    logger.Warning("Failed to load " + toBeInstalledShortcutsFile);
                    return false;
                }

                if (componentSetting.Components == null)
                {
                    return true;
                }

                // [INSTALLDIR] becomes the parent of installfolder, not installfolder itself. For
                // example, C:\A\B becomes C:\A.
                string eikonFolder = directoryTool.GetParent(installfolder).FullName;

                foreach (var newOne in componentSetting.Components)
                {
                    // A component without shortcuts is skipped, and the others are still processed
                    // and saved.
                    if (newOne.Shortcuts == null)
                    {
                        continue;
                    }

                    foreach (var shortcut in newOne.Shortcuts)
                    {
                        // A shortcut whose Target or Icon is null would throw here.
                        shortcut.Target = shortcut.Target.Replace("[INSTALLDIR]", eikonFolder);
                        shortcut.Icon = shortcut.Icon.Replace("[SETUPCACHEDIR]", setupCacheFolder);
                    }
                }

                return serializer.Save(toBeInstalledShortcutsFile, componentSetting);
            }
        }

        /// <summary>
        /// remove currently installed shortcuts.
        /// </summary>
        /// <returns>true: success, false: failed.</returns>
        public bool RemoveCurrentlyInstalledShortcutsCore(string currentSetupCacheFolder)
        {
            using (new BlocLog("ShortcutManagerEx.RemoveCurrentlyInstalledShortcutsCore"))
            {
                return RemoveCurrentlyInstalledShortcuts(currentSetupCacheFolder);
            }
        }

        /// <summary>
        /// remove currently installed shortcuts.
        /// </summary>
        /// <returns>true: success, false: failed.</returns>
        public bool RemoveCurrentlyInstalledShortcutsCore(string currentSetupCacheFolder, bool deleteRootFolder)
        {
            using (new BlocLog("ShortcutManagerEx.RemoveCurrentlyInstalledShortcutsCore"))
            {
                return RemoveCurrentlyInstalledShortcuts(currentSetupCacheFolder, deleteRootFolder);
            }
        }

        /// <summary>
        /// process to remove the shortcuts related to the setup cache folder.
        /// </summary>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <param name="deleteRootFolder">If it is true deletes ShortcutsRoot folder.</param>
        /// <returns>true: success, false: failed.</returns>
        private bool RemoveCurrentlyInstalledShortcuts(string setupCacheFolder, bool deleteRootFolder)
        {
            var shortcutPath = SelectEikonShortcutFilePath(setupCacheFolder);
            if (string.IsNullOrEmpty(shortcutPath))
            {
                return true;
            }

            var shortcutTool = ObjectProvider.GetInstance<IShortcutTool>();
            // If removal fails, the shortcuts are set again from the same file so the desktop is
            // restored to the installed state, and false is still returned.
            if (shortcutTool.Remove(shortcutPath, deleteRootFolder))
            {
                return true;
            }

            var logger = ObjectProvider.GetInstance<ILogger>();
            logger.Warning("Failed to remove the currently installed Shortcuts file.");

            shortcutTool.Set(shortcutPath);
            return false;
        }

        /// <summary>
        /// remove currently installed shortcuts for add-ons.
        /// </summary>
        /// <returns>true: success, false: failed.</returns>
        public bool RemoveCurrentlyInstalledShortcutsAddOn(string currentSetupCacheFolder, string stringId)
        {
            using (new BlocLog("ShortcutManagerEx.RemoveCurrentlyInstalledShortcutsAddOn"))
            {
                var existingStringId = ObjectProvider.GetInstance<IProductManager>().GetExistingAddOnStringID(stringId);
                // The path is built from the existing add-on id, so the shortcuts removed are
                // those of the installed version and not the incoming one.
                string currentSetupCacheFolderAddOn = ObjectProvider.GetInstance<IPath>().Combine(currentSetupCacheFolder, existingStringId);
                return RemoveCurrentlyInstalledShortcuts(currentSetupCacheFolderAddOn);
            }
        }

        /// <summary>
        /// process to remove the shortcuts related to the setup cache folder.
        /// </summary>
        /// <param name="setupCacheFolder">setup cache folder.</param>
        /// <returns>true: success, false: failed.</returns>
        public bool RemoveCurrentlyInstalledShortcuts(string setupCacheFolder)
        {
            var shortcutPath = SelectEikonShortcutFilePath(setupCacheFolder);
            if (string.IsNullOrEmpty(shortcutPath))
            {
                return true;
            }

            var shortcutTool = ObjectProvider.GetInstance<IShortcutTool>();
            if (shortcutTool.Remove(shortcutPath))
            {
                return true;
            }

            var logger = ObjectProvider.GetInstance<ILogger>();
            logger.Warning("Failed to remove the currently installed Shortcuts file.");

            shortcutTool.Set(shortcutPath);
            return false;
        }

        /// <summary>
        /// update target installation folder properties.
        /// </summary>
        /// <param name="shortcutsXmlFile">Eikon.ShortcutsCustom.xml or Eikon.ShortcutsDefault.xml.</param>
        /// <returns>true: success, false: failure.</returns>
        private bool UpdateShortcutsProperty(string shortcutsXmlFile)
        {
            using (new BlocLog("ShortcutManagerEx.UpdateShortcutsProperty"))
            {
                var fileTool = ObjectProvider.GetInstance<IFile>();
                var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                var logger = ObjectProvider.GetInstance<ILogger>();

                if (!fileTool.Exists(shortcutsXmlFile))
                {
                    return true;
                }

                EikonShortcutsXml componentSetting;

                if (!serializer.TryLoad(shortcutsXmlFile, out componentSetting))
                {
                    logger.Warning("Failed to load " + shortcutsXmlFile);
                    return false;
                }

                if (componentSetting.Components == null)
                {
                    return true;
                }

                foreach (var newOne in componentSetting.Components)
                {
                    // As in SetShortcutsInfo, a component with no shortcuts is skipped, and the
                    // others are still processed and saved.
                    if (newOne.Shortcuts == null)
                    {
                        continue;
                    }

                    foreach (var shortcut in newOne.Shortcuts)
                    {
                        shortcut.Target = ReplaceBinLocationToTarget(shortcut.Target);
                        shortcut.Icon = ReplaceIconFilePathToTarget(shortcut.Icon);
                    }
                }

                return serializer.Save(shortcutsXmlFile, componentSetting);
            }
        }

        #endregion

        /// <summary>
        /// method for comparing and setting the updated install folder path
        /// in Shortcut Icon path.
        /// </summary>
        /// <param name="existingIconPath">existingIconPath</param>
        /// <returns>string</returns>
        public string ReplaceIconFilePathToTarget(string existingIconPath)
        {
            try
            {
                IPackageInstallationInfo instance = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                string setupFolder = instance.Path.SetupFolder;

                if (string.IsNullOrEmpty(setupFolder))
                {
                    return existingIconPath;
                }

                string eikonDataRootFolder = instance.Path.EikonDataRootFolder;

                // A trailing backslash is added so the pattern matches only a whole folder name
                // below the root. The root is then escaped so the literal path survives in the regex.
                if (!eikonDataRootFolder.EndsWith(@"\"))
                {
                    eikonDataRootFolder += @"\";
                }

                string updatedIconFilePath = string.Empty;

                string pattern = Regex.Escape(eikonDataRootFolder);

                // For example, a root of C:\Data\ gives the pattern C:\\Data\\(X|Y|Z)\\Setup; the root
                // is matched literally.
                pattern += @"(X|Y|Z)\\Setup";

                Match matched = Regex.Match(existingIconPath, pattern, RegexOptions.IgnoreCase);

                if (matched.Success)
                {
                    Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);

                    // Every match is replaced with setupFolder. A "$" in setupFolder would be read
                    // as a substitution token.
                    updatedIconFilePath = regex.Replace(existingIconPath, setupFolder);
                }

                return ((string.IsNullOrEmpty(updatedIconFilePath)) ? existingIconPath : updatedIconFilePath);
            }
            catch (Exception)
            {
                // Any failure, such as a null root or a bad pattern, leaves the icon path
                // unchanged.
                return existingIconPath;
            }
        }

        /// <summary>
        /// method for comparing and setting the updated install folder path
        /// in Shortcut Target path.
        /// </summary>
        /// <param name="binLocation">binLocation</param>
        /// <returns>string</returns>
        public string ReplaceBinLocationToTarget(string binLocation)
        {
            try
            {
                IPackageInstallationInfo instance = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                string binFolder = instance.Path.BinFolder;

                if (string.IsNullOrEmpty(binFolder))
                {
                    return binLocation;
                }

                if (!binFolder.EndsWith(@"\"))
                {
                    binFolder += @"\";
                }

                string updatedBinLocation = string.Empty;

                // The greedy ^.* takes everything up to the last X, Y or Z \Bin\ segment. For
                // example, D:\Old\Y\Bin\app.exe with a BinFolder of E:\New\Bin gives
                // E:\New\Bin\app.exe.
                Match matched = Regex.Match(binLocation, @"^.*(X|Y|Z)\\Bin\\", RegexOptions.IgnoreCase);

                if (matched.Success)
                {
                    Regex regex = new Regex(@"^.*(X|Y|Z)\\Bin\\", RegexOptions.IgnoreCase);

                    updatedBinLocation = regex.Replace(binLocation, binFolder);
                }

                return ((string.IsNullOrEmpty(updatedBinLocation)) ? binLocation : updatedBinLocation);
            }
            catch (Exception)
            {
                return binLocation;
            }
        }
    }
}
