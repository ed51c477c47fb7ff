/*
 * Runs the switch step of an install or update workflow, moving the installation from the current
 * version folder to the target version folder. The one method follows a fixed order: check for
 * blocking processes and a running msiexec, copy the target version's root files into the parent
 * of the install folder, reconcile MSI use, install each requested component package, then
 * uninstall the old registry data and apply the new. After that it updates the root XML files,
 * deletes obsolete version folders, clears the pending files and marks the switch complete. It
 * shares state with the rest of the partial class through fields such as subStep, listOfProcesses,
 * pendingWorkflowFile, isProductToInstall and versionToDelete. Most failure paths write the
 * outcome into the collected install info and return a ReturnCode value, while busy processes
 * defer the work through SwitchLater.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Installation
{
    /// <summary>
    /// All InstallWorkflow functions
    /// </summary>
    internal partial class InstallWorkflow
    {
        /// <summary>
        /// Executes the switch workflow.
        /// </summary>
        /// <param name="componentList">The component list.</param>
        /// <returns>
        /// The result of the switch
        /// </returns>
        private int Switch(string componentList = "")
        {
            // The log bloc is named from the runtime type and the current method, for example
            // "InstallWorkflow.Switch". It is disposed when the method returns by any path.
            using var bloc = new BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Reset so that CheckForProcess below fills the list from scratch. The list is then
            // both shown in the UI and stored as the blocking processes.
            this.listOfProcesses = String.Empty;
            var tDataManager = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
            var productManager = ObjectProvider.GetInstance<IProductManager>();
            // For a product package the package id is forced to the product component name. This
            // matters because the id becomes the default component list just below.
            if (this.packageType == PRODUCT_PACKAGETYPE_STR)
            {
                this.packageStringID = ComponentName_Product;
            }

            // An empty or whitespace argument means "switch only this package". For example, with
            // a product package and no argument, componentList becomes ComponentName_Product.
            if (string.IsNullOrWhiteSpace(componentList))
            {
                componentList = this.packageStringID;
            }

            // This is a substring test on the '|'-separated list, so any entry whose text contains
            // the product name sets the flag. The flag later drives the MSI reconciliation, add-on
            // handling and history updates.
            if (componentList.Contains(ComponentName_Product))
            {
                this.isProductToInstall = true;
            }

            var infoOpsConsoleDataManager = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
            // Each ops-console timer key is started, then stopped, then written out with
            // WriteStatResultToOpsConsole. The keys used here are passed through as given.
            infoOpsConsoleDataManager.StartCollectTimeForProcess("EKNCHKPROC");
            this.theUIObject.SetProgressText(this.theEikonDM.GetMessage("CHECKINGPROCESS_MSG"));
            // This is the file SwitchLater receives when the switch has to be deferred. It is
            // PendingUpdatesPath when exactly one pending element exists and
            // PendingInstallWorkflowPath otherwise; both files are deleted near the end once the
            // switch succeeds.
            this.pendingWorkflowFile = this.theEikonDM.IsOnePendingElement() ? this.theEikonDM.PendingUpdatesPath : this.theEikonDM.PendingInstallWorkflowPath;
            // Process checks run only on an existing installation that is not being recovered. A
            // fresh install or a recovery goes straight to the copy phase.
            if (!this.theEikonDM.FreshInstallFlag && !this.theEikonDM.IsRecovered)
            {
                // Dependent processes are force-killed only when the _killDependentProcesses
                // parameter is exactly "1".
                if (this.theEikonDM.parameters.GetValue("_killDependentProcesses") == "1")
                {
                    this.systemUtilities.ForceKillDependentProcesses();
                }

                this.systemUtilities.KillDacsProcess();
                // A nonzero CheckForProcess result, or a running flag already set earlier, defers
                // the switch. The flag is set so the running state persists, the install info
                // records a "switch later" with the blocking list, and SwitchLater's own return
                // code is returned.
                if (this.systemUtilities.CheckForProcess(true, false, ref this.listOfProcesses) != 0 || this.theEikonDM.EikonIsRunningFlag)
                {
                    this.theEikonDM.EikonIsRunningFlag = true;
                    this.theUIObject.SetData("PROCESS_RUNNING", this.listOfProcesses);
                    tDataManager.InstallInfo.IsSwitch = false;
                    tDataManager.InstallInfo.IsSwitchLater = true;
                    tDataManager.InstallInfo.BlockingProcesses = this.listOfProcesses;
                    tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.BlockingProcessOtherProcess;
                    return this.SwitchLater(this.pendingWorkflowFile, componentList);
                }

                // This is skipped when the run was started by MSI (_calledByMSI is "1"), when no
                // product manager is available, or when the target does not use MSI. Otherwise a
                // running msiexec defers the switch.
                if (this.theEikonDM.parameters.GetValue("_calledByMSI") != "1" && productManager != null && productManager.GetTargetUseMsi() && ObjectProvider.GetInstance<ISystemTool>().IsMsiexecRunning())
                {
                    this.theEikonDM.EikonIsRunningFlag = true;
                    // Unlike the branch above, the code returned here is always
                    // STAY_IN_PENDING_UNDER_UPDATESERVICE, whatever SwitchLater returns.
                    this.SwitchLater(this.pendingWorkflowFile, componentList);
                    tDataManager.InstallInfo.IsSwitch = false;
                    tDataManager.InstallInfo.IsSwitchLater = true;
                    tDataManager.InstallInfo.BlockingProcesses = "Msiexec.exe";
                    tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.BlockingProcessOtherProcess;
                    return (int)ReturnCode.STAY_IN_PENDING_UNDER_UPDATESERVICE;
                }
            }

            // Reaching this point means no blocking process stopped the switch, so the
            // upgrade-process step is reported as OK and the process-check timer is closed.
            infoOpsConsoleDataManager.StopCollectTimeForProcess("EKNUPGPRT");
            infoOpsConsoleDataManager.SetStepStatus("EKNUPGPRST", "OK");
            infoOpsConsoleDataManager.StopCollectTimeForProcess("EKNCHKPROC");
            infoOpsConsoleDataManager.WriteStatResultToOpsConsole("EKNCHKPROC");
            // Every subStep increment is followed by a progress update against totalSubSteps. A
            // new increment here needs the matching total to grow as well.
            this.subStep += 1;
            this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

            // 3. SWITCH, then INSTALL/UPDATE MSI + REG + CONFIG FILES
            var bForceTransfer = true;

            //If we have a switch mid pending, Install RegKeys is always True
            //because we don't execute the 1st part of the Switch (that set InstallRegkeysAndAddRemoveProgramFlag = false).
            //We let the system set InstallRegkeysAndAddRemoveProgramFlag from Parameters
            if (!this.theEikonDM.SwitchCompleteFlag || this.theEikonDM.IsRecovered)
            {
                // When the block runs, the product manager's setting decides whether registry keys
                // and the Add/Remove Programs entry are transferred. That value then gates the
                // registry uninstall and install, the DFO and INSL registration, and the privilege
                // check just below.
                bForceTransfer = ObjectProvider.GetInstance<IProductManager>().IsInstallRegkeysAndAddRemoveProgram();

                // A run stops with INSUFFICIENT_PRIVILEGE only when three things all hold: the
                // update service log-on lacks privilege, registry work is needed, and the
                // _runByService parameter resolves to "true". A lack of privilege alone does not
                // stop the switch.
                var bUacAdmin = ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();
                var runByService = ObjectProvider.GetInstance<IParameters>().GetValue("_runByService");
                if (!bUacAdmin)
                {
                    if (bForceTransfer && runByService.GetNotLocalizedBooleanValue("false", "true") == "true")
                    {
                        tDataManager.InstallInfo.IsSwitch = false;
                        tDataManager.InstallInfo.IsSwitchLater = false;
                        tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.UserIsNotAdmin;
                        infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Insufficient Privileges)");
                        _ = this.logger.Warning("The UpdateService has insufficient privileges to update registry keys.");
                        return (int)ReturnCode.INSUFFICIENT_PRIVILEGE;
                    }
                }

                // The variable holds the result of IsUpdateServiceRunning, so the service is
                // stopped only when that call reports it running. The stop result is discarded.
                var isUpdateServiceStopped = this.theEikonDM.IsUpdateServiceRunning();
                if (isUpdateServiceStopped)
                {
                    _ = this.theEikonDM.StopUpdateService();
                }

                infoOpsConsoleDataManager.StartCollectTimeForProcess("EKNCOPROOT");
                // Root files live in the parent of InstallFolder, not in the version folder
                // itself. All the root copies and deletions below target this parent.
                var parentFolder = this.fileUtilities.GetParentFolder(this.theEikonDM.InstallFolder);

                // The root-file exchange happens only when the product itself is part of the
                // component list. Add-on-only switches skip straight to timing the copy step.
                if (componentList.Contains(ComponentName_Product))
                {
                    /*** BEGIN : bat-6475 Manage .xml and .manifest files at each Switch during the pending process ***/
                    var tPath = ObjectProvider.GetInstance<IPath>();
                    var file = ObjectProvider.GetInstance<IFile>();
                    var sourceXmlPath = tPath.Combine(this.theEikonDM.TempPath, "Eikon.exe.xml");
                    var targetXmlPath = tPath.Combine(parentFolder, "Eikon.exe.xml");
                    var sourceManifestPath = tPath.Combine(this.theEikonDM.TempPath, "Eikon.exe.manifest");
                    var targetManifestPath = tPath.Combine(parentFolder, "Eikon.exe.manifest");
                    // The parent folder's .xml and .manifest files are loaded before anything is
                    // copied over them. Each load flag is true only when the file exists and
                    // loadDocumentFromUrl returns SUCCESSFUL.
                    var xmlDocumentParent = new XmlDocument();
                    var bXmlParentDocLoaded = false;
                    if (file.Exists(targetXmlPath))
                    {
                        bXmlParentDocLoaded = (int)ReturnCode.SUCCESSFUL == XmlUtilities.loadDocumentFromUrl(ref xmlDocumentParent, targetXmlPath);
                    }

                    var xmlDocumentParentManifest = new XmlDocument();
                    var bXmlParentManifestDocLoaded = false;
                    if (file.Exists(targetManifestPath))
                    {
                        bXmlParentManifestDocLoaded = (int)ReturnCode.SUCCESSFUL == XmlUtilities.loadDocumentFromUrl(ref xmlDocumentParentManifest, targetManifestPath);
                    }

                    if (!this.theEikonDM.FreshInstallFlag)
                    {
                        // The file list comes from the current version's Setup\Root.EXE folder and
                        // names the root files that were previously copied into the parent folder.
                        var source = tPath.Combine(this.theEikonDM.CommonTrd6Folder, this.theEikonDM.CurrentVersionFolder, @"Setup\Root.EXE");
                        var files = file.SearchFileByPattern(source, "*.*", false);

                        //There is no saving of user modifications considering the fact that since Configuration files are moved to the ProgramDataFolder no modifications should be made in the Installation folder
                        _ = file.Copy(targetXmlPath, sourceXmlPath, true);
                        _ = file.Copy(targetManifestPath, sourceManifestPath, true);
                        // If the current version's root files cannot all be removed from the
                        // parent folder, the removed ones are copied back from the version folder.
                        // The two saved files are restored from TempPath and the switch is
                        // deferred, leaving the parent folder as it was.
                        if (!this.RemoveFileList(files, parentFolder))
                        {
                            this.CopyFileList(files, source, parentFolder);
                            _ = file.Copy(sourceXmlPath, targetXmlPath, true);
                            _ = file.Copy(sourceManifestPath, targetManifestPath, true);
                            return this.SwitchLater(this.pendingWorkflowFile, componentList);
                        }
                    }

                    // This is for the switch mid pending
                    var source2 = tPath.Combine(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, this.theEikonDM.TargetVersionFolder), "Setup", "Root.EXE");
                    // A failed copy ends the switch with NOT_ENOUGHT_RIGHTS_TO_SWITCH and the
                    // FailedToCopyRootExeToInstallDir state. No deferral happens at this point.
                    if (!this.fileUtilities.CopyFolder(source2, parentFolder, true))
                    {
                        _ = this.logger.Error("Cannot switch the folder properly");
                        tDataManager.InstallInfo.IsSwitch = true;
                        tDataManager.InstallInfo.IsSwitchLater = false;
                        tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToCopyRootExeToInstallDir;
                        infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Root Files Copy Failed)");
                        return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    }


                    // The documents loaded before the copy are saved back over the freshly copied
                    // files. This keeps the parent folder's previous .xml and .manifest contents,
                    // and nothing is written when the load flags are false.
                    if (bXmlParentDocLoaded)
                    {
                        _ = XmlUtilities.saveDocument(xmlDocumentParent, targetXmlPath, true);
                    }

                    if (bXmlParentManifestDocLoaded)
                    {
                        _ = XmlUtilities.saveDocument(xmlDocumentParentManifest, targetManifestPath, true);
                    }

                    /*** END : bat-6475 Manage .xml and .manifest files at each Switch during the pending process ***/
                    this.subStep += 1;
                    this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);
                }

                infoOpsConsoleDataManager.StopCollectTimeForProcess("EKNCOPROOT");
                infoOpsConsoleDataManager.WriteStatResultToOpsConsole("EKNCOPROOT");
            }

            infoOpsConsoleDataManager.StartCollectTimeForProcess("EKNINSTMSI");
            // This is the fallback used only when there is no product manager. MSI counts as in
            // use unless the parameter's default value is exactly "0"; for example "0" gives
            // false, while "1" or an empty value gives true.
            var tmpUseMsi = ObjectProvider.GetInstance<IParameters>().GetVariableDefaultValue("_useMSI") != "0";
            var targetUsing = productManager != null ? productManager.GetTargetUseMsi() : tmpUseMsi;

            if (this.isProductToInstall)
            {
                // The MSI reconciliation applies only to an existing installation. Without a
                // product manager, or when the current value reads as Error, the switch fails with
                // NOT_ENOUGHT_RIGHTS_TO_SWITCH.
                if (!this.theEikonDM.FreshInstallFlag)
                {
                    bool currentMsi;
                    if (productManager != null)
                    {
                        var currentUseMsi = productManager.GetCurrentUseMsi();
                        if (currentUseMsi == CurrentUseMsiValue.Error)
                        {
                            _ = this.logger.Error("Cannot to get current UseMsi value.");
                            infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Others)");
                            return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        }

                        currentMsi = currentUseMsi == CurrentUseMsiValue.UseMsi;
                    }
                    else
                    {
                        infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Others)");
                        _ = this.logger.Error("Failed to get current UseMsi value.");
                        return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    }

                    // When moving from an MSI install to a non-MSI target, the current MSI product
                    // is uninstalled by ProductCode before the new packages go in. Its log file
                    // name is placed in the expanded _logFilePath folder.
                    if (!targetUsing && currentMsi)
                    {
                        var logMsiFilename = this.msiUtilities.GetDefaultMsiLogFilename("Eikon", MSIUtilities.MSIAction.Uninstall);
                        var tmpParameters = ObjectProvider.GetInstance<IParameters>();
                        var tmpLogFilePath = tmpParameters.GetValue("_logFilePath");
                        tmpLogFilePath = tmpParameters.ExpandValue(tmpLogFilePath);
                        logMsiFilename = this.fileUtilities.Combine(tmpLogFilePath, logMsiFilename);
                        if (!MSIUtilities.msiUninstallProduct(this.theEikonDM.ProductCode, logMsiFilename, "CALLEDBYDM=1"))
                        {
                            _ = this.logger.Error("Uninstall msi for this product failed [{0}]", this.theEikonDM.ProductCode);
                            infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (MSI Failed)");
                            return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        }
                    }

                    // When moving from non-MSI to an MSI target, the control-panel entry and the
                    // product shortcuts are removed before the MSI install loop below runs. Either
                    // failure stops the switch.
                    if (targetUsing && !currentMsi)
                    {
                        var controlPanelManager = ObjectProvider.GetInstance<IControlPanelManager>();
                        var shortcutManager = ObjectProvider.GetInstance<IShortcutManager>();
                        if (!controlPanelManager.Uninstall("DESKTOP"))
                        {
                            infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Control Panel Failed)");
                            return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        }

                        if (!shortcutManager.UninstallShortcuts(ComponentName_Product))
                        {
                            infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Shortcuts Failed)");
                            return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        }
                    }
                }

                // Add-ons are handled only when the product is being installed. Any nonzero result
                // is reported as FailedToRemoveAddOns.
                var tmpRC = this.ManageAddon(componentList);
                if (tmpRC != 0)
                {
                    tDataManager.InstallInfo.IsSwitch = true;
                    tDataManager.InstallInfo.IsSwitchLater = false;
                    tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns;
                    infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Remove Add-ons Failed)");
                    return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                }
            }

            // INSTALL MSI
            var installedMsi = componentList.Split('|');
            var componentToAdd = installedMsi.Distinct();

            this.theUIObject.SetProgressText(this.theEikonDM.GetMessage("INSTALLING_PRODUCT_DECLARATION_MSG"));

            foreach (var msi in componentToAdd)
            {
                /*
                 *  Switch could be following by the Switch. Let's say that I would like to install the Product and MSIGW but because of a problem regarding files permission, the switch will not be completed.
                 *  In such case the UpdateService will fire again the Switch so, the file permission problem will be fixed by an admin rights to install the Product and the MSIGW.
                 *
                 *  However, the file IDMUpdateTemp\UpdateHistory.XML will contain this information that both MSI has been successfully installed.
                 *  This could impact this design of the Switch since the installation of the MSI will stop as soon a MSI is already recorded in the UpdateHistory.XML file.
                 */
                if (this.InstallMSI(msi) != 0)
                {
                    // The first failing package stops the loop. Packages installed before it have
                    // already been recorded by UpdateHistory, and the ones after it are not
                    // attempted.
                    this.theUIObject.Error(this.theEikonDM.GetMessage1("FAILEDTOINSTALLUPDATESERVICE_MSG", this.packagename));
                    _ = this.logger.Warning("Failed to install MSI : " + msi);
                    tDataManager.InstallInfo.IsSwitch = true;
                    tDataManager.InstallInfo.IsSwitchLater = false;
                    tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToInstallMsi;
                    return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                }

                this.UpdateHistory(msi);
            }

            infoOpsConsoleDataManager.StopCollectTimeForProcess("EKNINSTMSI");
            infoOpsConsoleDataManager.WriteStatResultToOpsConsole("EKNINSTMSI");
            infoOpsConsoleDataManager.StartCollectTimeForProcess("EKNINSTREG");

            // APPLY REGISTRATION
            if (!this.theEikonDM.SwitchCompleteFlag || this.theEikonDM.IsRecovered)
            {
                this.subStep += 1;
                this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

                if (this.isProductToInstall)
                {
                    tDataManager.InstallInfo.IsProductToInstall = true;
                }

                var tFolderName = string.Empty;
                // The current version's folder name is needed to find its old Registration data. A
                // miss is only logged and leaves tFolderName empty.
                if (!this.theEikonDM.GetInstalledFolderFromVersion(this.theEikonDM.CurrentVersion, ref tFolderName))
                {
                    _ = this.logger.Information("There is no folder name for this version: " + this.theEikonDM.CurrentVersion);
                }

                // Start by uninstalling the current version registry
                if (bForceTransfer)
                {
                    if (!this.theEikonDM.FreshInstallFlag)
                    {
                        var path = this.fileUtilities.Combine(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, tFolderName), @"Setup\Registration");
                        var registryManager = new RegistryManager(this.theEikonDM, path, true);
                        _ = registryManager.UninstallRegistry();
                        // Add-on registry paths are built from the add-on key plus its stored
                        // value. For example, DFO with value "2" resolves to
                        // Setup\DFO2\Registration under the current version folder.
                        if (this.theEikonDM.CurrentAddonDatabase.ContainsKey("DFO"))
                        {
                            var tPackageName = "DFO" + this.theEikonDM.CurrentAddonDatabase["DFO"];
                            path = this.fileUtilities.Combine(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, tFolderName), @"Setup\" + tPackageName + @"\Registration");
                            registryManager.SetRegFilePath(path);
                            _ = registryManager.UninstallDFORegistry();
                        }

                        if (this.theEikonDM.CurrentAddonDatabase.ContainsKey("INSL"))
                        {
                            var tPackageName = "INSL" + this.theEikonDM.CurrentAddonDatabase["INSL"];
                            path = this.fileUtilities.Combine(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, tFolderName), @"Setup\" + tPackageName + @"\Registration");
                            registryManager.SetRegFilePath(path);
                            _ = registryManager.UninstallInsertLinkRegistry();
                        }
                    }

                    this.subStep += 1;
                    this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

                    // Apply new registration
                    this.theUIObject.SetProgressText(this.theEikonDM.GetMessage("APPLYINGREGISTRATION_MSG"));
                    var regFilePath = this.fileUtilities.Combine(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, this.theEikonDM.TargetVersionFolder), @"Setup\Registration");
                    var registryManager2 = new RegistryManager(this.theEikonDM, regFilePath, true);
                    registryManager2.SetRegFilePath(regFilePath);
                    // PARTIAL_SUCCESSFUL counts as success here. Any other code fails the switch
                    // with the FailedToInstallRegistryKey state.
                    var ret = registryManager2.InstallRegistry();

                    if (ret != (int)ReturnCode.SUCCESSFUL && ret != (int)ReturnCode.PARTIAL_SUCCESSFUL)
                    {
                        _ = this.logger.Error("Cannot install registry keys properly");
                        // When RegUtilities flagged a volatile key, an extra warning is shown one
                        // progress level deeper and the level is then restored.
                        if (RegUtilities.foundVolatileKey)
                        {
                            this.theUIObject.IncreaseProgressLevel();
                            this.theUIObject.Warning(this.theEikonDM.GetMessage("FOUND_VOLATILE_KEY_MSG"));
                            this.theUIObject.DecreaseProgressLevel();
                        }

                        tDataManager.InstallInfo.IsSwitch = true;
                        tDataManager.InstallInfo.IsSwitchLater = false;
                        tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey;
                        infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Registration Failed)");
                        return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    }
                }

                this.subStep += 1;
                this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

                // Configuration files are copied into the new folder except during a rollback. The
                // copy result is ignored.
                if (!this.isRollback)
                {
                    this.theUIObject.SetProgressText(this.theEikonDM.GetMessage("APPLYING_CONFIGURATION_FILES_MSG"));
                    _ = this.CopyConfigFilesToNewFolder();
                }
            }

            // DFO registration runs when DFO is requested now or is already installed. The first
            // list entry containing "DFO" wins, for example "P|DFO3" gives DFO3; otherwise the
            // name is rebuilt from the add-on database.
            if (componentList.Contains("DFO") || this.theEikonDM.CurrentAddonDatabase.ContainsKey("DFO"))
            {
                if (bForceTransfer)
                {
                    var dfoPackageName = string.Empty;
                    if (componentList.Contains("DFO"))
                    {
                        var installedComponent = componentList.Split('|');
                        for (var i = 0; i < installedComponent.Length; i++)
                        {
                            if (installedComponent[i].Contains("DFO"))
                            {
                                dfoPackageName = installedComponent[i];
                                break;
                            }
                        }
                    }
                    else if (this.theEikonDM.CurrentAddonDatabase.ContainsKey("DFO"))
                    {
                        dfoPackageName = "DFO" + this.theEikonDM.CurrentAddonDatabase["DFO"];
                    }

                    if (!string.IsNullOrWhiteSpace(dfoPackageName))
                    {
                        var tPath = this.fileUtilities.Combine(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, this.theEikonDM.TargetVersionFolder), @"Setup\" + dfoPackageName + @"\Registration");
                        // A missing Registration folder for the package is skipped silently, so a
                        // package without registry data does not fail the switch.
                        if (this.fileUtilities.FolderExists(tPath))
                        {
                            var registryManager = new RegistryManager(this.theEikonDM, tPath, true);

                            var regInstallRC = registryManager.InstallDFORegistry();
                            if (regInstallRC != (int)ReturnCode.SUCCESSFUL && regInstallRC != (int)ReturnCode.PARTIAL_SUCCESSFUL)
                            {
                                _ = this.logger.Error("Cannot install registry keys for DFO properly");
                                if (RegUtilities.foundVolatileKey)
                                {
                                    this.theUIObject.IncreaseProgressLevel();
                                    this.theUIObject.Warning(this.theEikonDM.GetMessage("FOUND_VOLATILE_KEY_MSG"));
                                    this.theUIObject.DecreaseProgressLevel();
                                }

                                tDataManager.InstallInfo.IsSwitch = true;
                                tDataManager.InstallInfo.IsSwitchLater = false;
                                tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                                tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey;
                                infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Registration Failed)");
                                return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                            }
                        }
                    }
                }
            }

            // This mirrors the DFO handling for INSL: the name comes from the first matching list
            // entry, otherwise from the installed add-on database. Registration is skipped when
            // the folder is absent.
            if (componentList.Contains("INSL") || this.theEikonDM.CurrentAddonDatabase.ContainsKey("INSL"))
            {
                if (bForceTransfer)
                {
                    var inslPackageName = string.Empty;
                    if (componentList.Contains("INSL"))
                    {
                        var installedComponent = componentList.Split('|');
                        for (var i = 0; i < installedComponent.Length; i++)
                        {
                            if (installedComponent[i].Contains("INSL"))
                            {
                                inslPackageName = installedComponent[i];
                                break;
                            }
                        }
                    }
                    else if (this.theEikonDM.CurrentAddonDatabase.ContainsKey("INSL"))
                    {
                        inslPackageName = "INSL" + this.theEikonDM.CurrentAddonDatabase["INSL"];
                    }

                    if (!string.IsNullOrWhiteSpace(inslPackageName))
                    {
                        var tPath = this.fileUtilities.Combine(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, this.theEikonDM.TargetVersionFolder), @"Setup\" + inslPackageName + @"\Registration");
                        if (this.fileUtilities.FolderExists(tPath))
                        {
                            var registryManager = new RegistryManager(this.theEikonDM, tPath, true);
                            var regInstallRC = registryManager.InstallInsertlinkRegistry();
                            if (regInstallRC != (int)ReturnCode.SUCCESSFUL && regInstallRC != (int)ReturnCode.PARTIAL_SUCCESSFUL)
                            {
                                _ = this.logger.Error("Cannot install registry keys for Insertlink properly");
                                if (RegUtilities.foundVolatileKey)
                                {
                                    this.theUIObject.IncreaseProgressLevel();
                                    this.theUIObject.Warning(this.theEikonDM.GetMessage("FOUND_VOLATILE_KEY_MSG"));
                                    this.theUIObject.DecreaseProgressLevel();
                                }

                                tDataManager.InstallInfo.IsSwitch = true;
                                tDataManager.InstallInfo.IsSwitchLater = false;
                                tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                                tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey;
                                infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (Registration Failed)");
                                return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                            }
                        }
                    }
                }
            }

            infoOpsConsoleDataManager.StopCollectTimeForProcess("EKNINSTREG");
            infoOpsConsoleDataManager.WriteStatResultToOpsConsole("EKNINSTREG");

            if (!this.theEikonDM.SwitchCompleteFlag || this.theEikonDM.IsRecovered)
            {
                // KCUT58-194: Update "Add / Remove Programs" when update Eikon-Only components
                if (!this.isProductToInstall && !targetUsing && ObjectProvider.GetInstance<IProductManager>().IsInstallRegkeysAndAddRemoveProgram())
                {
                    var redirectShortcutList = new List<string> { ComponentName_Product };
                    // The list is built as key plus value. For example, with installed {DFO:"2",
                    // INSL:"1"} and componentList "DFO2", the result is [product name, "INSL1"].
                    redirectShortcutList.AddRange(this.theEikonDM.CurrentAddonDatabase.Where(currentAddon => !componentList.Contains(currentAddon.Key)).Select(currentAddon => currentAddon.Key + currentAddon.Value));

                    var shortcutManager = ObjectProvider.GetInstance<IShortcutManager>();
                    // ManageShortcuts is evaluated lazily by the Where clause, so the loop stops
                    // at the first failing component and returns. Later components are not
                    // processed, and the install info is not updated on this path.
                    foreach (var componentName in redirectShortcutList.Where(componentName => !shortcutManager.ManageShortcuts(componentName)))
                    {
                        _ = Logger.Instance.Warning("Failed to set the shortcuts : " + componentName);
                        return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    }
                }

                // MANAGE EIKONROOT.XML
                if (this.theEikonDM.SwitchCompleteFlag && this.theEikonDM.IsRecovered)
                {
                    // ManageEikonRootXml fills versionToDelete through the ref parameter. That map
                    // drives the folder deletion further down.
                    if (!this.ManageEikonRootXml(ref this.versionToDelete))
                    {
                        _ = this.logger.Error("Failed to update EikonRoot.xml");
                        tDataManager.InstallInfo.IsSwitch = true;
                        tDataManager.InstallInfo.IsSwitchLater = false;
                        tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml;
                        infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (EikonRoot File Failed)");
                        return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    }
                }
                else
                {
                    if (!this.theEikonDM.IsRecovered && !this.ManageEikonRootXml(ref this.versionToDelete))
                    {
                        _ = this.logger.Error("Failed to update EikonRoot.xml");
                        tDataManager.InstallInfo.IsSwitch = true;
                        tDataManager.InstallInfo.IsSwitchLater = false;
                        tDataManager.InstallInfo.ReturnCode = (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                        tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml;
                        infoOpsConsoleDataManager.SetStepStatus("EKNUPGSWST", "Error (EikonRoot File Failed)");
                        return (int)ReturnCode.NOT_ENOUGHT_RIGHTS_TO_SWITCH;
                    }
                }

                this.subStep += 1;
                this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

                // MANAGE EIKONROOTXMLLOCATION
                if (!this.isRollback && !this.ManageEikonRootXmlLocation())
                {
                    _ = this.logger.Error("Failed to update EikonRootXmlLocation.xml");
                }

                this.subStep += 1;
                this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

                var tParentFolder = this.fileUtilities.GetParentFolder(this.theEikonDM.InstallFolder);
                // Each entry's value is a version folder name. It is removed both under
                // CommonTrd6Folder and under the install parent folder, or scheduled for removal
                // at reboot when it cannot be deleted now.
                if (this.versionToDelete.Count > 0)
                {
                    infoOpsConsoleDataManager.StartCollectTimeForProcess("EKNDELDIR");
                    foreach (var item in this.versionToDelete)
                    {
                        var key = item.Key;
                        var value = item.Value;
                        // The uninstall is recorded in that version's UpdatesHistory.xml only when
                        // the product is being installed and the version is reported as already
                        // removed. A failure here is only a warning.
                        if (this.isProductToInstall && this.theEikonDM.IsThisVersionAlreadyRemoved(key) && !this.ManageUpdatesHistoryXml("Uninstall", this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, value + @"\Setup\Root.XML\UpdatesHistory.xml")))
                        {
                            _ = this.logger.Warning("Failed to update UpdatesHistory.xml");
                        }

                        this.fileUtilities.RemoveFolderOrDelayUntilReboot(this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, value));
                        this.fileUtilities.RemoveFolderOrDelayUntilReboot(this.fileUtilities.Combine(tParentFolder, value));
                    }

                    infoOpsConsoleDataManager.StopCollectTimeForProcess("EKNDELDIR");
                    infoOpsConsoleDataManager.WriteStatResultToOpsConsole("EKNDELDIR");
                }

                this.subStep += 1;
                this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

                // REMOVING PENDING FILE
                _ = this.fileUtilities.RemoveFile(this.theEikonDM.PendingInstallWorkflowPath);
                _ = this.fileUtilities.RemoveFile(this.theEikonDM.PendingUpdatesPath);

                // The update service is installed when it is absent. When it is present, it is
                // modified only for a per-machine install, and a failed modification is just a
                // warning.
                if (!this.theEikonDM.IsUpdateServiceInstalled())
                {
                    if (this.theEikonDM.InstallUpdateService() == (int)ReturnCode.SUCCESSFUL)
                    {
                        this.theUIObject?.Information(EikonDM.Instance.GetMessage("SUCCESSTOINSTALLUPDATESERVICE_MSG"));
                        _ = this.logger.Information(UpdateService.Instance.displayname + " has been successfully installed.");
                    }
                }
                else
                {
                    // Update is on EikonUpdateService only when the Product is installed PerMachine (then when the service is exist)
                    if (this.theEikonDM.PerMachine)
                    {
                        if (this.theEikonDM.ModifyUpdateService())
                        {
                            this.theUIObject?.Information(EikonDM.Instance.GetMessage("SUCCESSTOUPDATEUPDATESERVICE_MSG"));
                            _ = this.logger.Information(UpdateService.Instance.displayname + " has been successfully updated.");
                        }
                        else
                        {
                            _ = this.logger.Warning(UpdateService.Instance.displayname + " has not been updated.");
                        }
                    }
                }

                this.subStep += 1;
                this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

                // Copy  Eikon.exe.xml to parent folder
                if (componentList.Contains(ComponentName_Product))
                {
                    var tPath = ObjectProvider.GetInstance<IPath>();
                    var file = ObjectProvider.GetInstance<IFile>();
                    var sourceRootExePath = tPath.Combine(tPath.Combine(this.theEikonDM.CommonTrd6Folder, this.theEikonDM.TargetVersionFolder), @"Setup\Root.EXE");
                    var rootETargetFile = tPath.Combine(sourceRootExePath, @"Eikon.exe.xml");
                    var rootParentFile = tPath.Combine(tParentFolder, @"Eikon.exe.xml");
                    var manifestRootETargetFile = tPath.Combine(sourceRootExePath, @"Eikon.exe.manifest");
                    var manifestRootExeParentFile = tPath.Combine(tParentFolder, @"Eikon.exe.manifest");
                    _ = file.Copy(rootETargetFile, rootParentFile, true);
                    _ = file.Copy(manifestRootETargetFile, manifestRootExeParentFile, true);
                }

                // UPDATE STARTER LNK
                this.theEikonDM.UpdateEikonStarterFiles();
            }

            // Rebuild runs unless ProductName equals the literal "TRD not detected".
            if (this.theEikonDM.ProductName != "TRD not detected")
            {
                this.theEikonDM.Rebuild();
            }

            // This block applies after a rollback, or when the current version compares lower than
            // 4.0.30000. CheckBackup reports a version to remove, and an empty result skips the
            // block.
            if (this.isRollback || SystemUtilities.CompareVersion(this.theEikonDM.CurrentVersion, "4.0.30000") < 0)
            {
                var removeVersion = string.Empty;
                var removeName = string.Empty;
                this.theEikonDM.CheckBackup(ref removeVersion);
                if (!string.IsNullOrEmpty(removeVersion))
                {
                    this.theEikonDM.GetInstalledFolderFromVersion(removeVersion, ref removeName);

                    // KCUT58-194: update Shortcuts in Application Launcher
                    if ((this.theEikonDM.CurrentVersion == this.theEikonDM.CurrentVersionFolder && removeVersion != removeName)
                        || (SystemUtilities.CompareVersion(this.theEikonDM.CurrentVersion, "4.0.30000") < 0 && productManager.GetCurrentUseMsi() == CurrentUseMsiValue.NoMsi))
                    {
                        this.theEikonDM.RemoveInactiveVersion(string.Empty);
                        this.theEikonDM.Rebuild();
                    }
                }
            }

            this.subStep += 1;
            this.theUIObject.SetProgressValueSubStep(this.subStep, this.totalSubSteps);

            // From here on, runs that are not recovered skip the copy and registration blocks
            // guarded by SwitchCompleteFlag. The product install info is also marked as
            // switch-completed.
            this.theEikonDM.SwitchCompleteFlag = true;
            ObjectProvider.GetInstance<IProductManager>().GetInstallInfo().IsSwitchCompleted = true;

            // A recovered run leaves the install info as it is. Any other run records a successful
            // switch with return code 0 and the NoError state.
            if (!this.theEikonDM.IsRecovered)
            {
                tDataManager.InstallInfo.IsSwitch = true;
                tDataManager.InstallInfo.IsSwitchLater = false;
                tDataManager.InstallInfo.ReturnCode = 0;
                tDataManager.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.NoError;
            }

            return (int)ReturnCode.SUCCESSFUL;
        }
    }
}
