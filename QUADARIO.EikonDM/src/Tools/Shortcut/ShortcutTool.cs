/*
 * Creates and removes Start menu shortcuts described by a shortcuts XML file, finds the Eikon
 * launch shortcut, rewrites icon and binary paths, and edits existing .lnk files. Set and both
 * Remove overloads load the XML through the serializer and resolve the Programs folder with
 * GetStartMenuLocation. They then join each shortcut's Directory and Name under that folder. Set
 * also grants folder access through SetFolderPermission, while Remove deletes the .lnk files and
 * then clears their folders through RemoveEmptyShortcutFolder. Per-machine installs use the
 * all-users Start menu and per-user installs use the current user's. Most methods catch exceptions
 * and report failure through a false, empty or unchanged return value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using IWshRuntimeLibrary;
using QUADARIO.EikonDM.COM;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Tools.Shortcut
{
    /// <summary>
    /// Carries a shortcut's properties for UpdateLinkProperties: on the source only Path is read,
    /// and on the destination Argument, IconPath, IconIndex, WorkingDirectory and Target are
    /// written into the link.
    /// </summary>
    internal class LinkInformation
    {
        internal string Target { get; set; }
        internal string Argument { get; set; }
        internal string IconFile { get; set; }
        /// <summary>
        /// Kept as text and parsed with int.TryParse when applied, so a missing or non-numeric
        /// value becomes icon index 0.
        /// </summary>
        internal string IconIndex { get; set; }

        internal string IconPath { get; set; }
        internal string Path { get; set; }
        internal string WorkingDirectory { get; set; }

        /// <summary>
        /// Starts IconPath and WorkingDirectory as empty strings so an unset destination passes
        /// empty text rather than null to SetIconLocation and SetWorkingDirectory; the other
        /// properties stay null until assigned.
        /// </summary>
        internal LinkInformation()
        {   
            WorkingDirectory = string.Empty;
            IconPath = string.Empty;
        }
    }

    internal class ShortcutTool : IShortcutTool
    {
        #region Init
        /// <summary>
        /// Collaborators resolved once from ObjectProvider in the constructor and shared by every
        /// method; other services are fetched on each call instead.
        /// </summary>
        readonly ILogger _logger;
        readonly IPath _pathTools;
        readonly IDirectory _directoryTools;
        readonly Data.Xml.IXmlSerializer _xmlSerializer;
        readonly ISystemTool _systemTool;

        internal ShortcutTool()
        {
            _logger = ObjectProvider.GetInstance<ILogger>();
            _pathTools = ObjectProvider.GetInstance<IPath>();
            _directoryTools = ObjectProvider.GetInstance<IDirectory>();
            _xmlSerializer = ObjectProvider.GetInstance<Data.Xml.IXmlSerializer>();
            _systemTool = ObjectProvider.GetInstance<ISystemTool>();
        }
        #endregion

        #region Static tools

        /// <summary>
        /// Shortcut to create Desktop and Start menu
        /// </summary>
        public bool Set(string shortcutXmlPath)
        {
            // Returns true when the XML has no components or every shortcut was saved. It returns
            // false at the first shortcut that cannot be created, leaving the shortcuts already
            // saved in place and the later ones unprocessed.
            using (var log = new BlocLog("ShortcutTool.Set"))
            {
                EikonShortcutsXml shortcutsInformation;
                bool result = _xmlSerializer.TryLoad(shortcutXmlPath, out shortcutsInformation);

                if (result)
                {
                    if (shortcutsInformation.Components == null)
                    {
                        _logger.Trace(@"Creating shortcuts has been skipped because there is no shortcuts.");
                        return true;
                    }

                    // Read once before the loop: on per-machine installs, newly created shortcut
                    // folders also get access rights.
                    var shouldSetPermissionForFolder = ObjectProvider.GetInstance<IProductManager>().IsPerMachineInstallType();

                    foreach (var shortcuts in shortcutsInformation.Components)
                    {
                        // A component without shortcuts is skipped and the components listed
                        // after it are still processed.
                        if (shortcuts.Shortcuts == null)
                        {
                            _logger.Trace(@"Creating shortcuts has been skipped because there is no shortcuts.");
                            continue;
                        }

                        foreach (var shortcut in shortcuts.Shortcuts)
                        {
                            try
                            {
                                // All five properties must be non-null; an empty Icon is still
                                // accepted and just leaves the icon unset below.
                                if (shortcut.Arguments == null || shortcut.Directory == null
                                    || shortcut.Icon == null
                                    || shortcut.Name == null || shortcut.Target == null)
                                {
                                    _logger.Warning(@"Creating shortcuts has been failed " +
                                                   @"because some properties of shortcut are missing.");
                                    return false;
                                }

                                // Resolved again for each shortcut; see GetStartMenuLocation for
                                // how the folder is chosen.
                                string windowStartMenuPath =
                                    GetStartMenuLocation();

                                // GetStartMenuLocation returns an empty string on error. A value
                                // that is only "Programs" or "\Programs", compared
                                // case-insensitively, has no base Start menu folder in front of
                                // it, so both are refused.
                                if (string.IsNullOrEmpty(windowStartMenuPath) || windowStartMenuPath.ToLower().Equals("\\" + "Programs".ToLower()) || windowStartMenuPath.ToLower().Equals("Programs".ToLower()))
                                {
                                    _logger.Warning(@"Creating shortcuts " +
                                                   @"has been failed because cannot get start menu location.");
                                    return false;
                                }

                                // Leading backslashes are removed so the directory is joined as a
                                // relative path beneath the Start menu folder, e.g. "\Vendor\App"
                                // becomes "Vendor\App"; the change is written back into the loaded
                                // node.
                                if (shortcut.Directory.StartsWith(@"\"))
                                {
                                    shortcut.Directory = shortcut.Directory.TrimStart('\\');
                                }

                                string shortcutDirectory = _pathTools.Combine(windowStartMenuPath, shortcut.Directory);

                                // A folder that already exists is reused as it is, with no change
                                // to its access rights.
                                if (!_directoryTools.Exists(shortcutDirectory))
                                {
                                    if (!_pathTools.CreateDirectory(shortcutDirectory))
                                    {
                                        _logger.Warning(@"Failed to create folder {0}", shortcutDirectory);
                                        return false;
                                    }

                                    // Rights are granted only when this call created the folder,
                                    // and SetFolderPermission applies them to the root folder of
                                    // the shortcut directory.
                                    if (shouldSetPermissionForFolder)
                                    {
                                        SetFolderPermission(windowStartMenuPath, shortcut.Directory);
                                    }
                                }

                                // Remove rebuilds this same path from Directory and Name to find
                                // the file again.
                                string filePath = _pathTools.Combine(shortcutDirectory, shortcut.Name + ".lnk");
                                IShellLink link = ObjectProvider.CreateInstance<IShellLink>();
                                link.SetArguments(shortcut.Arguments);
                                link.SetPath(shortcut.Target);

                                if (!string.IsNullOrEmpty(shortcut.Icon))
                                {
                                    // Icon index 0 is always used; a non-empty Icon sets only the
                                    // icon file.
                                    link.SetIconLocation(shortcut.Icon, 0);
                                }

                                // The shell link object is written to disk through its
                                // IPersistFile interface; false saves to filePath without making
                                // it the object's current file.
                                var file = (IPersistFile)link;
                                file.Save(filePath, false);
                            }
                            catch (Exception ex)
                            {
                                // Any exception, such as a COM failure while building or saving
                                // the link, ends the whole run with false.
                                _logger.Warning(@"Creating shortcuts have been failed because {0}", ex.Message);
                                return false;
                            }
                        }
                    }   
                }
                else
                {
                    _logger.Warning(@"Creating shortcut has been failed because shortcuts information does not available.");
                    return false;
                }
            }

            return true;
        }

        public bool Remove(string shortcutXmlPath)
        {
            // Deletes every listed shortcut file and then the folders they live in. Individual
            // delete failures are only traced, so the result is false only when the XML cannot be
            // loaded, the Start menu folder cannot be resolved or an exception escapes.
            using (var log = new BlocLog("ShortcutTool.Remove"))
            {
                try
                {
                    IFile file = ObjectProvider.GetInstance<IFile>();

                    EikonShortcutsXml shortcutsInformation;
                    bool result = _xmlSerializer.TryLoad(shortcutXmlPath, out shortcutsInformation);
                    if (!result)
                    {
                        _logger.Trace(@"Removing shortcuts has been failed because shortcuts information does not available.");
                        return false;
                    }

                    // Unlike Set, a null document is also treated as nothing to remove.
                    if (shortcutsInformation == null || shortcutsInformation.Components == null)
                    {
                        _logger.Trace(@"Removing shortcuts has been skipped because there is no shortcuts.");
                        return true;
                    }

                    string windowStartMenuPath = GetStartMenuLocation(); 
                    if (string.IsNullOrEmpty(windowStartMenuPath) || windowStartMenuPath.ToLower().Equals("\\" + "Programs".ToLower()) || windowStartMenuPath.ToLower().Equals("Programs".ToLower()))
                    {
                        _logger.Trace(@"Removing shortcut has been failed because cannot get start menu location.");
                        return false;
                    }

                    // Shortcuts from all components are flattened into one list, skipping
                    // components without shortcuts, so files and folders can be handled in two
                    // separate passes.
                    var shortcuts = new List<EikonShortcutsShortcutNode>();
                    foreach (var component in shortcutsInformation.Components)
                    {
                        if (component.Shortcuts != null)
                        {
                            shortcuts.AddRange(component.Shortcuts);
                        }
                    }
                    if (shortcuts.Count <= 0)
                    {
                        _logger.Trace(@"Removing shortcuts has been skipped because there is no shortcuts.");
                        return true;
                    }

                    // Shortcuts without a Name are skipped. The path mirrors the one Set saved,
                    // e.g. Directory "\Vendor\App" and Name "Tool" give
                    // Programs\Vendor\App\Tool.lnk. The query is lazy and runs in the loop below.
                    var shortcutFilePaths = from shortcut in shortcuts
                               where !string.IsNullOrEmpty(shortcut.Name)
                               select
                                   _pathTools.Combine(
                                       windowStartMenuPath,
                                       shortcut.Directory.TrimStart(Path.DirectorySeparatorChar),
                                       shortcut.Name + ".lnk");

                    // Each deletion is attempted on its own; a failure is traced and the loop
                    // moves on.
                    foreach (var shortcutFilePath in shortcutFilePaths)
                    {
                        if (!file.Delete(shortcutFilePath))
                        {
                            _logger.Trace(@"Removing shortcut {0} has been failed", shortcutFilePath);
                        }
                    }

                    var configurationStore = ObjectProvider.GetInstance<IParameters>();
                    // The _runByService parameter is turned into text by
                    // GetNotLocalizedBooleanValue, and this counts as a service run only when that
                    // text is "true".
                    var isService = configurationStore.GetValue(@"_runByService").GetNotLocalizedBooleanValue(@"false", @"true") == @"true";
                    bool shouldSetPermissionForFolder = ObjectProvider.GetInstance<IProductManager>().IsPerMachineInstallType();
                    bool hasPermission = ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();
                    // Root folders are deleted outright unless this is a per-machine install run
                    // by the service, where the service log-on privilege decides. E.g.
                    // per-machine, service run and no privilege give false, so only the subfolders
                    // of each root folder are removed; every other combination gives true.
                    bool deleteRootDirectory = shouldSetPermissionForFolder && isService ? hasPermission : true;

                    // Only shortcuts whose Directory is non-empty after trimming separators
                    // contribute a folder, which keeps the Programs folder itself out of the list.
                    // Each is mapped to its root folder under Programs, and duplicates are dropped
                    // so a shared root is processed once.
                    var shortcutsDirectories = (from shortcut in shortcuts
                                        where !string.IsNullOrEmpty(shortcut.Directory) && !string.IsNullOrEmpty(shortcut.Directory.TrimStart(Path.DirectorySeparatorChar))
                                        select _pathTools.Combine(windowStartMenuPath, _directoryTools.GetRootFolder(shortcut.Directory))).Distinct(); //Don't remove start menu folder


                    // Folder failures are traced only and do not change the returned value.
                    foreach (var shortcutsDirectory in shortcutsDirectories)
                    {
                        var status = RemoveEmptyShortcutFolder(shortcutsDirectory, deleteRootDirectory);

                        if (!status)
                        {
                            _logger.Trace(@"Removing some empty shortcut folder has been failed.");
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are traced and reported as false, including those raised while
                    // the lazy queries above run.
                    _logger.Trace(@"Unexpected result : {0}", exception.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Follows the same steps as the other Remove overload, but the caller decides through
        /// deleteRootFolder whether each root shortcut folder is deleted or only emptied of its
        /// subfolders. There is no service or privilege check.
        /// </summary>
        public bool Remove(string shortcutXmlPath, bool deleteRootFolder)
        {
            try
            {
                using (var log = new BlocLog("ShortcutTool.Remove"))
                {
                    IFile file = ObjectProvider.GetInstance<IFile>();

                    EikonShortcutsXml shortcutsInformation;
                    bool result = _xmlSerializer.TryLoad(shortcutXmlPath, out shortcutsInformation);
                    if (!result)
                    {
                        _logger.Trace(@"Removing shortcuts has been failed because shortcuts information does not available.");
                        return false;
                    }

                    if (shortcutsInformation == null || shortcutsInformation.Components == null)
                    {
                        _logger.Trace(@"Removing shortcuts has been skipped because there is no shortcuts.");
                        return true;
                    }

                    string windowStartMenuPath = GetStartMenuLocation(); 
                    if (string.IsNullOrEmpty(windowStartMenuPath) || windowStartMenuPath.ToLower().Equals("\\" + "Programs".ToLower()) || windowStartMenuPath.ToLower().Equals("Programs".ToLower()))
                    {
                        _logger.Trace(@"Removing shortcut has been failed because cannot get start menu location.");
                        return false;
                    }

                    var shortcuts = new List<EikonShortcutsShortcutNode>();
                    foreach (var component in shortcutsInformation.Components)
                    {
                        if (component.Shortcuts != null)
                        {
                            shortcuts.AddRange(component.Shortcuts);
                        }
                    }
                    if (shortcuts.Count <= 0)
                    {
                        _logger.Trace(@"Removing shortcuts has been skipped because there is no shortcuts.");
                        return true;
                    }

                    var shortcutFilePaths = from shortcut in shortcuts
                                            where !string.IsNullOrEmpty(shortcut.Name)
                                            select _pathTools.Combine(windowStartMenuPath, shortcut.Directory.TrimStart(Path.DirectorySeparatorChar), shortcut.Name + ".lnk");

                    foreach(var shortcutFilePath in shortcutFilePaths)
                    {
                        if (!file.Delete(shortcutFilePath))
                        {
                            _logger.Trace(@"Removing shortcut {0} has been failed", shortcutFilePath);
                        }
                    }

                    var shortcutsDirectories = (from shortcut in shortcuts
                                                where !string.IsNullOrEmpty(shortcut.Directory) && !string.IsNullOrEmpty(shortcut.Directory.TrimStart(Path.DirectorySeparatorChar))
                                                select _pathTools.Combine(windowStartMenuPath, _directoryTools.GetRootFolder(shortcut.Directory))).Distinct(); //Don't remove start menu folder


                    foreach (var shortcutsDirectory in shortcutsDirectories)
                    {
                        var status = RemoveEmptyShortcutFolder(shortcutsDirectory, deleteRootFolder);

                        if (!status)
                        {
                            _logger.Trace(@"Removing some empty shortcut folder has been failed.");
                        }
                    }

                    
                    
                }
            }
            catch (Exception exception)
            {
                _logger.Trace(@"Unexpected result : {0}", exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks the Programs folder under the all-users Start menu for a per-machine install and
        /// under the current user's Start menu otherwise. Any exception from the services gives an
        /// empty string, which callers test for.
        /// </summary>
        internal string GetStartMenuLocation()
        {
            try
            {
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var env = ObjectProvider.GetInstance<IEnvironment>();

                var windowsStartMenuPath = _pathTools.Combine(env.GetCommonStartMenu(), "Programs");

                if (!productManager.IsPerMachineInstallType())
                {
                    windowsStartMenuPath = _pathTools.Combine(env.GetStartMenu(), "Programs");
                }

                return windowsStartMenuPath;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true for a null or empty path. With deleteRootFolder the given folder is
        /// deleted; otherwise only its top-level subfolders are deleted and the folder itself
        /// stays. The first failed delete returns false and leaves later subfolders untouched, and
        /// an exception is logged as a warning and also returns false.
        /// </summary>
        internal bool RemoveEmptyShortcutFolder(string shortcutDirectory, bool deleteRootFolder)
        {
            try
            {
                if (string.IsNullOrEmpty(shortcutDirectory))
                {
                    return true;
                }

                if (deleteRootFolder)
                {
                    _logger.Trace(@"Delete {0}", shortcutDirectory);
                    if (!_pathTools.Delete(shortcutDirectory,true,true))
                    {
                        _logger.Trace(@"Removing empty shortcut folder {0} has been failed.", shortcutDirectory);
                        return false;
                    }
                }
                else
                {
                    // Only direct child folders are listed; files sitting directly in the folder
                    // are not touched by this branch.
                    string[] folders = _directoryTools.GetDirectories(shortcutDirectory, @"*", SearchOption.TopDirectoryOnly);

                    foreach (var folder in folders)
                    {
                        _logger.Trace(@"Delete {0}", folder);
                        if (!_pathTools.Delete(folder, true, true))
                        {
                            _logger.Trace(@"Removing empty shortcut folder {0} has been failed.", shortcutDirectory);
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                _logger.Warning(@"Removing empty shortcut folder {0} has been failed.", shortcutDirectory);
                return false;
            }
        }

        /// <summary>
        /// Finds the Start menu shortcut that launches Eikon with no arguments. It returns the full
        /// path of the first .lnk under the Programs folder whose target contains eikon.exe,
        /// ignoring case, and whose arguments are empty. It returns an empty string when the folder
        /// is missing, holds no shortcuts, nothing matches, no shell object is available or an
        /// error occurs.
        /// </summary>
        public string GetStartLink()
        {
            try
            {
                var file = ObjectProvider.GetInstance<IFile>();
                var path = ObjectProvider.GetInstance<IPath>();
                var startMenuLink = GetStartMenuLocation();
                
                if (!path.Exist(startMenuLink))
                {
                    return string.Empty;
                }


                var shortCutFiles = file.SearchFileByPattern(startMenuLink, @"*.lnk", true);
                if (shortCutFiles.Length <= 0)
                {
                    return string.Empty;
                }

                WshShell shell = ObjectProvider.GetInstance<WshShell>();
                foreach (var shortCutFile in shortCutFiles)
                {
                    // The shared WshShell instance is used when available; a new one is created
                    // only if that returned null, and if both fail the search ends with an empty
                    // string.
                    shell = shell ?? ObjectProvider.CreateInstance<WshShell>();

                    if (shell == null)
                    {
                        return string.Empty;
                    }

                    IWshShortcut shortCut = (IWshShortcut)shell.CreateShortcut(shortCutFile);
                    if (!shortCut.TargetPath.Contains("eikon.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // An Eikon shortcut that has arguments is passed over, and the search
                    // continues with the next file.
                    if (string.IsNullOrEmpty(shortCut.Arguments))
                    {
                        return shortCut.FullName;
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                _logger.Warning("Get Eikon start link has been failed because {0}", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Moves an icon path from a setup folder under CommonTrd6Folder into SetupCacheFolder by
        /// replacing the part matching &lt;CommonTrd6Folder&gt;X\Setup, Y\Setup or Z\Setup,
        /// ignoring case, with the cache folder. E.g. with CommonTrd6Folder C:\Data and
        /// SetupCacheFolder D:\Cache, C:\Data\Y\Setup\app.ico becomes D:\Cache\app.ico. With no
        /// cache folder, no match or any exception, the input is returned unchanged.
        /// </summary>
        public string ReplaceIconFilePathToTarget(string existingIconPath)
        {
            try
            {
                string path = ObjectProvider.GetInstance<IEikonDM>().SetupCacheFolder;
                if (string.IsNullOrEmpty(path))
                {
                    return existingIconPath;
                }

                string commonTrd6Folder = ObjectProvider.GetInstance<IEikonDM>().CommonTrd6Folder;

                // The trailing backslash makes the folder run straight into the X, Y or Z segment
                // in the pattern, e.g. C:\Data becomes C:\Data\.
                if (!commonTrd6Folder.EndsWith("\\"))
                {
                    commonTrd6Folder += "\\";
                }

                string result = string.Empty;

                // The folder path is escaped so it is matched literally in the regex.
                string pattern = Regex.Escape(commonTrd6Folder);
                // The pattern is not anchored and has no trailing separator, so it matches
                // anywhere in the path and also matches the start of a longer segment such as
                // SetupFiles.
                pattern += @"(X|Y|Z)\\Setup";

                Match match = Regex.Match(existingIconPath, pattern,RegexOptions.IgnoreCase);
                if(match.Success)
                {
                   var reg = new Regex(pattern,RegexOptions.IgnoreCase);
                    // Replace rewrites every match in the path, not only the first.
                    result = reg.Replace(existingIconPath,path);
                }

                return !string.IsNullOrEmpty(result) ? result : existingIconPath;
            }
            catch (Exception)
            {   
                return existingIconPath;
            }
        }

        /// <summary>
        /// Re-roots a path under BinFolder by replacing everything up to and including the last
        /// X\Bin\, Y\Bin\ or Z\Bin\, ignoring case, with BinFolder plus a backslash. E.g. BinFolder
        /// D:\App\Bin turns C:\Old\Z\Bin\tool.exe into D:\App\Bin\tool.exe. With no BinFolder, no
        /// match or an exception, the input is returned unchanged.
        /// </summary>
        public string ReplaceBinLocationToTarget(string binLocation)
        {
            try
            {
                string path = ObjectProvider.GetInstance<IEikonDM>().BinFolder;
                if (string.IsNullOrEmpty(path))
                {
                    return binLocation;
                }

                if (!path.EndsWith("\\"))
                {
                    path += "\\";
                }

                string result = string.Empty;

                // Anchored at the start with a greedy .*, so a path holding several such segments
                // is cut at the last one, and a segment that merely ends in X, Y or Z, such as
                // FooX\Bin\, also matches.
                const string pattern = @"^.*(X|Y|Z)\\Bin\\";

                Match match = Regex.Match(binLocation, pattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    var reg = new Regex(pattern, RegexOptions.IgnoreCase);
                    result = reg.Replace(binLocation, path);
                }

                return !string.IsNullOrEmpty(result) ? result : binLocation;
            }
            catch (Exception)
            {
                return binLocation;
            }
        }

        /// <summary>
        /// Rewrites an add-on id inside an icon path using the add-on list in Bin\Eikon.xml under
        /// InstallFolder. For each add-on entry, the product manager supplies the existing string
        /// id; the first one found in the path, matched case-sensitively, has all its occurrences
        /// replaced by the entry's text. If the XML cannot be loaded, has no add-ons, nothing
        /// matches or an error occurs, the path is returned as given.
        /// </summary>
        public string ReplaceAddonStringIdForIconPath(string iconPath)
        {
            try
            {
                string installFolder = ObjectProvider.GetInstance<IEikonDM>().InstallFolder;
                string eikonXmlPath = _pathTools.Combine(installFolder, @"Bin", @"Eikon.xml");
                EikonXml eikonXmlDocument;
                if (!_xmlSerializer.TryLoad(eikonXmlPath, out eikonXmlDocument))
                {
                    return iconPath;
                }

                if (eikonXmlDocument == null || eikonXmlDocument.Version == null || eikonXmlDocument.Version.AddOns == null)
                {
                    return iconPath;
                }
                
                foreach (var addonNode in eikonXmlDocument.Version.AddOns)
                {
                    string existingAddonStringId = ObjectProvider.GetInstance<IProductManager>().GetExistingAddOnStringID(addonNode.Text);
                   
                    // Entries with no existing id are skipped, and the loop stops at the first id
                    // found in the path.
                    if (!string.IsNullOrEmpty(existingAddonStringId))
                    {
                        if (iconPath.Contains(existingAddonStringId))
                        {
                            return iconPath.Replace(existingAddonStringId, addonNode.Text);
                        }
                    }
                }

                return iconPath;
            }
            catch (Exception ex)
            {
                _logger.Trace("ReplaceAddonStringIdForIconPath() return warning message: " + ex.Message);
                return iconPath; //default return existing icon
            }
        }

        /// <summary>
        /// Grants FullControl on the root shortcut folder under the Start menu, top directory only,
        /// to "authenticateduser" as passed to SetDirectoryForAccount. It does the same for the
        /// _updateServiceAccount parameter's account when that is not blank. Errors are traced and
        /// swallowed, so Set goes on to create the shortcut even when granting fails.
        /// </summary>
        void SetFolderPermission(string windowStartMenuPath, string shortcutDirectory)
        {
            try
            {
                var path = _pathTools.Combine(windowStartMenuPath, this._directoryTools.GetRootFolder(shortcutDirectory));

                _systemTool.SetDirectoryForAccount(path, @"authenticateduser", SearchOption.TopDirectoryOnly, FileSystemRights.FullControl);

                var account = ObjectProvider.GetInstance<IParameters>().GetValue(@"_updateServiceAccount");
                if (!string.IsNullOrWhiteSpace(account))
                {
                    _systemTool.SetDirectoryForAccount(path, account, SearchOption.TopDirectoryOnly, FileSystemRights.FullControl);
                }
            }
            catch (Exception exception)
            {
                _logger.Trace(@"Unexpected result : {0}", exception.Message);
            }
        }

        /// <summary>
        /// Opens the existing .lnk at source.Path and overwrites its arguments, icon, working
        /// directory and target with the destination values. It then saves the link back to the
        /// same file; only Path is read from source. Any failure is traced through a freshly
        /// resolved logger and not rethrown.
        /// </summary>
        public void UpdateLinkProperties(LinkInformation source, LinkInformation destination)
        {
            try
            {
                var link = ObjectProvider.CreateInstance<IShellLink>();
                var file = (IPersistFile) link;
                file.Load(source.Path, 1);
                link.SetArguments(destination.Argument);
                int index;
                // A failed parse leaves index at 0, the first icon in the file.
                int.TryParse(destination.IconIndex,out index);
                link.SetIconLocation(destination.IconPath, index);
                link.SetWorkingDirectory(destination.WorkingDirectory);
                link.SetPath(destination.Target);
                // Saving with true keeps source.Path as the link's current file.
                file.Save(source.Path, true);
            }
            catch (Exception)
            {
                ObjectProvider.GetInstance<ILogger>().Trace("Failed to update link properties for {0}",source.Path);
            }
        }

        #endregion
    }
}
