/*
 * Uninstalls the product through one command object. Execute checks that removal is allowed and
 * picks an MSI log folder. If the running executable sits under the product's install root, it
 * relaunches a copy through ReRun_CopyAndUninstall and returns EXIT_RERUN. Otherwise it waits for
 * the checked processes to close, removes the update service, and hands off to Run_Uninstall3x or
 * Run_Uninstall. Run_Uninstall removes add-ons through UninstallAddonMSI, then the product,
 * registry keys, files and folders, and calls RemoveUserProfileFolder for per-machine installs.
 * Execute sets the msiLogPath, currentStep and totalSteps fields that the private methods read, so
 * those methods assume Execute ran first.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Xml;
using Microsoft.Win32;
using QUADARIO.EikonDM.Config.eikon4_common;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.SignIn;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Installation;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Command
{
    class UninstallCommand : ICommand
    {
        #region Private var

        // Local var
        private string msiLogPath = string.Empty;

        // Util
        private ILogger logger; // shortcut to "IEikonDM.logger"
        /// <summary>
        /// Kept so the private helpers can reach parameters, paths and flags without passing the
        /// object through every call; set only by Initialize.
        /// </summary>
        private IEikonDM theEikonDM; // use Initialize
        private IFileUtilities fileUtilities; // shortcut to "IEikonDM.fileUtilities"
        private IXmlUtilities xmlUtilities; // shortcut to "IEikonDM.xmlUtilities"
        private IMSIUtilities msiUtilities; // shortcut to "IEikonDM.msiUtilities"
        private IRegUtilities regUtilities; // shortcut to "IEikonDM.regUtilities"
        private ISystemUtilities systemUtilities; // shortcut to "IEikonDM.systemUtilities"
        private IUIObject theUIObject; // UI interface to run
        private IStringUtilities stringUtilities; // shortcut to "IEikonDM.StringUtilities"

        /// <summary>
        /// Set once Initialize has copied the utilities, so Execute calls Initialize itself only
        /// when the host has not already done so.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Shared step counter for progress reports. Execute advances it for services and
        /// processes, and Run_Uninstall for add-ons, products, registry and files, so a complete
        /// run reaches 6, matching totalSteps.
        /// </summary>
        private int currentStep;
        private int totalSteps;
        #endregion

        #region ICommand Members

        /// <summary>
        /// Copies the utility references from theEikonDM into fields; every other member reads
        /// these fields, so they stay null until this has run.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            logger = theEikonDM.logger;
            this.theEikonDM = theEikonDM;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.msiUtilities = theEikonDM.msiUtilities;
            this.regUtilities = theEikonDM.regUtilities;
            this.systemUtilities = theEikonDM.systemUtilities;
            stringUtilities = theEikonDM.stringUtilities;

            initialized = true;
        }

        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        public string GetExample()
        {
            return "EikonDM.exe _silentMode=1 _execute=UNINSTALL";
        }

        public string GetHelp()
        {
            return "Uninstalls all components of the product.";
        }

        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns a process code. EXIT_RERUN means a relaunched copy has taken over. On the normal
        /// path it returns the Run_Uninstall result, which is also passed to the UI through
        /// FinishExecution.
        /// </summary>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Wraps the whole run in a BlocLog scope named from the runtime type and method, here
            // "UninstallCommand.Execute".
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Returns before any field is touched, so a null argument leaves the command's
                // state unchanged.
                if (theEikonDM == null || theUIObject == null)
                    return (int)ReturnCode.ERROR_FAIL;

                this.theUIObject = theUIObject;

                //Variable
                var bContinue = true;
                // Six top-level steps: services and processes here, then add-ons, products,
                // registry and files inside Run_Uninstall. Changing that set of steps means
                // changing this count too.
                this.totalSteps = 6;
                this.currentStep = 0;
                var nReturn = (int)ReturnCode.ERROR_FAIL;

                // Lazy initialization: the utility fields are needed from the log-path step
                // onward.
                if (!initialized)
                    Initialize(theEikonDM);

                // Init variable & Pre-check
                string canUninstallErrorMsg = "";
                int nCanUninstallErrorCode = (int)ReturnCode.ERROR_FAIL;
                // The check runs now, but its result is acted on only further down. The log folder
                // is created and dependent processes may be killed even when uninstall is refused.
                nCanUninstallErrorCode = theEikonDM.CanUninstall(true, ref canUninstallErrorMsg);

                // Uninstall Msi log path
                //
                var logfolder = theEikonDM.parameters.GetValue("_logFilePath");
                theEikonDM.parameters.Expand(ref logfolder);
                // A caller-supplied log folder is used unless it lies under CommonTrd6Folder,
                // which Run_Uninstall deletes later. Logs written there would vanish. Otherwise
                // the fallback is TempPath\EikonDM\Logs, and the comparison ignores case.
                if (!string.IsNullOrWhiteSpace(logfolder) && !logfolder.StartsWith(theEikonDM.CommonTrd6Folder, StringComparison.OrdinalIgnoreCase))
                    msiLogPath = logfolder;
                else
                    msiLogPath = fileUtilities.Combine(theEikonDM.TempPath, "EikonDM\\Logs");

                IDirectory dir = ObjectProvider.GetInstance<IDirectory>();
                // The folder must exist before any MSI log is written into it; the relaunched copy
                // also receives this path.
                if (!dir.Exists(msiLogPath))
                    dir.CreateDirectory(msiLogPath);

                // In rollback mode the bar is left visible, matching the later StartProcessing
                // calls that are also skipped in rollback.
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    theUIObject.SetData(UIConstant.HIDE_PROGRESSBAR, "");
                }

                //When "_killDependentProcesses" = "1" will kill eikondm.exe and some MSI related processes to prevent File Open Error,  
                if (theEikonDM.parameters.GetValue("_killDependentProcesses") == "1")
                {
                    // Only the exact string "1" triggers the kill; any other value leaves
                    // processes alone.
                    systemUtilities.ForceKillDependentProcesses();
                }

                // A refused uninstall returns CanUninstall's own code. The UI is told only when
                // not in recovered mode, but the warning is always logged.
                if (nCanUninstallErrorCode != (int)ReturnCode.SUCCESS)
                {
                    //Eventually log error
                    if (!theEikonDM.IsRecovered)
                    {
                        theUIObject.SetProgressText(canUninstallErrorMsg, false);
                        theUIObject.FinishExecution(this.currentStep, this.totalSteps, nCanUninstallErrorCode);

                    }
                    logger.Warning("Cannot uninstall product with : {0}", canUninstallErrorMsg);
                    return nCanUninstallErrorCode;
                }

                // The current product supplies the install root used to decide whether a relaunch
                // is needed.
                var prodManager = ObjectProvider.GetInstance<IProductManager>();
                Product product = prodManager.GetCurrentProduct();

                // A relaunch is needed when this executable lives inside the folder tree the
                // uninstall deletes. A run that is itself the relaunched copy (IsReRun) or a
                // recovered run skips this block, which prevents an endless relaunch loop.
                if (!theEikonDM.IsReRun() // Skip verification during ReRun
                    && SystemUtilities.GetExecPath().StartsWith(product.Info.Paths.InstallRootFolder) // Rerun if running from Eikon
                    && !theEikonDM.IsRecovered)
                {
                    // Ask confirmation to uninstall
                    if (theEikonDM.parameters.GetValue("_forceUninstall") == "0")
                    {
                        // Confirmation is asked only when _forceUninstall is exactly "0". Any
                        // other value keeps bContinue true and goes straight to the relaunch.
                        theUIObject.SetProgressText(theEikonDM.GetMessage("CONFIRM_UNINSTALL_MSG"), false);
                        theUIObject.SetData(UIConstant.EIKON_INFO, theEikonDM);
                        // The UI answer decides bContinue; false leads to the UNINSTALL_ABORTED
                        // return below.
                        bContinue = theUIObject.ShouldContinueWhenFailed(UIConstant.CONFIRM_UNINSTALL, (int)ReturnCode.SUCCESS);
                    }

                    if (bContinue)
                    {
                        // Rerun
                        var elevate = theEikonDM.CanElevate() || theEikonDM.UserIsAdmin;
                        // Elevation is requested only when it is possible (CanElevate or already
                        // admin) and the install is per machine, either by the PerMachine flag or
                        // an InstallType of "MACHINE" in any case.
                        elevate = elevate && (theEikonDM.PerMachine || (theEikonDM.PreEikon4Config.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase)));

                        var strMsg = string.Empty;
                        // On failure, strMsg tells the two outcomes apart. It stays empty for a
                        // generic relaunch error and is filled only when elevation was required.
                        if (!ReRun_CopyAndUninstall(elevate, ref strMsg))
                        {
                            // Empty strMsg means a generic failure: details are shown and
                            // RUN_WITH_ERROR is returned.
                            if (strMsg == "")
                            {
                                //Eventually log error
                                if (!theEikonDM.IsRecovered)
                                {
                                    theUIObject.SetProgressText(theEikonDM.GetMessage("ERROR_WHILE_RERUN"), false);
                                    theUIObject.SetData(UIConstant.SHOW_DETAILS, "");
                                    theUIObject.FinishExecution(this.currentStep, this.totalSteps, EikonDM.Constant.ConstProcessError.RUN_WITH_ERROR);
                                }
                                logger.Error("Failed to run the rerun mode.");
                                return EikonDM.Constant.ConstProcessError.RUN_WITH_ERROR;
                            }

                            //Eventually log error
                            if (!theEikonDM.IsRecovered)
                            {
                                // Non-empty strMsg carries the elevation-required message, mapped
                                // to UNINSTALL_NOT_ADMIN with details hidden.
                                theUIObject.SetProgressText(strMsg, true);
                                theUIObject.SetData(UIConstant.HIDE_DETAILS, "");
                                theUIObject.FinishExecution(this.currentStep, this.totalSteps, EikonDM.Constant.ConstProcessError.UNINSTALL_NOT_ADMIN);
                            }
                            logger.Error("Failed to run the rerun mode.");
                            return EikonDM.Constant.ConstProcessError.UNINSTALL_NOT_ADMIN;
                        }
                    }
                    else
                    {
                        logger.Warning("User aborted the uninstallation");
                        return EikonDM.Constant.ConstProcessError.UNINSTALL_ABORTED;
                    }

                    // The relaunched copy now owns the uninstall, so this instance closes its UI
                    // and reports EXIT_RERUN instead of a result.
                    theUIObject.SetData(UIConstant.CLOSE, "");
                    return EikonDM.Constant.ConstProcessError.EXIT_RERUN;
                }

                theUIObject.SetProgressText(theEikonDM.GetMessage("CHECKINGPROCESS_MSG"), true);

                // Blocks until the checked processes are gone or the user gives up. Any
                // non-success code, such as ERROR_PROCESS_FOUND, is returned as is, before any
                // removal has begun.
                nReturn = CheckProcessRunning(ref bContinue, true);
                if (nReturn != (int)ReturnCode.SUCCESS)
                {
                    return nReturn;
                }
                theUIObject.SetProgressText(theEikonDM.GetMessage("UninstallingProgress_MSG"), true);

                // Progress is shown again from here, because the earlier HIDE_PROGRESSBAR covered
                // only the checks.
                theUIObject.IncreaseProgressLevel();
                theUIObject.SetData(UIConstant.SHOW_PROGRESSBAR, "");
                theUIObject.SetData(UIConstant.HIDE_DETAILS, "");

                // Uninstall service
                this.currentStep++;
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    theUIObject.StartProcessing(this.currentStep, this.totalSteps, "services");
                }

                // The service is removed before binaries are touched. If Run_Uninstall later
                // fails, InstallUpdateService is called to put it back.
                theEikonDM.UninstallUpdateService();
                if (theEikonDM.PerMachine)
                {
                    theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_UPDATE_AGENT_MSG"), true);
                }

                // Close process that is running, all the process before remove binaries 
                this.currentStep++;
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    theUIObject.StartProcessing(this.currentStep, this.totalSteps, "processes");
                }
                theUIObject.SetData(UIConstant.HIDE_DETAILS, "");
                // Ends the process named "russ" before files are removed, after the interactive
                // process check has already passed.
                systemUtilities.KillOneProcess("russ");

                //Try to uninstall 3x        
                if (theEikonDM.IsEikon3xInstalled)
                {
                    // Uninstall 3x
                    var bResult = Run_Uninstall3x();
                    // The 3x path returns directly. Run_Uninstall, cookie clearing and
                    // FinishExecution are all skipped, and failure yields -701 rather than
                    // ERROR_FAIL.
                    return bResult ? (int)ReturnCode.SUCCESS : -701;
                }

                // Run_Uninstall advances currentStep four more times and returns false when
                // add-ons, the product or registry removal failed.
                var bUninstallResult = Run_Uninstall();
                nReturn = 0;

                if (!bUninstallResult)
                {
                    // Reinstalls the update service removed at the start of this step sequence, so
                    // a failed uninstall does not leave it missing.
                    theEikonDM.InstallUpdateService();
                    logger.Error("Failed to uninstall.");
                    nReturn = (int)ReturnCode.ERROR_FAIL;
                }
                else
                {
                    nReturn = (int)ReturnCode.SUCCESS;
                }

                //Eventually log error
                //
                if (!theEikonDM.IsRecovered && !theEikonDM.PreEikon4Config.IsRollback)
                {
                    // Sign-in cookies are cleared only after a successful, non-recovered,
                    // non-rollback uninstall.
                    if (nReturn == (int)ReturnCode.SUCCESS)
                    {
                        //clear all level current user sign in cookies 
                        var signInMgr = ObjectProvider.GetInstance<ISignInManager>();
                        signInMgr.ClearAllLevelCurrentUserSignInCookies();
                    }

                    // FinishExecution reports the final step count and result; recovered and
                    // rollback runs skip it, but the code is still returned.
                    theUIObject.FinishExecution(this.currentStep, this.totalSteps, nReturn);
                }
                return nReturn;
            }
        }

        /// <summary>
        /// Check if EikonExcel process and Excel process running and show related message.
        /// </summary>
        /// <param name="pbContinue">Out param: false (will stop current task) or true (will continue current task)</param>
        /// <param name="includeEikonDM">T/F = include EikonDM</param>
        /// <returns>0 = Not running; error code = Running.</returns>
        private int CheckProcessRunning(ref bool pbContinue, bool includeEikonDM)
        {
            //Check Running process
            var strProcessList = string.Empty;

            // Silent mode checks once and fails at once if processes are found. It never prompts
            // and leaves pbContinue untouched.
            if (theEikonDM.parameters.GetValue("_silentMode") == "1")
            {
                //ASK TO CLOSE PROCESS
                var checkReturn = systemUtilities.CheckForProcess(true, includeEikonDM, ref strProcessList);
                if (checkReturn != (int)ReturnCode.SUCCESS)
                {
                    logger.Error("Cannot uninstall product. Eikon processes and/or Excel are running");
                    return (int)ReturnCode.ERROR_PROCESS_FOUND;
                }
            }
            else
            {
                //ASK TO CLOSE PROCESS
                var checkReturn = systemUtilities.CheckForProcess(true, includeEikonDM, ref strProcessList);
                // Interactive mode loops: show the running processes, ask the user, and check
                // again. It exits when no process is found or the user declines.
                while (checkReturn != (int)ReturnCode.SUCCESS)
                {
                    theUIObject.SetProgressText(theEikonDM.GetMessage("CLOSE_PROCESS_UNINSTALL_MSG"), false);
                    theUIObject.SetData(UIConstant.PROCESS_RUNNING, strProcessList);

                    // A false answer ends the loop with processes possibly still running; the
                    // pbContinue test below turns that into ERROR_PROCESS_FOUND.
                    pbContinue = theUIObject.ShouldContinueWhenFailed(UIConstant.PROCESS_CHECK, (int)ReturnCode.SUCCESS);
                    if (!pbContinue)
                    {
                        break;
                    }
                    checkReturn = systemUtilities.CheckForProcess(true, includeEikonDM, ref strProcessList);
                }

                // Reached with pbContinue true only when the loop exited because no process was
                // found, so the process list can be hidden.
                if (pbContinue)
                {
                    theUIObject.SetData(UIConstant.HIDE_PROCESS_RUNNING, "");
                }
                else
                {
                    logger.Error("Cannot uninstall product. Eikon processes and/or Excel are running");
                    return (int)ReturnCode.ERROR_PROCESS_FOUND;
                }
            }

            return (int)ReturnCode.SUCCESS;
        }

        public string GetName()
        {
            return "Uninstall";
        }

        private bool ReRun_CopyAndUninstall(bool elevate, ref string strMsg)
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // strReturn holds ReRun's error text; an empty string means the relaunch started.
                var strReturn = "";
                var bReturn = false;

                // The relaunched copy gets the same log file name, taken from _logFileName when
                // set and otherwise the logger's default.
                var strLogFileName = logger.GetDefaultFilename();
                if (!string.IsNullOrWhiteSpace(theEikonDM.parameters.GetValue("_logFileName")))
                {
                    strLogFileName = theEikonDM.parameters.GetValue("_logFileName");
                }

                // The child receives msiLogPath, the log file name and _logLevel=5 as extra
                // arguments, so its log lands in the folder Execute prepared.
                strReturn = theEikonDM.ReRun(true, elevate, "_logFilePath=\"" + msiLogPath + "\" _logFileName=\"" + strLogFileName + "\" _logLevel=5");
                if (strReturn == "")
                {
                    // Rerun successed
                    bReturn = true;
                    logger.Trace("ReRun_CopyAndUninstall({0}) -> {1}", elevate, bReturn);
                    return bReturn;
                }

                // Elevation failure is recognised by comparing ReRun's text with the
                // CHECK_CONFIG_NOT_ADMIN_MSG message. Only this case fills strMsg, which Execute
                // maps to UNINSTALL_NOT_ADMIN.
                if (strReturn == theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"))
                {
                    strMsg = theEikonDM.GetMessage("ELEVATION_REQUIRED_UNINSTALL");
                    theUIObject.SetProgressText(strMsg, true);
                }
                else
                {
                    // Any other text is shown as a UI error and strMsg stays empty, which Execute
                    // maps to RUN_WITH_ERROR.
                    var strArg = strReturn;
                    theUIObject.Error(strArg);

                    logger.Warning("ReRun_CopyAndUninstall({0}) -> {1} with {2}", elevate, bReturn, strReturn);
                }
                return bReturn;
            }
        }

        private bool Run_Uninstall3x()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                var bReturn = true;
                try
                {
                    // The second constructor argument is false here; the workflow object handles
                    // the 3x removal itself.
                    var workflow = new InstallWorkflow(theEikonDM, false);

                    // Cleanup3x runs only after the 3x product removal reports SUCCESS; a failed
                    // removal leaves its leftovers in place.
                    if (workflow.Uninstall3xProduct(theUIObject) == (int)ReturnCode.SUCCESS)
                    {
                        theEikonDM.Cleanup3x();
                        bReturn = true;
                    }
                    else
                    {
                        bReturn = false;
                    }

                    return bReturn;
                }
                catch (System.Exception ex)
                {
                    // Any exception from the workflow or cleanup is logged and turned into false,
                    // which Execute reports as -701.
                    Logger.Instance.Error(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Run Uninstall process
        /// </summary>
        /// <returns></returns>
        private bool Run_Uninstall()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // bReturn tracks non-fatal failures. Add-on and product failures return at once,
                // but a registry failure only sets it false and file cleanup still runs.
                var bReturn = true;
                // Third top-level step: add-ons are removed before the product itself.
                this.currentStep++;
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    theUIObject.StartProcessing(this.currentStep, this.totalSteps, "add-ons");
                }
                theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_ADDONS_MSG"), true);

                // UninstallAddonMSI reads add-on XML files from SetupCacheFolder, which is deleted
                // further down, so this must come first.
                if (!UninstallAddonMSI())
                {
                    theUIObject.IncreaseProgressLevel();
                    theUIObject.Error("Failed to uninstall AddOn MSI");
                    theUIObject.DecreaseProgressLevel();
                    logger.Error("Failed to Uninstall AddOn MSI");
                    bReturn = false;
                    return bReturn;
                }

                // Remove product
                this.currentStep++;
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    theUIObject.StartProcessing(this.currentStep, this.totalSteps, "products");
                }
                theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_PRODUCT_DECLARATION_MSG"), true);

                var prodManager = ObjectProvider.GetInstance<IProductManager>();
                // With no product manager the product cannot be located, and the method fails
                // before any registry or file removal.
                if (prodManager != null)
                {
                    var currentProduct = prodManager.GetCurrentProduct();

                    // Only a Product4X has its executable run with "-eboost -a RemoveNativeImages
                    // Run" before removal; other product types skip straight to the MSI switch.
                    var eikon4x = currentProduct as Product4X;
                    if (eikon4x != null)
                    {
                        var filepath = eikon4x.Info.Paths.EikonExeFile;
                        var startinfo = ObjectProvider.CreateInstance<IProcessStartInfo>();
                        startinfo.FileName = filepath;
                        // Runs hidden with redirected output and no shell, then waits for exit so
                        // the executable is no longer in use when the product is removed.
                        startinfo.Arguments = "-eboost -a RemoveNativeImages Run";

                        startinfo.WindowStyle = ProcessWindowStyle.Hidden;
                        startinfo.RedirectStandardError = true;
                        startinfo.RedirectStandardOutput = true;
                        startinfo.CreateNoWindow = true;
                        startinfo.UseShellExecute = false;

                        var processManager = ObjectProvider.GetInstance<IProcess>();
                        // A null process, meaning the start failed, is not treated as an error;
                        // removal continues.
                        var process = processManager.Start(startinfo, false);
                        if (process != null)
                            process.WaitForExit();
                    }

                    var usemsi = prodManager.GetCurrentUseMsi();
                    // Error is handled the same as UseMsi, so an unknown MSI state still attempts
                    // an MSI uninstall. Only an unlisted value reaches the default failure.
                    switch (usemsi)
                    {
                        case CurrentUseMsiValue.UseMsi:
                        case CurrentUseMsiValue.Error:
                            {
                                // Uninstalls by theEikonDM.ProductCode and writes the MSI log
                                // under msiLogPath. The log folder is created first, because the
                                // file name may include subfolders.
                                var strProductCode = theEikonDM.ProductCode;
                                var strMsiLog = this.msiUtilities.GetDefaultMsiLogFilename("Eikon", MSIUtilities.MSIAction.Uninstall);
                                strMsiLog = this.fileUtilities.Combine(msiLogPath, strMsiLog);

                                this.logger.Information("ProductCode = {0}", strProductCode);
                                this.logger.Information("Product MSI Log is {0}", strMsiLog);
                                this.fileUtilities.MakeDir(this.fileUtilities.GetDirectoryName(strMsiLog));
                                var result = this.msiUtilities.msiUninstallProduct(strProductCode, strMsiLog, "");
                                if (!result)
                                {
                                    theUIObject.IncreaseProgressLevel();
                                    theUIObject.Error("Failed to uninstall Product");
                                    theUIObject.DecreaseProgressLevel();
                                    logger.Error("Failed to Uninstall Product");
                                    return false;
                                }
                                break;
                            }
                        case CurrentUseMsiValue.NoMsi:
                            {
                                logger.Trace("UseMSI = false");
                                var controlManager = ObjectProvider.GetInstance<IControlPanelManager>();
                                // Without MSI, removal goes through the control panel entry and
                                // then the shortcuts for "DESKTOP"; either failing aborts the
                                // uninstall.
                                bReturn = controlManager.Uninstall("DESKTOP");
                                if (!bReturn)
                                    return false;

                                var shortcutManager = ObjectProvider.GetInstance<IShortcutManager>();
                                bReturn = shortcutManager.ManageShortcuts("DESKTOP");
                                if (!bReturn)
                                {
                                    this.logger.Error("Failed to remove some Eikon Shortcuts");
                                    return false;
                                }
                                break;
                            }
                        default:
                            // Reached for any other GetCurrentUseMsi value; it is treated as a
                            // product removal failure.
                            logger.Trace("Failed to get UseMsi value from current product.");
                            theUIObject.IncreaseProgressLevel();
                            theUIObject.Error("Failed to uninstall Product");
                            theUIObject.DecreaseProgressLevel();
                            logger.Error("Failed to Uninstall Product");
                            return false;
                    }
                }
                else
                {
                    theUIObject.IncreaseProgressLevel();
                    theUIObject.Error("Failed to uninstall Product");
                    theUIObject.DecreaseProgressLevel();
                    logger.Error("Failed to Uninstall Product");
                    return false;
                }

                // Remove all registry
                this.currentStep++;
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    theUIObject.StartProcessing(this.currentStep, this.totalSteps, "registry");
                }
                theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_REGISTRATION_MSG"), true);
                // The second argument is true for these product subkeys. The parent Minerex
                // Calleria key is removed later with false.
                regUtilities.RemoveRegistry(@"HKCU\Software\Minerex Calleria\Calculator\", true);
                regUtilities.RemoveRegistry(@"HKCU\Software\Minerex Calleria\Chart\", true);
                regUtilities.RemoveRegistry(@"HKCU\Software\Minerex Calleria\TAS\", true);
                regUtilities.RemoveRegistry(@"HKCU\Software\Minerex Calleria\Rplus\", true);
                regUtilities.RemoveRegistry(@"HKLM\SYSTEM\CurrentControlSet\Services\EikonUpdateService\", true);
                #region [          FLEX file association removal            ]
                // The Trace key is only reset, never deleted: Class becomes DWORD 0 and Param an
                // empty string, and only when the key exists.
                if (regUtilities.RegistryExist(@"HKCU\Software\FLEXnet\Connect\Trace\"))
                {
                    regUtilities.WriteRegistry(@"HKCU\Software\FLEXnet\Connect\Trace\", "Class", "0", RegistryValueKind.DWord);
                    regUtilities.WriteRegistry(@"HKCU\Software\FLEXnet\Connect\Trace\", "Param", "", RegistryValueKind.String);
                }
                // File type keys sit under HKLM for per-machine installs and HKCU otherwise. Four
                // extensions and four class keys are removed in either hive.
                if (theEikonDM.PerMachine)
                {
                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.kobx", true);
                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.koex", true);
                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.kofx", true);
                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.kowx", true);

                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Book.6", true);
                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Explorer.6", true);
                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Flex.6", true);
                    regUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Workspace.6", true);
                }
                else
                {
                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.kobx", true);
                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.koex", true);
                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.kofx", true);
                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.kowx", true);

                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Book.6", true);
                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Explorer.6", true);
                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Flex.6", true);
                    regUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Workspace.6", true);
                }
                #endregion

                var strFolderName = string.Empty;
                // A missing folder name is only logged. strFolderName stays empty and the
                // registration path below is built without it.
                if (!this.theEikonDM.GetInstalledFolderFromVersion(this.theEikonDM.CurrentVersion, ref strFolderName))
                {
                    logger.Information("There is no folder name for this version: " + this.theEikonDM.CurrentVersion);
                }
                var strTargetFolder = string.Empty;
                var nResult = (int)ReturnCode.SUCCESS;
                // Registration data is read from CommonTrd6Folder\<version
                // folder>\Setup\Registration, which must still exist, so this runs before
                // CommonTrd6Folder is deleted.
                strTargetFolder = fileUtilities.Combine(fileUtilities.Combine(theEikonDM.CommonTrd6Folder, strFolderName), @"Setup\Registration");
                var registryManager = new RegistryManager(theEikonDM, strTargetFolder, true);
                // A failure sets bReturn false but does not stop the method, so files are still
                // removed and Execute still sees the failure.
                nResult = registryManager.UninstallRegistry();
                if (nResult != (int)ReturnCode.SUCCESS)
                {
                    theUIObject.IncreaseProgressLevel();
                    theUIObject.Error("Failed to remove the registry");
                    theUIObject.DecreaseProgressLevel();
                    bReturn = false;
                    logger.Error("Failed to remove the registry");
                }

                var ebootstrap = ObjectProvider.GetInstance<IEikonDMProcess>();
                // Registry keys owned by IEikonDMProcess are removed in the hive matching
                // PerMachine.
                ebootstrap.RemoveEBoostRegistry(theEikonDM.PerMachine);
                
                // The parent key comes last, after its product subkeys above were removed with
                // true.
                this.regUtilities.RemoveRegistry(@"HKCU\Software\Minerex Calleria", false);

                // Remove download files
                var currentSubStep = 0;
                // Sub-steps inside the files step: five updates always happen, and a sixth happens
                // only when not in rollback. A rollback therefore ends at 5 of 6.
                var numberOfSubStep = 6;
                this.currentStep++;
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    theUIObject.StartProcessing(this.currentStep, this.totalSteps, "files");
                }
                theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_FILES_MSG"), true);
                logger.Trace("Removing TEMP.");
                // Version-named temp folders are removed under both LocalAppData\Temp and
                // TempPath, since those two can be different folders.
                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.LocalAppData, @"Temp\Kobra_6.0"), true);
                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.LocalAppData, @"Temp\Kobra_7.0"), true);
                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.LocalAppData, @"Temp\Eikon3.0"), true);
                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.LocalAppData, @"Temp\Eikon4.0"), true);

                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.TempPath, @"Kobra_6.0"), true);
                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.TempPath, @"Kobra_7.0"), true);
                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.TempPath, @"Eikon3.0"), true);
                fileUtilities.RemoveFolder(fileUtilities.Combine(theEikonDM.TempPath, @"Eikon4.0"), true);

                currentSubStep++;
                theUIObject.SetProgressValueSubStep(currentSubStep, numberOfSubStep);

                // remove pending install
                theEikonDM.RemovePendingInstallation();

                // Remove all installation file 
                strFolderName = string.Empty;
                // Same folder lookup as for registration; with an empty result the Root.EXE path
                // is built without the version folder.
                if (!theEikonDM.GetInstalledFolderFromVersion(theEikonDM.CurrentVersion, ref strFolderName))
                {
                    logger.Information("There is no folder name for this version: " + this.theEikonDM.CurrentVersion);
                }
                var strRootexe = fileUtilities.Combine(theEikonDM.CommonTrd6Folder, strFolderName + @"\Setup\Root.EXE");
                // Each name returned for Setup\Root.EXE is deleted relative to the parent of
                // InstallFolder. This must precede the CommonTrd6Folder deletion, where Root.EXE
                // lives.
                var fileList = fileUtilities.ListFiles(strRootexe);
                var count = fileList.Count;
                for (var i = 0; i < count; i++)
                {
                    fileUtilities.RemoveFile(fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), fileList[i]));
                }

                // Removes TRD6Xml before the attempt on the common folders at the end.
                fileUtilities.RemoveFile(theEikonDM.TRD6Xml);
                // User data is kept only when _keepEikonUserFolders converts to true; otherwise
                // per-machine and per-user installs take different cleanup paths.
                if (!stringUtilities.ConvertToBoolean(theEikonDM.parameters.GetValue("_keepEikonUserFolders")))
                {
                    //determine local cache folder
                    var tempLocalCacheFolder = string.Empty;
                    // Per-user: the folder above LocalCacheFolderExpand. For example,
                    // ...\AppData\Local\X\User\LocalCache gives ...\AppData\Local\X\User.
                    if (theEikonDM.PerUser)
                        tempLocalCacheFolder = fileUtilities.GetParentFolder(theEikonDM.LocalCacheFolderExpand);

                    if (theEikonDM.PerMachine)
                    {
                        //Remove USER_FOLDER by enumerate thru each user profile
                        logger.Trace("Remove Eikon User folder for each user.");
                        // Per-machine: walks every profile on the machine. Its result is only
                        // logged and does not change bReturn.
                        int cleanUp = RemoveUserProfileFolder();
                        logger.Trace("Removing Eikon User folder for each user returned {0}", cleanUp);
                    }
                    else if (!String.IsNullOrEmpty(tempLocalCacheFolder))
                    {
                        #region [    Remove User Folder if user created this folder    ]
                        // Per-user cleanup runs only when the folder starts, by exact
                        // case-sensitive comparison, with this user's local or roaming AppData
                        // path. A cache placed elsewhere is left alone.
                        if (tempLocalCacheFolder.IndexOf(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringComparison.Ordinal) == 0 || tempLocalCacheFolder.IndexOf(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.Ordinal) == 0)
                        {
                            //Remove Shell Extensions for Office Apps Registration
                            var regManager = new RegistryManager(theEikonDM);
                            // Office app registrations are removed while the EikonOfficeApps and
                            // LibraryCache\Apps folders still exist, before the cache folder is
                            // deleted.
                            regManager.RemoveRegKeysFromOfficeAppsCurrentUser(this.fileUtilities.Combine(theEikonDM.LocalCacheFolderExpand, @"EikonOfficeApps"));
                            regManager.RemoveRegKeysFromOfficeAppsCurrentUser(this.fileUtilities.Combine(theEikonDM.LocalCacheFolderExpand, @"LibraryCache\Apps"));

                            // Remove USER_FOLDER
                            logger.Trace("Removing user cache folder {0}.", theEikonDM.LocalCacheFolderExpand);
                            // Deletion may be deferred to reboot if files are locked.
                            fileUtilities.RemoveFolderOrDelayUntilReboot(theEikonDM.LocalCacheFolderExpand);

                            logger.Trace("Remove Calculators folder under Eikon User folder");
                            // Calculators and Logs are siblings of the cache folder; with the
                            // example above they are ...\X\User\Calculators and ...\X\User\Logs.
                            var calculatorFolder = this.fileUtilities.Combine(tempLocalCacheFolder, "Calculators");
                            fileUtilities.RemoveFolderOrDelayUntilReboot(calculatorFolder);

                            var logsFolder = this.fileUtilities.Combine(tempLocalCacheFolder, "Logs");
                            fileUtilities.RemoveFolderOrDelayUntilReboot(logsFolder);

                            logger.Trace("Remove CommonOffice and Shortcuts folder under Eikon User folder");
                            // CommonOffice and Shortcuts sit one level higher, for example
                            // ...\AppData\Local\X\CommonOffice.
                            var parentFolder = this.fileUtilities.GetParentFolder(tempLocalCacheFolder);
                            var commonOfficeFolder = this.fileUtilities.Combine(parentFolder, "CommonOffice");
                            var shortcutsFolder = this.fileUtilities.Combine(parentFolder, "Shortcuts");
                            fileUtilities.RemoveFolderOrDelayUntilReboot(commonOfficeFolder);
                            fileUtilities.RemoveFolderOrDelayUntilReboot(shortcutsFolder);
                            var file = ObjectProvider.GetInstance<IFile>();
                            var path = ObjectProvider.GetInstance<IPath>();
                            var dir = ObjectProvider.GetInstance<IDirectory>();
                            var strOfficeAppFolder = path.Combine(tempLocalCacheFolder, "EikonOffice");
                            var strOfficeConfigFile = path.Combine(strOfficeAppFolder, "InstalledApps.xml");
                            // InstalledApps.xml is deleted first, so EikonOffice can then be found
                            // empty and force-deleted.
                            if (file.Exists(strOfficeConfigFile))
                            {
                                file.Delete(strOfficeConfigFile);
                            }
                            // The folders are force-deleted only when IsThereAnyFilesInDirectory
                            // reports none, so the user's other files are kept.
                            if (!dir.IsThereAnyFilesInDirectory(strOfficeAppFolder))
                            {
                                path.ForceDelete(strOfficeAppFolder);
                            }
                            if (!dir.IsThereAnyFilesInDirectory(tempLocalCacheFolder))
                            {
                                path.ForceDelete(tempLocalCacheFolder);
                            }
                        }
                        #endregion
                    }
                }

                // Second sub-step done: user folders handled.
                currentSubStep++;
                theUIObject.SetProgressValueSubStep(currentSubStep, numberOfSubStep);

                // Remove all installation folder 
                fileUtilities.RemoveFolder(theEikonDM.SetupCacheFolder, true);
                // Setup cache, default log and machine config folders are removed directly.
                // SetupCacheFolder goes only now, after the add-on XML files in it were used.
                fileUtilities.RemoveFolder(theEikonDM.DefaultLogFolder, true);
                fileUtilities.RemoveFolder(theEikonDM.ConfigMachineFolder, true);

                logger.Trace("Removing Eikon Data.");

                // The common folder may hold locked files, so deletion can be deferred to reboot.
                fileUtilities.RemoveFolderOrDelayUntilReboot(theEikonDM.CommonTrd6Folder);

                currentSubStep++;
                theUIObject.SetProgressValueSubStep(currentSubStep, numberOfSubStep);

                //remove 3x if exist
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    // Other 3x leftovers are removed only outside rollback.
                    theEikonDM.RemoveAll3x();
                }

                //Remove Eikon_4.0.xxxx all folders
                // Eikon_4.0.xxx in program files dir.
                // Eikon sub directory in ProgramData dir

                var progNum = theEikonDM.InstalledFolders.Length;
                var progStr = string.Empty;
                // Every recorded install folder is removed, deferring locked ones to reboot;
                // RemoveEikonInstallFolders then handles the remaining install folders.
                for (var progCount = 0; progCount < progNum; progCount++)
                {
                    progStr = theEikonDM.InstalledFolders[progCount];
                    fileUtilities.RemoveFolderOrDelayUntilReboot(progStr);
                }
                theEikonDM.RemoveEikonInstallFolders();

                currentSubStep++;
                theUIObject.SetProgressValueSubStep(currentSubStep, numberOfSubStep);

                // The parent of InstallFolder is removed outright only when its name matches
                // EikonFolderName. Any other parent is a shared location and is removed only if
                // empty.
                var strParent = fileUtilities.GetParentFolder(theEikonDM.InstallFolder);
                if (fileUtilities.GetDirectoryName(strParent) == theEikonDM.EikonFolderName)
                {
                    fileUtilities.RemoveFolderOrDelayUntilReboot(strParent);
                }
                else
                {
                    fileUtilities.RemoveEmptyFolderOrDelayUntilReboot(strParent, true);
                }

                currentSubStep++;
                theUIObject.SetProgressValueSubStep(currentSubStep, numberOfSubStep);
                // Outside rollback, the last empty-folder removals run after every file deletion
                // above, so these folders can be found empty.
                if (!theEikonDM.PreEikon4Config.IsRollback)
                {
                    // try to remove the commonTR and its parent folder, done last, in case that we did not remove TRD6.XML
                    fileUtilities.RemoveEmptyFolderOrDelayUntilReboot(theEikonDM.CommonTRFolder, true);
                    // The vendor folder under ProgramFile is passed false, unlike the other
                    // empty-folder calls, which pass true.
                    fileUtilities.RemoveEmptyFolderOrDelayUntilReboot(fileUtilities.Combine(theEikonDM.ProgramFile, "Minerex Calleria"), false);

                    // Removes the shortcut handled by RemoveManaulShortcut, then records the sixth
                    // and last sub-step.
                    theEikonDM.RemoveManaulShortcut();

                    currentSubStep++;
                    theUIObject.SetProgressValueSubStep(currentSubStep, numberOfSubStep);
                }

                return bReturn;
            }
        }

        /// <summary>
        /// Uninstalls every add-on found as "Add-on*Installation.xml" under SetupCacheFolder. One
        /// failing add-on does not stop the others. The overall result is false if any add-on
        /// failed to load or uninstall. With no XML files found it returns true.
        /// </summary>
        private bool UninstallAddonMSI()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                var bReturn = true;
                var bAllRemoved = true;
                // Searches SetupCacheFolder by the pattern, with true as the third argument. An
                // empty result skips the loop and returns true.
                var filePaths = fileUtilities.SearchFileByPattern(theEikonDM.SetupCacheFolder, "Add-on*Installation.xml", true);
                // One XmlDocument is reused: each load replaces the previous add-on's content.
                if (filePaths.Length > 0)
                {
                    var xmlDoc = new XmlDocument();
                    var msiGuid = "";
                    var outPutCode = "";
                    var addonId = "";
                    var addOnName = "";
                    var addOnNameChange = "";
                    var filePathAddONNum = filePaths.Length;
                    // bReturn holds only the current add-on's result, while bAllRemoved remembers
                    // any failure across all of them.
                    for (uint i = 0; i < filePathAddONNum; i++)
                    {
                        logger.Information("Uninstall Add-on using : {0}", filePaths[i]);
                        // An unreadable XML marks the run failed but continues with the next file.
                        if (xmlUtilities.loadDocumentFromUrl(ref xmlDoc, filePaths[i]) != (int)ReturnCode.SUCCESS)
                        {
                            logger.Warning("Cannot load : {0}", filePaths[i]);
                            bReturn = false;
                            bAllRemoved = false;
                        }
                        else
                        {
                            // ID, MSI product code and name come from the Item element; a missing
                            // node yields the empty-string default.
                            addonId = xmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "/Item/ID", "");
                            msiGuid = xmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "/Item/MSIProductCode", "");
                            addOnName = xmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "/Item/Name", "");
                            // Spaces in the name become underscores for the log name, for example
                            // "Data Tools" gives "Data_Tools". A null name falls back to the ID.
                            if (addOnName != null)
                                addOnNameChange = addOnName.Replace(" ", "_");
                            else
                                addOnNameChange = addonId;
                            logger.Information("Uninstall {0} with GUID : {1}", addonId, msiGuid);
                            outPutCode = msiUtilities.GetDefaultMsiLogFilename(addOnNameChange, MSIUtilities.MSIAction.Uninstall);
                            outPutCode = fileUtilities.Combine(msiLogPath, outPutCode);
                            logger.Information("MSI Log is {0}", outPutCode);

                            // IDs starting with "DFO" or "INSL", in any case, first have their
                            // registry removed from SetupCacheFolder\<ID>\Registration. A failure
                            // there only logs a warning.
                            if (addonId.StartsWith("DFO", StringComparison.OrdinalIgnoreCase))
                            {
                                theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_REGISTRATION_MSG"), true);
                                //Remove registry for DFO
                                var strTargetFolder = fileUtilities.Combine(theEikonDM.SetupCacheFolder, addonId);
                                strTargetFolder = fileUtilities.Combine(strTargetFolder, @"Registration");
                                var registryManager = new RegistryManager(theEikonDM, strTargetFolder, true);
                                var nResult = registryManager.UninstallDFORegistry();
                                if (nResult != (int)ReturnCode.SUCCESS)
                                {
                                    logger.Warning("Cannot uninstall registry key for Datastream for Office Add-Ons");
                                }
                            }

                            if (addonId.StartsWith("INSL", StringComparison.OrdinalIgnoreCase))
                            {
                                theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_REGISTRATION_MSG"), true);
                                //Remove registry for InsertLink
                                var strTargetFolder = fileUtilities.Combine(theEikonDM.SetupCacheFolder, addonId);
                                strTargetFolder = fileUtilities.Combine(strTargetFolder, @"Registration");
                                var registryManager = new RegistryManager(theEikonDM, strTargetFolder, true);
                                var nResult = registryManager.UninstallInsertLinkRegistry();
                                if (nResult != (int)ReturnCode.SUCCESS)
                                {
                                    logger.Warning("Cannot uninstall registry key for Insertlink Add-Ons");
                                }
                            }


                            // The MSI mode is read from the current product for each add-on, since
                            // add-ons follow the product's MSI mode.
                            var productManager = ObjectProvider.GetInstance<IProductManager>();
                            if (productManager != null)
                            {
                                var control = productManager.GetCurrentUseMsi();
                                switch (control)
                                {
                                    case CurrentUseMsiValue.UseMsi:
                                    case CurrentUseMsiValue.Error:
                                        // MSI removal passes CALLEDBYDM=1 as a property and logs
                                        // to the per-add-on file under msiLogPath.
                                        bReturn = msiUtilities.msiUninstallProduct(msiGuid, outPutCode, "CALLEDBYDM=1");
                                        break;
                                    case CurrentUseMsiValue.NoMsi:
                                        {
                                            logger.Trace("UseMSI = false");
                                            var regManager = ObjectProvider.GetInstance<IControlPanelManager>();
                                            // Without MSI, the control panel entry for the add-on
                                            // ID is removed first; a failure skips shortcut
                                            // removal.
                                            bReturn = regManager.Uninstall(addonId);
                                            if (!bReturn)
                                                break;

                                            var shortcutManager = ObjectProvider.GetInstance<IShortcutManager>();
                                            // A shortcut failure leaves bReturn false, so the
                                            // add-on counts as not removed even though its entry
                                            // is gone.
                                            bReturn = shortcutManager.ManageShortcuts(addonId);
                                            if (!bReturn)
                                            {
                                                this.logger.Warning("Failed to remove some Addon Shortcuts: " + addonId);
                                            }
                                            break;
                                        }
                                    default:
                                        this.logger.Warning("Cannot get UseMSI value from current product.");
                                        // Any other MSI mode value counts as a failure for this
                                        // add-on.
                                        bReturn = false;
                                        break;
                                }
                            }
                            else
                            {
                                this.logger.Warning("Failed to get UseMSI value from current product.");
                                bReturn = false;
                            }

                            // Folds this add-on's outcome into bAllRemoved.
                            if (!bReturn)
                            {
                                logger.Warning("Failed to uninstall Add-on : {0}", addonId);
                                bAllRemoved = false;
                            }
                        }
                    }
                }
                // The result is bAllRemoved alone: true when every file loaded and every add-on
                // was removed, and also true when none were found.
                bReturn = bAllRemoved;
                logger.Trace("UninstallAddonMSI() -> {0}", bReturn);
                return bReturn;
            }
        }

        /// <summary>
        /// Removes 'Eikon User' folder in all users profiles
        /// </summary>
        /// <remarks>
        /// Possible problem: If any user are using this machine but do not logon at "<Environment.SpecialFolder.AppData>userprofile\AppData\Local\Minerex Calleria" directory,
        /// this function will not able to remove "Eikon User" folder for that specific user.
        /// </remarks>
        private int RemoveUserProfileFolder()
        {
            logger.Information("Remove Eikon User folder in user profile for each user in the machine.");
            // ret stays 0 unless some profile's folder removal fails or throws; then it becomes
            // ERROR_FAIL and the loop continues.
            var ret = 0;
            var regMngr = new RegistryManager(theEikonDM);
            // Other users' profiles are processed only when running as admin. Otherwise nothing is
            // removed and 0 is returned.
            if (theEikonDM.UserIsAdmin) //If running with administrator privlege.
            {
                #region [    Reading list of users on a machine    ]
                /*
                    HKLM\Software\Microsoft\Windows NT\CurrentVersion\ProfileList
                        This is key where OS store local user account information. 
                        So, each key uses the security identifier of the account as the name (S-1-5-21-1179986313-1584118107-3995118665-1013) 
                        and data is certain user profile path, for example %USERPROFILE%\Documents and Settings\user username (XP) or C:\Users\username (Vista).
                */
                var subKeys = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\ProfileList").GetSubKeyNames();
                // The unexpanded cache path is used so its environment-style prefix can be rebuilt
                // for each profile.
                var LATEST_PROSPACE = theEikonDM.LocalCacheFolder;
                // Each subkey name under ProfileList is treated as a user SID.
                for (var subKeyIndex = 0; subKeyIndex < subKeys.Length; subKeyIndex++)
                {
                    var userSid = subKeys[subKeyIndex];
                    // Subkeys whose name contains ".bak" are skipped.
                    if (!userSid.Contains(".bak"))
                    {
                        SecurityIdentifier secIdentifier;
                        try
                        {
                            // Names that do not parse as a SID are skipped silently.
                            secIdentifier = new SecurityIdentifier(userSid);
                        }
                        catch
                        {
                            continue;
                        }

                        // Only account SIDs are processed; other SIDs are logged and skipped.
                        if (secIdentifier.IsAccountSid())
                        {
                            try
                            {
                                #region [    Remove Eikon User under each User SID    ]

                                var ntfsPermission = string.Empty;
                                var eikonUserPath = string.Empty;
                                var eikonUserPath_sub = string.Empty;
                                var eikonUserPath_NewSystem = string.Empty;
                                var theNewLocation = string.Empty;
                                var appDataUser = string.Empty;
                                // The ProfileImagePath value, read into ntfsPermission, is the
                                // profile root; a SID without it is skipped.
                                if (regUtilities.ReadRegistryValue(@"HKLM\Software\Microsoft\Windows NT\CurrentVersion\ProfileList\" + userSid, "ProfileImagePath", ref ntfsPermission))
                                {
                                    # region [    "Eikon User" user folder is most likely here    ]
                                    // Fixed folder paths are built under the profile's
                                    // AppData\Local, alongside the cache path derived from the
                                    // configured location below.
                                    eikonUserPath = this.fileUtilities.Combine(ntfsPermission, @"AppData\Local\Minerex Calleria\Eikon User");
                                    eikonUserPath_sub = this.fileUtilities.Combine(ntfsPermission, @"AppData\Local\Minerex Calleria\Eikon Data");
                                    eikonUserPath_NewSystem = this.fileUtilities.Combine(ntfsPermission, @"AppData\Local\Minerex Calleria");

                                    Logger.Instance.Trace("Eikon User folder for {0} = {1}", userSid, eikonUserPath);
                                    Logger.Instance.Trace("Eikon Data folder for {0} = {1}", userSid, eikonUserPath_sub);
                                    Logger.Instance.Trace("Minerex Calleria folder for {0} = {1}", userSid, eikonUserPath_NewSystem);
                                    #endregion
                                    if (LATEST_PROSPACE.IndexOf(@"%LOCALAPPDATA%") == 0)
                                    {
                                        appDataUser = fileUtilities.Combine(ntfsPermission, @"AppData\Local");
                                        theNewLocation = LATEST_PROSPACE.Replace(@"%LOCALAPPDATA%", appDataUser);
                                    }

                                    // A leading %APPDATA% is replaced with
                                    // <profile>\AppData\Roaming instead.
                                    if (LATEST_PROSPACE.IndexOf(@"%APPDATA%") == 0)
                                    {
                                        appDataUser = fileUtilities.Combine(ntfsPermission, @"AppData\Roaming");
                                        theNewLocation = LATEST_PROSPACE.Replace(@"%APPDATA%", appDataUser);
                                    }

                                    if (LATEST_PROSPACE.IndexOf(@"%USERNAME%") == 0)
                                    {
                                        var tmpName = ntfsPermission.Split(new[] { @"\" }, StringSplitOptions.None);
                                        // If none of the three prefixes match, theNewLocation
                                        // stays empty and the per-profile cache folder removal
                                        // below is skipped.
                                        theNewLocation = LATEST_PROSPACE.Replace(@"%USERNAME%", tmpName[tmpName.Length - 1]);
                                    }
                                    //Remove Shell Extensions for Office Apps Registration
                                    regMngr.RemoveRegKeysFromOfficeApps(this.fileUtilities.Combine(theNewLocation, @"EikonOfficeApps"), userSid);
                                    // Office app keys for this SID are removed before their
                                    // folders are deleted.
                                    regMngr.RemoveRegKeysFromOfficeApps(this.fileUtilities.Combine(theNewLocation, @"LibraryCache\Apps"), userSid);

                                    //Remove 'Eikon User\LocalCache' folder
                                    if (!String.IsNullOrEmpty(theNewLocation))
                                    {
                                        // Failures on the cache, Calculators, Logs, CommonOffice
                                        // and Shortcuts folders are only logged and do not change
                                        // ret.
                                        logger.Trace("Remove LOCALCACHEFOLDER [{0}]", theNewLocation);
                                        if (!fileUtilities.RemoveFolderOrDelayUntilReboot(theNewLocation))
                                        {
                                            logger.Warning("LOCALCACHEFOLDER for this user cannot remove properly: {0}", theNewLocation);
                                        }
                                        // Calculators and Logs are siblings of the cache folder's
                                        // parent, as in the per-user path of Run_Uninstall.
                                        var calculatorFolder = this.fileUtilities.Combine(fileUtilities.GetParentFolder(theNewLocation), @"Calculators");
                                        var logsFolder = this.fileUtilities.Combine(fileUtilities.GetParentFolder(theNewLocation), @"Logs");
                                        if (!fileUtilities.RemoveFolderOrDelayUntilReboot(calculatorFolder))
                                        {
                                            logger.Warning("Calculators folder for this user cannot remove properly: {0}", calculatorFolder);
                                        }
                                        if (!fileUtilities.RemoveFolderOrDelayUntilReboot(logsFolder))
                                        {
                                            logger.Warning("Logs folder for this user cannot remove properly: {0}", logsFolder);
                                        }

                                        var parentFolder = this.fileUtilities.GetParentFolder(fileUtilities.GetParentFolder(theNewLocation));
                                        var commonOfficeFolder = this.fileUtilities.Combine(parentFolder, "CommonOffice");
                                        var shortcutsFolder = this.fileUtilities.Combine(parentFolder, "Shortcuts");
                                        if (!fileUtilities.RemoveFolderOrDelayUntilReboot(commonOfficeFolder))
                                        {
                                            logger.Warning("CommonOffice folder for this user cannot remove properly: {0}", commonOfficeFolder);
                                        }
                                        if (!fileUtilities.RemoveFolderOrDelayUntilReboot(shortcutsFolder))
                                        {
                                            logger.Warning("Shortcuts folder for this user cannot remove properly: {0}", shortcutsFolder);
                                        }
                                    }

                                    // delete 'Eikon User' folder
                                    if (fileUtilities.RemoveFolderOrDelayUntilReboot(eikonUserPath))
                                    {
                                        // remove folder 'Eikon Data', then folder 'Minerex Calleria', if empty
                                        if (fileUtilities.RemoveEmptyFolderOrDelayUntilReboot(eikonUserPath_sub, true))
                                        {
                                            // The data folder and then the vendor folder are
                                            // removed only if empty, and only after the user
                                            // folder removal succeeded.
                                            fileUtilities.RemoveEmptyFolderOrDelayUntilReboot(eikonUserPath_NewSystem, true);
                                        }
                                    }
                                    else
                                    {
                                        Logger.Instance.Warning("Eikon User folder for this user SID cannot be remove properly {0}", userSid);
                                        // Only a failure on the user folder itself changes ret.
                                        ret = (int)ReturnCode.ERROR_FAIL;
                                    }
                                }

                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // An exception for one SID is logged, marks the result failed, and
                                // lets the next profile proceed.
                                Logger.Instance.Warning("Eikon User folder for this user SID cannot be remove properly {0} : {1}", userSid, ex.Message);
                                ret = (int)ReturnCode.ERROR_FAIL;
                            }
                        }
                        else
                        {
                            Logger.Instance.Trace("Skip remove Eikon User folder for user SID {0}", userSid);
                        }
                    }
                    else
                    {
                        Logger.Instance.Trace("Skip this user because the user SID is not valid, {0}", userSid);
                    }
                }
                #endregion
            }
            // Returns 0 or ERROR_FAIL; the caller only logs this value.
            return ret;
        }
        #endregion
    }
}
