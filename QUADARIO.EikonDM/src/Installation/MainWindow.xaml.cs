/*
 * Carries out the file steps of an install run inside the partial InstallWorkflow class. It writes
 * location XML files into the bin folders, appends an entry to the updates history XML, and stages
 * a new version folder. It also copies or removes runtime and API DLLs in the folder above the
 * install folder. Prepare is the main path: it clears old folders, copies or moves setup content
 * depending on isEikonDMRunFromMSI, fills the target from a full package or from the current
 * version plus a delta, then writes a watch dog file. Failures come back as false or as an
 * ExitCode value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace QUADARIO.EikonDM.Installation
{
    partial class InstallWorkflow
    {
        /// <summary>
        /// Writes two small XML files, EikonRootXMLLocation.xml and TRD_location.xml, into
        /// BinFolder, then repeats this in a sibling "(x64)" folder if that folder exists. Each
        /// file keeps one Root/Location value. It returns false on the first failed save or on any
        /// exception, and true only after every attempted write succeeded.
        /// </summary>
        private bool ManageEikonRootXmlLocation()
        {
            // The log object is named after the class and method, and it is disposed when the
            // using block exits, including on the early returns below.
            using (Log.BlocLog log = new Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                // Both paths are reassigned later for the x64 folder, so they start empty here.
                string targetLocation1 = String.Empty;
                string targetLocation2 = String.Empty;
            
                // Holds the status code from saveDocument, where 0 is taken as success and any
                // other value aborts the method.
                int retValue = 0;

                // Both documents are filled through a ref argument to loadDocumentFromUrl and are
                // reused for the x64 pass.
                System.Xml.XmlDocument theDoc1 = new System.Xml.XmlDocument();
                System.Xml.XmlDocument theDoc2 = new System.Xml.XmlDocument();

                // The first file stores EikonRootXMLPath; the second stores the full path of
                // Eikon.xml inside BinFolder.
                targetLocation1 = fileUtilities.Combine(theEikonDM.BinFolder, "EikonRootXMLLocation.xml");
                targetLocation2 = fileUtilities.Combine(theEikonDM.BinFolder, "TRD_location.xml");

                try
                {
                    // An existing file is edited in place, so any other content it holds is kept
                    // and only Location is set.
                    if (fileUtilities.FileExists(targetLocation1))
                    {
                        // If loading returns nonzero, this file is left as it is with no error and
                        // no rebuild, which differs from the TRD_location.xml handling below.
                        if (xmlUtilities.loadDocumentFromUrl(ref theDoc1, targetLocation1) == 0)
                        {
                            // The XPath is absolute, so it matches only when the document element
                            // is Root with a Location child.
                            System.Xml.XmlNode node1 = theDoc1.DocumentElement.SelectSingleNode("/Root/Location");
                            if (node1 != null)
                            {
                                node1.InnerText = theEikonDM.EikonRootXMLPath;
                            }
                            else
                            {
                                // When Root itself is missing, node2 is null and AppendChild
                                // throws; the catch at the end then turns that into a false
                                // result.
                                System.Xml.XmlNode node2 = theDoc1.DocumentElement.SelectSingleNode("/Root");
                                System.Xml.XmlElement newElem = theDoc1.CreateElement("Location");
                                newElem.InnerText = theEikonDM.EikonRootXMLPath;
                                node2.AppendChild(newElem);
                            }

                            retValue = xmlUtilities.saveDocument(theDoc1, targetLocation1, true);
                            if (retValue != 0)
                            {
                                logger.Warning("This file cannot be saved correctly: {0}", targetLocation1);
                                // An early return here means TRD_location.xml and the x64 files
                                // are not written at all.
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Builds a new document shaped as an XML declaration followed by Root
                        // containing one Location. The declaration is appended before Root because
                        // XmlDocument requires it to be the first node.
                        System.Xml.XmlDocument theDoc = new System.Xml.XmlDocument();
                        System.Xml.XmlNode docElement = theDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                        theDoc.AppendChild(docElement);
                        System.Xml.XmlNode parentNode = theDoc.CreateElement("Root");
                        System.Xml.XmlNode fileNode = theDoc.CreateElement("Location");
                        fileNode.InnerText = theEikonDM.EikonRootXMLPath;
                        parentNode.AppendChild(fileNode);
                        theDoc.AppendChild(parentNode);

                        retValue = xmlUtilities.saveDocument(theDoc, targetLocation1, true);
                        if (retValue != 0)
                        {
                            logger.Warning("This file cannot be saved correctly: {0}", targetLocation1);
                            return false;
                        }
                    }

                    // The two checks are combined, so a file that exists but cannot be loaded
                    // falls into the else branch and is rebuilt from scratch, replacing its old
                    // content.
                    if (fileUtilities.FileExists(targetLocation2)
                        && xmlUtilities.loadDocumentFromUrl(ref theDoc2, targetLocation2) == 0)
                    {
                        System.Xml.XmlNode node1 = theDoc2.DocumentElement.SelectSingleNode("/Root/Location");
                        if (node1 != null)
                        {
                            // For this file the Location value is Eikon.xml under BinFolder, not
                            // EikonRootXMLPath.
                            node1.InnerText = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                        }
                        else
                        {
                            System.Xml.XmlNode node2 = theDoc2.DocumentElement.SelectSingleNode("/Root");
                            System.Xml.XmlElement newElem = theDoc2.CreateElement("Location");
                            newElem.InnerText = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                            node2.AppendChild(newElem);
                        }

                        retValue = xmlUtilities.saveDocument(theDoc2, targetLocation2, true);
                        if (retValue != 0)
                        {
                            logger.Warning("This file cannot be saved correctly: {0}", targetLocation2);
                            return false;
                        }
                    }
                    else
                    {
                        // Same new-document shape as for the first file, but with the Eikon.xml
                        // path as the Location text.
                        System.Xml.XmlDocument theDoc = new System.Xml.XmlDocument();
                        System.Xml.XmlNode docElement = theDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                        theDoc.AppendChild(docElement);
                        System.Xml.XmlNode parentNode = theDoc.CreateElement("Root");
                        System.Xml.XmlNode fileNode = theDoc.CreateElement("Location");
                        fileNode.InnerText = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                        parentNode.AppendChild(fileNode);
                        theDoc.AppendChild(parentNode);

                        retValue = xmlUtilities.saveDocument(theDoc, targetLocation2, true);
                        if (retValue != 0)
                        {
                            logger.Warning("This file cannot be saved correctly: {0}", targetLocation2);
                            return false;
                        }
                    }

                    // The x64 folder is BinFolder's own path with " (x64)" appended, so a folder
                    // ending in "Bin" is paired with one ending in "Bin (x64)".
                    if (fileUtilities.FolderExists(theEikonDM.BinFolder + " (x64)"))
                    {
                        // The target paths are repointed at the x64 folder, and the same
                        // update-or-create steps run again there.
                        targetLocation1 = fileUtilities.Combine(theEikonDM.BinFolder + " (x64)", "EikonRootXMLLocation.xml");
                        targetLocation2 = fileUtilities.Combine(theEikonDM.BinFolder + " (x64)", "TRD_location.xml");

                        if (fileUtilities.FileExists(targetLocation1))
                        {
                            if (xmlUtilities.loadDocumentFromUrl(ref theDoc1, targetLocation1) == 0)
                            {
                                System.Xml.XmlNode node1 = theDoc1.DocumentElement.SelectSingleNode("/Root/Location");
                                if (node1 != null)
                                {
                                    node1.InnerText = theEikonDM.EikonRootXMLPath;
                                }
                                else
                                {
                                    System.Xml.XmlNode node2 = theDoc1.DocumentElement.SelectSingleNode("/Root");
                                    System.Xml.XmlElement newElem = theDoc1.CreateElement("Location");
                                    newElem.InnerText = theEikonDM.EikonRootXMLPath;
                                    node2.AppendChild(newElem);
                                }

                                retValue = xmlUtilities.saveDocument(theDoc1, targetLocation1, true);
                                if (retValue != 0)
                                {
                                    logger.Warning("This file cannot be saved correctly: {0}", targetLocation1);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            System.Xml.XmlDocument theDoc = new System.Xml.XmlDocument();
                            System.Xml.XmlNode docElement = theDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                            theDoc.AppendChild(docElement);
                            System.Xml.XmlNode parentNode = theDoc.CreateElement("Root");
                            System.Xml.XmlNode fileNode = theDoc.CreateElement("Location");
                            fileNode.InnerText = theEikonDM.EikonRootXMLPath;
                            parentNode.AppendChild(fileNode);
                            theDoc.AppendChild(parentNode);

                            retValue = xmlUtilities.saveDocument(theDoc, targetLocation1, true);
                            if (retValue != 0)
                            {
                                logger.Warning("This file cannot be saved correctly: {0}", targetLocation1);
                                return false;
                            }
                        }

                        // Here loading is tried without an existence check; any nonzero result,
                        // including a missing file, leads to the rebuild in the else branch.
                        if (xmlUtilities.loadDocumentFromUrl(ref theDoc2, targetLocation2) == 0)
                        {
                            System.Xml.XmlNode node1 = theDoc2.DocumentElement.SelectSingleNode("/Root/Location");
                            if (node1 != null)
                            {
                                // The Location text written into the x64 copy is still built from
                                // BinFolder, the same value as in the first pass.
                                node1.InnerText = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                            }
                            else
                            {
                                System.Xml.XmlNode node2 = theDoc2.DocumentElement.SelectSingleNode("/Root");
                                System.Xml.XmlElement newElem = theDoc2.CreateElement("Location");
                                newElem.InnerText = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                                node2.AppendChild(newElem);
                            }

                            retValue = xmlUtilities.saveDocument(theDoc2, targetLocation2, true);
                            if (retValue != 0)
                            {
                                logger.Warning("This file cannot be saved correctly: {0}", targetLocation2);
                                return false;
                            }
                        }
                        else
                        {
                            System.Xml.XmlDocument theDoc = new System.Xml.XmlDocument();
                            System.Xml.XmlNode docElement = theDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                            theDoc.AppendChild(docElement);
                            System.Xml.XmlNode parentNode = theDoc.CreateElement("Root");
                            System.Xml.XmlNode fileNode = theDoc.CreateElement("Location");
                            fileNode.InnerText = fileUtilities.Combine(theEikonDM.BinFolder, "Eikon.xml");
                            parentNode.AppendChild(fileNode);
                            theDoc.AppendChild(parentNode);

                            retValue = xmlUtilities.saveDocument(theDoc, targetLocation2, true);
                            if (retValue != 0)
                            {
                                logger.Warning("This file cannot be saved correctly: {0}", targetLocation2);
                                return false;
                            }
                        }
                    }

                    // Reached only when no save in either pass returned a nonzero code.
                    return true;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged as warnings through the Logger singleton rather than
                    // the instance logger, and the method reports failure.
                    Log.Logger.Instance.Warning(ex.Message);
                    return false;
                }
            }
        }
        
        /// <summary>
        /// Appends one UpdateNode for this action to the updates history file at
        /// UpdatesHistoryXmlLocation. The node's Type, Name, Version and Build come from the
        /// template at uhXmlTemplatePath, read as product XML when isProduct is true and as add-on
        /// XML otherwise. Returns false on a missing add-on template, a failed save or any
        /// exception.
        /// </summary>
        private bool ManageUpdatesHistoryXml(string installorUninstall, string uhXmlTemplatePath, bool isProduct = true)
        {
            using (Log.BlocLog log = new Log.BlocLog("InstallWorkflow.ManageUpdatesHistoryXml"))
            {
                // Get instance of serializer
                Data.Xml.IXmlSerializer xmlSerializer = Factory.ObjectProvider.GetInstance<Data.Xml.IXmlSerializer>();
                // The serializer and file services come from ObjectProvider rather than from
                // fields, so tests or other setups can supply their own.
                Tools.IO.IFile file = Factory.ObjectProvider.GetInstance<Tools.IO.IFile>();

                try
                {
                    // Get the UpdatesHistory.xml path
                    var updateHistoryPath = this.theEikonDM.UpdatesHistoryXmlLocation;
                    // The install method text is stored on every history entry alongside the
                    // action and its date.
                    var installMethod = Factory.ObjectProvider.GetInstance<Data.IInstallMethod>().GetDisplayMessage();

                    // Create the UpdateNode
                    var dateTime = DateTime.Now;
                    // DateTime.Now is read once, so the date and time parts come from the same
                    // moment. Both use the current culture's short date and short time patterns.
                    var updateNode = new Data.Xml.UpdateNode
                    {
                        Action = installorUninstall,
                        ActionDate = string.Format("{0:d} {1:t}", dateTime, dateTime),
                        InstallMethod = installMethod
                    };
                    
                    // Check parameter, if it is for the product
                    if (isProduct)
                    {
                        // Load info from Root.xml template
                        if (file.Exists(uhXmlTemplatePath)
                            && xmlSerializer.TryLoad<Data.Xml.UpdateHistoryXml>(uhXmlTemplatePath, out var updatesHistoryXml))
                        {
                            // Only the first template entry is used. If the template loads but has
                            // no entries, the node keeps just Action, ActionDate and
                            // InstallMethod.
                            if (updatesHistoryXml.Updates.Any())
                            {
                                // Identity fields are copied one by one from the template's first
                                // update.
                                updateNode.Type = updatesHistoryXml.Updates[0].Type;
                                updateNode.Name = updatesHistoryXml.Updates[0].Name;
                                updateNode.Version = updatesHistoryXml.Updates[0].Version;
                                updateNode.Build = updatesHistoryXml.Updates[0].Build;
                            }
                        }
                        else
                        {
                            // Fill the UpdateNode info by the current value
                            updateNode.Type = "Full Package";
                            // Without a readable product template, the entry is built from this
                            // workflow's package name and version.
                            updateNode.Name = this.packagename;
                            updateNode.Version = this.packageversion;
                            updateNode.Build = string.Empty; // EikonDM package doesn't need to fill Build info
                        }
                    }
                    // otherwise it is for the add-on
                    else
                    {
                        // Load info from ADD-ON.xml
                        if (file.Exists(uhXmlTemplatePath)
                            && xmlSerializer.TryLoad<Data.Xml.AddOnInstallationXml>(uhXmlTemplatePath, out var addOn))
                        {
                            // An add-on entry takes all four identity fields straight from the
                            // add-on XML.
                            updateNode.Type = addOn.Type;
                            updateNode.Name = addOn.Name;
                            updateNode.Version = addOn.Version;
                            updateNode.Build = addOn.Build;
                        }
                        else
                        {
                            // Unlike the product case there is no fallback here, and the method
                            // returns before the history file is touched.
                            logger.Error("Unable to load {0}", uhXmlTemplatePath);
                            return false;
                        }
                    }

                    // Filled by TryLoad when an existing history file can be read.
                    Data.Xml.UpdateHistoryXml uh;

                    // A missing or unreadable history file is replaced by a new history holding
                    // only this entry, so earlier entries in an unreadable file are lost on save.
                    if (file.Exists(updateHistoryPath)
                        && xmlSerializer.TryLoad(updateHistoryPath, out uh))
                    {
                        // The loaded history keeps its existing entries and gains this node.
                        uh.AppendNode(updateNode);
                    }
                    else
                    {
                        uh = new Data.Xml.UpdateHistoryXml { Updates = new Data.Xml.UpdateNode[] { updateNode } };
                    }

                    // Save writes to the same path that was read, which creates the file when it
                    // did not exist.
                    if (!xmlSerializer.Save(updateHistoryPath, uh))
                    {
                        logger.Error("Unable to save UpdatesHistory.xml.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the services or serializer is logged with its message and
                    // reported as false.
                    logger.Error("Unable to update UpdatesHistory.xml. The reason is: [{0}]", ex.Message);
                    return false;
                }
            }
            // Reached only when none of the early returns inside the using block ran.
            return true;
        }
        
        /// <summary>
        /// Builds the new version's install folder and setup content, returning an ExitCode as int.
        /// It sets theWatchDogFilepath only on full success. Along a successful path subStep rises
        /// by 14 in total: 1, 9, 1, 1, 1 and 1. Most failures return
        /// CannotOverwriteExistingMachineConfig, and some also remove the partly built target
        /// folder.
        /// </summary>
        private int Prepare(System.Xml.XmlNode node, string eikFileName, ref string theWatchDogFilepath)
        {
            using (Log.BlocLog log = new Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                int retValue = 0;
                // Collects step statuses, such as folder locked or insufficient privileges, under
                // the EKNUPGPRST step.
                Controller.ICollectOpsConsoleDataInstallInfo opsConsoleDataObj = Factory.ObjectProvider.GetInstance<Controller.ICollectOpsConsoleDataInstallInfo>();

                // A null UI object is allowed, and all progress calls are skipped when it is not
                // set.
                if (theUIObject != null)
                {
                    theUIObject.SetProgressText(EikonDM.Instance.GetMessage("CopyingFiles_MSG"), true);
                }

                // 1. prepare the target folder
                string targetInstallDir = theEikonDM.InstallFolder;

                // Every folder matching EikonDM_* under CommonTrd6Folder is removed, and the
                // results of those removals are not checked.
                string[] eikonDMFolders = fileUtilities.SearchFolderByPattern(theEikonDM.CommonTrd6Folder, "EikonDM_*", false);
                foreach (var f in eikonDMFolders)
                {
                    fileUtilities.RemoveFolder(f, true);
                }

                try
                {
                    // GetFullPath throws on a malformed path. The result is discarded, so this
                    // only checks targetInstallDir before anything is deleted or copied.
                    string tempstr = System.IO.Path.GetFullPath(targetInstallDir);
                }
                catch (Exception ex)
                {
                    logger.Error("Exception occur: {0}", ex);
                    return (int)ExitCode.CannotOverwriteExistingMachineConfig;
                }

                // An existing target folder is wiped first, so nothing left over from an earlier
                // attempt mixes with the new content. A locked folder aborts with its own exit
                // code.
                if (fileUtilities.FolderExists(targetInstallDir))
                {
                    if (!fileUtilities.RemoveFolder(targetInstallDir, true))
                    {
                        logger.Error("Preparation failed as the folder was locked: {0}", targetInstallDir);
                        opsConsoleDataObj.SetStepStatus("EKNUPGPRST", "Error (Folder Locked)");
                        return (int)ExitCode.CannotOverWriteRemovableFilesBeta;
                    }
                }

                // The watch dog path is computed now but the file is written last, after every
                // copy step succeeded.
                string theWatchDogFilePath = fileUtilities.Combine(targetInstallDir, theEikonDM.watchDogFileName);
                subStep++;
                // theUIObject may be null, as checked above, so the progress calls are skipped when
                // it is not set.
                theUIObject?.SetProgressValueSubStep(subStep, totalSubSteps);

                // 1.1 prepare the setup folder
                string theSetupFolderPath = fileUtilities.Combine(pathRoot, "Files");

                // The service privilege and registry check runs against the package's Setup folder
                // before any content is placed into the version folder.
                bool isPrivilegesOk = Factory.ObjectProvider.GetInstance<Controller.IProductManager>().CheckServicePrivilegeAndRegistryChanges(fileUtilities.Combine(pathRoot, "Setup"), "");

                if (!isPrivilegesOk)
                {
                    logger.Error("Preparation failed as the UpdateService has insufficient privileges to update registry keys.");
                    opsConsoleDataObj.SetStepStatus("EKNUPGPRST", "Error (Insufficient Privileges)");
                    return (int)ExitCode.UpdateServiceInsufficientPrivilegesForRegInstallationChanges;
                }

                string srcSetupFolder = fileUtilities.Combine(pathRoot, "Setup");
                // The destination is the Setup folder under CommonTrd6Folder inside
                // TargetVersionFolder, and it also receives Root.EXE and Root.XML further down.
                string dscSetupFilder = fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder + "\\Setup");
                // When run from MSI the source is copied and left in place; otherwise it is moved,
                // which consumes the package's Setup folder.
                if (isEikonDMRunFromMSI)
                {
                    if (!fileUtilities.CopyFolder(srcSetupFolder, dscSetupFilder, true))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }
                else
                {
                    if (!fileUtilities.MoveFolder(srcSetupFolder, dscSetupFilder, true, false))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }                

                Controller.IProductManager productManagerObj = Factory.ObjectProvider.GetInstance<Controller.IProductManager>();

                // Shortcut and control panel preparation run only when the target version does not
                // use MSI, and either failing aborts with the generic code.
                if (!productManagerObj.GetTargetUseMsi())
                {
                    Controller.IShortcutManager shortcutManagerObj = Factory.ObjectProvider.GetInstance<Controller.IShortcutManager>();
                    bool result = shortcutManagerObj.PrepareEikonShortcuts(ComponentName_Product, "");
                    if (!result)
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }

                    Controller.IControlPanelManager controlPanelManagerObj = Factory.ObjectProvider.GetInstance<Controller.IControlPanelManager>();
                    result = controlPanelManagerObj.PrepareCustomizedFile("DESKTOP");
                    if (!result)
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }                

                // The result of CopyTransform is not checked here.
                CopyTransform();

                //prepare the configmachine
                string theSetupCfgMachineFilderPath = fileUtilities.Combine(pathRoot, "ConfigMachine");
                // ConfigMachine follows the same copy-or-move rule as Setup, into a sibling folder
                // under the target version.
                string dscCfgMachineFilder = fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder + "\\ConfigMachine");
                if (isEikonDMRunFromMSI)
                {
                    if (!fileUtilities.CopyFolder(theSetupCfgMachineFilderPath, dscCfgMachineFilder, true))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }
                else
                {
                    if (!fileUtilities.MoveFolder(theSetupCfgMachineFilderPath, dscCfgMachineFilder, true, false))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }

                //prepared files based on different mode
                string theSetupRootExePath = fileUtilities.Combine(pathRoot, "Root.EXE");
                // Root.EXE and Root.XML are placed into the Setup destination created above, so
                // these steps depend on the Setup copy or move having already run.
                string theSetupRootXmlPath = fileUtilities.Combine(pathRoot, "Root.XML");
                string theSetupRootExePath2 = fileUtilities.Combine(dscSetupFilder, "Root.EXE");
                string theSetupRootXmlPath2 = fileUtilities.Combine(dscSetupFilder, "Root.XML");
                if (isEikonDMRunFromMSI)
                {
                    if (!fileUtilities.CopyFolder(theSetupRootExePath, theSetupRootExePath2, true))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }
                else
                {
                    if (!fileUtilities.MoveFolder(theSetupRootExePath, theSetupRootExePath2, true, false))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }
                if (isEikonDMRunFromMSI)
                {
                    if (!fileUtilities.CopyFolder(theSetupRootXmlPath, theSetupRootXmlPath2, true))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }
                else
                {
                    if (!fileUtilities.MoveFolder(theSetupRootXmlPath, theSetupRootXmlPath2, true, false))
                    {
                        retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                        logger.Trace("Prepare -> {0}", retValue);
                        return retValue;
                    }
                }

                // The progress counter jumps by 9 at once here.
                subStep = subStep + 8 + 1;
                theUIObject?.SetProgressValueSubStep(subStep, totalSubSteps);

                // 3. copy files to target folder
                bool isLasAllowedLegacy = false;                         
                string lasFolderName = "";
                // The extra Files.LAS content is used only when LargeAddressSpaceAllowed returns
                // true and that folder exists in the package root.
                if (fileUtilities.LargeAddressSpaceAllowed())
                {
                    lasFolderName = "Files.LAS";
                    isLasAllowedLegacy = fileUtilities.FolderExists(fileUtilities.Combine(pathRoot, lasFolderName));
                }

                subStep++;
                theUIObject?.SetProgressValueSubStep(subStep, totalSubSteps);                

                // The package type picks how the target folder is filled; any other value copies
                // nothing into it and goes on to the final steps.
                switch (packagebinarytype)
                {
                    case DIFF_PACKAGE_STR:
                        try
                        {
                            // The source is a sibling of InstallFolder named CurrentVersionFolder.
                            // For example, an InstallFolder of D:\Apps\New with a
                            // CurrentVersionFolder of Old gives D:\Apps\Old.
                            string sourceInstallDir = fileUtilities.Combine(fileUtilities.GetParentFolder(this.theEikonDM.InstallFolder), this.theEikonDM.CurrentVersionFolder);

                            // Throwing here sends control to the catch below, which removes the
                            // target folder.
                            if (!fileUtilities.CopyFolder(sourceInstallDir, targetInstallDir, true))
                            {
                                throw new Exception("Could not copy files : " + targetInstallDir);
                            }

                            AddOn.AddOnManager aom = new AddOn.AddOnManager();
                            // For each add-on entry, key and value are joined into one string and
                            // passed with the current Setup folder and the target to
                            // DeleteExistingAddonFiles.
                            foreach (KeyValuePair<string, string> addonKeyValuePair in this.theEikonDM.CurrentAddonDatabase)
                            {
                                string guidRegKey = addonKeyValuePair.Key + addonKeyValuePair.Value;
                                string currentSetupDir = fileUtilities.Combine(fileUtilities.GetParentFolder(this.theEikonDM.CurrentConfigMachineFolder), "Setup");

                                aom.DeleteExistingAddonFiles(currentSetupDir, targetInstallDir, guidRegKey, false);
                            }

                            if (isLasAllowedLegacy)
                            {
                                // In the delta case the Files.LAS content is copied into the
                                // package's own Files folder, not into the target.
                                if (!fileUtilities.CopyFolder(fileUtilities.Combine(pathRoot, lasFolderName), fileUtilities.Combine(pathRoot, "Files"), true))
                                {
                                    throw new Exception("Could not copy LAS files.");
                                }
                            }

                            // The delta step applies FilesDiff.xml to the copied folder. On
                            // failure the target folder is removed and the step status records the
                            // patch failure.
                            if (!PrepareDelta(targetInstallDir))
                            {
                                logger.Error("Preparation failed.");
                                fileUtilities.RemoveFolder(targetInstallDir, true);
                                retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                                opsConsoleDataObj.SetStepStatus("EKNUPGPRST", "Error (Apply Patch Failed)");
                                return retValue;
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex.Message);
                            logger.Warning("Remove the incompleted folder : " + targetInstallDir);
                            fileUtilities.RemoveFolder(targetInstallDir, true);
                            retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                            logger.Trace("Prepare -> {0}", retValue);
                            return retValue;
                        }

                        break;                    
                    case FULL_PACKAGE_STR:
                        // A full package places the package's Files folder as the target content,
                        // copied under MSI and moved otherwise.
                        if (isEikonDMRunFromMSI)
                        {
                            if (!fileUtilities.CopyFolder(theSetupFolderPath, targetInstallDir, true))
                            {
                                retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                                logger.Trace("Prepare -> {0}", retValue);
                                return retValue;
                            }
                        }
                        else
                        {
                            // A failed move removes the target folder because it may hold part of
                            // the moved files.
                            if (!fileUtilities.MoveFolder(theSetupFolderPath, targetInstallDir, true, true))
                            {
                                fileUtilities.RemoveFolder(targetInstallDir, true);
                                retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                                logger.Trace("Prepare -> {0}", retValue);
                                return retValue;
                            }
                        }


                        // The Files.LAS content is copied after the main files into the same
                        // target folder.
                        if (isLasAllowedLegacy)
                        {
                            if (!fileUtilities.CopyFolder(fileUtilities.Combine(pathRoot, lasFolderName), targetInstallDir, true))
                            {
                                retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                                logger.Trace("Prepare -> {0}", retValue);
                                return retValue;
                            }
                        }
                        break;                    
                    default: 
                        break;
                }

                subStep++; 
                theUIObject?.SetProgressValueSubStep(subStep, totalSubSteps);

                // After the Excel shortcut is cleared, the runtime DLL copy runs; its failure
                // returns an error but leaves the target folder in place, unlike the watch dog
                // failure below.
                theEikonDM.ClearEikonExcelShortcut();

                // Copy msvcp120.dll, msvcr120.dll to root folder if needed
                if (!Copy2013RuntimeLibToRootFolder(targetInstallDir))
                {
                    logger.Error("Preparation failed to copy the 2013 runtime library");
                    retValue = (int)ExitCode.CannotOverwriteExistingMachineConfig;
                    return retValue;
                }

                // 4. generate watch dog
                subStep ++;
                theUIObject?.SetProgressValueSubStep(subStep, totalSubSteps);

                // The watch dog is written as an empty file; a true result from WriteFile maps to
                // 0, and false maps to the generic error code.
                retValue = (fileUtilities.WriteFile(theWatchDogFilePath, "") ? 0 : (int)ExitCode.CannotOverwriteExistingMachineConfig);
                if (retValue != 0)
                {
                    // A failed watch dog write discards the whole staged target folder.
                    fileUtilities.RemoveFolder(targetInstallDir, true);
                    logger.Trace("Prepare -> {0}", retValue);
                    return retValue;
                }
                // The caller's variable is assigned only here, so on every earlier return it keeps
                // the value it was passed with.
                theWatchDogFilepath = theWatchDogFilePath;
                subStep++;
                theUIObject?.SetProgressValueSubStep(subStep, totalSubSteps);


                retValue = (int)ExitCode.OK;

                return retValue;
            }
        }

        /// <summary>
        /// Copies msvcp120.dll and msvcr120.dll from the target's Bin folder to the folder above
        /// the target, only when moving from below 4.0.27000 to 4.0.30000 or higher. For example,
        /// current 4.0.20000 with target 4.0.31000 copies, while a current version of 4.0.27000
        /// skips the copy. When the version pair does not match, it returns true without copying.
        /// </summary>
        private bool Copy2013RuntimeLibToRootFolder(string targetInstallDir)
        {
            if (systemUtilities.CompareVersion(theEikonDM.CurrentVersion, "4.0.27000") < 0
                && systemUtilities.CompareVersion(theEikonDM.TargetVersion, "4.0.30000") >= 0)
            {
                var directory = Factory.ObjectProvider.CreateInstance<Tools.IO.IDirectory>();
                var file = Factory.ObjectProvider.CreateInstance<Tools.IO.IFile>();
                var path = Factory.ObjectProvider.CreateInstance<Tools.IO.IPath>();

                // The destination is the parent of the install folder; with no parent the method
                // returns false.
                Tools.IO.IDirectoryInfo rootDir = directory.GetParent(targetInstallDir);
                if(rootDir == null)
                {
                    logger.Warning("Failed to get the root directory : {0}", targetInstallDir);
                    return false;
                }

                // Both source DLLs are expected under a Bin folder inside the staged target.
                var msvcp120Src = path.Combine(targetInstallDir, "Bin", "msvcp120.dll");
                var msvcr120Src = path.Combine(targetInstallDir, "Bin", "msvcr120.dll");

                var msvcp120Dst = path.Combine(rootDir.FullName, "msvcp120.dll");
                var msvcr120Dst = path.Combine(rootDir.FullName, "msvcr120.dll");

                // Because of the && short-circuit, the second DLL is not attempted once the first
                // copy fails, and either failure gives false.
                return file.Copy(msvcp120Src, msvcp120Dst, true) && file.Copy(msvcr120Src, msvcr120Dst, true);
            }

            return true;
        }

        /// <summary>
        /// Copies EikonDesktopDataAPI.dll and EikonResources.dll into the folder above
        /// InstallFolder. It returns early when this is not a fresh install and the current version
        /// is 4.0.30000 or higher, so it runs on a fresh install or when upgrading from an older
        /// version.
        /// </summary>
        private void CopyRequiredFilesToRootFolder()
        {
            if (theEikonDM.FreshInstallFlag == false && systemUtilities.CompareVersion(theEikonDM.CurrentVersion, "4.0.30000") >= 0)
            {
                return;
            }

            logger.Information("Start copying required files (EikonDesktopDataAPI.dll and EikonResources.dll) to RootFolder");

            // install dir
            string installDir = theEikonDM.InstallFolder;                      

            var directory = Factory.ObjectProvider.CreateInstance<Tools.IO.IDirectory>();
            var file = Factory.ObjectProvider.CreateInstance<Tools.IO.IFile>();
            var path = Factory.ObjectProvider.CreateInstance<Tools.IO.IPath>();

            // The source path is Setup\Root.EXE under the target version folder in
            // CommonTrd6Folder, and each DLL name is combined beneath it.
            var eddDir = path.Combine(
                fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder), "Setup", "Root.EXE");
            
            // Without a parent folder there is nowhere to copy to, so the method logs and stops.
            Tools.IO.IDirectoryInfo rootDir = directory.GetParent(installDir);
            if (rootDir == null)
            {
                logger.Warning("Failed to get the root directory : {0}", installDir);
                return;
            }

            // Copies are made with overwrite false, so existing DLLs in the root are kept. The
            // copy results are not checked.
            file.Copy(path.Combine(eddDir, "EikonDesktopDataAPI.dll"), path.Combine(rootDir.FullName, "EikonDesktopDataAPI.dll"), false);
            file.Copy(path.Combine(eddDir, "EikonResources.dll"), path.Combine(rootDir.FullName, "EikonResources.dll"), false);

            return;
        }

        /// <summary>
        /// Deletes the two DLLs that CopyRequiredFilesToRootFolder places in the folder above
        /// InstallFolder. It returns early when a current version is known and is 4.0.30000 or
        /// higher, so a null or empty CurrentVersion counts as needing removal and is never passed
        /// to CompareVersion.
        /// </summary>
        private void RemoveRequiredFilesFromRootFolder()
        {
            if (!string.IsNullOrEmpty(theEikonDM.CurrentVersion) && systemUtilities.CompareVersion(theEikonDM.CurrentVersion, "4.0.30000") >= 0)
            {
                return;
            }

            logger.Information("Start removing required files (EikonDesktopDataAPI.dll and EikonResources.dll) from RootFolder");


            // install dir
            string installDir = theEikonDM.InstallFolder;

            var directory = Factory.ObjectProvider.CreateInstance<Tools.IO.IDirectory>();
            var path = Factory.ObjectProvider.GetInstance<Tools.IO.IPath>();
            var file = Factory.ObjectProvider.GetInstance<Tools.IO.IFile>();
            
            // Without a parent folder the method logs a warning and deletes nothing.
            Tools.IO.IDirectoryInfo rootDir = directory.GetParent(installDir);
            if (rootDir == null)
            {
                logger.Warning("Failed to get the root directory : {0}", installDir);
                return;
            }

            // The delete results are ignored, so a file that cannot be removed does not stop the
            // caller.
            file.Delete(path.Combine(rootDir.FullName, "EikonDesktopDataAPI.dll"));
            file.Delete(path.Combine(rootDir.FullName, "EikonResources.dll"));

        }

        /// <summary>
        /// Applies the FilesDiff.xml description to a copied install folder. For each listed folder
        /// it adds files, removes files, removes folders, then applies patches, in that order. It
        /// stops and returns false at the first failure with no rollback; Prepare then removes the
        /// target folder.
        /// </summary>
        private bool PrepareDelta(string targetInstallDir)
        {
            var directory = Factory.ObjectProvider.GetInstance<Tools.IO.IDirectory>();
            var file = Factory.ObjectProvider.GetInstance<Tools.IO.IFile>();
            
            var path = Factory.ObjectProvider.GetInstance<Tools.IO.IPath>();
            var xmlSerializer = Factory.ObjectProvider.GetInstance<Data.Xml.IXmlSerializer>();
            var diffTool = Factory.ObjectProvider.GetInstance<Tools.IO.IDiffTool>();

            // FilesDiff.xml is looked up in the parent folder of the path field, not in pathRoot.
            var filesDiffXmlLocation = this.fileUtilities.Combine(directory.GetParent(this.path).FullName, "FilesDiff.xml");


            // The existence check short-circuits, so TryLoad runs only for a file that exists;
            // either failure returns false.
            if (!file.Exists(filesDiffXmlLocation) || !xmlSerializer.TryLoad(filesDiffXmlLocation, out Data.Xml.FilesDiffXml filesDiffInfo))
            {
                logger.Error("{0} does not exists or could not be loaded.", filesDiffXmlLocation);
                return false;
            }

            // Guards against a load that reports success but yields no object.
            if(filesDiffInfo == null) {
                logger.Error("{0} could not be loaded.", filesDiffXmlLocation);
                return false;
            }
            // process folders

            foreach (Data.Xml.DiffFolderNode diffFolderNode in filesDiffInfo.Folders)
            {
                // Sanity check
                if (!string.IsNullOrEmpty(diffFolderNode.Name) && !string.IsNullOrEmpty(diffFolderNode.Target))
                {
                    // get the base path
                    var srcFolderPath = path.Combine(pathRoot, diffFolderNode.Name);
                    // Target may hold the [INSTALLDIR] token. For example, a Target of
                    // [INSTALLDIR]\Bin with targetInstallDir D:\Apps\New gives D:\Apps\New\Bin.
                    var dstFolderPath = diffFolderNode.Target.Replace("[INSTALLDIR]", targetInstallDir);

                    // Missing Add, Remove or Patch groups, or missing lists within them, are
                    // skipped rather than treated as errors.
                    if(diffFolderNode.Add != null && diffFolderNode.Add.Files != null)
                    {
                        foreach(string filePath in diffFolderNode.Add.Files)
                        {
                            var src = path.Combine(srcFolderPath, filePath);
                            var dst = path.Combine(dstFolderPath, filePath);

                            // Added files overwrite any file of the same name that came over from
                            // the current version.
                            if (!file.Copy(src, dst, true))
                            {
                                logger.Error("Failed to add file : {0}", dst);
                                return false;
                            }
                        }
                    }

                    if (diffFolderNode.Remove != null && diffFolderNode.Remove.Files != null)
                    {
                        foreach (string filePath in diffFolderNode.Remove.Files)
                        {
                            // Each removed file is resolved against the destination folder, and
                            // any failed delete aborts the whole delta.
                            var fileLocation = path.Combine(dstFolderPath, filePath);

                            if (!file.Delete(fileLocation))
                            {
                                logger.Error("Failed to remove file : {0}", fileLocation);
                                return false;
                            }
                        }
                    }

                    if (diffFolderNode.Remove != null && diffFolderNode.Remove.Folders != null)
                    {
                        foreach (string folderPath in diffFolderNode.Remove.Folders)
                        {
                            var folderLocation = path.Combine(dstFolderPath, folderPath);

                            // Folders that are already absent are skipped; existing ones are
                            // deleted with their contents.
                            if (directory.Exists(folderLocation) && !directory.Delete(folderLocation, true))
                            {
                                logger.Error("{0} could not be deleted.", folderLocation);
                                return false;
                            }
                        }
                    }

                    if(diffFolderNode.Patch != null && diffFolderNode.Patch.Files != null)
                    {
                        foreach(string filePath in diffFolderNode.Patch.Files)
                        {
                            // Each patch comes from the source folder with ".RTP" appended to the
                            // listed name. For example, Bin\a.dll is read from Bin\a.dll.RTP under
                            // the source folder.
                            var patchFile = path.Combine(srcFolderPath, filePath + ".RTP");
                            
                            // need folder of the target file
                            var folder = directory.GetParent(path.Combine(dstFolderPath, filePath)).FullName;

                            // RtPatch receives the folder that holds the target file, worked out
                            // from the destination path, together with the patch file.
                            if (!diffTool.RtPatch(folder, patchFile))
                            {
                                logger.Error("{0} could not be patched.", patchFile);
                                return false;
                            }
                        }
                    }
                }

            }

            // Reached only after every listed add, remove and patch succeeded; folder nodes
            // missing Name or Target were skipped without error.
            return true;
        }
    }
}
