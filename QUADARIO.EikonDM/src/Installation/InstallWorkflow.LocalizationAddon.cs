/*
 * Installs a localization add-on from the XML manifest at this.path. It reads the attributes of
 * the install element and rejects the package when the product version is below the manifest's
 * minimum or the Excel target does not match. It skips the package when it is already installed.
 * Otherwise it walks the install element's children in document order and dispatches prepare, run,
 * switch and check actions, advancing shared progress substeps as it goes. The result is 0 on
 * success or skip, -2 for failed checks or preparation, -125 for a failed MSI, or a code left by a
 * run action.
 */
using System;
using System.Reflection ;
using System.Xml;
using System.Management;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Utilities ;
using QUADARIO.EikonDM.UI ;


namespace QUADARIO.EikonDM.Installation
{
    /// <summary>
    /// A class to manage the workflow of Kobra installations.
    /// </summary>
    partial class InstallWorkflow
    {
        /// <summary>
        /// Performs the install of the local language package.
        /// </summary>
        /// <returns>Return code.</returns>
        public int InstallLocalizationAddon()
        {
            // Starts at 0, so an install element with no actions, an already installed add-on, or
            // a package that is not an add-on all come back as success.
            int returnCode = 0;
            // One counter is shared by every action in the loop, so progress keeps rising across
            // actions against the same totalSubSteps denominator.
            int subStep = 0;

            // The log block is disposed on every exit from the using, including the early returns
            // inside the loop.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Load the data in the XML file.
                XmlDocument theInfoXmlDocument = new XmlDocument();
                // The ref parameter lets the utility fill in or replace the document that the
                // XPath queries below read.
                xmlUtilities.loadDocumentFromUrl(ref theInfoXmlDocument, this.path);

                // Gets the group containing the actions as childs.
                XmlNodeList xmlActionNodeList = theInfoXmlDocument.DocumentElement.SelectSingleNode("//install").ChildNodes;
                // Computed before the package type is checked, so totalSubSteps is set even when
                // the package is then ignored as not being an add-on.
                totalSubSteps = GetTotalSubSteps(xmlActionNodeList);

                // Get package type
                packageType = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                        "PackageType", "").ToLower();
                // The attribute is lowercased and defaults to an empty string, so a manifest
                // without PackageType goes to the else branch and is only logged.
                if (packageType == ADDON_PACKAGETYPE_STR)
                {
                    // Geth the type of package, full or partner.
                    packagebinarytype = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                                    "PackageBinaryType", FULL_PACKAGE_STR).ToLower();

                    // Gets the expected base version.
                    baseVersion = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                            "BaseVersion", "");
                    // Name and version default to empty strings; they are used only in messages
                    // and in LocalizePackageName.
                    packagename = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                            "PackageName", "");                   
                    packageversion = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                            "PackageVersion", "");

                    // Minimum product version required by the add-on, compared below against the
                    // running product's version.
                    packageEikonMinVersion = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                            "EikonVersion", "");
                    packageExcelTarget = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                            "ExcelTarget", "").ToLower();

                    packageStringID = xmlUtilities.GetNodeAttribute(theInfoXmlDocument.DocumentElement.SelectSingleNode("//install"),
                                            "StringID", "");

                    // Assigned before the compatibility checks, so it names this package even when
                    // the install is rejected.
                    theEikonDM.LocalizePackageName = packagename;
                    // A negative comparison means the current version is older than the required
                    // minimum. For example, a current version below the manifest's EikonVersion
                    // makes the method report the error and return -2 before anything is copied.
                    if (SystemUtilities.CompareVersion(theEikonDM.CurrentVersion, packageEikonMinVersion) < 0)
                    {
                        theUIObject.Error(EikonDM.Instance.GetMessage1("Not support to install '{0} ({1})' on product version {2}.",
                                                                         packagename, packageversion, theEikonDM.CurrentVersion));

                        logger.Error(EikonDM.Instance.GetMessage1("Not support to install '{0} ({1})' on product version {2}.",
                                                                         packagename, packageversion, theEikonDM.CurrentVersion));
                        return -2;
                    }
                    logger.Trace("Passed to check add-on minimum version compatible with Eikon product.");

                    // The check passes when the manifest says "any" or names the same target as
                    // the product, ignoring case. For example, a manifest target "X86" against a
                    // product target "x86" passes, and "x64" against "x86" returns -2.
                    if ( ! (packageExcelTarget == "any" || packageExcelTarget.ToLower() == theEikonDM.ExcelTarget.ToLower()))
                    {
                        theUIObject.Error(EikonDM.Instance.GetMessage1("Found '{0} ({1})' not complatable with Microsoft Excel ({2}).", 
                                            packagename, packageExcelTarget, theEikonDM.ExcelTarget.ToLower()));

                        logger.Error(EikonDM.Instance.GetMessage1("Found '{0} ({1})' not complatable with Microsoft Excel ({2}).", 
                                            packagename, packageExcelTarget, theEikonDM.ExcelTarget.ToLower()));
                        return -2;
                    }
                    logger.Trace("Passed to check Excel Target compatible with Eikon product.");

                    // Read Eikon.xml
                    theEikonDM.ReadEikonXmlForAddon(theEikonDM.CurrentVersion);

                    // Check if product already installed
                    String productInstalledName = ""; 
                    // Only a result of 1 counts as installed and skips the package; any other
                    // value lets the install continue.
                    int productinstalled = theEikonDM.IsThisAddonAlreadyInstalled(packageStringID, ref productInstalledName); 
                    if (productinstalled == 1)
                    {
                        // Product is already installed, the installation is skipped.
                        theUIObject.Warning(EikonDM.Instance.GetMessage1("PRODUCT_ALREADY_INSTALLED_MSG", 
                                                                        packagename + " " + packageversion));
                        logger.Warning("Found '{0} ({1})' already installed. Skip installing this package.", packagename, packageversion);
                        // returnCode is still 0 here, so a skipped package is reported to the
                        // caller as a success.
                        return returnCode;
                    }

                    // The manifest's own directory, handed to each run action as its base folder.
                    string folderPath = fileUtilities.GetDirectoryName(path);

                    for (int i = 0; i < xmlActionNodeList.Count; i++)
                    {
                        XmlNode theXmlAction = xmlActionNodeList[i];
                        // Both targets are rebuilt from theEikonDM on every iteration, so each
                        // action sees the folder values current at that point.
                        string targetInstallFolder = theEikonDM.CurrentInstallFolder;
                        logger.Trace("Traget Install folder => [{0}]", targetInstallFolder);
                        // The program data target is CommonTrd6Folder joined with
                        // CurrentVersionFolder, and the Setup and ConfigMachine destinations below
                        // are built under it.
                        string targetProgramData = fileUtilities.Combine(theEikonDM.CommonTrd6Folder,
                                                                                theEikonDM.CurrentVersionFolder);
                        logger.Trace("Traget Program Data folder => [{0}]", targetProgramData);

                        switch (theXmlAction.Name)
                        {
                            case "prepare":
                                logger.Trace("node prepare");
                                subStep++;
                                theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);

                                // The package's Setup folder under pathRoot is moved, not copied,
                                // into Setup\<StringID> under the program data target, so it is
                                // gone from pathRoot after this step.
                                string srcDir = fileUtilities.Combine( pathRoot, "Setup");
                                string destDir = fileUtilities.Combine(fileUtilities.Combine(targetProgramData
                                                                , "Setup"), packageStringID);
                                // Setup is required: without it, prepare fails through the else
                                // branch with -2.
                                if (fileUtilities.FolderExists(srcDir))
                                {
                                    if (! fileUtilities.MoveFolder(srcDir, destDir, true, false))
                                    {
                                        returnCode = -2;
                                        logger.Trace("PrepareAddon return with ({0})", returnCode);
                                        return returnCode;
                                    }
                                    subStep++;
                                    theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);
                                    // Copy ConfigMachine
                                    string tempPath = String.Empty;
                                    string configMachinePath = String.Empty;
                                    tempPath = fileUtilities.Combine(pathRoot, "ConfigMachine");
                                    // This is the same program data target as targetProgramData,
                                    // with the folder name joined by a literal backslash.
                                    configMachinePath = fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.CurrentVersionFolder + "\\ConfigMachine");
                                    // ConfigMachine is optional. A missing source folder is
                                    // skipped, and only a copy that fails aborts with -2.
                                    if (fileUtilities.FolderExists(tempPath) && ! fileUtilities.CopyFolder(tempPath, configMachinePath, true))
                                    {
                                        returnCode = -2;
                                        logger.Trace("PrepareAddon return with ({0})", returnCode);
                                        return returnCode;
                                    }

                                    theUIObject.SetProgressText(EikonDM.Instance.GetMessage("CopyingFiles_MSG"), true);
                                    subStep++;
                                    theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);
                                    // Copy active-x controls
                                    returnCode = UpdateTargetFoldersForAddon(targetInstallFolder, targetProgramData);
                                    if (returnCode != 0)
                                    {
                                        logger.Trace("PrepareAddon return with ({0})", returnCode);
                                        return returnCode;
                                    }
                                    subStep++;
                                    theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);
                                    // Registering the add-on in Eikon.xml comes last, after the
                                    // move and both copies have succeeded.
                                    theEikonDM.UpdateAddonInEikonXml(targetInstallFolder, packageStringID);
                                }
                                else
                                {
                                    returnCode = -2;
                                    theUIObject.Error(EikonDM.Instance.GetMessage("CacheCopyError"));
                                    logger.Error("Not found source folder (extracted Setup.new folder) to prepare the setup folder.");
                                    logger.Trace("PrepareAddon return with ({0})", returnCode);
                                    return returnCode;
                                }
                                break;
                            case "run":
                                logger.Trace("node run");
                                // Each run node gets its own Runner, built from the node and the
                                // manifest folder.
                                Runner runner = new Runner(theEikonDM, theUIObject, theXmlAction, folderPath);
                                returnCode = runner.Run();
                                // Codes 500 and 501 are treated as already installed and reset to
                                // 0. Any other non-zero code stays in returnCode while the loop
                                // moves on to the next action.
                                if (returnCode == 500 || returnCode == 501 )
                                {
                                    logger.Warning(EikonDM.Instance.GetMessage1("Product_IsAlreadyInstall_MSG", packageversion));
                                    returnCode = 0;
                                }
                                break;
                            case "switch":
                                logger.Trace("node switch");
                                subStep++;
                                theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);
                                    
                                theUIObject.SetProgressText(theEikonDM.GetMessage("INSTALLING_PRODUCT_DECLARATION_MSG"), true);
                                // Any non-zero result from the MSI install stops the whole method
                                // with -125, before the history is updated.
                                if (InstallMSI(packageStringID) != 0)
                                {
                                    theUIObject.Error(theEikonDM.GetMessage1("FAILEDTOINSTALLUPDATESERVICE_MSG",
                                                                            packagename));
                                    logger.Warning("Failed to install MSI : " + packageStringID);
                                    return -125;
                                }
                                else
                                {
                                    // The history entry for this StringID is written only after
                                    // InstallMSI returns 0.
                                    subStep++;
                                    theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);
                                    // Update xml history
                                    this.UpdateHistory(packageStringID);
                                }
                                break;
                            // Check nodes do nothing here and do not advance progress.
                            case "check":
                                // Ignore
                                logger.Trace("node check: this nodes defines the location of the prerequisites check file, as required by the HTTP mode and the shared drive mode.");
                                break;
                            default:
                                // Unknown node names are logged and skipped, so extra elements in
                                // the manifest do not stop the install.
                                logger.Information("Unknown command : " + theXmlAction.Name);
                                break;
                        }
                    }
                }
                else
                {
                    // The package is not installed, and the method still returns 0.
                    logger.Warning("Ignore this package {0} ({1}), it is not an add-on. {0}", packagename, eikFileName);
                }
            }

            // Holds the last value the loop stored: 0 after a prepare, or the code left by the
            // latest run action.
            return returnCode;
        }
    }
}
