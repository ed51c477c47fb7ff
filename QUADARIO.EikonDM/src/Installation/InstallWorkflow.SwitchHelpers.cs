/*
 * Helpers for the switch phase of an install. They delete or copy flat file lists, restore the
 * public API parameter from Eikon.xml, record installs and uninstalls in UpdatesHistory.xml, and
 * install the product or an add-on either through an MSI or through the control panel and shortcut
 * services. When the switch has to wait, they write a pending workflow file, and they rewrite the
 * version bookkeeping in EikonRoot.xml. Services come from ObjectProvider on each call, while the
 * shared state lives in theEikonDM and in the workflow flags isRollback, isProductToInstall and
 * isEikonDMRunFromMSI. Integer results use 0 for success, negative codes for failures and -401 for
 * a switch deferred by SwitchLater.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;
using Version = System.Version;

namespace QUADARIO.EikonDM.Installation
{
    partial class InstallWorkflow
    {
        /// <summary>
        /// Deletes from rootInstallDir the file named by the file-name part of each entry, so any
        /// directory in an entry is ignored. It stops and returns false at the first delete that
        /// fails, and files deleted before that stay deleted. An empty list returns true.
        /// </summary>
        private bool RemoveFileList(string[] toBeRemovedList, string rootInstallDir)
        {
            var file = ObjectProvider.GetInstance<IFile>();
            var path = ObjectProvider.GetInstance<IPath>();
            foreach (string f in toBeRemovedList)
            {
                // For example, the entry "bin\\a.dll" with root "C:\\X" deletes "C:\\X\\a.dll". An
                // entry that ends with a separator gives an empty name and is skipped by the check
                // below.
                string targetfile = path.GetFileName(f);

                if (!String.IsNullOrEmpty(targetfile))
                {
                    String sourcefile = path.Combine(rootInstallDir, targetfile);
                    if (!file.Delete(sourcefile))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies each listed file name from sourceDir to targetDir, keeping only the file-name
        /// part of each entry, as RemoveFileList does. Nothing is returned and nothing is caught
        /// here, so the caller gets no success flag.
        /// </summary>
        private void CopyFileList(string[] toBeCopyList, string sourceDir, string targetDir)
        {
            var file = ObjectProvider.GetInstance<IFile>();
            var path = ObjectProvider.GetInstance<IPath>();
            foreach (string f in toBeCopyList)
            {

                string targetfile = path.GetFileName(f);
                
                if (!String.IsNullOrEmpty(targetfile))
                {
                    String sourcefile = path.Combine(sourceDir, targetfile);
                    String rolloutfile = path.Combine(targetDir, targetfile);
                    // The third argument is true, so an existing file in targetDir is overwritten.
                    file.Copy(sourcefile, rolloutfile, true);
                }
            }
        }

        /// <summary>
        /// Restores the public API install parameter from the features of Eikon.xml
        /// </summary>
        public int RollbackPublicAPI()
        {
            // The BlocLog scope is named from the runtime type and this method, so log lines
            // inside it are grouped under "InstallWorkflow.RollbackPublicAPI" or a subclass name.
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                string xmlEikon = string.Empty;
                int nRet = 0;

                // Step 1: getting the public api info from eikon.xml
                xmlEikon = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                logger.Information("Get public api feature from [{0}]", xmlEikon);

                XmlDocument xmldocEikon = new XmlDocument();
                // A nonzero load result means Eikon.xml could not be read; the method returns -2
                // and INSTALL_3RDPARTIES_API is left unchanged.
                if (XmlUtilities.loadDocumentFromUrl(ref xmldocEikon, xmlEikon) != 0)
                {
                    logger.Warning("Cannot load xml document from [{0}]", xmlEikon);
                    return -2;
                }

                // Step 2: finding the "public api" feature flag
                XmlNodeList featureNodeList = xmldocEikon.SelectNodes("//Features/Feature");
                // Every Feature under any Features element is checked, not just the first match.
                for (int i = 0; i < featureNodeList.Count; i++)
                {
                    string strFeatName = XmlUtilities.GetNodeChildText(featureNodeList[i], "Name", "<undefined>");
                    string strFeatValue = XmlUtilities.GetNodeChildText(featureNodeList[i], "Value", "false");

                    // Uppercasing makes the match case-insensitive, so "PublicApi" and "publicapi"
                    // both hit the PUBLICAPI case.
                    strFeatName = strFeatName.ToUpperInvariant();
                    switch (strFeatName)
                    {
                        case "PUBLICAPI":
                            logger.Information("PUBLICAPI = {0}", strFeatValue);

                            // If several PUBLICAPI features exist, each overwrites the parameter
                            // in turn and the last one wins.
                            Parameters.Instance.SetVariableValue("INSTALL_3RDPARTIES_API", strFeatValue, true);
                            logger.Information("Rollback public API: INSTALL_3RDPARTIES_API is set to = {0}", strFeatValue);

                            break;
                    }
                }
                
                // Returns 0 even when no PUBLICAPI feature was found; in that case the parameter
                // is left as it was.
                return nRet;
            }
        }

        /// <summary>
        /// Records in UpdatesHistory.xml the install of the product or an add-on. For an add-on
        /// that is already installed, it first records the uninstall of the old copy. Failures of
        /// ManageUpdatesHistoryXml are only logged, but a missing installation.xml returns early
        /// and skips setting IsInstallUHXml.
        /// </summary>
        private void UpdateHistory(string componentName)
        {
            if (componentName == InstallWorkflow.ComponentName_Product)
            {
                // The product history file is under
                // CommonTrd6Folder\<TargetVersionFolder>\Setup\Root.XML; the true third argument
                // is used only on this product path.
                if (!ManageUpdatesHistoryXml("Install",
                    fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder + "\\Setup\\Root.XML\\UpdatesHistory.xml"),
                    true))
                {
                    logger.Warning("Failed to update UpdatesHistory.xml");
                }
            }
            else
            { //Duplicate add-on case, previous installed add-on will be deleted and installed with new add-on
                // The uninstall record is written only when the product itself is not part of this
                // install.
                if (!isProductToInstall)
                {
                    string strInstalledFolder = "";

                    //find the current installed addon 
                    int nRes = theEikonDM.IsThisAddonAlreadyInstalled(componentName, ref strInstalledFolder);
                    logger.Trace("thisAddonAlreadyInstalled={0}", nRes);

                    // Only the result 2 leads to an uninstall record; any other result goes
                    // straight to the install record below.
                    if (2 == nRes)
                    {
                        // The installed add-on's data is looked up under
                        // CurrentProgramDataFolder\Setup\<installed folder>, and the first
                        // *installation.xml found by the recursive search is used.
                        String sDataPath = fileUtilities.Combine(theEikonDM.CurrentProgramDataFolder + @"\Setup", strInstalledFolder);
                        
                        var ddFind = fileUtilities.SearchFileByPattern(sDataPath, "*installation.xml", true);
                        if (ddFind.Length == 0)
                        {
                            logger.Warning("Failed to update UpdatesHistory.xml");
                            // Returning here also skips the install record and leaves
                            // IsInstallUHXml unset.
                            return;
                        }
                        
                        if (!ManageUpdatesHistoryXml("Uninstall",
                            ddFind[0], false))
                        {
                            logger.Warning("Failed to update UpdatesHistory.xml");
                        }
                    }
                }

                // The new add-on's installation.xml is searched recursively under
                // SetupCache\<componentName>, and the first match is recorded as "Install".
                string addonInstallationPath = fileUtilities.Combine(theEikonDM.SetupCacheFolder, componentName);
                var foundComponentationinfoFile = fileUtilities.SearchFileByPattern(addonInstallationPath, "*installation.xml", true);
                if (foundComponentationinfoFile.Length == 0)
                {
                    logger.Warning("Failed to update UpdatesHistory.xml");
                    return;
                }

                if (!ManageUpdatesHistoryXml("Install",
                    foundComponentationinfoFile[0], false))
                {

                    logger.Warning("Failed to update UpdatesHistory.xml");
                }
            }
             
            // Reached after every path that does not return early, even when
            // ManageUpdatesHistoryXml failed.
            theEikonDM.IsInstallUHXml = true;
        }
    

        /// <summary>
        /// Installs the product or an add-on from the setup cache and returns 0 on success or -125
        /// on failure. When useMSI is set it runs the cached MSI; otherwise it installs through the
        /// control panel service and then manages shortcuts. Eikon.xml is updated for the product
        /// only, and on success Eikon.xml is copied to the x64 location for both kinds.
        /// </summary>
        private int InstallMSI(string componentName)
        {
            int nRet = 0;
            string msiPackagePath = string.Empty;
            var collectOpsConsoleDataUpgrade = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();

            // Step 1 : find the component "MSI" sub-folder
            string[] foundMsiFiles = null;
            // The product MSI is searched in SetupCache\MSI and an add-on's in
            // SetupCache\<componentName>\MSI. The false argument to SearchFileByPattern is also
            // passed where UpdateHistory uses true for its recursive search.
            if (componentName == InstallWorkflow.ComponentName_Product)
            {
                foundMsiFiles = fileUtilities.SearchFileByPattern(fileUtilities.Combine(theEikonDM.SetupCacheFolder, "MSI"), "*.msi", false);
            }
            else
            {
                foundMsiFiles = fileUtilities.SearchFileByPattern(fileUtilities.Combine(theEikonDM.SetupCacheFolder, componentName + "\\MSI"), "*.msi", false);
            }

            // Step 2 : find the only MSI involve in the installation
            IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
            // The ?? binds looser than !=, so this reads as productManager?.GetTargetUseMsi() ??
            // (default != "0"). With no product manager, a "_useMSI" default of "1" gives true and
            // "0" gives false.
            bool useMSI = productManager?.GetTargetUseMsi() ?? ObjectProvider.GetInstance<IParameters>().GetVariableDefaultValue("_useMSI") != "0";
            // A missing MSI is an error only when useMSI is set; without MSI, msiPackagePath stays
            // empty and is not used.
            if ((foundMsiFiles.Length == 0) || string.IsNullOrWhiteSpace(foundMsiFiles[0]))
            {
                if (useMSI)
                {
                    logger.Warning("Cannot find the MSI file for " + componentName);
                    collectOpsConsoleDataUpgrade.SetStepStatus("EKNUPGSWST", "Error (MSI Failed)");

                    nRet = -125;
                    return nRet;
                }
            }
            else if (useMSI)
            {
                // When several MSI files match, the first one returned is used.
                msiPackagePath = foundMsiFiles[0];
            }
            // Step 3 : Install the MSI
            Runner runner = new Runner(theEikonDM, theUIObject, null, string.Empty);
            bool bRet = true;
            var controlPanelManagerService = ObjectProvider.GetInstance<IControlPanelManager>();
            var shortcutManager = ObjectProvider.GetInstance<IShortcutManager>();

            bool controlPanelInstalled = false;

            if (componentName == InstallWorkflow.ComponentName_Product)
            {
                if (useMSI)
                {
                    // When EikonDM itself runs from an MSI, the package is not run again and bRet
                    // stays true.
                    if(!isEikonDMRunFromMSI)
                    {
                        bRet = runner.RunMSI(null, msiPackagePath, true);
                    }
                }
                else
                {
                    // The control panel install uses "DESKTOP" for the product. Shortcuts are
                    // managed only if it succeeded, and controlPanelInstalled records which of the
                    // two steps failed for the status text below.
                    bRet = controlPanelManagerService.Install("DESKTOP");
                    controlPanelInstalled = bRet;
                    if (bRet)
                    {
                        bRet = shortcutManager.ManageShortcuts(componentName);
                    }
                }

                // Eikon.xml is updated on success, or whenever EikonDM runs from an MSI even if
                // bRet were false.
                if (bRet || isEikonDMRunFromMSI)
                {
                    if (useMSI)
                    {
                        theEikonDM.UpdateEikonXml(null, msiPackagePath, isRollback);
                    }
                    else if (productManager!=null)
                    {
                        productManager.UpdateEikonXml();
                    }
                    else
                    {
                        // With neither MSI nor a product manager, the method returns -125 here
                        // without setting a step status and without copying Eikon.xml to x64.
                        return -125;
                    }
                }
            }
            else
            {
                if (useMSI)
                {
                    if (!isEikonDMRunFromMSI)
                    {
                        // The add-on MSI run passes false as the third argument, where the product
                        // run passes true.
                        bRet = runner.RunMSI(null, msiPackagePath, false);
                    }
                }
                else
                {
                    bRet = controlPanelManagerService.Install(componentName);
                    controlPanelInstalled = bRet;

                    if (bRet)
                    {
                        bRet = shortcutManager.ManageShortcuts(componentName);
                    }
                }
            }
            
            // The status text tells the failing step apart: an MSI failure, a control panel
            // failure, or a control panel success followed by a shortcut failure.
            if (!bRet)
            {
                logger.Warning("Failed to install : " + componentName);

                if (useMSI)
                    collectOpsConsoleDataUpgrade.SetStepStatus("EKNUPGSWST", "Error (MSI Failed)");
                else
                    collectOpsConsoleDataUpgrade.SetStepStatus("EKNUPGSWST", controlPanelInstalled ? "Error (Shortcuts Failed)" : "Error (Control Panel Failed)");

                nRet = -125;
            }
            else
            {
                // Runs only when the install step succeeded, for both the product and add-ons.
                theEikonDM.CopyEikonXmlToX64();
            }
            return nRet;
        }

        /// <summary>
        /// When Eikon or Excel is running, we switch later.
        /// </summary>
        private int SwitchLater(string pendingWorkflowFile, string componentList)
        {
            logger.Warning("Cannot upgrade product. Eikon processes and/or Excel are running");
            var collectUpdateDataManager = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
            var collectOpsConsoleDataUpgrade = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
            if (isProductToInstall)
            {
                // This only ever sets the flag to true; it never clears it.
                collectUpdateDataManager.InstallInfo.IsProductToInstall = true;
            }

            if (!fileUtilities.FileExists(pendingWorkflowFile))
            {
                string switchWorkflow;
                if (isRollback)
                {
                    // A rollback records RollbackVersion and no InstallMethod. A normal install
                    // writes, for example, <install PackageVersion="V" PackageType="Product"
                    // InstallMethod="M"><switch ComponentList="A|B" /><startProduct/></install>.
                    switchWorkflow = string.Format("<install RollbackVersion=\"{0}\" PackageType=\"Product\" ><switch ComponentList=\"{1}\" />" +
                        "<startProduct/>" +
                        "</install>", theEikonDM.TargetVersion, componentList);
                }
                else
                {
                    string sInstallMethod = ObjectProvider.GetInstance<IInstallMethod>().GetDisplayMessage();
                    switchWorkflow = string.Format("<install PackageVersion=\"{0}\" PackageType=\"Product\" InstallMethod=\"{1}\"><switch ComponentList=\"{2}\" />" +
                        "<startProduct/>" +
                        "</install>", theEikonDM.TargetVersion, sInstallMethod, componentList);

                }

                if (theEikonDM.IsOnePendingElement()) {
                    // When IsOnePendingElement is true, the install element is wrapped in an
                    // Updates element that carries SwitchInterval.
                    switchWorkflow = string.Format("<Updates SwitchInterval=\"{0}\" >{1}</Updates>", theEikonDM.SwitchInterval.ToString(), switchWorkflow);
                }
                // The XML declaration is added after any wrapping so that it stays the first thing
                // in the file.
                switchWorkflow = "<?xml version=\"1.0\"?>" + switchWorkflow;

                if (xmlUtilities.WriteXmlStringToFile(switchWorkflow, pendingWorkflowFile) != 0)
                {
                    logger.Warning("Cannot create \"{0}\"", pendingWorkflowFile);
                    collectOpsConsoleDataUpgrade.SetStepStatus("EKNUPGPRST", "Error (Switch Elements Failed)");
                    return -110;
                }
            }
            else
            {
                XmlDocument xmldocPendingWorkflow = new XmlDocument();
                if (xmlUtilities.loadDocumentFromUrl(ref xmldocPendingWorkflow, pendingWorkflowFile) != 0)
                {
                    logger.Warning("Failed to open : " + pendingWorkflowFile);
                    collectOpsConsoleDataUpgrade.SetStepStatus("EKNUPGPRST", "Error (Switch Elements Failed)");
                    return -3;
                }

                //read the pending the file to add another component list
                string componentListOld = xmlUtilities.GetNodeAttribute(xmldocPendingWorkflow.DocumentElement.SelectSingleNode("//install/switch"),"ComponentList","");
                string componentLabel = string.Empty;
                if (string.IsNullOrWhiteSpace(componentListOld))
                {
                    componentLabel = componentList;
                }
                else
                {
                    // For example, an old list "A|B" and a new list "B|C" give "A|B|B|C", which
                    // then goes to RemoveDuplicate with '|' as the separator.
                    componentLabel = componentListOld + "|" + componentList;
                }

                //Remove the duplicated
                string componetNew = fileUtilities.RemoveDuplicate(componentLabel, '|');

                xmlUtilities.SetNodeAttribute(xmldocPendingWorkflow.DocumentElement.SelectSingleNode("//install/switch"), "ComponentList", componetNew);
                
                // The save result is not checked, so the method goes on and still returns -401.
                xmlUtilities.saveDocument(xmldocPendingWorkflow, pendingWorkflowFile);
            } 

            // Update EikonRoot.xml
            XmlDocument xmldocEikonRoot = new XmlDocument();
            // If EikonRoot.xml cannot be loaded, this step is skipped without any log entry.
            if (XmlUtilities.loadDocumentFromUrl(ref xmldocEikonRoot, EikonDM.Instance.EikonRootXMLPath) == 0)
            {
                XmlUtilities.SetNodeChildText(xmldocEikonRoot.DocumentElement, "PreparedVersion", theEikonDM.TargetVersion);

                // The PreparedVersion node is given a Folder attribute set to the target version
                // folder.
                XmlUtilities.SetNodeAttribute(xmldocEikonRoot.DocumentElement.SelectSingleNode("/Product/PreparedVersion"),
                                                "Folder",
                                                theEikonDM.TargetVersionFolder);
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                // UseMSI is written only when a product manager exists and
                // IsUseMSIAttributeRequired allows it, which includes the case where the target
                // version cannot be parsed.
                if (productManager != null && IsUseMSIAttributeRequired())
                {
                    XmlUtilities.SetNodeAttribute(
                        xmldocEikonRoot.DocumentElement.SelectSingleNode("/Product/PreparedVersion"),
                        "UseMSI",
                        productManager.GetTargetUseMsi() ? "1" : "0");
                }
                XmlUtilities.saveDocument(xmldocEikonRoot, EikonDM.Instance.EikonRootXMLPath);
            }

            // Fix to correctly set the PendingUpdatesPath in upper levels of folder (as it is also used as from Eikon.exe.xml as well)
            string sUpperEikonExeXml = QUADARIO.EikonDM.Utilities.FileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), "Eikon.exe.xml");
            XmlDocument xmldocSavedEikonExeXml = new XmlDocument();
            if (fileUtilities.FileExists(sUpperEikonExeXml) &&
                (xmlUtilities.loadDocumentFromUrl(ref xmldocSavedEikonExeXml, sUpperEikonExeXml) == 0))
            {
                // The document is saved only when setting PendingUpdatesPath returned 0.
                if (xmlUtilities.SetNodeChildText(xmldocSavedEikonExeXml.DocumentElement, "PendingUpdatesPath", theEikonDM.PendingUpdatesPath) == 0)
                    XmlUtilities.saveDocument(xmldocSavedEikonExeXml, sUpperEikonExeXml);
            }

            var isUpdateServiceRunning = theEikonDM.IsUpdateServiceRunning();
            if (isUpdateServiceRunning)
            {
                theEikonDM.StartUpdateService();
            }

            // Both step statuses are reported as OK because deferring counts as a successful
            // outcome here.
            collectOpsConsoleDataUpgrade.SetStepStatus("EKNUPGPRST", "OK");
            collectOpsConsoleDataUpgrade.SetStepStatus("EKNUPGSWST", "OK (Switch Later)");
           
            return -401;
        }
   
        /// <summary>
        /// Checks whether the use_MSI attribute is required for the Eikon root XML file according to the desired product version that will be installed,
        /// as this attribute has been introduced with version 4.0.30000.
        /// </summary>
        private static bool IsUseMSIAttributeRequired()
        {
            try
            {
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                if (productManager == null)
                {
                    return false;
                }
                var targetVersion = productManager.GetTargetVersion();
                return new System.Version(targetVersion) >= new System.Version("4.0.30000");
            } catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Clears PreparedVersion in EikonRoot.xml and saves the file. A missing file or a failed
        /// load returns quietly, and any exception is only logged at Trace level.
        /// </summary>
        private void RemovePreparedNodeInEikonRootXml()
        {
            try
            {
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                var file = ObjectProvider.GetInstance<IFile>();

                var filePath = theEikonDM.EikonRootXMLPath;

                if (!file.Exists(filePath))
                {
                    return;
                }

                EikonRootXml document;
                if (!xmlSerializer.TryLoad(filePath, out document))
                {
                    return;
                }

                document.PreparedVersion = null;
                xmlSerializer.Save(filePath, document);

                logger.Trace("Remove Prepared Node in EikonRoot.xml");
            }
            catch (Exception e)
            {
                logger.Trace("Unexpected error, {0}", e.Message);
            }
        }

        /// <summary>
        /// This function is created to combine all actions done on EikonRoot.xml.
        /// All actions will be done in one file access.
        /// </summary>
        private bool ManageEikonRootXml(ref Dictionary<string, string> versionToDelete)
        {
            using (new BlocLog("InstallWorkflow.ManageEikonRootXml"))
            {
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                var file = ObjectProvider.GetInstance<IFile>();
                var parameters = ObjectProvider.GetInstance<IParameters>();
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                try
                {
                    // All three values start as the target version, but only the new-document
                    // branch uses highestVersion and installedVersions.
                    var currentVersion = theEikonDM.TargetVersion;
                    var highestVersion = theEikonDM.TargetVersion;
                    var installedVersions = theEikonDM.TargetVersion;
                    var xmlEikon = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                    var installedExePath = theEikonDM.EikonExeLocation;
                    var installType = productManager.IsPerMachineInstallType()
                        ? "MACHINE"
                        : "USER";
                    // A new braced GUID is used only when the document is created; an existing
                    // document keeps its InstallId.
                    var installId = "{" + fileUtilities.GenerateGuid() + "}";
                    // A non-negative comparison means the target is 4.0.30000 or later, which
                    // decides how DesktopProxyDisabled is handled below.
                    var desktopProxyDisabled = QUADARIO.EikonDM.Utilities.SystemUtilities.CompareVersion(currentVersion, "4.0.30000") >= 0;
                    // The target folder is registered before the folder list is built, so the
                    // registry read further down already includes it.
                    theEikonDM.RegisterInstalledFolderName(theEikonDM.TargetVersion, theEikonDM.TargetVersionFolder);

                    var eikonRootXMLPath = theEikonDM.EikonRootXMLPath;
                    if (file.Exists(eikonRootXMLPath) &&
                        xmlSerializer.TryLoad(eikonRootXMLPath, out EikonRootXml document))
                    {
                        // InstalledVersions is comma-separated. Both rollback branches read index
                        // 1, so a list with a single entry throws, and the catch turns that into
                        // false.
                        string[] installedVersionsArray = document.InstalledVersions.Split(new[] { ',' });
                        document.PreparedVersion = null;
                        if (isRollback)
                        {
                            // For example, with "5.0,4.0" in a recovered, switch-complete
                            // rollback, the lists become "4.0" and the folder of "5.0" is queued
                            // for deletion without waiting for the rollback countdown.
                            if (theEikonDM.IsRecovered && theEikonDM.SwitchCompleteFlag)
                            {
                                //if Recovered case don't wait the rollback count down, remove the right version and rollback with recovery folder. 
                                document.InstalledVersions = installedVersionsArray[1];
                                document.HighestVersion = installedVersionsArray[1];
                                string nTargetFolder = string.Empty;
                                theEikonDM.GetInstalledFolderFromVersion(installedVersionsArray[0], ref nTargetFolder);
                                if (!string.IsNullOrEmpty(nTargetFolder))
                                {
                                    versionToDelete.Add(installedVersionsArray[0], nTargetFolder);
                                }
                            }
                            else
                            {
                                // For an ordinary rollback the first two entries are swapped, so
                                // "5.0,4.0" becomes "4.0,5.0", any further entries are dropped and
                                // nothing is queued.
                                document.InstalledVersions = document.InstalledVersions.Split(new[] { ',' })[1]
                                                                + "," +
                                                                document.InstalledVersions.Split(new[] { ',' })[0];
                            }
                        }
                        else if (parameters.GetValue("_keepBackup") == "0")
                        {
                            document.HighestVersion = currentVersion;
                            document.InstalledVersions = currentVersion;

                            foreach (var vertion in installedVersionsArray)
                            {
                                string nTargetFolder = string.Empty;
                                theEikonDM.GetInstalledFolderFromVersion(vertion, ref nTargetFolder);
                                if (!string.IsNullOrEmpty(nTargetFolder))
                                {
                                    versionToDelete.Add(vertion, nTargetFolder);
                                }
                            }
                        }
                        else
                        {
                            // With backups, every listed version that is neither the target nor
                            // the document's current version is queued for deletion.
                            for (int innerIndex = 0; innerIndex < document.InstalledVersions.Split(new[] { ',' }).Length; innerIndex++)
                            {
                                if (document.InstalledVersions.Split(new[] { ',' })[innerIndex] != currentVersion && document.InstalledVersions.Split(new[] { ',' })[innerIndex] != document.CurrentVersion)
                                {
                                    string nTargetFolder = string.Empty;
                                    theEikonDM.GetInstalledFolderFromVersion(document.InstalledVersions.Split(new[] { ',' })[innerIndex], ref nTargetFolder);
                                    if (!string.IsNullOrEmpty(nTargetFolder))
                                    {
                                        versionToDelete.Add(document.InstalledVersions.Split(new[] { ',' })[innerIndex], nTargetFolder);
                                    }
                                }
                            }

                            if (currentVersion == document.CurrentVersion)
                            {
                                document.InstalledVersions = currentVersion;
                                document.HighestVersion = currentVersion;
                            }
                            else
                            {
                                // For example, current "4.0.1" and target "4.0.2" give
                                // InstalledVersions "4.0.2,4.0.1" and HighestVersion "4.0.2". A
                                // version string that is not numeric makes the Version constructor
                                // throw, which leads to false.
                                document.InstalledVersions = currentVersion + "," + document.CurrentVersion;
                                var installedVersion = new Version(document.CurrentVersion);
                                var upcomingVersion = new Version(currentVersion);
                                if (installedVersion < upcomingVersion)
                                {
                                    document.HighestVersion = currentVersion;
                                }
                                else
                                {
                                    document.HighestVersion = document.CurrentVersion;
                                }
                            }
                        }

                        // Queued versions are unregistered before GetDictInstalledFolderByName is
                        // read, so the rebuilt folder list leaves them out.
                        foreach (var folder in versionToDelete)
                        {
                            theEikonDM.UnRegisterInstalledFolderName(folder.Key);
                        }

                        List<EikonRootFolderNode> folders = new List<EikonRootFolderNode>();
                        var dictInstalledFolderByName = theEikonDM.GetDictInstalledFolderByName();
                        // On rollback the existing Folders entries are left exactly as loaded.
                        if (!isRollback)
                        {
                            productManager.GetTargetUseMsi();
                            if (document.Folders != null)
                            {
                                var versionsToDelete = versionToDelete;
                                // Existing folder entries are kept except those whose version is
                                // queued for deletion; the local copy is what the lambda captures.
                                folders.AddRange(document.Folders.ToList().Where(e => !versionsToDelete.ContainsKey(e.Version)));
                            }
                            else
                            {
                                // With no stored Folders, the list is built from the registry and
                                // skips entries whose version equals the target version.
                                folders.AddRange(
                                    dictInstalledFolderByName.Where(folder => folder.Value != theEikonDM.TargetVersion)
                                        .Select(folder => new EikonRootFolderNode
                                        {
                                            Name = folder.Key,
                                            Version = folder.Value
                                        }));
                            }
                            // Any entry that matches the target folder name or the target version
                            // is removed, and then one target entry is appended, so the list ends
                            // with exactly one entry for the target.
                            folders = folders.Where(x =>
                                x.Name != theEikonDM.TargetVersionFolder && x.Version != theEikonDM.TargetVersion
                            ).ToList();
                            folders.Add(new EikonRootFolderNode { Name = theEikonDM.TargetVersionFolder, Version = theEikonDM.TargetVersion });
                            document.Folders = folders.ToArray();
                        }

                        // The target becomes CurrentVersion in every branch, including rollback.
                        document.CurrentVersion = currentVersion;

                        // Below 4.0.30000 the DesktopProxyDisabled value is removed. At or above
                        // it, "0" is set only when no value exists, so an existing value is kept.
                        if (!desktopProxyDisabled)
                        {
                            document.DesktopProxyDisabled = null;
                        }
                        else if (document.DesktopProxyDisabled == null)
                        {
                            document.DesktopProxyDisabled = @"0";
                        }

                        document.EikonXmlLocation = xmlEikon;
                        document.EikonExeLocation = installedExePath;

                        return xmlSerializer.Save(eikonRootXMLPath, document);
                    }
                    else
                    {
                        // When EikonRoot.xml is missing or cannot be loaded, a new document is
                        // built from the registered folders, which include the target registered
                        // above.
                        List<EikonRootFolderNode> folders = new List<EikonRootFolderNode>();
                        var dictInstalledFolderByName = theEikonDM.GetDictInstalledFolderByName();
                        foreach (var folder in dictInstalledFolderByName)
                        {
                            productManager.GetTargetUseMsi();

                            folders.Add(new EikonRootFolderNode { Name = folder.Key, Version = folder.Value });
                        }

                        EikonRootXml d = new EikonRootXml
                        {
                            CurrentVersion = currentVersion,
                            HighestVersion = highestVersion,
                            InstalledVersions = installedVersions,
                            EikonXmlLocation = xmlEikon,
                            EikonExeLocation = installedExePath,
                            InstallType = installType,
                            InstallId = installId,
                            Folders = folders.ToArray(),
                            KeepBackup = parameters.GetValue("_keepBackup"),
                            DesktopProxyDisabled = desktopProxyDisabled ? @"0" : null
                        };
                        return xmlSerializer.Save(eikonRootXMLPath, d);
                    }

                }
                catch (Exception e)
                {
                    logger.Error("Unknown exception : {0}", e.Message);
                    return false;
                }
            }
        }
    }
}
