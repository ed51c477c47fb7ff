/*
 * Retires an older 3x product and prepares an add-on upgrade as part of the InstallWorkflow
 * partial class. Uninstall3xProduct backs up the 3x files and config, removes 3x add-ons through
 * Uninstall3xAddOns, and records two feature states into a .bk copy of the TRD XML through
 * BackupEikon3xFeatureState. It then runs the MSI uninstall. FindTargetVersion chooses the target
 * version from a pending workflow file, an existing TargetVersion, or TargetVersionForAddon.
 * PrepareAddon checks that the package fits, clones the current install and ProgramData folders
 * into target-version folders, places the extracted Setup content there and applies the add-on
 * changes, reading the shared state on theEikonDM and the workflow's package fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using QUADARIO.EikonDM.AddOn;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;

using QUADARIO.EikonDM.Utilities;
using Path = QUADARIO.EikonDM.Tools.IO.IPath;
using System.Xml.XPath;

using System.IO;

namespace QUADARIO.EikonDM.Installation
{
    internal partial class InstallWorkflow
    {
        /// <summary>
        /// Returns 0 when no 3x product is installed or when it was removed. Returns the non-zero
        /// code from Uninstall3xAddOns when add-on removal fails; the MSI uninstall is then
        /// skipped, but the file and config backups have already run. Returns -2 when the MSI
        /// uninstall fails.
        /// </summary>
        public int Uninstall3xProduct(QUADARIO.EikonDM.UI.IUIObject theUIObject)
        {
            // The using block keeps the BlocLog object, named from the runtime type name and the
            // method name, alive until any return path below leaves the block.
            using (new QUADARIO.EikonDM.Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {

                // rtnCode keeps 0 unless Uninstall3xAddOns reports otherwise; the MSI failure path
                // returns -2 directly instead of storing it here.
                int rtnCode = 0;

                if (!theEikonDM.IsEikon3xInstalled)
                {
                    logger.Information("There is no 3x product installed.");
                    return rtnCode;
                }

                // Both backups run before anything is removed, so the 3x files and config files
                // are copied while they still exist; they are not undone if a later step fails.
                theEikonDM.Backup3xFiles();
                theEikonDM.BackupConfigFiles2SetupCache();

                // Uninstall 3x addons
                rtnCode = Uninstall3xAddOns(theUIObject);

                // A non-zero add-on result skips the feature-state backup, the MSI uninstall and
                // the registry cleanup, and is returned as is. The feature-state backup must come
                // before the MSI uninstall because it queries the installed product's feature
                // state.
                if (0 == rtnCode)
                {
                    // backup feature state to xml
                    BackupEikon3xFeatureState();

                    // uninstall 3x product
                    String eikon3xMSILogFile = QUADARIO.EikonDM.Utilities.MSIUtilities.GetDefaultMsiLogFilename("Eikon_" +
                        theEikonDM.PreEikon4Config.MSIProductVersion + ".msi", MSIUtilities.MSIAction.Uninstall);
                    // The log file name is built by GetDefaultMsiLogFilename from the versioned
                    // MSI file name and the Uninstall action, then placed under LogFolderExpand.
                    eikon3xMSILogFile = fileUtilities.Combine(theEikonDM.LogFolderExpand, eikon3xMSILogFile);
                    this.logger.Information("Uninstall " + theEikonDM.PreEikon4Config.Name + theEikonDM.PreEikon4Config.MSIProductVersion);
                    theUIObject.SetProgressText(theEikonDM.GetMessage1("UninstallProductProgress_MSG", theEikonDM.PreEikon4Config.Name + " " + theEikonDM.PreEikon4Config.MSIProductVersion), true);
                    logger.Trace("Calling MSIUtilities.msiUninstallProduct({0},{1})", theEikonDM.PreEikon4Config.MSIProductCode, eikon3xMSILogFile);

                    // The MSI product is removed by its MSIProductCode with the property string
                    // CALLEDBYDM=1. A false result returns -2 at once, so Remove3xRegistries below
                    // runs only after a successful uninstall.
                    if (false == QUADARIO.EikonDM.Utilities.MSIUtilities.msiUninstallProduct(theEikonDM.PreEikon4Config.MSIProductCode, eikon3xMSILogFile, "CALLEDBYDM=1"))
                    {
                        this.logger.Error("Unable to uninstall " + theEikonDM.PreEikon4Config.Name + theEikonDM.PreEikon4Config.MSIProductVersion);
                        theUIObject.Error(theEikonDM.GetMessage1("FAILEDTOUNINSTALLPRODUCT_MSG", theEikonDM.PreEikon4Config.Name + theEikonDM.PreEikon4Config.MSIProductVersion));
                        return -2;
                    }

                    // In MSI uninstall.  Failed to remove the registry.  Manually update it unless the registry has already been removed.
                    theEikonDM.Remove3xRegistries();
                }

                return rtnCode;
            }
        }

        /// <summary>
        /// Checks again for an installed 3x product, so it returns 0 when called on its own with
        /// nothing installed. Otherwise it hands the whole add-on removal to an Eikon3xAddonManager
        /// built around theEikonDM and returns that manager's code unchanged.
        /// </summary>
        private int Uninstall3xAddOns(QUADARIO.EikonDM.UI.IUIObject theUIObject)
        {
            using (new QUADARIO.EikonDM.Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {

                int rtnCode = 0;

                if (!theEikonDM.IsEikon3xInstalled)
                {
                    logger.Information("There is no 3x product installed.");
                    return rtnCode;
                }

                QUADARIO.EikonDM.AddOn.Eikon3xAddonManager eik3xAddonManager = new QUADARIO.EikonDM.AddOn.Eikon3xAddonManager(theEikonDM);

                return eik3xAddonManager.UninstallAddons(theUIObject);
            }
        }

        /// <summary>
        /// Reads the installed state of the PublicAPI and UpdateService features of the 3x MSI
        /// product and stores them as INSTALL_3RDPARTIES_API and INSTALL_RUSS_SERVICE in
        /// Parameters. It then writes the same pair into the Features element of the TRD XML
        /// backup.
        /// </summary>
        private int BackupEikon3xFeatureState()
        {
            using (new QUADARIO.EikonDM.Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {

                // hr is only assigned by saveDocument at the end. Every early exit and the catch
                // below return it, so a missing or unreadable backup file, or an exception, is
                // logged and still reported as 0.
                int hr = 0;
                try
                {
                    // Backup INSTALL_3RDPARTIES_API and INSTALL_RUSS_SERVICE
                    WindowsInstaller.MsiInstallState state = theEikonDM.msiUtilities.ReadExistingFeatureState(
                        theEikonDM.PreEikon4Config.MSIProductCode, "PublicAPI");
                    logger.Trace("INSTALL_3RDPARTIES_API={0}", state);
                    String install3rdPartyApi;
                    // Only msiInstallStateLocal counts as installed; any other state stores
                    // "false".
                    if (state == WindowsInstaller.MsiInstallState.msiInstallStateLocal)
                    {
                        Parameters.Instance.SetVariableValue("INSTALL_3RDPARTIES_API", "true", true);
                        install3rdPartyApi = "true";
                    }
                    else
                    {
                        Parameters.Instance.SetVariableValue("INSTALL_3RDPARTIES_API", "false", true);
                        install3rdPartyApi = "false";
                    }
                    state = theEikonDM.msiUtilities.ReadExistingFeatureState(
                        theEikonDM.PreEikon4Config.MSIProductCode, "UpdateService");
                    logger.Trace("INSTALL_RUSS_SERVICE={0}", state);
                    String RUSSService;
                    // UpdateService is treated as installed when the MSI feature is local, or
                    // failing that when PreEikon4Config.IsServiceInstalled is true. The value is
                    // "false" only when both are false.
                    if (state == WindowsInstaller.MsiInstallState.msiInstallStateLocal)
                    {
                        Parameters.Instance.SetVariableValue("INSTALL_RUSS_SERVICE", "true", true);
                        RUSSService = "true";
                    }
                    else if (theEikonDM.PreEikon4Config.IsServiceInstalled)
                    {
                        Parameters.Instance.SetVariableValue("INSTALL_RUSS_SERVICE", "true", true);
                        RUSSService = "true";
                    }
                    else
                    {
                        Parameters.Instance.SetVariableValue("INSTALL_RUSS_SERVICE", "false", true);
                        RUSSService = "false";
                    }

                    #region Insert new feature into TRD_8.xml.bk
                    // The backup path is PathToTRDXML with .bk appended. The file is expected to
                    // exist already; this method only edits it.
                    String trd8xmlBackup = theEikonDM.PreEikon4Config.PathToTRDXML + ".bk";
                    logger.Trace("TRD_8.xml.bk = {0}", trd8xmlBackup);
                    if (String.IsNullOrWhiteSpace(trd8xmlBackup))
                    {
                        logger.Warning("TRD_8.xml.bk  is empty.");
                        return hr;
                    }
                    // A missing file or a load failure ends the method after the Parameters values
                    // have been set, so those values remain even when the XML is not updated.
                    if (!FileUtilities.FileExists(trd8xmlBackup))
                    {
                        logger.Warning("TRD_8.xml.bk  does not exist [{0}]", trd8xmlBackup);
                        return hr;
                    }
                    XmlDocument backupDoc = new XmlDocument();
                    // loadDocumentFromUrl is treated as successful only when it returns 0; any
                    // other value skips the XML update.
                    if (xmlUtilities.loadDocumentFromUrl(ref backupDoc, trd8xmlBackup) != 0)
                    {
                        logger.Warning("Cannot load xml document from [{0}]", trd8xmlBackup);
                        return hr;
                    }
                    // productNode is the parent for the rebuilt Features element. If the document
                    // has no /Product root, productNode is null and the later AppendChild throws,
                    // which is handled by the catch.
                    XmlNode productNode = backupDoc.SelectSingleNode("/Product");
                    XmlNode featuresNode = backupDoc.SelectSingleNode("/Product/Features");
                    XmlNodeList featureNodeList = backupDoc.SelectNodes("/Product/Features/Feature");
                    // The old Features element is removed only when it holds at least one Feature
                    // child, and a fresh one is then built. Repeated runs therefore leave one pair
                    // instead of adding more entries.
                    if (0 == featureNodeList.Count)
                    {
                        logger.Trace("No existing feature information. Adding...");
                    }
                    else
                    {
                        logger.Trace("Deleting existing node and adding info");
                        featuresNode.ParentNode.RemoveChild(featuresNode);
                    }
                    // The new element holds two Feature children, UpdateService first and
                    // PublicAPI second. Each has a Name and a Value of "true" or "false" taken
                    // from the strings computed above.
                    featuresNode = backupDoc.CreateNode(XmlNodeType.Element, "Features", null);
                    XmlNode featureNodeRUSS = backupDoc.CreateNode(XmlNodeType.Element, "Feature", null);
                    XmlNode featureNode3rdParty = backupDoc.CreateNode(XmlNodeType.Element, "Feature", null);
                    XmlNode featureNameNodeRUSS = backupDoc.CreateNode(XmlNodeType.Element, "Name", null);
                    featureNameNodeRUSS.InnerText = "UpdateService";
                    XmlNode featureValueNodeRUSS = backupDoc.CreateNode(XmlNodeType.Element, "Value", null);
                    featureValueNodeRUSS.InnerText = RUSSService;
                    XmlNode featureNameNodeThirdParty = backupDoc.CreateNode(XmlNodeType.Element, "Name", null);
                    featureNameNodeThirdParty.InnerText = "PublicAPI";
                    XmlNode featureValueNodeThirdParty = backupDoc.CreateNode(XmlNodeType.Element, "Value", null);
                    featureValueNodeThirdParty.InnerText = install3rdPartyApi;
                    featureNodeRUSS.AppendChild(featureNameNodeRUSS);
                    featureNodeRUSS.AppendChild(featureValueNodeRUSS);
                    featureNode3rdParty.AppendChild(featureNameNodeThirdParty);
                    featureNode3rdParty.AppendChild(featureValueNodeThirdParty);
                    featuresNode.AppendChild(featureNodeRUSS);
                    featuresNode.AppendChild(featureNode3rdParty);
                    productNode.AppendChild(featuresNode);
                    // XmlNode.AppendChild moves a node that is already in the tree, so after both
                    // calls featuresNode appears once, as the last child of the document element.
                    backupDoc.DocumentElement.AppendChild(featuresNode);
                    //Done. Save it as TRD_8.xml.bk
                    hr = XmlUtilities.saveDocument(backupDoc, trd8xmlBackup, true);
                    #endregion

                    // The result of saving back to the same .bk path becomes the method's result.
                    return hr;
                }
                catch (System.Exception ex)
                {
                    // Any exception, including the null reference from a missing /Product node, is
                    // logged by its message only, and 0 is returned because hr has not been
                    // assigned on any path that throws.
                    logger.Error(ex.Message);
                    return hr;
                }
            }
        }

        /// <summary>
        /// To Find the install workflow file and get software packages
        /// </summary>
        /// <param name="ReturnTargetVersion">To return target product version </param>
        /// <returns>int hr</returns>
        private int FindTargetVersion(ref String ReturnTargetVersion)
        {
            // The target version is taken in priority order: the PackageVersion of the first
            // install element in the pending workflow file, then a non-blank
            // theEikonDM.TargetVersion, then a lookup from CurrentVersion through
            // TargetVersionForAddon. ReturnTargetVersion is written only on the success paths.
            using (new QUADARIO.EikonDM.Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // PendingInstallWorkflowPath is preferred when it exists; otherwise
                // PendingUpdatesPath is tried. If neither file exists, the other two sources are
                // used.
                String pendingfile = fileUtilities.FileExists(theEikonDM.PendingInstallWorkflowPath) ? theEikonDM.PendingInstallWorkflowPath : theEikonDM.PendingUpdatesPath;
                if (fileUtilities.FileExists(pendingfile))
                {
                    XmlDocument pendingInstallWorkflow = new XmlDocument();
                    xmlUtilities.loadDocumentFromUrl(ref pendingInstallWorkflow, pendingfile);
                    // The XPath //install selects the first install element anywhere in the
                    // document. A missing PackageVersion attribute yields the "n/a" default, which
                    // returns -2 instead of falling back to the other sources.
                    String packageversion = xmlUtilities.GetNodeAttribute(pendingInstallWorkflow.DocumentElement.SelectSingleNode("//install"), "PackageVersion", "n/a");
                    if (packageversion == "n/a")
                    {
                        QUADARIO.EikonDM.Log.Logger.Instance.Error("Unexpected targetversion found in PendingInstallWorkflow file.");
                        return -2;
                    }
                    QUADARIO.EikonDM.Log.Logger.Instance.Information("Found and using targetversion [{0}] from PendingInstallWorkflow file.", packageversion);
                    ReturnTargetVersion = packageversion;
                    return 0;
                }
                else if (!String.IsNullOrWhiteSpace(theEikonDM.TargetVersion))
                {
                    QUADARIO.EikonDM.Log.Logger.Instance.Information("TargetVersion is set [{0}] from previous package. Use existing value.", theEikonDM.TargetVersion);
                    ReturnTargetVersion = theEikonDM.TargetVersion;
                    return 0;
                }
                String targetVersion = string.Empty;

                // TargetVersionForAddon fills targetVersion from CurrentVersion. Its code is kept
                // in hr and checked only after the folder cleanup below.
                int hr = TargetVersionForAddon(theEikonDM.CurrentVersion, ref targetVersion);
                // This path is the sibling of CurrentInstallFolder named TargetVersionFolder, the
                // same path PrepareAddon builds as targInstPath. Deleting any leftover copy here
                // means PrepareAddon finds it absent and copies a fresh one, as long as
                // TargetVersionFolder is unchanged in between. The deletion happens even when the
                // lookup fails.
                String targPath = fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.CurrentInstallFolder), theEikonDM.TargetVersionFolder);
                if (fileUtilities.FolderExists(targPath))
                {
                    fileUtilities.RemoveFolder(targPath, true);
                }
                if (hr == 0)
                {
                    QUADARIO.EikonDM.Log.Logger.Instance.Information("TargetVersion is set to new value [{0}].", targetVersion);
                    ReturnTargetVersion = targetVersion;
                    return 0;
                }
                // Any non-zero code from TargetVersionForAddon is passed back unchanged.
                QUADARIO.EikonDM.Log.Logger.Instance.Error("Could not resolve targetversion from CurrentVersion.");
                return hr;
            }
        }

        /// <summary>
        ///	Prepare Folders for install addon. 
        /// </summary>
        /// <param name="InputTargetVersion">Input Target Version to deliver</param>
        /// <param name="eikFileName">Input parameter - install workflow file path</param>
        /// <returns>return code [0 for successfull]</returns>
        private int PrepareAddon(String InputTargetVersion, String eikFileName)
        {
            // hr is 0 on success and -2 on most failures. PrepareAddon also returns 501 when this
            // exact package is already installed, -506 when the MSPRET check refuses the install,
            // and -501 when the service lacks registry privileges.
            int hr = 0;
            // Steps run in a fixed order: compatibility checks, base-version checks, MSPRET and
            // privilege checks, removal of older standalone DFO installers, cloning of the current
            // folders, placing the Setup and ConfigMachine content, and finally the target-folder
            // and UpdateAddonInEikonXml updates. Each failing step returns at once and leaves
            // earlier work in place.
            using (new QUADARIO.EikonDM.Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Get Product Manager object
                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                // addOnManager is used later for the MSPRET check, for deleting existing add-on
                // files and for removing folders listed in the add-on installation XML.
                AddOnManager addOnManager = new AddOnManager();

                // theUIObject here is the workflow's own field, not a parameter.
                if (theUIObject != null)
                {
                    theUIObject.SetProgressText(EikonDM.Instance.GetMessage("CopyingFiles_MSG"), true);
                }

                // OPS-Console feature. Check to see if the user initiated an installation of applications.
                ICollectOpsConsoleDataInstallInfo collectOpsConsoleDataInstallInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();

                // A negative CompareVersion result means CurrentVersion ranks below
                // packageEikonMinVersion. The package is then refused with -2, and the OPS-console
                // step EKNUPGPRST is marked as an add-on mismatch.
                if (QUADARIO.EikonDM.Utilities.SystemUtilities.CompareVersion(theEikonDM.CurrentVersion, packageEikonMinVersion) < 0)
                {
                    hr = -2;
                    theUIObject.Error(EikonDM.Instance.GetMessage1("Not support to install '{0} ({1})' on product version {2}.", packagename, packageversion, theEikonDM.CurrentVersion));
                    logger.Error(EikonDM.Instance.GetMessage1("Not support to install '{0} ({1})' on product version {2}.", packagename, packageversion, theEikonDM.CurrentVersion));
                    logger.Trace("PrepareAddon return with ({0})", hr);

                    // OPS-Console feature. Add-on Mismatch.
                    collectOpsConsoleDataInstallInfo.SetStepStatus("EKNUPGPRST", 
                        "Error (Add-on Mismatch)");
                    return hr;
                }
                else
                {
                    logger.Trace("Passed to check add-on minimum version compatible with Eikon product.");
                }

                // A packageExcelTarget of exactly "any" accepts every target. Otherwise the two
                // values must match ignoring case: "X64" against "x64" passes, while "x86" against
                // "x64" returns -2 with the same mismatch status.
                if (packageExcelTarget != "any" && packageExcelTarget.ToLower() != theEikonDM.ExcelTarget.ToLower())
                {
                    hr = -2;
                    theUIObject.Error(EikonDM.Instance.GetMessage1("Found '{0} ({1})' not complatable with Microsoft Excel ({2}).", packagename, packageExcelTarget, theEikonDM.ExcelTarget.ToLower()));
                    logger.Error(EikonDM.Instance.GetMessage1("Found '{0} ({1})' not complatable with Microsoft Excel ({2}).", packagename, packageExcelTarget, theEikonDM.ExcelTarget.ToLower()));
                    logger.Trace("PrepareAddon return with ({0})", hr);

                    // OPS-Console feature. Add-on Mismatch.
                    collectOpsConsoleDataInstallInfo.SetStepStatus("EKNUPGPRST",
                        "Error (Add-on Mismatch)");
                    return hr;
                }
                else
                {
                    logger.Trace("Passed to check Excel Target compatible with Eikon product.");
                }

                String thisAddonBaseVersion = "";
                String thisAddonVersion = "";
                // IsThisAddonAlreadyInstalled returns a state for packageStringID and fills
                // thisAddonBaseVersion. 0 is handled as not installed, 1 as this package already
                // present, and 2 as another version of the add-on present, whose version later
                // serves as the base to delete.
                int thisAddonAlreadyInstalled = theEikonDM.IsThisAddonAlreadyInstalled(packageStringID, ref thisAddonBaseVersion);
                logger.Trace("thisAddonAlreadyInstalled={0}", thisAddonAlreadyInstalled);

                // A diff package needs an installed base, so state 0 with DIFF_PACKAGE_STR fails
                // with -2. State 1 returns 501 with a warning, skipping the package before any
                // folder work.
                if (thisAddonAlreadyInstalled == 0 && packagebinarytype == DIFF_PACKAGE_STR)
                {
                    hr = -2;
                    theUIObject.Error(EikonDM.Instance.GetMessage1("Base version of binary patch '{0} ({1})' is not found.", packagename, baseVersion));
                    logger.Error("Base version of binary patch '{0} ({1})' is not found.", packagename, baseVersion);
                    return hr;
                }
                else if (thisAddonAlreadyInstalled == 1)
                {
                    theUIObject.Warning(EikonDM.Instance.GetMessage1("PRODUCT_ALREADY_INSTALLED_MSG", packagename, packageversion));
                    logger.Warning("Found '{0} ({1})' already installed. Skip installing this package.", packagename, packageversion);
                    return 501;
                }
                else
                {
                    logger.Trace("Not found '{0} ({1})' installed. Continue to install this package.", packagename, packageversion);
                }

                // For a diff package over state 2, some installed version is not enough; the exact
                // base named by baseVersion must be installed. SeparateStringID splits the add-on
                // part off packageStringID, and that part is joined to baseVersion to form the ID
                // to look up.
                if (thisAddonAlreadyInstalled == 2 && packagebinarytype == DIFF_PACKAGE_STR)
                {
                    String thisAddonStringID = "";
                    String thisAddonMajorVersion = "";
                    String packageBaseStringID = ""; // like "DFO202050430.20.00.526.03" for "DFO202050430.20.00.526.00"
                    theEikonDM.SeparateStringID(packageStringID, ref thisAddonStringID, ref thisAddonMajorVersion);
                    packageBaseStringID = thisAddonStringID + baseVersion;
                    if (theEikonDM.IsThisAddonAlreadyInstalled(packageBaseStringID, ref thisAddonVersion) == 0)
                    {
                        hr = -2;
                        theUIObject.Error(EikonDM.Instance.GetMessage1("Base version of binary patch '{0} ({1})' is not found.", packagename, baseVersion));
                        logger.Error("Base version of binary patch '{0} ({1})' is not found.", packagename, baseVersion);
                        logger.Trace("PrepareAddon return with ({0})", hr);
                        return hr;
                    }
                }

                // Prepare MetaStockProRetail
                // If so, check whether another version of MetaStock Pro/Pro Retail 14.0 is already installed on the machine.
                if (new StringID(packageStringID).Prefix.StartsWith("MSPRET"))
                {
                    String thisSteupFolder = ObjectProvider.GetInstance<Path>().Combine(
                        theEikonDM.CommonTrd6Folder,
                        theEikonDM.TargetVersionFolder,
                        "Setup"
                        );
                    String linkedSteupFolder = ObjectProvider.GetInstance<Path>().Combine(
                        ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IDirectory>().GetParent(theEikonDM.CurrentInstallFolder)
                            .FullName,
                        theEikonDM.TargetVersionFolder
                        );
                    String tempSetupFolder = ObjectProvider.GetInstance<Path>().Combine(
                        pathRoot,
                        "Setup"
                        );
                    // A refusal shows a warning, sets IsMetaStockProRetAddOnAlreadyInstalled on
                    // theEikonDM for later steps to read, and returns -506 before any folder is
                    // copied.
                    if (!addOnManager.CanInstallMetaStockProRetail(thisSteupFolder, linkedSteupFolder, tempSetupFolder, packageStringID))
                    {
                        if (theUIObject != null)
                        {
                            theUIObject.Warning(EikonDM.Instance.GetMessage1(
                                "AnotherVersion_IsAlreadyInstall_MSG",
                                    packagename
                                ));
                        }
                        logger.Warning("Another version of {0} is already installed on the machine.", packagename);
                        logger.Trace("Skip installing {0} {1}", packagename, packageversion);
                        theEikonDM.IsMetaStockProRetAddOnAlreadyInstalled = true;

                        return -506;
                    }
                }

                // Check if the service has rights to run registries changes.
                bool hasService_has_rightsRegisties = ObjectProvider.GetInstance<IProductManager>().CheckServicePrivilegeAndRegistryChanges
                (
                     fileUtilities.Combine(pathRoot, "Setup"),
                     packageStringID
                );

                // CheckServicePrivilegeAndRegistryChanges was given the extracted Setup folder
                // under pathRoot. A false result stops preparation with -501 and marks EKNUPGPRST
                // as insufficient privileges.
                if (!hasService_has_rightsRegisties)
                {
                    logger.Error("Preparation failed as the UpdateService has insufficient privileges to update registry keys.");

                    // OPS-Console feature.
                    // Error (Insufficient Privileges)
                    collectOpsConsoleDataInstallInfo.SetStepStatus("EKNUPGPRST",
                        "Error (Insufficient Privileges)");

                    return -501;
                }

                // DataStream for Office and Charting Add-Ons: uninstall previous *standalone* installers and registry transforms
                bool bPreviousStandaloneAddOnInstaller = false;
                // Packages whose StringID starts with DFO, in any case, first remove older
                // standalone installers. prodCodeArray holds upgrade codes and prodNameArray the
                // matching log-name stems, paired by index, so both arrays must keep the same
                // length and order.
                if (packageStringID.StartsWith(@"DFO", StringComparison.OrdinalIgnoreCase))
                {
                    logger.Trace("Checking previous standalone packages.");
                    String[] prodCodeArray = new String[]
                    {
                        "{D6868904-31B3-4BF4-B18C-CD160CED9D8F}",
                        "{2F46EB53-274D-4865-9348-2CB8E4A439F0}",
                        "{5CFA1974-605B-4639-A04A-56FBD298D8F2}",
                        "{1FBCA380-0BDE-4431-A0A9-2094D5BB812A}",
                        "{0D1D94CF-0555-4261-A47B-82932C293686}",
                        "{BD9575FD-D58C-48C2-8255-F64C062F15B1}"
                    };
                    String[] prodNameArray = new String[]
                    {
                        "Datastream_Charting",
                        "DFO_Add-In",
                        "TRAA_TRMO_TRMSO",
                        "TRSL",
                        "Calleria-Link_For_Calleria_Knowledge",
                        "Calleria-Link_For_Wealth Manager"
                    };
                    try
                    {
                        List<String> thisUpgradeProductCodes = new List<String>();
                        for (int upgradeCodeIndex = 0; upgradeCodeIndex < prodCodeArray.Length; upgradeCodeIndex++)
                        {
                            thisUpgradeProductCodes.Clear();
                            bool gotcode = false;
                            // One upgrade code may map to several product codes. The list is
                            // cleared first because it is reused across iterations and filled by
                            // reference.
                            gotcode = MSIUtilities.GetProductCodeFromUpgradeCode(prodCodeArray[upgradeCodeIndex], ref thisUpgradeProductCodes);
                            if (gotcode && thisUpgradeProductCodes.Count > 0)
                            {
                                for (int jj = 0; jj < thisUpgradeProductCodes.Count; jj++)
                                {
                                    // The log name comes from the stem for the current upgrade
                                    // code, so all product codes found under one upgrade code
                                    // share a log file name.
                                    String logFile = QUADARIO.EikonDM.Utilities.MSIUtilities.GetDefaultMsiLogFilename(prodNameArray[upgradeCodeIndex],
                                    QUADARIO.EikonDM.Utilities.MSIUtilities.MSIAction.Uninstall);
                                    logFile = fileUtilities.Combine(theEikonDM.LogFolderExpand, logFile);

                                    // Only product codes that are installed are uninstalled.
                                    // bPreviousStandaloneAddOnInstaller is set even when the
                                    // uninstall fails, and it later triggers UninstallDFORegistry.
                                    if (QUADARIO.EikonDM.Utilities.MSIUtilities.ProductIsInstalled(thisUpgradeProductCodes[jj]))
                                    {
                                        // Found previous install. Uninstall it.
                                        if (!QUADARIO.EikonDM.Utilities.MSIUtilities.msiUninstallProduct(thisUpgradeProductCodes[jj], logFile, ""))
                                        {
                                            logger.Warning("Uninstall previous {0} failed.", prodNameArray[upgradeCodeIndex]);
                                            // Log error but not fail.
                                        }
                                        bPreviousStandaloneAddOnInstaller = true;
                                    }
                                }
                            }
                            else
                            {
                                logger.Trace("There is no previous product installed (check with upgrade code {0})", prodCodeArray[upgradeCodeIndex]);
                            }
                        }
                    }
                    catch (System.Exception uninstallException)
                    {
                        // An exception skips the remaining upgrade codes but does not stop
                        // preparation; the flag keeps whatever value it had reached.
                        logger.Warning("There is an error during uninstallation of previous product. {0}", uninstallException.Message);
                        // Log error but not fail.
                    }
                }

                // bUseMsi comes from productManager.GetTargetUseMsi when a product manager is
                // registered. Otherwise it comes from the _useMSI default, where any value other
                // than "0" counts as MSI. bUseMsi decides whether shortcuts and customized files
                // are handled below.
                logger.Information("Start to prepare target folder from baseline version.");
                // Check install type ( msi / non-msi )
                Boolean isMSI = ObjectProvider.GetInstance<IParameters>().GetVariableDefaultValue("_useMSI") != "0";

                // if product controller caculated this value, use this value first
                bool bUseMsi = productManager != null ? productManager.GetTargetUseMsi() : isMSI;


                //Don't need to Prepare the CurrentInstallFolder as the content is unchanged .

                //Prepare the targetProgramDataFolder
                String targInstPath = null;
                // targInstPath becomes the target install folder beside the current one, and
                // targProgDataPath the target folder under CommonTrd6Folder. The Setup,
                // ConfigMachine and update steps below build their paths from these two.
                String targProgDataPath = null;
                // Both current folders must exist to clone from; if either is missing, the method
                // returns -2.
                if (fileUtilities.FolderExists(theEikonDM.CurrentInstallFolder)
                    && fileUtilities.FolderExists(theEikonDM.CurrentProgramDataFolder))
                {
                    bool bCopyMainFolder = false;
                    string parentFolder = fileUtilities.GetParentFolder(theEikonDM.CurrentInstallFolder);
                    targInstPath = fileUtilities.Combine(parentFolder, theEikonDM.TargetVersionFolder);

                    // An existing target install folder is reused as is. Only a freshly copied one
                    // sets bCopyMainFolder, which permits the ProgramData copy below.
                    if (!fileUtilities.FolderExists(targInstPath))
                    {
                        bCopyMainFolder = true;

                        if (!fileUtilities.CopyFolder(theEikonDM.CurrentInstallFolder, targInstPath, true))
                        {
                            hr = -2;
                            logger.Trace("PrepareAddon return with ({0})", hr);
                            return hr;
                        }
                        logger.Trace("Done to prepare Install folder => [{0}]", targInstPath);
                    }

                    targProgDataPath = fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder);
                    // There are three cases. The target ProgramData folder already exists and is
                    // reused. It is absent but the install folder was just copied, so ProgramData
                    // is copied too. Or it is absent while the install folder already existed,
                    // which is treated as inconsistent and returns -2.
                    if (fileUtilities.FolderExists(targProgDataPath))
                    {
                        // OK. targetProgramDataFolder has been create in previous installation.
                    }
                    else if (bCopyMainFolder)
                    {
                        if (!fileUtilities.CopyFolder(theEikonDM.CurrentProgramDataFolder, targProgDataPath, true))
                        {
                            hr = -2;
                            logger.Trace("PrepareAddon return with ({0})", hr);
                            return hr;
                        }
                        logger.Trace("Done to prepare ProgramData folder => [{0}]", targProgDataPath);

                        // Without MSI, shortcut information is moved to the target version for the
                        // DESKTOP component and for one name per CurrentAddonDatabase entry,
                        // formed by joining key and value. Key "ABC" with value "1.0" gives
                        // "ABC1.0". Any stops at the first failure, which returns -2.
                        if (!bUseMsi)
                        {
                            // prepare shortcuts
                            var shortcutsMgr = ObjectProvider.GetInstance<IShortcutManager>();
                            if (shortcutsMgr != null)
                            {
                                List<String> componentNames = new List<String>() { "DESKTOP" };
                                componentNames.AddRange(theEikonDM.CurrentAddonDatabase.Select(currentAddon => currentAddon.Key + currentAddon.Value).ToList());
                                if (componentNames.Any(componentName => !shortcutsMgr.UpdateShortcutsInfoToTargetVersion(componentName)))
                                {
                                    hr = -2;
                                    logger.Trace("UpdateShortcutsInfoToTargetVersion return with ({0}) : {1}", hr);
                                    return hr;
                                }
                            }
                        }
                    }
                    else
                    {
                        hr = -2;
                        logger.Error("Found Unexpected behavior (the targetInstallFolder already exist but targetProgramDataFolder not exist).");
                        return hr;
                    }
                }
                else
                {
                    hr = -2;
                    theUIObject.Error(EikonDM.Instance.GetMessage1("Not found source folder (CurrentInstallFolder or CurrentProgramDataFolder) to prepare the base folder."));
                    logger.Error(EikonDM.Instance.GetMessage1("Not found source folder (CurrentInstallFolder or CurrentProgramDataFolder) to prepare the base folder."));
                    logger.Trace("PrepareAddon return with ({0})", hr);
                    return hr;
                }

                // Prepare Setup folder.
                String extractedNewSetupFolder = fileUtilities.Combine(pathRoot, "Setup");
                // The extracted Setup is placed under the target ProgramData Setup folder, in a
                // subfolder named by packageStringID.
                String targSetupPath = fileUtilities.Combine(fileUtilities.Combine(targProgDataPath, "Setup"), packageStringID);
                if (fileUtilities.FolderExists(extractedNewSetupFolder))
                {
                    // When isEikonDMRunFromMSI is set, the extracted folder is copied and left in
                    // place; otherwise it is moved, so pathRoot's Setup no longer exists
                    // afterwards. A missing extracted folder returns -2.
                    if (isEikonDMRunFromMSI)
                    {
                        if (!fileUtilities.CopyFolder(extractedNewSetupFolder, targSetupPath, true))
                        {
                            hr = -2;
                            logger.Trace("PrepareAddon return with ({0})", hr);
                            return hr;
                        }
                    }
                    else
                    {
                        if (!fileUtilities.MoveFolder(extractedNewSetupFolder, targSetupPath, true, false))
                        {
                            hr = -2;
                            logger.Trace("PrepareAddon return with ({0})", hr);
                            return hr;
                        }
                    }
                    logger.Trace("Done to move Setup folder to => [{0}]", targSetupPath);
                }
                else
                {
                    hr = -2;
                    theUIObject.Error(EikonDM.Instance.GetMessage1("Not found source folder (extracted Setup.new folder) to prepare the setup folder."));
                    logger.Error(EikonDM.Instance.GetMessage1("Not found source folder (extracted Setup.new folder) to prepare the setup folder."));
                    logger.Trace("PrepareAddon return with ({0})", hr);
                    return hr;
                }

                // Backup customizing config files.
                if (!bUseMsi)
                {
                    // For non-MSI installs, customized files are prepared for the new add-on.
                    // PrepareEikonShortcuts then receives both the new StringID and the installed
                    // add-on's StringID from GetExistingAddOnStringID; either failure returns -2.
                    IControlPanelManager controlPanelManager = ObjectProvider.GetInstance<IControlPanelManager>();
                    if (!controlPanelManager.PrepareCustomizedFile(packageStringID))
                    {
                        hr = -2;
                        return hr;
                    }

                    IShortcutManager shortcutsManager = ObjectProvider.GetInstance<IShortcutManager>();
                    //get new add-on's stringID
                    String existingAddonStringID = productManager.GetExistingAddOnStringID(packageStringID);
                    if (!shortcutsManager.PrepareEikonShortcuts(packageStringID, existingAddonStringID))
                    {
                        hr = -2;
                        logger.Trace("Prepare -> {0}", hr);
                        return hr;
                    }
                }

                // Backup transforms
                BackupTransformsFromCurrentSetupToTargetSetup(packageStringID);

                // Prepare ConfigMachine folder.
                String srcConfigFolder = fileUtilities.Combine(pathRoot, "ConfigMachine");
                // dstConfigFolder is the ConfigMachine subfolder of the target ProgramData folder.
                // A package without ConfigMachine skips this step, and only a failed copy returns
                // -2.
                String dstConfigFolder = fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder + "\\ConfigMachine");
                if (fileUtilities.FolderExists(srcConfigFolder))
                {
                    if (!fileUtilities.CopyFolder(srcConfigFolder, dstConfigFolder, true))
                    {
                        hr = -2;
                        logger.Trace("Prepare -> {0}", hr);
                        return hr;
                    }
                }

                // Remove target folders
                String targetTemporarySetupRootDir = fileUtilities.Combine(targProgDataPath, "Setup");
                // For state 2, a full-file package deletes the existing add-on's files for
                // thisAddonBaseVersion from the target Setup root and the target install folder. A
                // diff package keeps them.
                if (thisAddonAlreadyInstalled == 2)
                {

                    if (packagebinarytype == DIFF_PACKAGE_STR)
                    {
                        logger.Trace("It's a diff addon upgrade.");
                    }
                    else
                    {
                        logger.Trace("it's a full-file addon upgrade");
                        if (addOnManager != null)
                        {
                            addOnManager.DeleteExistingAddonFiles(targetTemporarySetupRootDir, targInstPath, thisAddonBaseVersion, false);
                        }
                    }
                }
                else
                {
                    logger.Trace("This type of addon is not already installed");
                }

                // remove current DFO registry key
                if (bPreviousStandaloneAddOnInstaller)
                {
                    // This runs only when a standalone DFO installer was found above.
                    // RegistryManager works from the Registration folder of the newly placed
                    // Setup, and a non-zero result is only logged.
                    RegistryManager registryManager = new RegistryManager(theEikonDM, fileUtilities.Combine(targSetupPath, "Registration"), true);
                    if (registryManager != null)
                    {
                        int errRegistryManager = registryManager.UninstallDFORegistry();
                        if (errRegistryManager != 0)
                        {
                            logger.Warning("Cannot uninstall registry key for previous standalone Datastream for Office and Charting Add-Ons");
                            // Do not fail the process.
                        }
                    }
                }

                // Update target folders
                hr = UpdateTargetFoldersForAddon(targInstPath, targProgDataPath);
                // A non-zero result from UpdateTargetFoldersForAddon is returned as is; the
                // results of the next two calls are not checked.
                if (hr != 0)
                {
                    logger.Trace("PrepareAddon return with ({0})", hr);
                    return hr;
                }

                // Update target folders
                addOnManager.RemoveFoldersInAddOnInstallationXmlFile(targetTemporarySetupRootDir, targInstPath, packageStringID);

                // Update Eikon.xml
                theEikonDM.UpdateAddonInEikonXml(targInstPath, packageStringID);

                // Remove Base version
                if (thisAddonAlreadyInstalled == 2 && !String.IsNullOrEmpty(thisAddonBaseVersion))
                {
                    // For state 2 with a known base version, the old version's subfolder under the
                    // target Setup root is deleted, and empty folders along that path are then
                    // cleared.
                    String thisAddonDir = "";
                    thisAddonDir = fileUtilities.Combine(targetTemporarySetupRootDir, thisAddonBaseVersion);
                    fileUtilities.RemoveFolder(thisAddonDir, true);
                    fileUtilities.RemoveEmptyFolders(thisAddonDir, true);
                }

                // hr is 0 here, since every earlier non-zero value has already been returned.
                return hr;
            }
        }
    }
}
