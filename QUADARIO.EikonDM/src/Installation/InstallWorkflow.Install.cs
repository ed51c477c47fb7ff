/*
 * Runs one installation from the XML workflow file held in `path`. First it checks that the file
 * exists and, when the product is not installed, may apply a prepare-upgrade MSP patch. It then
 * reads the `install` element's attributes into fields, and stops early if the package is already
 * installed or a diff package's baseline is missing. Otherwise it executes the `install` children
 * in document order, using `stepExitCode` and `switchingFragments` to decide whether to stop or go
 * on. Outcomes are written to the shared `InstallInfo` of `ICollectUpdateDataManager` as well as
 * returned. The prepare and switch steps each have two branches, chosen by
 * `NewEikonDmCode.Enable`: typed task executors, or this class's own `Prepare` and `Switch`
 * members.
 */
namespace QUADARIO.EikonDM.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Timers;
    using System.Xml;
    using QUADARIO.EikonDM.Command;
    using QUADARIO.EikonDM.Controller;
    using QUADARIO.EikonDM.Controller.Executor;
    using QUADARIO.EikonDM.Controller.Info;
    using QUADARIO.EikonDM.Data.Product;
    using QUADARIO.EikonDM.Data.Xml;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Model;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.System;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Utilities;

    /// <summary>
    /// The installation workflow.
    /// </summary>
    internal partial class InstallWorkflow
    {
        /// <summary>
        /// Returns 0 on success, the code of the failing step, one of the early-exit codes (-2,
        /// -200, -70 or 500), or the result of `CreateOverrideEikonExe` when the switch is
        /// deferred. Package attributes are stored in fields rather than locals, so they stay set
        /// on the instance after the method returns.
        /// </summary>
        public int Install()
        {
            // Every return below sits inside this using block, so the log scope is disposed on
            // each early exit as well as at the end.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // The manager's `InstallInfo` records the outcome of most exit paths: both switch
                // flags, the return code and the blocked state.
                ICollectUpdateDataManager manager = ObjectProvider.GetInstance<ICollectUpdateDataManager>();

                // Without the workflow file nothing can run, so the switch flags are cleared and
                // -2 is returned before any other work is done.
                if (!fileUtilities.FileExists(path))
                {
                    logger.Error("The {0} does not exist.", path);
                    manager.InstallInfo.IsSwitch = false;
                    manager.InstallInfo.IsSwitchLater = false;
                    manager.InstallInfo.ReturnCode = -2;
                    //EKNUPGEXEC - EIKON APPLICATION NOT UPDATED - DIRECT WORKFLOW MISSING 
                    manager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.DirectWorkflowIsMissing;
                    return -2;
                }
                // Builds the path to "OverrideEikon.exe.xml" in the parent of the install folder.
                // For example, an install folder of C:\Root\App gives
                // C:\Root\OverrideEikon.exe.xml.
                overrideEikonFile = fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), "OverrideEikon.exe.xml");
                // Only runs when the product is not installed. It probes two MSP file names under
                // pathRoot\Setup\MSP in turn, and queries the installed version through the
                // product code paired with whichever file is found first.
                if (!theEikonDM.IsInstalled)
                {
                    string _365UpgradeGuid = "{52DC82CF-5561-479F-93D5-529FB3309E00}"; //For all language zip packdages
                    string _365UpgradeFile = "Eikon32PrepareUpgrade.msp";
                    string _365UpgradeGuidEikonExcel = "{22DC9AA1-FFA8-425D-A613-FF12D38B11A4}";
                    string _365UpgradeFileEikonExcel = "EikonExcel32PrepareUpgrade.msp";
                    string eikonVersion = string.Empty;
                    string _365UpgradeAppLogName = string.Empty;
                    // If neither MSP file exists, `mspPath` is left at the second candidate and
                    // `eikonVersion` stays empty, so the patch block below is skipped.
                    string mspPath = fileUtilities.Combine(pathRoot, @"Setup\MSP\" + _365UpgradeFile);
                    if (fileUtilities.FileExists(mspPath))
                    {
                        eikonVersion = MSIUtilities.GetMsiProductInfo(_365UpgradeGuid, "VersionString");
                    }
                    else
                    {
                        mspPath = fileUtilities.Combine(pathRoot, @"Setup\MSP\" + _365UpgradeFileEikonExcel);
                        if (fileUtilities.FileExists(mspPath))
                        {
                            eikonVersion = MSIUtilities.GetMsiProductInfo(_365UpgradeGuidEikonExcel, "VersionString");
                        }
                    }
                    // The patch is applied only on an exact string match with this installed
                    // version. Any other value, including the empty string when no MSP was found,
                    // skips it.
                    if (eikonVersion == "8.2.10426")
                    {
                        logger.Trace("3.2 product has been detected. Appplying the 3.2 upgrade patch from: " + mspPath);
                        // The MSI log for the patch goes into the default log folder, and the
                        // patch runs with REINSTALL=ALL and no MSI UI.
                        _365UpgradeAppLogName = fileUtilities.Combine(theEikonDM.DefaultLogFolder, "EikonDM_32PrepareUpgradePatch_Log.txt");
                        bool reBootRequired = false;
                        reBootRequired = MSIUtilities.InstallMSPPatch(mspPath, _365UpgradeAppLogName, "REINSTALL=ALL", "msiUILevelNone", true);
                        // The returned flag only chooses which trace message is written. Install
                        // continues the same way either way.
                        if (reBootRequired)
                            logger.Trace("The 3.2 upgrade patch was applied successfully.");
                        else
                            logger.Trace("The 3.2 upgrade patch encountered an error.");
                    }
                }

                XmlDocument doc = new XmlDocument();
                // Fills `doc` by reference from the workflow path. All attribute reads below use
                // this document.
                xmlUtilities.loadDocumentFromUrl(ref doc, path);
                // These are the child nodes of the first `install` element anywhere in the
                // document, and they are the steps run by the loop below. A document without an
                // `install` element makes this line throw.
                XmlNodeList nodes = doc.DocumentElement.SelectSingleNode("//install").ChildNodes;
                // A missing PackageBinaryType falls back to `FULL_PACKAGE_STR`. The value is
                // lower-cased here, as PackageType and ExcelTarget are below. Other missing
                // attributes become empty strings.
                packagebinarytype = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "PackageBinaryType", FULL_PACKAGE_STR).ToLower();
                baseVersion = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "BaseVersion", "");
                packagename = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "PackageName", "");
                packageversion = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "PackageVersion", "");
                //PreparedVersionFolder
                theEikonDM.SetTargetFolderNamefromPendingInstall(packageversion);
                packageType = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "PackageType", "").ToLower();
                packageEikonMinVersion = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "EikonVersion", "");
                packageExcelTarget = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "ExcelTarget", "").ToLower();
                // The lower-cased ExcelTarget is handed to `theEikonDM` as well as kept in the
                // field.
                theEikonDM.ExcelTargetToInstall = packageExcelTarget;
                // Stays empty unless the package is a product with a version or an addon whose
                // target version is found. The rollback version below can still replace it.
                string targetVersion = string.Empty;

                // For a product, the target is the package's own version, and it is recorded in
                // `InstallInfo.EikonVersion`. `IsProductToInstall` is set only when no
                // installation is pending.
                if (packageType == PRODUCT_PACKAGETYPE_STR && !string.IsNullOrEmpty(packageversion))
                {
                    targetVersion = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "PackageVersion", "");
                    manager.InstallInfo.EikonVersion = targetVersion;
                    if (!theEikonDM.IsPendingInstallation())
                    {
                        //fresh install
                        manager.InstallInfo.IsProductToInstall = true;
                    }
                }
                else if (string.Compare(packageType, ADDON_PACKAGETYPE_STR, true) == 0)
                {
                    //get current eikon version
                    if (FindTargetVersion(ref targetVersion) != 0)
                    {
                        // Returns -2 straight away when the installed version cannot be found.
                        // Unlike the other early exits, this one leaves the manager's
                        // `InstallInfo` untouched.
                        return -2;
                    }
                    // StringID is read only for addons. It identifies the addon in
                    // `IsThisAddonAlreadyInstalled` below.
                    packageStringID = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "StringID", "");
                }

                // A product whose target version is already installed takes one of two paths. If
                // it has the same three-part version as the current version, the method stops with
                // 500. Otherwise the inactive version is removed, the model is rebuilt, and
                // installation continues.
                if (theEikonDM.IsVersionAlreadyInstalled(targetVersion)
                      && packageType == PRODUCT_PACKAGETYPE_STR)
                {
                    // the package is already installed
                    if (theEikonDM.GetThreePartVersion(targetVersion) == theEikonDM.GetThreePartVersion(theEikonDM.CurrentVersion))
                    {
                        // Each warning goes to the UI only when a UI object exists, but it is
                        // always logged.
                        if (theUIObject != null)
                            theUIObject.Warning(EikonDM.Instance.GetMessage1("Product_IsAlreadyInstall_MSG", targetVersion));
                        logger.Warning(EikonDM.Instance.GetMessage1("Product_IsAlreadyInstall_MSG", targetVersion));
                        if (!string.IsNullOrWhiteSpace(packagename) && !string.IsNullOrWhiteSpace(packageversion))
                        {
                            // list a single package installed
                            theEikonDM.AddInstallPackage(packagename, packageversion);
                        }
                        // Marks the current version as the target, so the product is left on the
                        // version that is already installed.
                        theEikonDM.TargetVersion = theEikonDM.CurrentVersion;
                        // When this run comes from a pending installation, the product is started
                        // and the pending workflow, pending updates and override files are
                        // deleted, so the same install is not attempted again.
                        if (theEikonDM.IsPendingInstallation())
                        {
                            theEikonDM.StartProduct();
                            // remove references of pending installation
                            fileUtilities.RemoveFile(theEikonDM.PendingInstallWorkflowPath);
                            fileUtilities.RemoveFile(theEikonDM.PendingUpdatesPath);
                            fileUtilities.RemoveFile(theEikonDM.OverrideEikonExeXml);
                        }
                        manager.InstallInfo.IsSwitch = false;
                        manager.InstallInfo.IsSwitchLater = false;
                        // 500 is both stored and returned for the already-installed case, with the
                        // switch flags cleared.
                        manager.InstallInfo.ReturnCode = 500;
                        manager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.ProductIsAlreadyInstalled;
                        return 500;
                    }
                    else
                    {
                        // new 3 part version but install with same build_id
                        theEikonDM.RemoveInactiveVersion("");
                        // Runs when the version is registered but its three-part version differs
                        // from the current one. After the inactive version is removed and the
                        // model rebuilt, execution falls through to the rollback and baseline
                        // checks.
                        theEikonDM.Rebuild();
                    }
                }
                else if (string.Compare(packageType, ADDON_PACKAGETYPE_STR, true) == 0 && !theEikonDM.IsVersionAlreadyInstalled(targetVersion))
                {
                    // For an addon whose target version is not installed, the product XML for that
                    // version is read first, so the addon check below looks at the right product.
                    theEikonDM.ReadEikonXmlForAddon(targetVersion);
                    string associatedObj = string.Empty;
                    // A result of 1 means this StringID is already present. The package is
                    // recorded as installed and 500 is returned, with `InstallInfo` left
                    // unchanged.
                    if (theEikonDM.IsThisAddonAlreadyInstalled(packageStringID, ref associatedObj) == 1)
                    {
                        if (theUIObject != null)
                            theUIObject.Warning(EikonDM.Instance.GetMessage1("PRODUCT_ALREADY_INSTALLED_MSG", packagename,packageversion));
                        logger.Warning("Found '{0} ({1})' already installed. Skip installing this package.", packagename, packageversion);
                        if (!string.IsNullOrWhiteSpace(packagename) && !string.IsNullOrWhiteSpace(packageversion))
                        {
                            theEikonDM.AddInstallPackage(packagename, packageversion);
                        }
                        return 500;
                    }
                }

                // A non-empty RollbackVersion replaces the target version and sets the
                // `isRollback` field. The `-501` branch of the legacy switch later reads this
                // field.
                string rollbackVersion = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install"), "RollbackVersion", "");
                if (!string.IsNullOrEmpty(rollbackVersion))
                {
                    isRollback = true;
                    targetVersion = rollbackVersion;
                }
                // The install and common data paths are rebuilt for the final target, whether that
                // is the package version, the addon target or the rollback version. An empty
                // target skips this, along with `RollbackPublicAPI`.
                if (!string.IsNullOrWhiteSpace(targetVersion))
                {
                    theEikonDM.RebuildInstallPath(targetVersion);
                    theEikonDM.RebuildCommonDataPath(targetVersion);
                    if (isRollback)
                    {
                        RollbackPublicAPI();
                    }
                }
                // A diff product package can only be applied on top of its BaseVersion. If that
                // version is not installed, the upgrade is refused with -200 before any step runs.
                if (packagebinarytype == DIFF_PACKAGE_STR && packageType == PRODUCT_PACKAGETYPE_STR
                    && !theEikonDM.IsVersionAlreadyInstalled(baseVersion))
                {
                    // the baseline is not installed, cancel the upgrade
                    if (theUIObject != null)
                        theUIObject.Error(EikonDM.Instance.GetMessage1("Product_IsNotInstall_MSG", baseVersion));
                    logger.Error(EikonDM.Instance.GetMessage1("Product_IsNotInstall_MSG", baseVersion));
                    manager.InstallInfo.IsSwitch = false;
                    manager.InstallInfo.IsSwitchLater = false;
                    manager.InstallInfo.ReturnCode = -200;
                    //EKNUPGEXEC - EIKON APPLICATION NOT UPDATED - PREVIOUS VERSION IS MISSING
                    manager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.BaselineVersionIsNotInstalled;

                    return -200;
                }

                // retrieve the folder of the xml installation file: this is also the source of any package file (full or diff) specified in the <prepare> node
                string source = fileUtilities.GetDirectoryName(path);
                // Holds the result of the most recent step that set it. Steps that only log leave
                // it unchanged, and its last value is what Install returns unless the switch is
                // deferred.
                int stepExitCode = 0;
                // Stays empty until a switch step reads its component list. The check after each
                // step uses it: while it is empty, a failure stops the loop; once it is set, later
                // steps still run.
                string switchingFragments = string.Empty;
                // The sub-step total is computed from all nodes before the first one runs.
                totalSubSteps = GetTotalSubSteps(nodes);

                // execute all the commands one by one
                for (int i = 0; i < nodes.Count; i++)
                {
                    // Nodes are taken strictly in document order. The order of the prepare, switch
                    // and startProduct elements in the XML is therefore the order in which they
                    // run.
                    XmlNode node = nodes[i];
                    switch (node.Name)
                    {
                        // These three steps only log. `stepExitCode` keeps the previous step's
                        // value, so the check after the switch statement sees that value again.
                        case "backup":
                            logger.Trace("node backup");
                            break;

                        case "uninstall5X":
                            logger.Trace("node uninstall5X");
                            break;

                        case "uninstall":
                            logger.Trace("node uninstall");
                            break;

                        // Before preparing, any pending delete-after-reboot entries for the
                        // executable's folder and the common folder are cancelled, so files about
                        // to be prepared are not removed at the next reboot. If that fails, the
                        // method returns -70 at once.
                        case "prepare":
                            //Remove the ToBeDeletedAfterReboot file.
                            IPath ioPath = ObjectProvider.GetInstance<IPath>();
                            List<string> toBeRemovedFolders = new List<string> 
                            {
                                ioPath.GetDirectoryName(theEikonDM.EikonExeLocation),
                                theEikonDM.CommonTRFolder
                            };
                            if (!ObjectProvider.GetInstance<ISystemTool>().CancelToBeDeletedAfterRebootFile(toBeRemovedFolders))
                            {
                                logger.Error("Failed to remove the ToBeDeletedAfterReboot file.");
                                return -70;
                            }

                            // The typed branch reads the workflow file again into
                            // `Data.Xml.InstallWorkflow` and runs the first `PrepareTask` through
                            // `PrepareTaskExecutor`. It passes the current install info,
                            // `pathRoot`, the workflow's StringId, package type and binary type,
                            // and whether the tool was launched from MSI.
                            if (NewEikonDmCode.Enable)
                            {
                                var prepareWorkflow = Data.Xml.InstallWorkflow.Get(path);
                                var prepareTask = prepareWorkflow.Tasks.FirstOrDefault(t => t is PrepareTask) as PrepareTask;
                                var productManager = ObjectProvider.GetInstance<IProductManager>();
                                var currentInstallInfo = productManager.GetInstallInfo();
                                var prepareTaskExecutor = new PrepareTaskExecutor(currentInstallInfo, pathRoot, prepareWorkflow.StringId, prepareWorkflow.PackageType, prepareWorkflow.PackageBinaryType, isEikonDMRunFromMSI)
                                {
                                    InstallWorkflow = prepareWorkflow,
                                    Task = prepareTask
                                };
                                stepExitCode = prepareTaskExecutor.Execute();
                                // -2 is turned into -953 when a product is already installed. The
                                // check after the switch statement treats -953 as a cancelled
                                // upgrade rather than a plain error.
                                if (stepExitCode == -2 && theEikonDM.IsInstalled)
                                {
                                    stepExitCode = -953;
                                }
                                // 501 records the package as installed. It is still non-zero, so
                                // the check after the switch statement logs it and stops the loop
                                // while no switch fragments are set, though without a UI error.
                                if (stepExitCode == 501)
                                {
                                    if (!string.IsNullOrWhiteSpace(packagename) && !string.IsNullOrWhiteSpace(packageversion))
                                    {
                                        theEikonDM.AddInstallPackage(packagename, packageversion);
                                    }
                                }
                                else if (stepExitCode != 0)
                                {
                                    // The cleanup depends on how far the switch got. If the switch
                                    // completed on a fresh install, the product is uninstalled
                                    // once, guarded by `IsRecovered`, which is set on both the
                                    // model and the product manager's install info first. If the
                                    // switch completed on an upgrade, `RecoverToPrevious` runs and
                                    // its result replaces the step code. If the switch did not
                                    // complete, the prepared target-version folders and the
                                    // runtime DLLs are removed.
                                    if (theEikonDM.SwitchCompleteFlag)
                                    {
                                        if (theEikonDM.FreshInstallFlag)
                                        {
                                            if (!theEikonDM.IsRecovered)
                                            {
                                                theEikonDM.IsRecovered = true;
                                                ObjectProvider.GetInstance<IProductManager>().GetInstallInfo().IsRecovered = true;
                                                new UninstallCommand().Execute(theEikonDM, theUIObject);
                                            }
                                        }
                                        else
                                        {
                                            stepExitCode = RecoverToPrevious();
                                        }
                                    }
                                    else
                                    {
                                        fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), theEikonDM.TargetVersionFolder));
                                        fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder));
                                        Remove2013RuntimeLib();
                                    }
                                    manager.InstallInfo.IsSwitch = false;
                                    manager.InstallInfo.IsSwitchLater = false;
                                    manager.InstallInfo.ReturnCode = stepExitCode;
                                    //EKNUPGEXEC - EIKON APPLICATION NOT UPDATED - PREPARATION OF THE UPGRADE FAILED
                                    manager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.PreprarationFailed;
                                }
                                // Leaves the switch statement, so the legacy prepare code below is
                                // skipped when the typed branch has run.
                                break;
                            }
                            string switchFragmentList = string.Empty;
                            logger.Trace("node prepare");
                            // backup shortcut information of Eikon 3.x
                            if (theEikonDM.IsEikon3xInstalled)
                            {
                                try
                                {
                                    string sourceLink = string.Empty;

                                    // The shortcut source is the Registration\Shortcut folder
                                    // under the 3.x setup cache folder.
                                    sourceLink = fileUtilities.Combine(theEikonDM.PreEikon4Config.SetupCacheFolder, "Registration\\Shortcut");

                                    theEikonDM.BackupUserManualShortcut(theEikonDM.PreEikon4Config.InstallFolder,
                                                                                  sourceLink);
                                }
                                catch (Exception ex)
                                {
                                    logger.Trace("The action to backup shortcut information of Eikon 3.x has been failed. [{0}]", ex.Message);
                                }
                            }

                            // backup users' preferences for transformable solutions and read preferences.xml files (not the transformed xml!)
                            if (theEikonDM.IsFistTimePrepare)
                            {
                                // Transforms are backed up only on the first prepare. Clearing the
                                // flag on `theEikonDM` makes any later prepare step skip this.
                                BackupTransformsFromWindowsCacheToCurrentSetup();
                                theEikonDM.IsFistTimePrepare = false;
                            }

                            //packageType: product, addon
                            switch (packageType)
                            {
                                // When 3.x is installed, its configuration is saved first, and a
                                // failure there only logs a warning. Then 3.x is uninstalled and
                                // the result of that becomes `stepExitCode`. When 3.x is not
                                // installed, `stepExitCode` still holds the previous step's value,
                                // so `Prepare` runs only if that value was 0.
                                case PRODUCT_PACKAGETYPE_STR:
                                    if (theEikonDM.IsEikon3xInstalled)
                                    {
                                        logger.Trace("Save configuration file for rollback.");
                                        int saveconfigerror = 0;
                                        saveconfigerror = Save3xConfig();
                                        if (saveconfigerror != 0)
                                        {
                                            logger.Warning("Cannot save current configuration of product before upgrade.");
                                        }

                                        stepExitCode = Uninstall3xProduct(theUIObject);
                                    }

                                    if (stepExitCode == 0)
                                    {
                                        // `Prepare` receives this prepare node, the `eikFileName`
                                        // field, and a fragment list passed by reference.
                                        stepExitCode = Prepare(node, eikFileName, ref switchFragmentList);
                                        // This uses the same mapping as the typed branch: -2 with
                                        // the product installed becomes -953.
                                        if (stepExitCode == -2 && theEikonDM.IsInstalled)
                                            stepExitCode = -953;
                                    }
                                    break;
                                case ADDON_PACKAGETYPE_STR:
                                    // An addon is prepared against the target version chosen
                                    // earlier. That is the version from `FindTargetVersion`, or
                                    // the rollback version if one was given.
                                    stepExitCode = PrepareAddon(targetVersion, eikFileName);
                                    break;
                                // Any other package type leaves `stepExitCode` unchanged.
                                default:
                                    break;
                            }
                            
                            // Both codes record the package as installed. They remain non-zero, so
                            // the check after the switch statement still logs an error and stops
                            // the loop while no fragments are set, but skips the UI error.
                            if (stepExitCode == 501 || stepExitCode == -506) // could not install, because the new version is already installed 
                            {
                                // list a single package installed
                                if (!string.IsNullOrWhiteSpace(packagename) && !string.IsNullOrWhiteSpace(packageversion))
                                {
                                    theEikonDM.AddInstallPackage(packagename, packageversion);
                                }
                            }
                            else if ( stepExitCode != 0)
                            {
                                // This follows the same three-way cleanup as the typed branch.
                                // When the switch did not complete, the pending installation is
                                // also removed before the prepared folders and runtime DLLs are
                                // deleted.
                                if (theEikonDM.SwitchCompleteFlag)
                                {
                                    if (theEikonDM.FreshInstallFlag)
                                    {
                                        if (!theEikonDM.IsRecovered)
                                        {
                                            theEikonDM.IsRecovered = true;
                                            ObjectProvider.GetInstance<IProductManager>().GetInstallInfo().IsRecovered = true;
                                            new UninstallCommand().Execute(theEikonDM, theUIObject);
                                        }
                                    }
                                    else
                                    {
                                        stepExitCode = RecoverToPrevious();
                                    }
                                }
                                else
                                {
                                    theEikonDM.RemovePendingInstallation();
                                    fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), theEikonDM.TargetVersionFolder));
                                    fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder));
                                    Remove2013RuntimeLib();
                                }
                                manager.InstallInfo.IsSwitch = false;
                                manager.InstallInfo.IsSwitchLater = false;
                                manager.InstallInfo.ReturnCode = stepExitCode;
                                //EKNUPGEXEC - EIKON APPLICATION NOT UPDATED - PREPARATION OF THE UPGRADE FAILED
                                manager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.PreprarationFailed;

                                // "Error (File Copy Failed)" is written under EKNUPGPRST only when
                                // no status is stored there yet, so a status set earlier is kept.
                                ICollectOpsConsoleDataInstallInfo collectOpsConsoleDataInstallInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                                if (string.IsNullOrEmpty(collectOpsConsoleDataInstallInfo.GetStepStatus("EKNUPGPRST"))) //save error info
                                    collectOpsConsoleDataInstallInfo.SetStepStatus("EKNUPGPRST", "Error (File Copy Failed)");
                            }
                            // The watchdog file in the install folder is deleted after every
                            // legacy prepare, whatever its result.
                            fileUtilities.RemoveFile(fileUtilities.Combine(theEikonDM.InstallFolder, theEikonDM.watchDogFileName));
                            break;

                        case "run":
                            logger.Trace("node run");
                            // `Runner` executes the node's command, using the workflow file's
                            // folder as its source.
                            Runner runner = new Runner(theEikonDM, theUIObject, node, source);
                            stepExitCode = runner.Run();
                            // These codes mean the version is already installed. They are logged
                            // as a warning and reset to 0, so the loop goes on to the next step.
                            if (stepExitCode == 500 || stepExitCode == 501 || stepExitCode == -506)
                            {
                                logger.Warning(EikonDM.Instance.GetMessage1("Product_IsAlreadyInstall_MSG", targetVersion));
                                stepExitCode = 0;
                            }
                            break;

                        case "switch":
                            if (NewEikonDmCode.Enable)
                            {
                                // The typed switch branch re-reads the workflow and takes the
                                // component list from its first `SwitchTask`. It does this before
                                // anything can fail, so the check after the switch statement
                                // treats later failures as happening mid-switch.
                                var workflow = Data.Xml.InstallWorkflow.Get(path);
                                var switchTask = workflow.Tasks.FirstOrDefault(t => t is SwitchTask) as SwitchTask;
                                switchingFragments = switchTask.ComponentList;
                                var productManager = ObjectProvider.GetInstance<IProductManager>();
                                var eikonRootXMLSerializer = ObjectProvider.GetInstance<Data.Xml.IXmlSerializer>();
                                ObjectProvider.GetInstance<IPath>();
                                ObjectProvider.GetInstance<IFile>();

                                // Rollback is decided from the workflow's RollbackVersion here,
                                // and this local hides the field inside this block.
                                var isRollback = !string.IsNullOrEmpty(workflow.RollbackVersion);
                                var backupProduct = productManager.GetBackupProduct();
                                var currentProduct = productManager.GetCurrentProduct();
                                var pendingProduct = productManager.GetPendingProduct();
                                var installInfo = productManager.GetInstallInfo();
                                var insallRootFolder = installInfo.InstallingPaths.InstallRootFolder;
                                var cacheFolder = installInfo.InstallingPaths.CacheFolder;
                                var logsFolder = installInfo.InstallingPaths.LogsFolder;
                                var installName = installInfo.InstallingPaths.InstallName;
                                // The product to switch to is chosen as follows: the backup
                                // product on rollback; otherwise the pending product; otherwise a
                                // new product built from the package version and the install
                                // info's installing paths.
                                var newProduct = isRollback ? backupProduct : (pendingProduct ?? productManager.CreateProduct(workflow.PackageVersion, installName, insallRootFolder, cacheFolder, logsFolder));
                                // If no target product can be found, -2 is returned. Here
                                // `IsSwitch` is set to true, unlike the other exits.
                                if (newProduct == null)
                                {
                                    manager.InstallInfo.IsSwitch = true;
                                    manager.InstallInfo.IsSwitchLater = false;
                                    manager.InstallInfo.ReturnCode = -2;
                                    //EKNUPGEXEC - EIKON APPLICATION NOT UPDATED - CANNOT SWITCH. NOT ENOUGH INFORMATION TO PERFORM THE UPDATE
                                    manager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.CannotFindTargetProduct;
                                    return -2;
                                }
                                // The new product is prepared against the current one before the
                                // executor runs.
                                productManager.PrepareProduct(newProduct, currentProduct, isRollback);

                                var switchTaskExecutor = new SwitchTaskExecutor(installInfo, newProduct, currentProduct, backupProduct) { InstallWorkflow = workflow, Task = switchTask };
                                stepExitCode = switchTaskExecutor.Execute();
                                // On success, the update history is recorded for the new, current
                                // and backup products and the product list is updated, before the
                                // switch case ends.
                                if (stepExitCode == 0)
                                {
                                    productManager.UpdateHistory(newProduct, currentProduct, backupProduct);
                                    productManager.UpdateProducts();
                                    break;
                                }
                                else
                                {
                                    // On failure, a current product is restored in three steps.
                                    // The update lists are cleared. Then the current product is
                                    // prepared as the new one with rollback set. Then a second
                                    // executor runs with the roles swapped, so the old new product
                                    // serves as both current and backup.
                                    if (currentProduct != null)
                                    {
                                        // 1. remove update info
                                        currentProduct.UpdateHistoryXml.Updates = null;
                                        newProduct.UpdateHistoryXml.Updates = null;
                                        // 2. swap setup folders
                                        productManager.PrepareProduct(currentProduct, newProduct, true);
                                        // 3. redo fragments
                                        switchTaskExecutor = new SwitchTaskExecutor(installInfo, currentProduct, newProduct, newProduct) { InstallWorkflow = workflow, Task = switchTask };
                                        stepExitCode = switchTaskExecutor.Execute();
                                        if (stepExitCode != 0)
                                        {
                                            // A failed restore is only logged. `stepExitCode` is
                                            // forced to -953 afterwards in any case.
                                            Logger.Instance.Error("Failed to rollback.");
                                        }

                                        if (backupProduct != null)
                                        {
                                            // The backup version is appended to the
                                            // comma-separated InstalledVersions list before the
                                            // root XML is saved. For example, "4.1,4.2" with
                                            // backup "4.0" becomes "4.1,4.2,4.0".
                                            installInfo.EikonRootXml.InstalledVersions += "," + backupProduct.Info.Version;
                                        }
                                        eikonRootXMLSerializer.Save(installInfo.Current.Paths.EikonRootXmlFile, installInfo.EikonRootXml);

                                        // -953 makes the check after the switch statement log a
                                        // cancelled upgrade. When there is no current product, the
                                        // executor's own failure code is kept instead.
                                        stepExitCode = -953;
                                    }
                                    break;
                                }
                            }

                            logger.Trace("node switch");
                            // The legacy branch reads ComponentList from the first
                            // `install/switch` element in the document and passes it to `Switch`.
                            switchingFragments = xmlUtilities.GetNodeAttribute(doc.DocumentElement.SelectSingleNode("//install/switch"), "ComponentList", "");
                            stepExitCode = Switch(switchingFragments);

                            // These variables are used to add an entry into the registry
                            string packageInstallVersion = string.Empty;
                            string packageInstallName = string.Empty;
                            if (node != null)
                            {
                                //the PackageVersion and PackageName are attributes of the install node, the parent of the command node
                                XmlNode installnode = node.ParentNode;
                                // The name and version recorded for the registry entry come from
                                // the parent `install` element, not from the switch node.
                                packageInstallVersion = xmlUtilities.GetNodeAttribute(installnode, "PackageVersion", string.Empty);
                                packageInstallName = xmlUtilities.GetNodeAttribute(installnode, "PackageName", string.Empty);
                            }

                            if (stepExitCode == -401) // switch to new version at next start, this version is already updated
                            {
                                logger.Warning("Switch to new version in the next start.");
                                // Setting `toSwitchLater` changes the method's final result:
                                // Install then returns the outcome of
                                // `CreateOverrideEikonExe(false)` instead of `stepExitCode`.
                                toSwitchLater = true;
                                // theUIObject is null-checked here, like the other UI calls.
                                if (theUIObject != null)
                                    theUIObject.SetData("SWITCHLATER", "");
                                if (!string.IsNullOrWhiteSpace(packageInstallName) && !string.IsNullOrWhiteSpace(packageInstallVersion))
                                {
                                    // The package is recorded with false, and the code is reset to
                                    // 0 so the loop continues.
                                    theEikonDM.AddInstallPackage(packageInstallName, packageInstallVersion, false);
                                }
                                stepExitCode = 0;
                            }
                            else if (stepExitCode == -402) // switch to new version at next start, because apps are running 
                            {
                                logger.Warning("Switch to new version in the next start.");
                                toSwitchLater = true;
                                if (!string.IsNullOrWhiteSpace(packageInstallName) && !string.IsNullOrWhiteSpace(packageInstallVersion))
                                {
                                    theEikonDM.AddInstallPackage(packageInstallName, packageInstallVersion, false);
                                }
                                stepExitCode = 0;
                            }
                            else if (stepExitCode == 0)
                            {
                                if (!string.IsNullOrWhiteSpace(packageInstallName) && !string.IsNullOrWhiteSpace(packageInstallVersion))
                                {
                                    // A switch that completed records the package with true.
                                    theEikonDM.AddInstallPackage(packageInstallName, packageInstallVersion, true);
                                }
                            }
                            else if (stepExitCode == -501) // could not install, because the new version is already installed 
                            {
                                // The pending updates file is deleted only if either pending file
                                // exists. The prepared node in the root XML is removed in every
                                // case.
                                if (fileUtilities.FileExists(theEikonDM.PendingInstallWorkflowPath) ||
                                    fileUtilities.FileExists(theEikonDM.PendingUpdatesPath))
                                {
                                    theEikonDM.DeletePendingUpdatesFile();
                                }
                                RemovePreparedNodeInEikonRootXml();

                                // The prepared target-version folders are deleted, unless this is
                                // a rollback. `stepExitCode` stays -501, so the loop stops while
                                // no fragments are set.
                                if (!isRollback)
                                {
                                    fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), theEikonDM.TargetVersionFolder));
                                    fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder));
                                }
                            }
                            else if (!theEikonDM.IsRecovered && theEikonDM.parameters.GetValue("_calledByMSI") != "1")
                            {
                                if (theEikonDM.IsEikon3xInstalled || theEikonDM.IsInstalled)
                                {
                                    //removed the unnecessary prepared node
                                    if (theEikonDM.IsPendingInstallation())
                                    {
                                        // While an installation is pending, the
                                        // /Product/PreparedVersion node is removed from the root
                                        // XML. This happens only if the file loads with result 0
                                        // and the node exists.
                                        XmlDocument doc2 = new XmlDocument();
                                        int ret = xmlUtilities.loadDocumentFromUrl(ref doc2, theEikonDM.EikonRootXMLPath);
                                        if (ret == 0)
                                        {
                                            XmlNode preparedVersionNode = doc2.DocumentElement.SelectSingleNode("/Product/PreparedVersion");
                                            if (preparedVersionNode != null)
                                            {
                                                preparedVersionNode.ParentNode.RemoveChild(preparedVersionNode);
                                                xmlUtilities.saveDocument(doc2, theEikonDM.EikonRootXMLPath, true);
                                            }
                                        }
                                    }

                                    // The recovery result replaces the switch code. A result of
                                    // -952 also removes the pending installation when either
                                    // pending file exists, and the check after the switch
                                    // statement then treats -952 as a cancelled upgrade.
                                    stepExitCode = RecoverToPrevious();
                                    //remove pending product when prerequisites aren't satisfied
                                    if (stepExitCode == -952)
                                    {
                                        if (fileUtilities.FileExists(theEikonDM.PendingInstallWorkflowPath) ||
                                            fileUtilities.FileExists(theEikonDM.PendingUpdatesPath))
                                        {
                                            theEikonDM.RemovePendingInstallation();
                                        }
                                    }
                                }
                            }
                            // The code is stored after mapping, so a deferred switch (-401 or
                            // -402) is recorded as 0.
                            manager.InstallInfo.ReturnCode = stepExitCode;
                            break;

                        case "delete":
                            logger.Trace("node delete");
                            // A missing filename attribute or a file that does not exist is
                            // skipped, and the step always reports 0.
                            string filename = xmlUtilities.GetNodeAttribute(node, "filename", "");
                            if (!string.IsNullOrWhiteSpace(filename) && fileUtilities.FileExists(filename))
                            {
                                fileUtilities.RemoveFile(filename);
                            }
                            stepExitCode = 0;
                            break;

                        case "check":
                            logger.Trace("node check: this nodes defines the location of the prerequisites check file, as required by the HTTP mode and the shared drive mode.");
                            // This step only logs and always reports 0.
                            stepExitCode = 0;
                            break;

                        case "startProduct":
                            logger.Trace("node startProduct");
                            // Starts the product and leaves `stepExitCode` unchanged.
                            theEikonDM.StartProduct();
                            break;

                        default:
                            // Unknown node names are reported and skipped. `stepExitCode` keeps
                            // the previous step's value.
                            if (theUIObject != null)
                                theUIObject.Information(EikonDM.Instance.GetMessage1("UnknownOperation_MSG", node.Name));
                            logger.Information("Unknown command : " + node.Name);
                            break;
                    }

                    // For -953 and -952 the loop stops only while no switch fragments are set.
                    // Once a switch has set them, the remaining nodes still run, and the code is
                    // returned unless a later step replaces it.
                    if (stepExitCode == -953 || stepExitCode == -952) // not allowed : full will be applied later
                    {
                        logger.Warning("Installation failed in action [" + nodes[i].Name + "]. The new version could not be installed: the upgrade has been cancelled.");
                        // and if we are switching now, wait that the switching is completed before exiting MSI
                        if (switchingFragments == "")
                            break;
                        else
                            continue;
                    }
                    else if (stepExitCode != 0)
                    {
                        // Any other non-zero code logs an error and shows it in the UI, except for
                        // 501 and -506. The loop stops only while no switch fragments are set.
                        if (theUIObject != null && stepExitCode != 501 && stepExitCode != -506) theUIObject.Error("Error in action: " + nodes[i].Name);
                        logger.Error("Error in action: " + nodes[i].Name);
                        if (switchingFragments == "") break;
                    }
                }
                // A deferred switch returns the override-executable result and ignores
                // `stepExitCode`.
                if (toSwitchLater) return theEikonDM.CreateOverrideEikonExe(false);
                else return stepExitCode;
            }
        }

        /// <summary>
        /// Remove msvcp120.dll and msvcr120.dll.
        /// </summary>
        private void Remove2013RuntimeLib()
        {
            // When `CompareVersion` reports the current version at or above 4.0.30000, nothing is
            // deleted. For example, a current version of 4.0.20000 continues and deletes both
            // DLLs.
            if (systemUtilities.CompareVersion(theEikonDM.CurrentVersion, "4.0.30000") >=0)
            {
                return;
            }

            var path = ObjectProvider.GetInstance<IPath>();
            var file = ObjectProvider.GetInstance<IFile>();
            // Both DLLs are looked for in the folder of the Eikon executable, and they are deleted
            // through the `IFile` abstraction.
            var eikonFolder = path.GetDirectoryName(theEikonDM.EikonExeLocation);
            var msvcp120File = path.Combine(eikonFolder, "msvcp120.dll");
            var msvcr120File = path.Combine(eikonFolder, "msvcr120.dll");
            file.Delete(msvcp120File);
            file.Delete(msvcr120File);
        }
    }
}
