/*
 * Migrates shortcuts whose icons come from packaged shortcut XML definitions rather than Windows
 * Installer cache folders. Intialize resolves nothing, so the base cache-path fields stay empty
 * and the base core, Insertlink and Metastock icon helpers are bypassed. GetIconPath looks up the
 * link's argument first in the core setup folder's shortcut file, then in the first add-on whose
 * StringID prefix starts with "INSL", then "MSP", and the first non-empty icon wins. GetIconIndex
 * always returns "0". The base MigrateLinkFile still deletes the shortcut when the returned path
 * is empty or not an existing file.
 */
using System;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Shortcut;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts
{
    /// <summary>
    /// MigrateWindowShortcutsTaskLessMsi
    /// </summary>
    internal class MigrateWindowShortcutsTaskLessMsi : MigrateWindowShortcutsTask
    {
        /// <summary>
        /// Intialize
        /// </summary>
        protected override void Intialize()
        {
            // Without MSI caches no installer paths are needed, so nothing is resolved.
            using (new BlocLog("MigrateWindowShortcutsTaskLessMsi.Intialize"))
            {
            }
        }

        /// <summary>
        /// GetIconIndex
        /// </summary>
        /// <param name="link">link</param>
        /// <returns>string</returns>
        internal override string GetIconIndex(LinkInformation link)
        {
            // Icons come from the packaged shortcut definitions, so index 0 is always used.
            return "0";
        }

        /// <summary>
        /// GetIconPath
        /// </summary>
        /// <param name="link">link</param>
        /// <returns>string</returns>
        internal override string GetIconPath(LinkInformation link)
        {
            using (new BlocLog("MigrateWindowShortcutsTaskLessMsi.GetIconPath"))
            {
                try
                {
                    var pathTool = ObjectProvider.GetInstance<IPath>();
                    var productManager = ObjectProvider.GetInstance<IProductManager>();
                    var wrapper = ObjectProvider.GetInstance<IShortcutManagerEx>();
                    var currentProduct = productManager.GetCurrentProduct();

                    // An empty path from SelectEikonShortcutFilePath is passed on unchanged, and
                    // GetIconPathFromShortcutXml turns it into an empty result.
                    var shortcutPath = wrapper.SelectEikonShortcutFilePath(currentProduct.ProductInfo.Paths.SetupFolder);
                    // The link here is the destination link built by MigrateLinkFile, so its
                    // argument is the rewritten one, for example "-dm -a X" rather than the source
                    // "X".
                    var result = this.GetIconPathFromShortcutXml(shortcutPath, link.Argument);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }

                    // Stays empty when no INSL add-on exists, which the helper treats as a failed
                    // load, so the search moves on to Metastock.
                    var insertlinkShortcutXml = string.Empty;
                    var insertlinkComp = currentProduct.AddOnComponents.FirstOrDefault(item =>
                        {
                            var id = new StringID(item.StringId);
                            return id.Prefix.StartsWith("INSL");
                        });
                    if (insertlinkComp != null)
                    {
                        insertlinkShortcutXml = wrapper.SelectEikonShortcutFilePath(pathTool.Combine(currentProduct.ProductInfo.Paths.SetupFolder, insertlinkComp.StringId));
                    }

                    result = this.GetIconPathFromShortcutXml(insertlinkShortcutXml, link.Argument);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }

                    var metastockShortcutXml = string.Empty;
                    // Only the first matching add-on is searched, as in the Insertlink lookup
                    // above.
                    var metastockComp = currentProduct.AddOnComponents.FirstOrDefault(item =>
                    {
                        var id = new StringID(item.StringId);
                        return id.Prefix.StartsWith("MSP");
                    });
                    if (metastockComp != null)
                    {
                        metastockShortcutXml = wrapper.SelectEikonShortcutFilePath(pathTool.Combine(currentProduct.ProductInfo.Paths.SetupFolder, metastockComp.StringId));
                    }

                    result = this.GetIconPathFromShortcutXml(metastockShortcutXml, link.Argument);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // After an exception the method returns empty, so MigrateLinkFile deletes the
                    // shortcut rather than leaving it unchanged.
                    ObjectProvider.GetInstance<ILogger>().Trace("Failed to get icon path for link {0}", ex.Message);
                }

                // Reached when none of the three definition files has a matching argument, which
                // also leads to the shortcut being deleted.
                return string.Empty;
            }
        }

        /// <summary>
        /// GetIconPathFromShortcutXml
        /// </summary>
        /// <param name="shortcutXmlPath">shortcutXmlPath</param>
        /// <param name="sourceArgument">sourceArgument</param>
        /// <returns>string</returns>
        protected virtual string GetIconPathFromShortcutXml(string shortcutXmlPath, string sourceArgument)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            try
            {
                IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();

                EikonShortcutsXml xml;
                // The blank-path check runs before TryLoad, so an absent add-on is only logged and
                // no load is attempted.
                if (string.IsNullOrWhiteSpace(shortcutXmlPath) || !serializer.TryLoad(shortcutXmlPath, out xml))
                {
                    logger.Trace("Failed to load shortcuts xml file {0}", shortcutXmlPath);
                    return string.Empty;
                }

                // Fix argument case
                if (sourceArgument == "-uninstall")
                {
                    // Old argument names are rewritten to the names used in the shortcut
                    // definitions before matching, for example "-uninstall" becomes "-remove".
                    sourceArgument = "-remove";
                }
                else if (sourceArgument == "-iluninstall")
                {
                    sourceArgument = "-uninstalladdon -a ADDONID=INSL";
                }
                else if (sourceArgument == "-connectmng")
                {
                    sourceArgument = "-connection";
                }
                else if (sourceArgument == "-stopsignin")
                {
                    sourceArgument = "-clearsignin";
                }
                else if (sourceArgument.Contains("-dm"))
                {
                    // Any argument containing "-dm", such as "-dm -a X" from the base rules, is
                    // cut to exactly "-dm", so the add-on part plays no role in the icon lookup.
                    sourceArgument = "-dm";
                }

                // Components are searched in document order, and the first shortcut whose
                // Arguments equals the argument with exact, case-sensitive comparison decides the
                // icon.
                foreach (EikonShortcutsComponentNode item in xml.Components)
                {
                    EikonShortcutsShortcutNode shortcutNode = item.Shortcuts.FirstOrDefault(x => x.Arguments == sourceArgument);
                    if (shortcutNode != null)
                    {
                        // The icon value is returned as stored; the caller then checks that it
                        // names an existing file.
                        return shortcutNode.Icon;
                    }
                }
            }
            catch (Exception)
            {
                logger.Trace("Failed to load shortcuts xml file {0}", shortcutXmlPath);
            }

            return string.Empty;
        }
    }
}
