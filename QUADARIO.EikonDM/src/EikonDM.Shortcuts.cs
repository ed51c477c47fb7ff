/*
 * Migrates Windows .lnk shortcuts between product generation "3" and "4" installs, and removes or
 * locates shortcuts by their target path. Every shortcut is read and written through a COM shell
 * object whose CreateShortcut result is cast to IWshRuntimeLibrary.IWshShortcut. ManageShortcut
 * first checks service privileges and loads the embedded ShortcutMapping.xml. It then calls
 * CollectProductInfo, which fills the shared _shortcut* fields, and runs MigrateShortcut on each
 * link. MigrateShortcut reads those fields to build the new target, arguments, working directory
 * and icon, so CollectProductInfo must run before it. The icon is resolved either from Shortcuts
 * XML files in the setup cache or from files under the Windows Installer cache, depending on the
 * product manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using System.Xml;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;
using System.Collections.Concurrent;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using Microsoft.CSharp;

namespace QUADARIO.EikonDM
{
	internal partial class EikonDM : IEikonDM, IAssemblyValidator
	{
        /// <summary>
        /// The method delete old manual link shortcuts which are non more used.
        /// </summary>
        public void RemoveManaulShortcut()
        {
            // The BlocLog scope is named from the runtime type and method name and wraps the whole
            // body, including the catch.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    List<string> linkLocation = new List<string>();
                    // COM shell object created from a fixed CLSID; its CreateShortcut opens an
                    // existing .lnk for reading and writing its properties.
                    dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

                    // Folders to scan come from GetLinkLocation with all four flags set; the empty
                    // list created above is replaced by this result.
                    linkLocation = GetLinkLocation(true, true, true, true);

                    logger.Trace("Count shortcut location = [{0}]", linkLocation.Count);
                    for (int i = 0; i < linkLocation.Count; i++)
                    {
                        string currentFolder = linkLocation[i];

                        if (Directory.Exists(currentFolder))
                        {
                            string[] fileList = new string[] { };
                            // A folder that cannot be listed falls back to an empty array, so one
                            // unreadable location does not stop the scan of the others.
                            try
                            {
                                if (Directory.Exists(currentFolder) == true)
                                    fileList = Directory.GetFiles(currentFolder, "*.lnk", SearchOption.TopDirectoryOnly);
                            }
                            catch (Exception ex)
                            {
                                fileList = new string[] { };
                                logger.Trace("The action to get list of shortcut file for this location [{0}] has been failed. [{1}]", currentFolder, ex.Message);
                            }

                            List<string> liststring = new List<string>(fileList);
                            if (liststring.Count > 0)
                            {
                                for (int j = 0; j < liststring.Count; j++)
                                {
                                    // Each .lnk in the top level of the folder is opened through
                                    // the shell; subfolders are not searched.
                                    dynamic shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(liststring[j]);

                                    //Check if the target Path is containing the current eikon folder
                                    if (shortcut.TargetPath.ToLower().Contains(fileUtilities.GetParentFolder(CurrentInstallFolder).ToLower()))
                                    {
                                        // The match is a case-insensitive substring test against
                                        // the parent of CurrentInstallFolder rather than the
                                        // install folder itself, so shortcuts pointing anywhere
                                        // under that parent are deleted.
                                        fileUtilities.RemoveFile(liststring[j]);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the whole scan, including for the folders not yet
                    // visited, and is only traced, never rethrown.
                    logger.Trace("Remove manaul desktop shortcut has been failed. [{0}]", ex.Message);
                }
            }
        }

        /// <summary>
        /// The method retrieve the full path file name of anyshortcut which does not contain any arguments. The method use IWshShortcut to retrieve the arguments and the target path.
        /// </summary>
        /// <param name="shortcutLocation">Folder to search in.</param>
        /// <returns></returns>
        public string GetStartLink(string shortcutLocation)
        {
            // Same shell object as elsewhere, used here only to read TargetPath, Arguments and
            // FullName.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            string startLinkPath = string.Empty;

            // A missing folder gives an empty string, which is also the result when no link
            // qualifies.
            if(fileUtilities.FolderExists(shortcutLocation) == false)
            {
                return startLinkPath;
            }
                
            string[] arrayOfLinks = fileUtilities.SearchFileByPattern(shortcutLocation, "*.lnk", true);
            foreach (var link in arrayOfLinks)
            {
                dynamic shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(link);
                // A link qualifies when its target contains "eikon.exe" in any case and it has no
                // arguments; for example a target ending in eikon.exe with arguments "-dm" is
                // skipped. The first qualifying link in search order wins.
                if (shortcut.TargetPath.ToLowerInvariant().Contains(("eikon.exe").ToLowerInvariant()) && string.IsNullOrEmpty(shortcut.Arguments))
                {
                    startLinkPath = shortcut.FullName;
                    break;
                }
            }
            // Returns the FullName of the chosen shortcut, or an empty string.
            return startLinkPath;
        }

        /// <summary>
        /// The method collects variables for the shortcut generation based on the installation type.
        /// </summary>
        /// <param name="destinationProduct"></param>
        private void CollectProductInfo(string destinationProduct)
        {
            // Only "3" and "4" are handled; any other value leaves the _shortcut* fields holding
            // whatever they held before.
            if (destinationProduct.ToLowerInvariant().Equals("3"))
            {
                // For "3", every path is derived from preEikon4Config.InstallFolder, and eikon.exe
                // is expected under its "program" subfolder.
                _shortcutBinFolder = fileUtilities.Combine(preEikon4Config.InstallFolder, "program");
                _shortcutEikonExePath = fileUtilities.Combine(preEikon4Config.InstallFolder, @"program\eikon.exe");
                _shortcutInstallType = preEikon4Config.InstallType;
                _shortcutEikonProductCode = preEikon4Config.MSIProductCode;
                _shortcutTargetSetupFolder = preEikon4Config.SetupCacheFolder;
                // Add-on installation XML files for "3" are searched in the install folder's
                // Updates subfolder; MigrateShortcut later picks one of them by add-on id.
                _shortcutaddOnXmlFiles = fileUtilities.SearchFileByPattern(fileUtilities.Combine(preEikon4Config.InstallFolder, "Updates"), "Add-on*Installation.xml", true);
            }

            else if (destinationProduct.ToLowerInvariant().Equals("4"))
            {
                // For "4", the values come from this instance's own properties, and the add-on XML
                // files are searched in the setup cache folder.
                _shortcutBinFolder = this.CurrentBinFolder;
                _shortcutEikonExePath = this.EikonExeLocation;
                _shortcutInstallType = this.InstallType;
                _shortcutEikonProductCode = this.ProductCode;
                _shortcutTargetSetupFolder = this.SetupCacheFolder;
                _shortcutaddOnXmlFiles = fileUtilities.SearchFileByPattern(this.SetupCacheFolder, "Add-on*Installation.xml", true);
            }

            // An install type of "machine" in any case selects the Windows\Installer folder; any
            // other value selects the per-user ApplicationData\Microsoft\Installer folder. Icon
            // lookups later append the product code and icon file name to this folder.
            if (_shortcutInstallType.ToLowerInvariant().Equals("machine".ToLowerInvariant()))
            {
                _shortcutinstallerFolder = fileUtilities.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                        @"Installer");
            }
            else
            {
                _shortcutinstallerFolder = fileUtilities.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        @"Microsoft\Installer");
            }
        }

		/// <summary>
		/// Clean the local cache where the shortcuts are stored (LocalAppData). Current purpose is to remove the Excel shortcut as it is not handled by eikonUpdater.
        /// Call this method before installation (new or addon) and before starting EikonDesktop.exe or EikonExcel.exe (if need to be done)
		/// </summary>
		public void ClearEikonExcelShortcut()
		{
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    logger.Information("CurrentVersion=" + CurrentVersion);
                    // The clean-up runs only when CompareVersion returns zero or more for
                    // CurrentVersion against "4.0.29000"; otherwise the method does nothing.
                    if (systemUtilities.CompareVersion(CurrentVersion, "4.0.29000") >= 0)
                    {
                        var linkLocationList = GetLocalAppDataLocation();

                        // Locations are processed concurrently, so logger and fileUtilities are
                        // called from several threads at once. A failure in any iteration surfaces
                        // as an exception that the catch below traces.
                        Parallel.For(0, linkLocationList.Count, index =>
                       {
                           // Each folder removed is <location>\Solneto\Shortcuts.
                           var folderToDelete = fileUtilities.Combine(linkLocationList[index], "Solneto");
                           folderToDelete = fileUtilities.Combine(folderToDelete, "Shortcuts");
                           logger.Information("FolderToDelete=" + folderToDelete);
                           fileUtilities.RemoveFolder(folderToDelete, true);
                       });
                    }
                }
                catch (Exception ex)
                {
                    logger.Trace("ClearEikonExcelShortcut failed. [{0}]", ex.Message);
                }
            }
		}

        /// <summary>
        /// The method handles all the mechanism of the mapping. The method call a new method per each link location and each link file.
        /// The method loads the XML file which contains the shortcut mapping link and new product mapping.
        /// The execution is inside one thread.
        /// </summary>
        /// <param name="versionProductDestination">Product Version source to be replaced</param>
        /// <param name="linkListToManage">List of full path file name to be processed. If this parameter is null this means the mapping will be done in all shortcuts as default values.</param>
        public void ManageShortcut(String versionProductDestination, List<string> linkListToManage = null)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    // Both services are resolved from the ObjectProvider; a missing instance of
                    // either one aborts the migration.
                    var updateService = ObjectProvider.GetInstance<IUpdateService>();
                    var parameters = ObjectProvider.GetInstance<IParameters>();

                    // Migration is skipped when either service is missing, or when the run is
                    // flagged as by the service (_runByService reads "true") and the service logon
                    // lacks the privilege. A direct run without that flag proceeds even if the
                    // privilege check fails.
                    if (updateService == null
                        || parameters == null
                        || (updateService.IsEikonUpdateServiceLogOnHasPrivilege() == false
                                && parameters.GetValue("_runByService").GetNotLocalizedBooleanValue("false", "true") == "true")) {
                        logger.Trace("The UpdateService has insufficient privileges to migrate shortcuts.");
                        return;
                    }

                    XmlDocument shortcutMappingDoc = new XmlDocument();
                    {
                        // The mapping table is an embedded resource, and the resource name must
                        // match its manifest name exactly. A load failure falls through to the
                        // outer catch, so no shortcut is touched.
                        using (StreamReader source = new StreamReader(Assembly.GetExecutingAssembly()
                                                                               .GetManifestResourceStream(
                                                                                   "QUADARIO.EikonDM.Configuration.ResourcesXML.ShortcutMapping.xml")))
                        {
                            shortcutMappingDoc.LoadXml(source.ReadToEnd());
                            source.Dispose();
                        }
                    }

                    // Must run before MigrateShortcut, which reads the _shortcut* fields set here.
                    CollectProductInfo(versionProductDestination);

                    //if no list has been defined the link list is automatically retrieve. this a default usage
                    if (linkListToManage == null)
                    {
                        // When the caller passes no list, links are gathered from all shortcut
                        // locations; a caller-supplied list skips this discovery entirely.
                        List<string> foldersList = GetLinkLocation(true, true, true, true);

                        // No locations means nothing to migrate, and the method returns quietly.
                        if (foldersList.Count <= 0)
                        {
                            return;
                        }

                        linkListToManage = new List<string>();
                        foreach (string currentFolder in foldersList)
                        {
                            string[] shortcutList = FileUtilities.SearchFileByPattern(currentFolder, "*.lnk", false);
                            linkListToManage.AddRange(shortcutList);
                        }
                    }

                    // Links are migrated one by one; a false result is only traced and the loop
                    // continues with the next link.
                    foreach (string link in linkListToManage)
                    {
                        if (MigrateShortcut(link, shortcutMappingDoc, versionProductDestination) == false)
                        {
                            logger.Trace("Mapping for this link [{0}] has been failed.", link);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions thrown outside MigrateShortcut, such as a resource load failure,
                    // end the whole run here.
                    logger.Trace("The migration shortcut has been failed. [{0}]", exception.Message);
                }
            }
        }

        /// <summary>
        /// The method call all necessary methods to migrate a link from one installation to a new one. This method use a XML file to mapp target path, arguments, icons.
        /// </summary>
        /// <param name="linkFilePath">The path full file name of the shortcut file which need to be replaced</param>
        /// <param name="shortcutMappingDoc"></param>
        /// <param name="destinationProduct"></param>
        /// <returns></returns>
        public bool MigrateShortcut(string linkFilePath, XmlDocument shortcutMappingDoc, string destinationProduct)
        {
            try
            {
                logger.Trace("Link file to process is [{0}]", linkFilePath);
                // Shell object used to open the link; all later property reads and writes go
                // through the dynamic shortcut.
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                string destinationTarget = string.Empty;
                string destinationArgument = string.Empty;
                string iconFilePath = string.Empty;
                string iconFilePathIndex = string.Empty;

                dynamic shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(linkFilePath);
                string targetPath = shortcut.TargetPath;
                // Only the file name of the target is used for matching, so "C:\A\Eikon.exe" and
                // "D:\B\eikon.exe" are treated alike.
                string targetFileName = FileUtilities.GetFileName(targetPath);
                string targetFileNameLower = targetFileName.ToLowerInvariant();
                string argument = shortcut.Arguments;
                // Lower-cased argument, compared with the lower-cased mapping attribute in the
                // XPath below.
                string argumentLower = argument.ToLowerInvariant();
                string iconLocation = shortcut.IconLocation;

                logger.Trace("Current link properties:");
                logger.Trace("Target = {0}", targetPath);
                logger.Trace("Arguments = {0}", argument);
                logger.Trace("StartIn = {0}", shortcut.WorkingDirectory);
                logger.Trace("IconLocation = {0}", iconLocation);

                /* ------------------------------------------------------------------------------------- */
                /* ------------------------------ MAPPING -------------------------------------------------- */

                string mappingXpath = "//Mapping[translate(@SourceTarget, " +
                                                  "'ABCDEFGHIJKLMNOPQRSTUVWXYZ', " +
                                                  "'abcdefghijklmnopqrstuvwxyz')='" + targetFileNameLower + "'" +
                                      " and translate(@SoureArgument, " +
                                                  "'ABCDEFGHIJKLMNOPQRSTUVWXYZ', " +
                                                  "'abcdefghijklmnopqrstuvwxyz')='" + argumentLower + "'" +
                                      " and @DestinationProduct='" + destinationProduct + "']";

                // The XPath lowers SourceTarget and SoureArgument with translate so the match is
                // case-insensitive, while DestinationProduct must match exactly. For example,
                // target "C:\x\EIKON.EXE" with no arguments and product "4" matches a Mapping with
                // SourceTarget="Eikon.exe", SoureArgument="" and DestinationProduct="4".
                // SelectSingleNode returns the first such node in document order.
                XmlNode mappingNode = shortcutMappingDoc.SelectSingleNode(mappingXpath);
                if (mappingNode != null)
                {
                    // Missing attributes default to empty strings; an empty DestinationTarget
                    // later leaves the shortcut untouched.
                    destinationTarget = XmlUtilities.GetNodeAttribute(mappingNode, "DestinationTarget", "");
                    destinationArgument = XmlUtilities.GetNodeAttribute(mappingNode, "DestinationArgument", "");
                    iconFilePath = XmlUtilities.GetNodeAttribute(mappingNode, "IconFile", "");
                    iconFilePathIndex = XmlUtilities.GetNodeAttribute(mappingNode, "IconIndex", "");
                }

                // The mapping is not valid to manage some special case
                else if (targetFileNameLower.Equals("rdmc.exe".ToLowerInvariant()) && destinationProduct.Equals("3"))
                {
                    // The branches below apply only when no mapping node matched, and they are
                    // tested in this order. RDMC to product "3" keeps the target and arguments.
                    destinationTarget = "rdmc.exe";
                    destinationArgument = argument;
                    iconFilePath = "RDMC.exe";
                    iconFilePathIndex = "0";
                }                    
                else if (targetFileNameLower.Equals("rdmc.exe".ToLowerInvariant()) && destinationProduct.Equals("4"))
                {
                    // Shortcut RDMC to Eikon migration for V4
                    destinationTarget = "eikon.exe";
                    // RDMC to product "4" moves to eikon.exe in dm mode, wrapping the old
                    // arguments; for example "Foo" becomes "-dm -a Foo".
                    destinationArgument = "-dm -a " + argument;
                    iconFilePath = "RDMC.exe";
                    iconFilePathIndex = "0";
                }
                else if (targetFileNameLower.Equals("eikondm.exe".ToLowerInvariant()))
                {
                    // For eikondm.exe, product "3" moves back to rdmc.exe with the same arguments.
                    // Otherwise the target becomes eikon.exe with "-dm", and "-a <args>" is
                    // appended only when arguments exist; for example "abc" becomes "-dm -a abc"
                    // and no arguments give "-dm".
                    if (destinationProduct.Equals("3"))
                    {
                        destinationTarget = "rdmc.exe";
                        destinationArgument = argument;
                    }
                    else
                    {
                        destinationTarget = "eikon.exe";
                        destinationArgument = "-dm";
                        if (!string.IsNullOrEmpty(argument))
                        {
                            destinationArgument = destinationArgument + " -a " + argument;
                        }
                    }
                    iconFilePath = "RDMC.exe";
                    iconFilePathIndex = "0";
                }
                else if (targetFileNameLower.Equals("eikon.exe".ToLowerInvariant()))
                {
                    // An eikon.exe shortcut keeps its target name and arguments; only its paths
                    // and icon are rebuilt below.
                    destinationTarget = "eikon.exe";
                    destinationArgument = argument;
                    iconFilePath = "EikonDesktop.exe";
                    iconFilePathIndex = "0";
                }

                //If the mapping has been found, we need to replace the target, Arguments and working directory (StartIn)
                if (! string.IsNullOrEmpty(destinationTarget))
                {
                    // Reached only when a mapping or fallback produced a target. Any other
                    // shortcut is left unchanged and still counts as a success.
                    logger.Trace("This is Eikon product link.");

                    var productManager = ObjectProvider.GetInstance<IProductManager>();
                    // Shortcuts XML is used only when a product manager exists and reports that
                    // the target does not use MSI; a missing product manager selects the
                    // Installer-cache lookup in the else branch.
                    bool useShortcutsXml = (productManager != null && !productManager.GetTargetUseMsi());

                    #region Analyse Icons File
                    if (useShortcutsXml)
                    {
                        var path = ObjectProvider.GetInstance<IPath>();

                        // A ShortcutsCustom.xml is preferred over ShortcutsDefault.xml in
                        // <setup>\Shortcuts; when several files match, FirstOrDefault takes the
                        // first.
                        var shortcutFolder = fileUtilities.Combine(_shortcutTargetSetupFolder, "Shortcuts");
                        string shorcutsCustomXmlFile = fileUtilities.SearchFileByPattern(shortcutFolder, "*ShortcutsCustom.xml", false).FirstOrDefault();
                        if (string.IsNullOrEmpty(shorcutsCustomXmlFile))
                        {
                            shorcutsCustomXmlFile = fileUtilities.SearchFileByPattern(shortcutFolder, "*ShortcutsDefault.xml", false).FirstOrDefault();
                        }

                        var shorcutsCustomXmlFile_INSL = string.Empty;
                        // Insertlink hotfix files live in a folder named "INSL" followed by the
                        // add-on database value, for example <setup>\INSL<value>\Shortcuts, with
                        // the same custom-then-default preference.
                        if (CurrentAddonDatabase.ContainsKey("INSL"))
                        {
                            string insertlinkHotfixFolderPath = "INSL" + CurrentAddonDatabase["INSL"];
                            string insertlinkHotfixFolder = path.Combine(new[] { _shortcutTargetSetupFolder, insertlinkHotfixFolderPath, "Shortcuts" });
                            shorcutsCustomXmlFile_INSL = fileUtilities.SearchFileByPattern(insertlinkHotfixFolder, "*ShortcutsCustom.xml", false).FirstOrDefault();
                            if(string.IsNullOrEmpty(shorcutsCustomXmlFile_INSL))
                            {
                                shorcutsCustomXmlFile_INSL = fileUtilities.SearchFileByPattern(insertlinkHotfixFolder, "*ShortcutsDefault.xml", false).FirstOrDefault();
                            }
                        }
                        // The first add-on key containing "MSP" names the Metastock hotfix folder
                        // as key plus value; the string check below decides whether a folder name
                        // was formed at all.
                        var msKeyToManage = CurrentAddonDatabase.FirstOrDefault(x => x.Key.Contains("MSP"));
                        string metastockHotfixFolderPath = msKeyToManage.Key + msKeyToManage.Value;
                        var shorcutsCustomXmlFile_MSP = string.Empty;
                        if (!string.IsNullOrEmpty(metastockHotfixFolderPath))
                        {
                            string metastockHotfixFolder = path.Combine(new[] { _shortcutTargetSetupFolder, metastockHotfixFolderPath, "Shortcuts" });

                            shorcutsCustomXmlFile_MSP = fileUtilities.SearchFileByPattern(metastockHotfixFolder, "*ShortcutsCustom.xml", false).FirstOrDefault();
                            if (string.IsNullOrEmpty(shorcutsCustomXmlFile_MSP))
                            {
                                shorcutsCustomXmlFile_MSP = fileUtilities.SearchFileByPattern(metastockHotfixFolder, "*ShortcutsDefault.xml", false).FirstOrDefault();
                            }
                        }

                        var xmlSerializerService = ObjectProvider.GetInstance<IXmlSerializer>();
                        var eikonShortcutsXml = new EikonShortcutsXml();
                        // Components from up to three files are merged in the order base, INSL,
                        // then MSP. The lookup scans components in that order, so the first file
                        // containing a matching shortcut supplies the icon.
                        List<EikonShortcutsComponentNode> eikonShortcutsComponentNodes = new List<EikonShortcutsComponentNode>();

                        if (!string.IsNullOrEmpty(shorcutsCustomXmlFile))
                        {
                            EikonShortcutsXml xmlData;
                            if (
                                !xmlSerializerService.TryLoad(shorcutsCustomXmlFile,
                                    out xmlData))
                            {
                                logger.Trace("Failed to load " + shorcutsCustomXmlFile);
                            }

                            eikonShortcutsComponentNodes.AddRange(xmlData.Components);
                        }

                        if (!string.IsNullOrEmpty(shorcutsCustomXmlFile_INSL))
                        {
                            EikonShortcutsXml xmlData;
                            if (
                                !xmlSerializerService.TryLoad(shorcutsCustomXmlFile_INSL,
                                    out xmlData))
                            {
                                logger.Trace("Failed to load " + shorcutsCustomXmlFile_INSL);
                            }

                            eikonShortcutsComponentNodes.AddRange(xmlData.Components);
                        }

                        if (!string.IsNullOrEmpty(shorcutsCustomXmlFile_MSP))
                        {
                            EikonShortcutsXml xmlData;
                            if (
                                !xmlSerializerService.TryLoad(shorcutsCustomXmlFile_MSP,
                                    out xmlData))
                            {
                                logger.Trace("Failed to load " + shorcutsCustomXmlFile_MSP);
                            }
                            eikonShortcutsComponentNodes.AddRange(xmlData.Components);
                        }

                        // With no components loaded, iconLocation keeps the shortcut's current
                        // icon.
                        if (eikonShortcutsComponentNodes.Count > 0)
                        {
                            eikonShortcutsXml.Components = eikonShortcutsComponentNodes.ToArray();
                            // The lookup is keyed on the destination argument, not the original
                            // one, so translated arguments such as "-dm -a X" are what get
                            // matched.
                            string iconPathFinal = GetIconPathFromShortcutXml(eikonShortcutsXml, destinationArgument);
                            if (!string.IsNullOrEmpty(iconPathFinal))
                            {
                                iconLocation = iconPathFinal;
                            }
                        }
                    }
                    else
                    {
                        // Without Shortcuts XML, the icon file name from the mapping decides which
                        // Installer-cache folder is searched: the main product code, the
                        // Insertlink add-on or the Metastock add-on. Names in none of the lists
                        // keep the current icon.
                        var noComponentIconsList = new List<string>() {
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

                        var addOnInstallationXmlIconsList = new List<string>() {
                            "UninstallInsertlink.exe",
                            "InsertlinkToolkitAddin.exe",
                            "ContribCfg.exe",
                            "InsertlinkConfigMgr.exe",
                            "Insertlink.exe"
                        };

                        var formulaeIconsList = new List<string>() {
                            "Mswin.exe",
                            "EqCustUI.exe",
                            "FormOrg.exe",
                            "MMU.exe"
                        };

                        // For main-product icons the candidate is
                        // <installerFolder>\<productCode>\<iconFile>, for example
                        // "...\Installer\<productCode>\RDMC.exe" with index "0" stored as
                        // "...\RDMC.exe,0".
                        if (noComponentIconsList.Contains(iconFilePath, StringComparer.OrdinalIgnoreCase))
                        {
                            string productCode = _shortcutEikonProductCode;
                            string msiFilePath = fileUtilities.Combine(_shortcutinstallerFolder, productCode + "\\" + iconFilePath);
                            if (fileUtilities.FileExists(msiFilePath))
                            {
                                iconLocation = msiFilePath + "," + iconFilePathIndex;
                            }
                            else
                            {
                                // When the file is absent, Connection.exe falls back to
                                // ConnectionIcon and ClearRememberMe.exe to ClearSignInIcon; these
                                // are set without checking that they exist. Other missing icons
                                // keep the current icon.
                                string newIconFileName = string.Empty;
                                if (iconFilePath.Equals("Connection.exe", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    newIconFileName = "ConnectionIcon";
                                }
                                else if (iconFilePath.Equals("ClearRememberMe.exe", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    newIconFileName = "ClearSignInIcon";
                                }

                                if (!string.IsNullOrEmpty(newIconFileName))
                                {
                                    msiFilePath = fileUtilities.Combine(_shortcutinstallerFolder, productCode + "\\" + newIconFileName);
                                    iconLocation = msiFilePath + "," + iconFilePathIndex;
                                }
                            }
                        }
                        else if (addOnInstallationXmlIconsList.Contains(iconFilePath, StringComparer.OrdinalIgnoreCase))
                        {
                            // The Insertlink add-on id is "INSL" plus its database value, and the
                            // add-on XML file whose path contains that id supplies the product
                            // code.
                            string insertlinkStrId = "INSL" + CurrentAddonDatabase["INSL"];

                            // Paths are lower-cased before matching, so the path handed on is the
                            // lower-cased form.
                            string addOnInstallationXmlPath = _shortcutaddOnXmlFiles
                                                    .Select(x => x.ToLowerInvariant())
                                                    .FirstOrDefault(x => x.Contains(insertlinkStrId.ToLowerInvariant()));

                            // An empty result keeps the current icon.
                            string iconPathFinal = GetIconPathFromAddOnInstallationXml(addOnInstallationXmlPath, iconFilePath, iconFilePathIndex);
                            if (!string.IsNullOrEmpty(iconPathFinal))
                            {
                                iconLocation = iconPathFinal;
                            }
                        }
                        else if (formulaeIconsList.Contains(iconFilePath, StringComparer.OrdinalIgnoreCase))
                        {
                            // The Metastock add-on XML file is chosen the same way, using the
                            // first database key containing "MSP" plus its value as the id.
                            var msKeyToManage = CurrentAddonDatabase.FirstOrDefault(x => x.Key.Contains("MSP"));
                            string metastockStrId = msKeyToManage.Key + msKeyToManage.Value;

                            string addOnInstallationXmlPath = _shortcutaddOnXmlFiles
                                                    .Select(x => x.ToLowerInvariant())
                                                    .FirstOrDefault(x => x.Contains(metastockStrId.ToLowerInvariant()));

                            string iconPathFinal = GetIconPathFromAddOnInstallationXml(addOnInstallationXmlPath, iconFilePath, iconFilePathIndex);
                            if (!string.IsNullOrEmpty(iconPathFinal))
                            {
                                iconLocation = iconPathFinal;
                            }
                        }
                    }
                    #endregion Analyse Icons File

                    #region Analyse Target Properties
                    string targetMapped = string.Empty;
                    string argumentMapped = string.Empty;
                    string workingDirectoryMapped = string.Empty;
                    string iconLocationMapped = string.Empty;

                    // An eikon.exe destination uses the full exe path from CollectProductInfo and
                    // clears the working directory.
                    if (destinationTarget.ToLowerInvariant().Equals("eikon.exe"))
                    {
                        targetMapped = _shortcutEikonExePath;
                        argumentMapped = destinationArgument;
                        workingDirectoryMapped = string.Empty;
                        iconLocationMapped = iconLocation;
                    }
                    // Check if we are migrating an Eikon 3 shortcut that is also configured to run eikon in RDM (Legacy online shortcut)
                    else if (targetFileNameLower.Equals("eikon.exe")
                          && destinationProduct.Equals("3"))
                    {
                        // Here the destination target comes only from a mapping node; for example
                        // a rdmc.exe destination becomes <bin>\rdmc.exe.
                        targetMapped = fileUtilities.Combine(_shortcutBinFolder, destinationTarget);
                        argumentMapped = destinationArgument;
                        workingDirectoryMapped = string.Empty;
                        iconLocationMapped = iconLocation;
                    }
                    // Check if the shortcut target no longer exists in the installed version
                    else if (IsEikon3xInstalled
                        && fileUtilities.FileExists(fileUtilities.Combine(_shortcutBinFolder, targetFileName)) == false)
                    {
                        // The link file is deleted and reported as success without saving, so the
                        // caller does not trace it as a failure.
                        fileUtilities.RemoveFile(shortcut.FullName);
                        logger.Trace("This file is no longer in newer version [{0}]. Shortcut file has been removed [{1}].", targetFileName, shortcut.FullName);
                        return true;
                    }
                    // Default way to generate the shortcut
                    else
                    {
                        // In the default path, product "3" uses the mapped destination file name,
                        // while product "4" keeps the shortcut's own target file name; for "4" the
                        // mapping only selects this branch.
                        string binFolder = _shortcutBinFolder;

                        if (destinationProduct.Equals("3") )
                        {
                            // A source target containing "(x64)" switches to the sibling folder
                            // formed by appending " (x64)" to the bin folder when it holds the
                            // file. For example, bin "C:\E\program" gives "C:\E\program
                            // (x64)\rdmc.exe".
                            if (shortcut.TargetPath.ToLowerInvariant().Contains("(x64)".ToLowerInvariant()))
                            {
                                if (_shortcutBinFolder.EndsWith(@"\"))
                                {
                                    binFolder = _shortcutBinFolder.Remove(_shortcutBinFolder.Length-1, 1);
                                }
                                if(fileUtilities.FileExists(fileUtilities.Combine(_shortcutBinFolder + " (x64)", destinationTarget)))
                                {
                                    binFolder = _shortcutBinFolder + " (x64)";
                                }
                            }
                            // Without an x64 match, the target sits directly in the bin folder.
                            targetMapped = fileUtilities.Combine(binFolder, destinationTarget);
                        }
                        else
                        {
                            if (shortcut.TargetPath.ToLowerInvariant().Contains("(x64)".ToLowerInvariant()))
                            {
                                if (_shortcutBinFolder.EndsWith(@"\"))
                                {
                                    binFolder = _shortcutBinFolder.Remove(_shortcutBinFolder.Length-1, 1);
                                }
                                if(fileUtilities.FileExists(fileUtilities.Combine(_shortcutBinFolder + " (x64)", targetFileName)))
                                {
                                    binFolder = _shortcutBinFolder + " (x64)";
                                }
                            }
                            targetMapped = fileUtilities.Combine(binFolder, targetFileName);
                        }
                        
                        argumentMapped = destinationArgument;
                        // The working directory is always the plain bin folder, even when the
                        // target was placed in the x64 folder.
                        workingDirectoryMapped = _shortcutBinFolder;
                    }

                    // All four properties are overwritten, so an empty mapped value clears the
                    // existing one. Save writes them back to the same .lnk file.
                    shortcut.TargetPath = targetMapped;
                    shortcut.Arguments = argumentMapped;
                    shortcut.WorkingDirectory = workingDirectoryMapped;
                    shortcut.IconLocation = iconLocationMapped;
                    shortcut.Save();

                    logger.Trace("Link properties are set with these values.");
                    logger.Trace("Target = {0}", shortcut.TargetPath);
                    logger.Trace("Arguments = {0}", shortcut.Arguments);
                    logger.Trace("StartIn = {0}", shortcut.WorkingDirectory);
                    logger.Trace("IconLocation = {0}", shortcut.IconLocation);
                    #endregion Analyse Target Properties
                }
                // True covers migrated, unchanged and deleted shortcuts alike.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including from the dynamic COM calls or the add-on dictionary
                // lookups, becomes false so ManageShortcut can move on to the next link.
                Logger.Instance.Trace("Mapping shortcut for [{0}] has been failed.", ex.Message);
                return false;
            }
        }

		/// <summary>
		/// Retrieve the icon pfath based on xml content from AddonInstallation xml setup file.
		/// </summary>
		/// <param name="addOnInstallationXmlPath">Full file path of the AddOnInstallation xml.</param>
		/// <param name="iconFile">Origin Icon file name</param>
		/// <param name="iconIndex">Origin icon index</param>
		/// <returns></returns>
		private string GetIconPathFromAddOnInstallationXml(string addOnInstallationXmlPath, string iconFile, string iconIndex)
		{
			var xmlDocument = new XmlDocument();
			// A return of 0 from loadDocumentFromUrl with a root element is treated as a loaded
			// document; anything else yields an empty result.
			if (xmlUtilities.loadDocumentFromUrl(ref xmlDocument, addOnInstallationXmlPath) == 0
				&& xmlDocument.DocumentElement != null)
			{
				// The product code is read from the absolute path /Item/MSIProductCode.
				var msiProductCodeNode = xmlDocument.DocumentElement.SelectSingleNode("/Item/MSIProductCode");
				var productCode = xmlUtilities.GetNodeChildText(msiProductCodeNode, "/Item/MSIProductCode", "");
				if (!string.IsNullOrEmpty(productCode))
				{
					// The icon is looked up under <installerFolder>\<productCode>\<iconFile> and
					// returned as "path,index" only if that file exists, for example
					// "...\<productCode>\Insertlink.exe,0".
					string msiFilePath = fileUtilities.Combine(_shortcutinstallerFolder, productCode + @"\" + iconFile);
					if (fileUtilities.FileExists(msiFilePath))
					{
						return msiFilePath + "," + iconIndex;
					}
				}
			}

			// An empty string tells the caller to keep the current icon.
			return string.Empty;
		}

		/// <summary>
		/// Retrieve the icon path based on shortcut xml content
		/// </summary>
		/// <param name="eikonShortcutsXml"></param>
		/// <param name="sourceArgument"></param>
		/// <returns></returns>
		private string GetIconPathFromShortcutXml(EikonShortcutsXml eikonShortcutsXml, string sourceArgument)
		{
			try
			{
				// Legacy arguments are first translated to those used in the Shortcuts XML; for
				// example "-uninstall" becomes "-remove". These checks are exact, case-sensitive
				// comparisons.
				if (sourceArgument == "-uninstall")
				{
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
					// Any remaining argument containing "-dm" is reduced to "-dm", so "-dm -a ABC"
					// matches the plain dm shortcut entry.
					sourceArgument = "-dm";
				}

				// Components are scanned in merge order, and the first shortcut whose Arguments
				// equal the key exactly supplies the icon.
				foreach (var component in eikonShortcutsXml.Components)
				{
					var sc = component.Shortcuts;
					var sourceShortcut = sc.FirstOrDefault(x => x.Arguments == sourceArgument);
					if (sourceShortcut != null)
					{
						// The Icon value is returned as stored in the XML, without any check that
						// the file exists.
						return sourceShortcut.Icon;
					}
				}
			}
			catch (Exception)
			{
				//Simply ignore it, we do not want the main process to fail in this case.
			}

			// Empty when no shortcut matched or an exception occurred, leaving the caller's icon
			// unchanged.
			return string.Empty;
		}
	}
}
