/*
 * Rewrites Windows shortcut (.lnk) files so they point at the current product's executables and
 * icons. Run checks privileges, fills the three installer-cache path fields through Intialize,
 * loads the embedded shortcut mapping XML, and then scans each link location in parallel, passing
 * every .lnk file to MigrateLinkFile. For each shortcut, MigrateLinkFile reads it through the
 * shell COM interfaces, chooses a destination either from the mapping XML or from built-in rules,
 * resolves the icon path and the target path, and then updates the shortcut. The cache path fields
 * are assigned only in Intialize, so Intialize must run before any shortcut is migrated; after
 * that the parallel workers only read them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading.Tasks;
using QUADARIO.EikonDM.COM;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Tools.Shortcut;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Tools.Xml;
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts
{
    internal class MigrateWindowShortcutsTask : PackageInstallerTask
    {
        /// <summary>
        /// The three cache paths stay empty if Intialize fails or an add-on is not installed. An
        /// empty Insertlink or Metastock path makes the icon lookup return empty, and
        /// MigrateLinkFile then deletes the shortcut.
        /// </summary>
        private string _installerCachePathForCore = string.Empty;
        private string _installerCachePathForInsertlink = string.Empty;
        private string _installerCachePathForMetastock = string.Empty;

        /// <summary>
        /// Returns 0 when the migration ran or was skipped for lack of privilege, and -2 when the
        /// mapping resource cannot be loaded. Each exit path stops the "EKNMIGSHT" timer that was
        /// started below.
        /// </summary>
        internal override int Run()
        {
            using (var blocLog = new BlocLog("MigrateWindowShortcutsTask.Run"))
            {
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
                var collectInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                collectInfo.StartCollectTimeForProcess("EKNMIGSHT");

                var updateService = ObjectProvider.GetInstance<IUpdateService>();
                var parameters = ObjectProvider.GetInstance<IParameters>();
                var logger = ObjectProvider.GetInstance<ILogger>();

                // Skips the work when either service is unavailable, or when the update service
                // lacks the logon privilege and the task is running under the service. An
                // interactive run without that privilege still continues.
                if (updateService == null || parameters == null || (!updateService.IsEikonUpdateServiceLogOnHasPrivilege() && parameters.GetValue("_runByService").GetNotLocalizedBooleanValue("false", "true") == "true"))
                {
                    logger.Trace("The UpdateService has insufficient privileges to migrate shortcuts.");
                    collectInfo.StopCollectTimeForProcess("EKNMIGSHT");
                    return 0;
                }

                // Must come before the loop, because GetIconPath reads the cache paths that this
                // call sets.
                Intialize();
                var mappingDoc = ObjectProvider.GetInstance<IXmlDocument>().Create();
                // A non-zero result from loading the embedded resource is treated as failure.
                if (mappingDoc.LoadFromAssemblyResource(@"QUADARIO.EikonDM.Configuration.ResourcesXML.ShortcutMapping.xml") != 0)
                {
                    logger.Warning("Failed to load ShortcutMapping.xml");
                    collectInfo.StopCollectTimeForProcess("EKNMIGSHT");
                    return -2;
                }

                var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                var filelTool = ObjectProvider.GetInstance<IFile>();
                List<string> linkLocationList = systemTool.GetLinkLocation();

                // Runs one iteration per link location, and the .lnk files inside one location are
                // processed one after another. The single mappingDoc instance is shared by all
                // iterations and is only queried.
                Parallel.For(0, linkLocationList.Count, i =>
                    {
                        string[] files = filelTool.SearchFileByPattern(linkLocationList[i], "*.lnk", false);
                        foreach (string item in files)
                            MigrateLinkFile(item, mappingDoc);
                    });

                collectInfo.StopCollectTimeForProcess("EKNMIGSHT");
            }
            
            return 0;
        }

        /// <summary>
        /// Resolves the core installer cache path from the current product's MSI code, then the
        /// Insertlink ("INSL") and Metastock ("MSP") add-on paths. An exception stops the sequence,
        /// so a failure on the core path leaves both add-on paths empty.
        /// </summary>
        protected virtual void Intialize()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            using (new BlocLog("MigrateWindowShortcutsTask.Intialize"))
            {
                try
                {
                    var msiWrapper = ObjectProvider.GetInstance<IMsiTool>();
                    var packageInfo = GetInstallationInfo();
                    var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                    var productCode = currentProduct.EikonXml.MsiProductCode;
                    // The second argument is true only when the installation type is exactly
                    // "MACHINE".
                    this._installerCachePathForCore = msiWrapper.GetWindowsInstallerCachePath(productCode, packageInfo.InstallType == "MACHINE");
                    this._installerCachePathForInsertlink = this.GetAddonInstallerPath("INSL");
                    this._installerCachePathForMetastock = this.GetAddonInstallerPath("MSP");
                }
                catch (Exception)
                {
                    logger.Trace("Failed to intialize installer cache path");
                }
            }
        }

        /// <summary>
        /// Takes the first add-on whose StringID prefix starts with the given prefix and looks in
        /// SetupFolder\&lt;StringId&gt; for an "Add-on*.xml" file. It deserializes that file and
        /// asks the MSI tool for the cache path of its product code. It returns empty when no
        /// add-on matches, when the file count is not exactly one, when loading fails, or when an
        /// exception occurs.
        /// </summary>
        protected virtual string GetAddonInstallerPath(string prefix)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();

            try
            {
                var msiWrapper = ObjectProvider.GetInstance<IMsiTool>();
                var packageInfo = this.GetInstallationInfo();
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var currentProduct = productManager.GetCurrentProduct();
                var pathTool = ObjectProvider.GetInstance<IPath>();
                var fileTool = ObjectProvider.GetInstance<IFile>();
                var serilizer = ObjectProvider.GetInstance<IXmlSerializer>();
                var addOnComponent = currentProduct.AddOnComponents.FirstOrDefault(
                        item =>
                        {
                            var id = new StringID(item.StringId);
                            return id.Prefix.StartsWith(prefix);
                        });
                if (addOnComponent == null)
                {
                    return string.Empty;
                }

                var installFiles = fileTool.SearchFileByPattern(pathTool.Combine(currentProduct.ProductInfo.Paths.SetupFolder, addOnComponent.StringId), "Add-on*.xml", false);
                // Zero or several matching XML files give no single product code to use, so the
                // add-on is treated as absent.
                if (installFiles.Length != 1)
                {
                    return string.Empty;
                }

                AddOnInstallationXml xml;
                return serilizer.TryLoad(installFiles[0], out xml) ? msiWrapper.GetWindowsInstallerCachePath(xml.MsiProductCode, packageInfo.InstallType == "MACHINE") : string.Empty;
            }
            catch (Exception)
            {
                logger.Trace("Failed to GetAddonInstallerPath for {0}", prefix);
            }

            return string.Empty;
        }

        /// <summary>
        /// Migrates one shortcut and returns quietly when it cannot be read or its target is not
        /// recognised. When no existing icon can be found, the shortcut file is deleted. Exceptions
        /// are logged and swallowed, so one bad shortcut does not stop the parallel scan.
        /// </summary>
        protected virtual void MigrateLinkFile(string linkFilePath, IXmlDocument mappingDoc)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            try
            {
                var pathTool = ObjectProvider.GetInstance<IPath>();
                
                var sourceLink = this.GetLinkInformationFromPath(linkFilePath);
                if (sourceLink == null)
                {
                    return;
                }

                string destinationProduct = this.GetDestinationProduct();

                // XPath 1.0 has no lower-case function, so translate lowercases the attributes for
                // ASCII letters only. For example, the target C:\X\EikonDM.exe with arguments "-P
                // Foo" is compared as 'eikondm.exe' and '-p foo'. DestinationProduct is compared
                // exactly.
                var xpath = "//Mapping[translate(@SourceTarget, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')="
                    + ToXPathLiteral(pathTool.GetFileName(sourceLink.Target).ToLowerInvariant())
                    + " and translate(@SoureArgument, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + ToXPathLiteral(sourceLink.Argument.ToLowerInvariant())
                    + " and @DestinationProduct=" + ToXPathLiteral(destinationProduct) + "]";
                var mapping = mappingDoc.SelectSingleNode(xpath);
                // A mapping entry wins over the built-in rules, and its missing attributes become
                // empty strings.
                var destinationLink = mapping != null ? new LinkInformation
                    {
                        Target = mapping.GetAttributeValue("DestinationTarget", ""),
                        Argument = mapping.GetAttributeValue("DestinationArgument", ""),
                        IconFile = mapping.GetAttributeValue("IconFile", ""),
                        IconIndex = mapping.GetAttributeValue("IconIndex", "")
                    } : this.GetLinkInformationFromSource(sourceLink);

                if (destinationLink == null)
                {
                    return;
                }

                // The icon path is resolved from the destination IconFile. The index is passed
                // through GetIconIndex, which here returns it unchanged.
                destinationLink.IconPath = this.GetIconPath(destinationLink);
                destinationLink.IconIndex = this.GetIconIndex(destinationLink);
                // An icon that cannot be located means the shortcut is removed instead of being
                // updated.
                if (string.IsNullOrWhiteSpace(destinationLink.IconPath) || !ObjectProvider.GetInstance<IFile>().Exists(destinationLink.IconPath))
                {
                    logger.Trace("Cannot get IconPath for {0}", linkFilePath);
                    ObjectProvider.GetInstance<IFile>().Delete(sourceLink.Path);
                    return;
                }
                
                // GetTargetPath can itself delete the shortcut, for a Product3X whose target file
                // is gone, and then returns empty.
                var destinationTarget = this.GetTargetPath(sourceLink, destinationLink);
                if (string.IsNullOrWhiteSpace(destinationTarget))
                {
                    logger.Trace("Cannot get TargetPath for {0}", linkFilePath);
                    return;
                }

                destinationLink.Target = destinationTarget;

                logger.Trace(string.Format("Link file to update {0}", linkFilePath), new object[0]);
                ObjectProvider.GetInstance<IShortcutTool>().UpdateLinkProperties(sourceLink, destinationLink);
            }
            catch (Exception)
            {
                logger.Trace("Migrate link file failed : {0}", linkFilePath);
            }
        }

        /// <summary>
        /// XPath 1.0 string literals cannot escape quotes. Text without ' is wrapped in single
        /// quotes, and text without " is wrapped in double quotes. Otherwise the text is split at
        /// each ' and rebuilt with concat. For example, a'b"c becomes concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Loads the .lnk through IPersistFile on a shell link object and reads the target,
        /// arguments and icon location into one 260-character StringBuilder. Each call overwrites
        /// the buffer before it is read. Returns null on any failure, which makes MigrateLinkFile
        /// skip the file.
        /// </summary>
        protected virtual LinkInformation GetLinkInformationFromPath(string linkFilePath)
        {
            try
            {
                LinkInformation linkInfo = new LinkInformation();
                IShellLink shellLink = ObjectProvider.CreateInstance<IShellLink>();
                StringBuilder sbdr = new StringBuilder(260);

                // The cast goes through object so that the runtime queries the COM object for the
                // requested interface.
                var persistFile = (IPersistFile)(object)shellLink;
                persistFile.Load(linkFilePath, 0);

                var shellLinkW = (IShellLinkW)(object)shellLink;

                WIN32_FIND_DATAW wfd;
                shellLinkW.GetPath(sbdr, sbdr.Capacity, out wfd, 0);
                linkInfo.Target = sbdr.ToString();

                shellLinkW.GetArguments(sbdr, sbdr.Capacity);
                linkInfo.Argument = sbdr.ToString();

                int iconIndex;
                shellLinkW.GetIconLocation(sbdr, sbdr.Capacity, out iconIndex);
                linkInfo.IconPath = sbdr.ToString();
                string iconFileName = ObjectProvider.GetInstance<IPath>().GetFileName(linkInfo.IconPath);
                // Only the icon's file name is kept in IconFile, because GetIconPath classifies
                // icons by this name.
                linkInfo.IconFile = string.IsNullOrWhiteSpace(iconFileName) ? string.Empty : iconFileName;
                linkInfo.IconIndex = iconIndex.ToString(CultureInfo.InvariantCulture);

                linkInfo.Path = linkFilePath;
                return linkInfo;
            }
            catch (Exception ex)
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                logger.Trace("Failed to get link information from {0}", linkFilePath);
                logger.Trace("Message error : {0}", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Fixed at "4". The branches for "3" in GetLinkInformationFromSource and GetTargetPath are
        /// used only when an override returns "3".
        /// </summary>
        protected virtual string GetDestinationProduct()
        {
            return "4";
        }
        
        /// <summary>
        /// Built-in fallback used when no mapping entry matches, keyed on the lowercased file name
        /// of the source target. For example, with product "4", EikonDM.exe with argument "-p x"
        /// becomes eikon.exe "-dm -a -p x" with icon RDMC.exe at index 0. Targets that are not
        /// RDMC.exe, EikonDM.exe or eikon.exe yield null, so the shortcut is left unchanged.
        /// </summary>
        protected virtual LinkInformation GetLinkInformationFromSource(LinkInformation sourceLink)
        {
            LinkInformation destionationLink = new LinkInformation();
            try
            {
                string destinationProduct = this.GetDestinationProduct();
                string target = ObjectProvider.GetInstance<IPath>().GetFileName(sourceLink.Target).ToLowerInvariant();

                // Both sides are lowercased, so the match ignores case.
                if (target.Equals("RDMC.exe".ToLowerInvariant()) && destinationProduct.Equals("3"))
                {
                    destionationLink.Target = "RDMC.exe";
                    destionationLink.Argument = sourceLink.Argument;
                    destionationLink.IconFile = "RDMC.exe";
                    destionationLink.IconIndex = "0";
                    return destionationLink;
                }
                
                if (target.Equals("RDMC.exe".ToLowerInvariant()) && destinationProduct.Equals("4"))
                {
                    destionationLink.Target = "eikon.exe";
                    destionationLink.Argument = "-dm -a " + sourceLink.Argument;
                    destionationLink.IconFile = "RDMC.exe";
                    destionationLink.IconIndex = "0";
                    return destionationLink;
                }

                if (target.Equals("EikonDM.exe".ToLowerInvariant()))
                {
                    if (destinationProduct.Equals("3"))
                    {
                        destionationLink.Target = "RDMC.exe";
                        destionationLink.Argument = sourceLink.Argument;
                    }
                    else
                    {
                        destionationLink.Target = "eikon.exe";
                        destionationLink.Argument = "-dm";
                        // With no source argument, the destination argument stays "-dm" and no "
                        // -a" part is added.
                        if (!string.IsNullOrEmpty(sourceLink.Argument))
                        {
                            destionationLink.Argument += " -a " + sourceLink.Argument;
                        }
                    }

                    destionationLink.IconFile = "RDMC.exe";
                    destionationLink.IconIndex = "0";
                    return destionationLink;
                }

                if (!target.Equals("eikon.exe".ToLowerInvariant()))
                {
                    return null;
                }

                // Shortcuts that already target eikon.exe keep their arguments and get the
                // EikonDesktop.exe icon.
                destionationLink.Target = "eikon.exe";
                destionationLink.Argument = sourceLink.Argument;
                destionationLink.IconFile = "EikonDesktop.exe";
                destionationLink.IconIndex = "0";
            }
            catch (Exception)
            {
                ObjectProvider.GetInstance<ILogger>().Trace("Failed to get link information from source link");
            }

            return destionationLink;
        }

        internal virtual string GetIconIndex(LinkInformation link)
        {
            return link.IconIndex;
        }

        /// <summary>
        /// Sorts the icon by its file name, ignoring case, into core, Insertlink or Metastock, and
        /// builds the path from the matching installer cache. Any other icon keeps the path already
        /// stored in the shortcut.
        /// </summary>
        internal virtual string GetIconPath(LinkInformation link)
        {
            using (new BlocLog("MigrateWindowShortcutsTask.GetIconPath"))
            {
                var standaloneIcons = new List<string>
                    {
                        "EikonDesktop.exe", 
                        "EikonExcel.exe",
                        "Connection.exe",
                        "PLMigrationTool.exe",
                        "RDMC.exe",
                        "ClearRememberMe.exe",
                        "ConnectionIcon",
                        "ClearSignInIcon",
                        "ClearCacheIcon"
                    };
                if (standaloneIcons.Contains(link.IconFile, StringComparer.OrdinalIgnoreCase))
                {
                    return this.GetIconPathForCore(link);
                }

                var insertlinkIcons = new List<string>
                    {
                        "UninstallInsertlink.exe",
                        "InsertlinkToolkitAddin.exe",
                        "ContribCfg.exe",
                        "InsertlinkConfigMgr.exe",
                        "Insertlink.exe" 
                    };
                if (insertlinkIcons.Contains(link.IconFile, StringComparer.OrdinalIgnoreCase))
                {
                    return this.GetIconPathForInsertlink(link);
                }

                var metastockIcons = new List<string>
                    {
                        "Mswin.exe",
                        "EqCustUI.exe",
                        "FormOrg.exe",
                        "MMU.exe" 
                    };
                if (metastockIcons.Contains(link.IconFile, StringComparer.OrdinalIgnoreCase))
                {
                    return this.GetIconPathForMetastock(link);
                }

                return link.IconPath;
            }
        }

        /// <summary>
        /// Returns empty while the Metastock cache path is unknown, which leads MigrateLinkFile to
        /// delete the shortcut.
        /// </summary>
        protected virtual string GetIconPathForMetastock(LinkInformation link)
        {
            if (!string.IsNullOrWhiteSpace(this._installerCachePathForMetastock))
            {
                return ObjectProvider.GetInstance<IPath>().Combine(this._installerCachePathForMetastock, link.IconFile);
            }

            return string.Empty;
        }

        /// <summary>
        /// Works like the Metastock lookup, but uses the Insertlink cache path.
        /// </summary>
        protected virtual string GetIconPathForInsertlink(LinkInformation link)
        {
            if (!string.IsNullOrWhiteSpace(this._installerCachePathForInsertlink))
            {
                return ObjectProvider.GetInstance<IPath>().Combine(this._installerCachePathForInsertlink, link.IconFile);
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses &lt;core cache&gt;\IconFile when that file exists. Otherwise Connection.exe falls
        /// back to ConnectionIcon and ClearRememberMe.exe to ClearSignInIcon, without an existence
        /// check here, because MigrateLinkFile checks the result. For example, a missing
        /// Connection.exe gives &lt;core cache&gt;\ConnectionIcon, and any other missing icon gives
        /// empty.
        /// </summary>
        protected virtual string GetIconPathForCore(LinkInformation link)
        {
            var path = ObjectProvider.GetInstance<IPath>();
            var file = ObjectProvider.GetInstance<IFile>();
            var result = path.Combine(this._installerCachePathForCore, link.IconFile);
            if (file.Exists(result))
            {
                return result;
            }

            var iconName = string.Empty;
            if (link.IconFile.Equals("Connection.exe", StringComparison.CurrentCultureIgnoreCase))
            {
                iconName = "ConnectionIcon";
            }
            else if (link.IconFile.Equals("ClearRememberMe.exe", StringComparison.CurrentCultureIgnoreCase))
            {
                iconName = "ClearSignInIcon";
            }
            
            if (string.IsNullOrEmpty(iconName))
            {
                return string.Empty;
            }

            return path.Combine(this._installerCachePathForCore, iconName);
        }

        /// <summary>
        /// An eikon.exe destination always resolves to InstallRootFolder. Other targets resolve to
        /// BinFolder, using the destination file for product "3" and the source target otherwise.
        /// Returns empty after deleting the shortcut, or on any exception.
        /// </summary>
        protected virtual string GetTargetPath(LinkInformation sourceLink, LinkInformation destinationLink)
        {
            try
            {
                var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                var path = ObjectProvider.GetInstance<IPath>();

                string destinationTarget = destinationLink.Target.ToLowerInvariant();

                if (destinationTarget.Equals("eikon.exe"))
                {
                    string eikonTarget = path.Combine(currentProduct.ProductInfo.Paths.InstallRootFolder, "eikon.exe");
                    return eikonTarget;
                }

                string destProduct = this.GetDestinationProduct();
                var destinationFolder = currentProduct.ProductInfo.Paths.BinFolder;

                string sourceTarget = sourceLink.Target.ToLowerInvariant();
                
                if (sourceTarget.Equals("eikon.exe") && destProduct.Equals("3"))
                {
                    return path.Combine(destinationFolder, destinationLink.Target);
                }

                // For a Product3X, a source target that is not found under BinFolder means the
                // shortcut file is deleted and no update happens.
                if (currentProduct is Product3X && !ObjectProvider.GetInstance<IFile>().Exists(path.Combine(destinationFolder, sourceLink.Target)))
                {
                    ObjectProvider.GetInstance<IFile>().Delete(sourceLink.Path);
                    ObjectProvider.GetInstance<ILogger>().Trace("This file is no longer in newer version [{0}]. Shortcut file has been removed [{1}].", sourceLink.Target, sourceLink.Path);
                    return string.Empty;
                }

                var resultFolder = destinationFolder;
                var resultFile = destProduct.Equals("3")
                                     ? destinationLink.Target
                                     : sourceLink.Target;
                // Only destinations whose name contains "(x64)" look for a sibling folder. For
                // example, BinFolder "C:\P\Bin\" is trimmed to "C:\P\Bin", and "C:\P\Bin (x64)" is
                // used when the file exists there.
                if (!destinationTarget.Contains("(x64)".ToLowerInvariant()))
                {
                    return path.Combine(resultFolder, resultFile);
                }

                // The trailing backslash is removed so that " (x64)" is appended to the folder
                // name rather than after a separator.
                if (destinationFolder.EndsWith(@"\"))
                {
                    resultFolder = destinationFolder.Remove(destinationFolder.Length - 1, 1);
                }

                if (ObjectProvider.GetInstance<IFile>().Exists(path.Combine(resultFolder + " (x64)", resultFile)))
                {
                    resultFolder = resultFolder + " (x64)";
                }

                return path.Combine(resultFolder, resultFile);
            }
            catch (Exception)
            {
                ObjectProvider.GetInstance<ILogger>().Trace("Failed to get target path from source link");
            }

            return string.Empty;
        }
    }
}
