/*
 * Runs the "Rollback" command. Execute first takes a machine-wide mutex named after the install
 * ID, then picks one of two paths. If a 3.x TRD backup file is found and the product is not
 * installed or not recovered, it may relaunch itself through ReRun, waits for running processes to
 * close, loads the pre-4 configuration from that backup and calls DoRollback3X; DoRollback3X
 * uninstalls the current version, reinstalls the cached MSI packages and restores configuration
 * and shortcuts. Otherwise it takes the 4.x path: it checks CanInstall, selects a rollback
 * version, writes a temporary install-workflow XML and passes it to RunInstallPackage through the
 * pathToDirectWorkflow field. Both paths share currentStep and totalSteps to drive the UI progress
 * display.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Installation;
using MSIUtilities = QUADARIO.EikonDM.Utilities.MSIUtilities;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Controller;
using System.Security.AccessControl;
using System.Security.Principal;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Command object that holds the utilities cached by Initialize plus the step counters used for
    /// progress; Execute is the only entry point that does any work.
    /// </summary>
    internal class RollbackCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Set only by Initialize, which Execute calls on first use; the private methods assume
        /// these references are already filled.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Holds the temporary workflow XML path. The 4.x branch of Execute fills it after writing
        /// the file, and RunInstallPackage reads it back. It stays empty on the 3.x path.
        /// </summary>
        private string pathToDirectWorkflow = string.Empty; 
        private IEikonDM theEikonDM;
        private IFileUtilities fileUtilities;
        private ISystemUtilities systemUtilities;
        private IXmlUtilities xmlUtilities;

        /// <summary>
        /// Lets Execute skip Initialize when the command was already initialized by its caller.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Step total reported to the UI. Execute resets it with GetTotalSteps before either path
        /// starts counting.
        /// </summary>
        private int totalSteps = 0;
        /// <summary>
        /// Current step, advanced before each StartProcessing call and passed to FinishExecution so
        /// the UI can show how far the run got.
        /// </summary>
        private int currentStep = 0;

        /// <summary>
        /// Stored by Execute before its null check, so it can hold null when Execute returns early.
        /// </summary>
        private IUIObject theUIObject = null;

        #endregion Fields

        /// <summary>
        /// One cached MSI package found in the 3.x setup cache. DoRollback3X keys these records by
        /// string ID and later installs from msiPath.
        /// </summary>
        class MSIInfo
        {
            public string msiPath;
            public string productName;
            public string stringID;
            public string version;

            /// <summary>
            /// Copies the four values unchanged; nothing is validated, so empty strings read from
            /// the MSI are kept as they are.
            /// </summary>
            public MSIInfo(string msiPath, string productName, string stringID, string version)
            {
                this.msiPath = msiPath;
                this.productName = productName;
                this.stringID = stringID;
                this.version = version;
            }

            private MSIInfo()
            {
            }
        }
        

        #region ICommand implementation

        /// <summary>
        /// Initialize command with environment objects
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            // Every utility reference is taken from the same IEikonDM, so the logger and helpers
            // match the instance that is being rolled back.
            this.logger = theEikonDM.logger;
            this.theEikonDM = theEikonDM;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.systemUtilities = theEikonDM.systemUtilities;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.initialized = true;
        }

        /// <summary>
        /// Execute an command
        /// 
        /// This function should not refer to UI to execute the command, but it contains calls to the logger.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            // Returns 0 without doing any work; the rollback itself runs only through Execute,
            // which also needs a UI object.
            return 0;
        }

        /// <summary>
        /// Get the name of the command
        /// </summary>
        public string GetName()
        {
            // Name under which the command is registered and matched.
            return "Rollback";
        }

        /// <summary>
        /// Get an example of a command line which invokes this command
        /// </summary>
        public string GetExample()
        {
            // Sample switch showing how the command is chosen on the command line.
            return "_execute=ROLLBACK";
        }

        /// <summary>
        /// Return help about this command
        /// </summary>
        public string GetHelp()
        {
            // Fixed help text; it does not list the parameters the command reads.
            return "This is the Rollback command.";
        }

        /// <summary>
        /// Export an XML string which is a call to this command
        /// </summary>
        public string ExportToXML()
        {
            // Produces an empty string, so no XML call is exported for this command.
            return "";
        }

        /// <summary>
        /// Counts the UI steps for each path. The 4.x path gets the two base steps, which match its
        /// "checking backup" and "rollback" increments. The 3.x path gets 2 + 3 = 5, matching
        /// "Check process" in Execute and the backup check, uninstall, rollback and configuring
        /// steps in DoRollback3X.
        /// </summary>
        public int GetTotalSteps(bool is3xRollback = false)
        {
            // Both paths start from these two base steps; the 3.x branch adds three more below.
            int subTotalSteps = 0;

            //This step allow to run the rerun mode
            subTotalSteps++;

            //this step stops the LA service
            subTotalSteps++;

            // Only the 3.x path passes true; Execute calls GetTotalSteps() for the 4.x path and
            // gets 2.
            if (is3xRollback)
            {
                //Checking backup step
                subTotalSteps++;

                //Rollback step
                subTotalSteps++;

                //kill all process
                subTotalSteps++;
            }

            // Returns either 2 or 5; there is no other combination.
            return subTotalSteps;
        }

        /// <summary>
        /// Execute a command and update a UI object
        /// </summary>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Scoped log block named after the class and method; disposing it at the end of the
            // using closes the block for every return path.
            using (var blocLog = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                this.theUIObject = theUIObject;

                // Both arguments are required. Returning here happens before the mutex or any UI
                // call, so nothing has to be finished or released.
                if (theEikonDM == null || theUIObject == null)
                {
                    return (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;
                }

                // Initialize is run lazily so the cached utilities are in place before the 3.x or
                // 4.x code uses them.
                if (!initialized)
                {
                    Initialize(theEikonDM);
                }

                #region Acquire Mutex

                bool createdNew = false;
                // The "Global\" prefix puts the mutex in the machine-wide namespace, so instances
                // in different sessions with the same InstallID compete for it.
                string mutexName = "Global\\" + theEikonDM.InstallID;
                // Grants the World SID full control so processes under other accounts, such as an
                // elevated or relaunched instance, can open the same named mutex.
                MutexAccessRule theMutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                MutexSecurity mutexSecurity = new MutexSecurity();
                mutexSecurity.AddAccessRule(theMutexRule);

                // The mutex is requested as initially owned. If createdNew comes back false,
                // another process had already created the name. The using statement disposes the
                // handle on every return inside it.
                using (Mutex mutex = new Mutex(true, mutexName, out createdNew, mutexSecurity))
                {
                    #endregion

                    // A recovered run is allowed to go on even when the mutex already exists; any
                    // other second instance reports ANOTHER_INSTANCE_RUNNING and stops.
                    if (!createdNew && !theEikonDM.IsRecovered)
                    {
                        theEikonDM.logger.Information(theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG"));
                        theUIObject.FinishExecution(currentStep, totalSteps, (int)Constant.ErrorCode.ANOTHER_INSTANCE_RUNNING);
                        return (int)Constant.ErrorCode.ANOTHER_INSTANCE_RUNNING;
                    }

                    // InstalledVersions can be null; in that case the 3.x cleanup is skipped
                    // entirely.
                    if (theEikonDM.InstalledVersions != null)
                    {
                        // Removes every 3.x install when more than one is present, or when exactly
                        // one is present and Keep_backup is "0". For example, one version with
                        // Keep_backup "1" is left in place.
                        if (theEikonDM.InstalledVersions.Length > 1 || (theEikonDM.InstalledVersions.Length == 1 && theEikonDM.parameters.GetValue(Constant.Command.Keep_backup) == "0"))
                            theEikonDM.RemoveAll3x();
                    }

                    // The 3.x search runs when the product is not installed or the run is not a
                    // recovery; a recovered run with the product installed goes straight to the
                    // 4.x rollback.
                    if ((!theEikonDM.IsInstalled) || (!theEikonDM.IsRecovered))
                    {
                        string trdXmlBackupPath = string.Empty;
                        // Searches the common application data TR folder first, non-recursively;
                        // the local application data folder is tried only when that search finds
                        // nothing. The first match is used.
                        string[] locationList = fileUtilities.SearchFileByPattern(fileUtilities.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constant.TRFolder), Constant.CommonTRDBackupFilePattern, false);
                        if (locationList.Length == 0)
                            locationList = fileUtilities.SearchFileByPattern(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constant.TRFolder), Constant.CommonTRDBackupFilePattern, false);
                        if (locationList.Length > 0)
                            trdXmlBackupPath = locationList[0];
                        // A 3.x backup counts as present only if a path was found and the file
                        // still exists; otherwise control falls through to the 4.x rollback.
                        if (!String.IsNullOrWhiteSpace(trdXmlBackupPath) && FileUtilities.FileExists((trdXmlBackupPath)))
                        {
                            // Sends the ROLLBACK3X data key with an empty value so the UI can
                            // switch to the 3.x rollback display.
                            theUIObject.SetData("ROLLBACK3X", "");

                            // On a first, non-recovered run the work is handed to a relaunched
                            // instance. This process only reports the outcome of ReRun and
                            // returns.
                            if (!theEikonDM.IsReRun() && !theEikonDM.IsRecovered)
                            {
                                //We can only run the rollback in Rerun mode to the locations: TEMP or APPDATA, uppon the rollback action.
                                bool canElevate = (theEikonDM.CanElevate() || theEikonDM.UserIsAdmin) && (theEikonDM.PerMachine || theEikonDM.PreEikon4Config.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase));
                                // The relaunched instance logs to the same file name, placed under
                                // TempPath\EikonDM\Logs at log level 5.
                                string filename = logger.GetDefaultFilename();
                                string filePath = fileUtilities.Combine(theEikonDM.TempPath, "EikonDM\\Logs");
                                string reRunResult = theEikonDM.ReRun(true, canElevate, "_logFilePath=" + filePath + " _logFileName=" + filename + " _logLevel=5", false, false, "");
                                // A non-empty string from ReRun means the relaunch failed. The UI
                                // is finished with ERROR_WHILE_RERUN, while the caller receives
                                // ERROR_IN_COMMAND_LINE.
                                if (!String.IsNullOrEmpty(reRunResult))
                                {
                                    theUIObject.SetProgressText(theEikonDM.GetMessage("ERROR_WHILE_RERUN"));
                                    theUIObject.FinishExecution(currentStep, totalSteps, (int)Constant.ErrorCode.ERROR_WHILE_RERUN);
                                    logger.Error("Failed to run the rerun mode -> {0}", reRunResult);
                                    return (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;
                                }
                                else
                                {
                                    // After a successful relaunch this UI is closed and
                                    // REBOOT_NEEDED is returned, leaving the rollback to the new
                                    // instance.
                                    theUIObject.SetData(Constant.UIAction.CLOSE);
                                    return (int)Constant.ErrorCode.REBOOT_NEEDED;
                                }
                                
                            }



                            // Five steps for the 3.x path; counting restarts at zero for this run.
                            totalSteps = GetTotalSteps(true);
                            currentStep = 0;

                            currentStep++;
                            // Step 1 of 5. DoRollback3X continues the count from here through
                            // currentStep.
                            theUIObject.StartProcessing(currentStep, totalSteps, "Check process");


                            theUIObject.SetProgressText(theEikonDM.GetMessage("CHECKINGPROCESS_MSG"));
                            theUIObject.SetData(Constant.UIAction.SHOW_PROGRESSBAR);

                            // A per-machine rollback needs admin rights. This returns
                            // USER_NOT_ADMIN without calling FinishExecution.
                            if (!theEikonDM.UserIsAdmin && theEikonDM.PerMachine)
                            {
                                logger.Warning(theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"));
                                return (int)Constant.ErrorCode.USER_NOT_ADMIN;
                            }


                            //Kill all dependent processes if needed
                            if (theEikonDM.parameters.GetValue(Constant.Command.Key_KillDependentProcesses) == "1")
                            {
                                // Dependent processes are killed forcibly only when
                                // Key_KillDependentProcesses is exactly "1".
                                systemUtilities.ForceKillDependentProcesses();
                            }

                            bool shouldContinue = true;

                            //We skip EikonDeploymentManager process because in this case we want first to terminate it
                            //Once the Eikon Desktop processes and services are closed.
                            //It can mean, that if the current EikonDM command is launched in System account,
                            //And the current user has an Eikon Desktop process running it will not be closed and the command will fail.
                            int checkProcess = CheckProcessRunning(theUIObject, ref shouldContinue, false);
                            // Any non-zero code from CheckProcessRunning, which is
                            // CANT_ROLLBACK_WITH_ERROR, stops the rollback before the backup is
                            // read.
                            if (checkProcess != 0)
                                return checkProcess;


                            //PreEikon 4.5 rollback from TRD_8.xml.bk
                            EikonDM.Instance.PreEikon4Config.InitializeFromFile(trdXmlBackupPath);

                            // The pre-4 configuration was just loaded from the found backup
                            // through EikonDM.Instance. DoRollback3X reads PreEikon4Config from
                            // the theEikonDM argument.
                            int rollback3XResult = 0;

                            rollback3XResult = this.DoRollback3X(theEikonDM, theUIObject);
                            return rollback3XResult;
                        }
                    }


                    //4.x rollback

                    int result = (int)Constant.ErrorCode.ALL_OK;
                    // Cleared when no backup version exists or the install fails; it gates the
                    // workflow, install, shortcut and switchover steps.
                    bool shouldInstall = true;

                    // Two steps for the 4.x path: checking the backup, then the rollback install.
                    totalSteps = GetTotalSteps();
                    currentStep = 0;

                    bool reopenRollbackWorkflow = false;

                    string canInstallMessage = "";
                    // CanInstall fills canInstallMessage. Any code other than ALL_OK is shown with
                    // that message and returned unchanged.
                    result = theEikonDM.CanInstall(ref canInstallMessage);
                    theUIObject.SetData(Constant.UIAction.HIDE_PROGRESSBAR);

                    if (result != (int)Constant.ErrorCode.ALL_OK)
                    {
                        theUIObject.SetProgressText(canInstallMessage);
                        theUIObject.FinishExecution(currentStep, totalSteps, result);
                        logger.Warning("Cannot rollback product with : {0}", canInstallMessage);
                        return result;
                    }

                    string rollbackVersion = string.Empty;

                    // This first selection only supplies rollbackVersion for the
                    // shortcut-provision test and the rerun decision. Its success flag is checked
                    // by the second call below.
                    ObjectProvider.GetInstance<IProductManager>().SelectRollBackVersion(out rollbackVersion);

                    string installedFolder = string.Empty;
                    // Looks up the installed folder name for the chosen version. The folder is
                    // compared to the version string on the next line.
                    theEikonDM.GetInstalledFolderFromVersion(rollbackVersion, ref installedFolder);

                    // True for a per-user install whose rollback version is non-empty and equal to
                    // its installed folder name. For example, version "4.0.38" with folder
                    // "4.0.38" gives true; an empty version always gives false.
                    bool isShortcutProvision = theEikonDM.PerUser
                                                                && (!(string.IsNullOrEmpty(rollbackVersion))
                                                                && rollbackVersion == installedFolder);

                    // A relaunch happens only on the first run, for per-machine or
                    // shortcut-provision rollbacks, and only when not recovering; every other case
                    // continues in this process.
                    if (!theEikonDM.IsReRun())
                    {
                        if (theEikonDM.PerMachine || isShortcutProvision)
                        {
                            if (!theEikonDM.IsRecovered)
                            {
                                // Unlike the 3.x branch, elevation here also requires PerMachine,
                                // so a per-user shortcut-provision relaunch is not elevated.
                                bool canElevate = (theEikonDM.CanElevate() || theEikonDM.UserIsAdmin) && theEikonDM.PerMachine;
                                string reRunResult = theEikonDM.ReRun(true, canElevate);
                                if (!String.IsNullOrEmpty(reRunResult))
                                {
                                    // The text returned by ReRun itself is shown to the user, and
                                    // details are hidden before finishing with ERROR_WHILE_RERUN.
                                    theUIObject.SetProgressText(reRunResult);
                                    theUIObject.SetData(Constant.UIAction.HIDE_DETAILS);
                                    theUIObject.FinishExecution(currentStep, totalSteps, (int)Constant.ErrorCode.ERROR_WHILE_RERUN);
                                    logger.Error("Failed to run the rerun mode.");
                                    return (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;
                                }
                                else
                                {
                                    // The relaunched instance carries on; this one closes its UI
                                    // and returns REBOOT_NEEDED.
                                    theUIObject.SetData(Constant.UIAction.CLOSE);
                                    return (int)Constant.ErrorCode.REBOOT_NEEDED;
                                }
                            }
                        }
                    }

                    currentStep++;
                    // Step 1 of 2: the backup check.
                    theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("CheckingBackupStep_MSG"));
                    theUIObject.SetData(Constant.UIAction.SHOW_PROGRESSBAR);

                    // If no rollback version can be selected, the result becomes
                    // CANT_ROLLBACK_WITH_NO_BACKUP and the install is skipped. FinishExecution
                    // below still reports the failure.
                    if (!ObjectProvider.GetInstance<IProductManager>().SelectRollBackVersion(out rollbackVersion))
                    {
                        result = (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP;
                        logger.Error(theEikonDM.GetMessage("NoBackup_MSG"));
                        shouldInstall = false;
                    }

                    string addons = string.Empty;
                    // This local copy hides the field of the same name until it is copied into the
                    // field after the XML is written.
                    string pathToDirectWorkflow = string.Empty;
                  
                    if (shouldInstall)
                    {
                        pathToDirectWorkflow = "";
                        // A random file name in TempPath keeps concurrent or leftover workflow
                        // files apart. Any existing file with the same name is removed before
                        // writing.
                        pathToDirectWorkflow = fileUtilities.Combine(theEikonDM.TempPath, "RollbackWorkflow_" + fileUtilities.GetRandomFileName() + ".xml");
                        logger.Trace("directWorkflowFile={0}", pathToDirectWorkflow);
                        if (fileUtilities.FileExists(pathToDirectWorkflow))
                        {
                            fileUtilities.RemoveFile(pathToDirectWorkflow);
                        }

                        string installedFolderRollback = string.Empty;
                        // The rollback version is mapped to its folder name so the add-on list can
                        // be read from that version's own Eikon.xml.
                        theEikonDM.GetInstalledFolderFromVersion(rollbackVersion, ref installedFolderRollback);
                        // Built as the parent of InstallFolder, plus the rollback folder, plus
                        // Bin\Eikon.xml. For example, InstallFolder "C:\P\Cur" with folder
                        // "4.0.38" gives "C:\P\4.0.38\Bin\Eikon.xml".
                        string eikonxmlpath = fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), installedFolderRollback + "\\Bin\\Eikon.xml");
                        string addonList = string.Empty;

                        // If the file is missing or fails to load, addonList stays empty and only
                        // the product component is rolled back.
                        if (fileUtilities.FileExists(eikonxmlpath))
                        {
                            XmlDocument eikonxml = new XmlDocument();
                            if (xmlUtilities.loadDocumentFromUrl(ref eikonxml, eikonxmlpath) == (int)Constant.ErrorCode.ALL_OK)
                            {
                                // Each Add-on node's text is appended with a trailing '|'. For
                                // example, nodes A and B give "A|B|".
                                XmlNodeList addonNodeList = eikonxml.SelectNodes("//Version/Add-ons/Add-on");
                                for (int i = 0; i < addonNodeList.Count; i++)
                                {
                                    addonList = addonList + addonNodeList[i].InnerText + "|";
                                }
                                addonList.TrimEnd('|');
                            }
                        }


                        // Puts the product component first. For example, with add-ons A and B this
                        // gives PRODUCT|A|B| before any trimming.
                        addons = Constant.Components.PRODUCT + "|" + addonList;
                        
                        // Produces <install RollbackVersion="v" PackageType="Product"><switch
                        // ComponentList="PRODUCT|A|B"/></install>, with the trailing '|' trimmed
                        // from the component list.
                        string instParams = "<install RollbackVersion=\"" + rollbackVersion + "\" PackageType=\"Product\">";
                        instParams += "<switch ComponentList=\"" + addons.TrimEnd('|') + "\"/>";
                        instParams += "</install>";
                        logger.Trace("xmlString={0}", instParams);
                        // Written with overwrite set. The returned code is replaced by the
                        // RunInstallPackage result further down.
                        result = xmlUtilities.WriteXmlStringToFile(instParams, pathToDirectWorkflow, true);
                        // RunInstallPackage reads the workflow path from the field, so it must be
                        // set before that call.
                        this.pathToDirectWorkflow = pathToDirectWorkflow;
                    }

                    if (shouldInstall)
                    {
                        currentStep++;
                        // Step 2 of 2: the rollback install.
                        theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("RollbackStep_MSG"));

                        // Receives the untrimmed component string, so the product entry and each
                        // add-on are checked against the backup product's setup cache.
                        CheckServicePrivilegeAndRegistryKeys(addons);

                        // Runs the workflow written above and returns its install result.
                        result = RunInstallPackage(theEikonDM, theUIObject);

                        // A failed install suppresses the shortcut and switchover work below, but
                        // the error code is still reported and returned.
                        if (result != (int)Constant.ErrorCode.ALL_OK)
                        {
                            shouldInstall = false;
                        }

                        //Manage shortcuts and GAC if STAGE COMPLETE
                        if( shouldInstall && theEikonDM.SwitchCompleteFlag)
                            theEikonDM.ManageShortcut(Constant.Command.FLAG_BUILD_PF,null);

                        // After a successful install that set SwitchCompleteFlag, the switchover
                        // tool runs only for rollback versions at or above 4.0.31000. For example,
                        // "4.0.38000" runs it and "4.0.30000" does not.
                        if ((shouldInstall) && (theEikonDM.SwitchCompleteFlag))
                        {
                            if (SystemUtilities.CompareVersion(rollbackVersion, "4.0.31000") >= 0)
                            {
                                //if we rollback to 438 or above Eikon.exe will already be placed in the product version bin folder
                                //so resolving the   "%ProductFolder%\Eikon.exe"  reference with Eikon.exe per machine or per user.
                                ObjectProvider.GetInstance<IProductManager>().RunSwitchoverTool();
                            }
                        }

                    }
                    // Reports the final code to the UI, both on success and when the backup or
                    // install step failed.
                    if (!reopenRollbackWorkflow)
                        theUIObject.FinishExecution(currentStep, totalSteps, result);

                    // Returning from inside the using blocks disposes the mutex handle and closes
                    // the log block.
                    return (result);
                    #region Mutex release

                    //Releasing Mutex
                }
                #endregion
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Installs the rollback version from the workflow file. It points IInstallMethod at
        /// pathToDirectWorkflow and runs InstallWorkflow. On success with SwitchCompleteFlag it
        /// sets or clears the rollback flag, writes the registration file, then either saves the
        /// pending updates and signals the update scheduler, or deletes the pending updates file.
        /// </summary>
        int RunInstallPackage(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var blocLog = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Uses the currentStep and totalSteps values left by Execute, so no extra step is
                // counted for the install.
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("InstallingProductStep_MSG"));
                theUIObject.SetProgressText(theEikonDM.GetMessage("InstallingProgress_MSG"), true);

                // Only a default; InstallWorkflow.Install always overwrites it.
                int result = (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;

                theUIObject.IncreaseProgressLevel();

                theUIObject.DecreaseProgressLevel();
                //We set the install method to direct
                var installMethod = ObjectProvider.GetInstance<IInstallMethod>();
                // The install method must be told about the workflow file before InstallWorkflow
                // reads the same path.
                installMethod.SetInstallMethod(this.pathToDirectWorkflow);
                InstallWorkflow installWorkflow = new InstallWorkflow(theEikonDM, theUIObject, this.pathToDirectWorkflow, false);

                // Paired with the DecreaseProgressLevel before the return, so the caller's
                // progress level is restored.
                theUIObject.IncreaseProgressLevel();
                result = installWorkflow.Install();

                if (result == (int)Constant.ErrorCode.ALL_OK && theEikonDM.SwitchCompleteFlag)
                {
                    // When the run came from a check-update call (value "1"), the rollback flag is
                    // removed; otherwise it is set. Both happen only after a successful
                    // switch-complete install.
                    if (theEikonDM.parameters.GetValue(Constant.Command.calledByCheckUpdateKey) == "1")
                    {
                        theEikonDM.RemoveRollbackFlag();
                    }
                    else
                    {
                        theEikonDM.SetRollbackFlag();
                    }
                }

                // Written whatever the install result was.
                theEikonDM.WriteRegistrationInformationFile();

                // Either pending file existing is enough. The pending updates are saved, dependent
                // processes are added, and the scheduler is signalled; otherwise the pending
                // updates file is deleted.
                if (fileUtilities.FileExists(theEikonDM.PendingInstallWorkflowPath) || fileUtilities.FileExists(theEikonDM.PendingUpdatesPath))
                {
                    theEikonDM.SavePendingUpdatesFile();

                    //Adding dependent processes to pending updates xml file
                    theEikonDM.AddDependentProcessesToPendingUpdatesFile();

                    //Send the ReadyToSwitch signal, in order for the update service to know that everything is ready to be switched
                    string pipename = theEikonDM.parameters.GetValue(Constant.Command.Key_PipeName);
                    // Falls back to Constant.UpdateScheduler when no pipe name was passed, or when
                    // only whitespace was passed.
                    if (String.IsNullOrWhiteSpace(pipename))
                        pipename = Constant.UpdateScheduler;
                    string response = String.Empty;
                    // The pipe name is Constant.PipeName plus the chosen name. The payload is
                    // ReadyToSwitch followed by Constant.Null; the response is not inspected.
                    Pipe.SendData(Constant.PipeName + pipename, Constant.ReadyToSwitch + Constant.Null, ref response);
                    //End of the ReadyToSwitch
                }
                else
                {
                    theEikonDM.DeletePendingUpdatesFile();
                }

                theUIObject.DecreaseProgressLevel();

                return result;
            }
        }


        /// <summary>
        /// Rolls back to a 3.x install from its setup cache. It checks that the backup exists and
        /// maps cached MSI packages by string ID. It then confirms that the main version and every
        /// tracked add-on have a package, uninstalls the current version and installs the packages.
        /// Finally it restores configuration through RunRdmcConfig and copies back shortcuts. It
        /// continues the step count from Execute (steps 2 to 5 of 5).
        /// </summary>
        int DoRollback3X(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var blocLog = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string addon = string.Empty;


                // The add-on list comes from the pre-4 configuration loaded in Execute; it is read
                // twice, once to verify and once to install.
                int addonCnt = theEikonDM.PreEikon4Config.PreEikon4AddonDatabase.Count;
                MSIInfo mi = null;
                //Information for the IM command
                string imParameter = string.Empty;

                //For users to choose the downgrade version.
                string downgradeVersion = theEikonDM.PreEikon4Config.VersionDesktop;
                // Accumulated result: the backup checks set CANT_ROLLBACK_WITH_NO_BACKUP, and any
                // failed MSI install sets CANT_ROLLBACK_WITH_ERROR without stopping later
                // installs.
                int imResult = 0;



                // #################### Backup is missing: error message ####################
                currentStep++;

                    
                // Step 2 of 5: the backup check.
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("CheckingBackupStep_MSG"));
                theUIObject.SetProgressText(theEikonDM.GetMessage("CheckingBackupStep_MSG"), true);


                // All three checks run, and any one of them can mark the backup as missing: the
                // TRD XML, at least one cached MSI, and the 3.x install folder.
                if (!fileUtilities.FileExists(theEikonDM.PreEikon4Config.PathToTRDXML))
                {
                    imResult = (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP;
                }

                if (fileUtilities.SearchFileByPattern(theEikonDM.PreEikon4Config.SetupCacheFolder, Constant.PatternConstant.strMsi3XSearch, true).Length <= 0)
                {
                    imResult = (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP;
                }
        
                if (!(fileUtilities.FolderExists(theEikonDM.PreEikon4Config.InstallFolder)))
                {
                    imResult = (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP;
                }

                //Cannot find rollback version
                if (imResult == (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP)
                {
                    theUIObject.SetProgressText(theEikonDM.GetMessage("NoBackup_MSG"));
                    theUIObject.SetData(Constant.UIAction.HIDE_DETAILS);
                    // The UI is finished with ERROR_WHILE_RERUN, while the method returns
                    // CANT_ROLLBACK_WITH_NO_BACKUP to Execute.
                    theUIObject.FinishExecution(currentStep, totalSteps, (int)Constant.ErrorCode.ERROR_WHILE_RERUN);
                    logger.Error(theEikonDM.GetMessage("NoBackup_MSG"));
                    return (imResult);
                }
                // #################### Backup is missing: error message: End ####################


                // Get msi path info from files
                string eikonStringID = string.Empty;
                string productName = string.Empty;
                string version = string.Empty;
                string patchVersion = string.Empty;
                string currentPatchVersion = string.Empty;

                // Maps string ID to package. When two packages share an ID, the one kept is the
                // later one, or the one with the higher patch version for the two main short
                // names.
                Dictionary<string, MSIInfo> dict = new Dictionary<string, MSIInfo>();

                // Same recursive search as the check above; every MSI under SetupCacheFolder is
                // inspected.
                string[] packages = fileUtilities.SearchFileByPattern(theEikonDM.PreEikon4Config.SetupCacheFolder, Constant.PatternConstant.strMsi3XSearch, true);
                for (int i = 0; i < packages.Length; ++i)
                {
                    // The key, name and version are cleared for each package so values from the
                    // previous package cannot leak into this entry.
                    eikonStringID = string.Empty;
                    productName = string.Empty;
                    version = string.Empty;

                    string msiPath = packages[i];

                    // Get StringID
                    string stringIDQuery = string.Format("SELECT ShortName, Version FROM StringID");
                    string output = string.Empty;
                    char[] charDel = new char[1] { '|' };
                    MSIInfo msiInfo = null;

                    // The single row is returned with columns joined by '|', so the split gives
                    // the ShortName at index 0 and the Version at index 1.
                    QUADARIO.EikonDM.Utilities.MSIUtilities.GetMSISingleLineQueryResult(msiPath, stringIDQuery, ref output, charDel);

                    string[] stringIDin = output.Split(charDel);



                    // The two main short names get a composite key of ShortName plus Version. For
                    // example, "EIKON" with "3.1" gives "EIKON3.1". Any other package uses its
                    // StringID property as the key.
                    if (stringIDin[0] == "EIKON" || stringIDin[0] == "EIKONOFFICE")
                    {
                        eikonStringID = stringIDin[0] + stringIDin[1];

                        QUADARIO.EikonDM.Utilities.MSIUtilities.GetMSIProperty(msiPath, Constant.TypeConstant.PatchVersion, ref patchVersion);

                        // Check if exist same product in dict
                        if (dict.ContainsKey(eikonStringID))
                        {
                            // An existing entry with the same key is compared by PatchVersion. For
                            // example, "1.2.10" beats "1.2.3" because Version compares the parts
                            // numerically. A newer package replaces the old one, while an older or
                            // equal one gets an empty key so it is skipped. If the stored patch
                            // version is empty, the new package overwrites the entry.
                            msiInfo = dict[eikonStringID];

                            QUADARIO.EikonDM.Utilities.MSIUtilities.GetMSIProperty(msiInfo.msiPath, Constant.TypeConstant.PatchVersion, ref currentPatchVersion);

                            if (currentPatchVersion != "" && currentPatchVersion != null)
                            {
                                Version oldVersion = new Version(currentPatchVersion);
                                Version newVersion = new Version(patchVersion);

                                if (newVersion > oldVersion)
                                {
                                    dict.Remove(eikonStringID);
                                }
                                else
                                {
                                    eikonStringID = string.Empty;
                                }
                            }
                        }
                    }
                    else
                    {
                        QUADARIO.EikonDM.Utilities.MSIUtilities.GetMSIProperty(msiPath, Constant.TypeConstant.StringID, ref eikonStringID);
                    }

                    // Read for every package, including ones that end up skipped, for the trace
                    // log and the MSIInfo record.
                    QUADARIO.EikonDM.Utilities.MSIUtilities.GetMSIProperty(msiPath, Constant.TypeConstant.ProductName, ref productName);
                    QUADARIO.EikonDM.Utilities.MSIUtilities.GetMSIProperty(msiPath, Constant.TypeConstant.ProductVersion, ref version);

                    // Packages without a key, including those that lost the patch-version
                    // comparison, are not recorded.
                    if (eikonStringID != "")
                    {
                        msiInfo = new MSIInfo(msiPath, productName, eikonStringID, version);
                        logger.Trace("Add information from msi to dict.");
                        logger.Trace("msiPath = {0}", msiPath);
                        logger.Trace("productName = {0}", productName);
                        logger.Trace("stringID = {0}", eikonStringID);
                        logger.Trace("version = {0}", version);

                        // For keys other than the composite ones, a later package with the same
                        // StringID simply replaces the earlier entry.
                        if (dict.ContainsKey(eikonStringID))
                        {
                            dict[eikonStringID] = msiInfo;
                        }
                        else
                        {
                            dict.Add(eikonStringID, msiInfo);
                        }
                    }
                }

                // Check Product's add-ons
                for (int i = 0; i < addonCnt; ++i)
                {
                    addon = theEikonDM.PreEikon4Config.PreEikon4AddonDatabase[i];
                    // Every listed add-on must have a cached package, except empty names and names
                    // containing "EEWM". One missing add-on aborts the rollback before anything is
                    // uninstalled.
                    if (!(addon.Contains("EEWM"))
                        && addon != ""
                        && !dict.ContainsKey(addon))
                    {
                        theUIObject.SetProgressText(theEikonDM.GetMessage("NoBackup_MSG"));
                        theUIObject.SetData(Constant.UIAction.HIDE_DETAILS);
                        theUIObject.FinishExecution(currentStep, totalSteps, (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP);
                        logger.Trace("Cannot find msi backup for add-on [{0}]", addon);
                        return (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP;
                    }
                }

                // VersionDesktop is used directly as the dictionary key, so it has to match the
                // stored key exactly, such as the composite ShortName-plus-Version key.
                if (!dict.ContainsKey(downgradeVersion))
                {
                    theUIObject.SetProgressText(theEikonDM.GetMessage("NoBackup_MSG"));
                    theUIObject.SetData(Constant.UIAction.HIDE_DETAILS);
                    theUIObject.FinishExecution(currentStep, totalSteps, (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP);
                    logger.Trace("Cannot find msi backup for [{0}]", downgradeVersion);
                    return (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_NO_BACKUP;
                }

                if (theEikonDM.IsRecovered)
                {
                    theUIObject.SetProgressText(EikonDM.Instance.GetMessage("RECOVERING_MSG"), true);
                }

                string imCmd = string.Empty;
                string instdir = theEikonDM.PreEikon4Config.InstallFolder;

                string imParam = string.Empty;

                // Builds the main package's command line. For example, a machine install with both
                // features gives INSTALLDIR="C:\X" ALLUSERS=1 PUBLIC_API=1 REGISTER_SERVICE=1.
                imParam = "INSTALLDIR=" + fileUtilities.AddDoubleQuote(instdir);

                string installtype = theEikonDM.PreEikon4Config.InstallType;
                // Compared case-sensitively here. "MACHINE" maps to the Windows Installer
                // per-machine setting ALLUSERS=1; any other value gives ALLUSERS="" for a per-user
                // install.
                if (installtype == "MACHINE")
                {
                    imCmd = "ALLUSERS=1";
                
                }
                else
                {
                    imCmd = "ALLUSERS=\"\"";                
                }
                imParam = imParam + " " + imCmd;

                // The Windows Installer properties PUBLIC_API and REGISTER_SERVICE are added only
                // when the 3.x configuration had those features enabled.
                if (theEikonDM.PreEikon4Config.FeaturePublicApi)
                    imParam += " " + "PUBLIC_API=1";

                if (theEikonDM.PreEikon4Config.FeatureUpdateService)
                    imParam += " " + "REGISTER_SERVICE=1";
         
            
                logger.Trace("Command to install main product msi is [{0}]", imParam);

                //uninstall Apps to be rollbacked
                //step
                currentStep++;
                // Step 3 of 5: uninstalling the current version, named by ProductName and
                // CurrentVersion.
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage1("UninstallProductProgress_MSG", theEikonDM.ProductName + " " + theEikonDM.CurrentVersion));
                theUIObject.SetProgressText(theEikonDM.GetMessage1("UninstallProductProgress_MSG", theEikonDM.ProductName + " " + theEikonDM.CurrentVersion), true);
                UninstallCommand ucuCmd = new UninstallCommand();

                // IsRollback is set to true before the UninstallCommand runs and is not reset in
                // this method. The uninstall's return value does not change imResult.
                theEikonDM.PreEikon4Config.IsRollback = true; //  Set is rollback
                ucuCmd.Execute(theEikonDM, theUIObject);

                // #################### Do Rollback ####################

                // install
                currentStep++;
                // Step 4 of 5: installing the backup packages.
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("RollbackStep_MSG"));
                theUIObject.DecreaseProgressLevel();

                theUIObject.SetProgressText(theEikonDM.GetMessage("RollbackStep_MSG"), true);

                theUIObject.IncreaseProgressLevel();

                theUIObject.SetProgressText(theEikonDM.GetMessage("InstallingProductStep_MSG"), true);


                // Always true at this point, because a missing main package already returned
                // above.
                if (dict.ContainsKey(downgradeVersion))
                {
                    logger.Trace("Install main product");
                    mi = dict[downgradeVersion];
                    // The MSI log goes to LogFolderExpand under a name derived from the package
                    // path.
                    string logFilename = QUADARIO.EikonDM.Utilities.MSIUtilities.GetDefaultMsiLogFilename(mi.msiPath, QUADARIO.EikonDM.Utilities.MSIUtilities.MSIAction.Install);
                    //Eikon Feature Beta will do the restore to the main Eikon msi directly
                    if (!QUADARIO.EikonDM.Utilities.MSIUtilities.InstallProduct(mi.msiPath, fileUtilities.Combine(theEikonDM.PreEikon4Config.LogFolderExpand, logFilename),
                        imParam, "msiUILevelNone", true))
                        imResult = (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_ERROR;

                }

                theUIObject.SetProgressText(theEikonDM.GetMessage("InstallingAddonProgress_MSG"), true);

                //Rollback the add-ons
                logger.Trace("Install {0} add-ons.", addonCnt);
                // Installs the add-ons in list order, skipping the same names the verification
                // loop skipped. A failed install records CANT_ROLLBACK_WITH_ERROR and the loop
                // continues.
                for (int i = 0; i < addonCnt; ++i)   // Install every add-on on list
                {
                    addon = theEikonDM.PreEikon4Config.PreEikon4AddonDatabase[i];
                    logger.Trace("Check string ID for [{0}] add-on.", addon);
                    if (!addon.Contains("EEWM") && addon != "" && dict.ContainsKey(addon))
                    {
                        logger.Trace("Install add-on [{0}]", addon);
                        mi = dict[addon];
                        string logFilename = QUADARIO.EikonDM.Utilities.MSIUtilities.GetDefaultMsiLogFilename(mi.msiPath, QUADARIO.EikonDM.Utilities.MSIUtilities.MSIAction.Install);

                        if (!MSIUtilities.InstallProduct(mi.msiPath, fileUtilities.Combine(theEikonDM.PreEikon4Config.LogFolderExpand, logFilename),
                            imParameter, "msiUILevelNone", true))
                            imResult = (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_ERROR;
                    }
                }

                theUIObject.DecreaseProgressLevel();

                currentStep++;
                // Step 5 of 5: configuration and shortcuts.
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("ConfiguringStep_MSG"));
                theUIObject.SetProgressText(theEikonDM.GetMessage("ConfiguringStep_MSG"), true);

                // Configuration
                int ret = 0;
                // A configuration failure only raises a warning in the UI; it does not change
                // imResult.
                ret = RunRdmcConfig();

                if (ret != 0)
                {
                    logger.Warning("Cannot apply backup configuration.");
                    theUIObject.Warning(theEikonDM.GetMessage("ConfigurationFailed_MSG"));
                }
            

                // Shortcut restoration is wrapped in nested try blocks. Any failure is logged at
                // trace level and never changes the result.
                try
                {
                    #region user manaul shortcut

                    // Step 1: Copy back backup shortcut(.lnk) files
                    //Get backup user manual shortcut files path
                    var shortcutInfomationPath = fileUtilities.Combine(theEikonDM.PreEikon4Config.SetupCacheFolder,
                                "Registration\\Shortcut\\ShortcutInformation.xml");

                    logger.Information("Configuring user manual shortcut file.");
                    try
                    {
                        if (fileUtilities.FolderExists(fileUtilities.GetParentFolder(shortcutInfomationPath)))
                        {
                            // Backup shortcuts are expected under the Registration\Shortcut folder
                            // of the setup cache, the folder that holds ShortcutInformation.xml.
                            DirectoryInfo backupUserManaulShortcutDir = new DirectoryInfo(fileUtilities.GetParentFolder(shortcutInfomationPath));
                            var sharedDocumentDir = backupUserManaulShortcutDir.GetDirectories();

                            //Get current user profile to join backup file sub path.
                            string currentUserProfile = fileUtilities.GetParentFolder(
                                        System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

                            //Get all the .lnk file
                            string[] lnkFiles = fileUtilities.SearchFileByPattern(backupUserManaulShortcutDir.ToString(), "*.lnk", true);

                            for (int i = 0; i < lnkFiles.Length; i++)
                            {
                                string dynamicPath = lnkFiles[i].Remove(0, backupUserManaulShortcutDir.ToString().Length);
                                string userShorcutPath = fileUtilities.Combine(currentUserProfile, dynamicPath);

                                //Replace the TaskBar and StartMenu shortcut , if exist in backup.
                                if (lnkFiles[i].ToLowerInvariant().Contains("TaskBar".ToLowerInvariant())
                                    || lnkFiles[i].ToLowerInvariant().Contains("StartMenu".ToLowerInvariant()))
                                {
                                    //If in current user profile also contain that shortcut , then replace it.
                                    if (fileUtilities.FileExists(userShorcutPath))
                                    {
                                        // TaskBar and StartMenu shortcuts, matched
                                        // case-insensitively on the path, are only replaced when
                                        // the user already has them. All other shortcuts are
                                        // copied with overwrite.
                                        fileUtilities.CopyFile(lnkFiles[i], userShorcutPath, true);
                                    }
                                }
                                else
                                {
                                    //If in backup not contain TaskBar and StartMenu shortcut , just copy, or overrite it
                                    fileUtilities.CopyFile(lnkFiles[i], userShorcutPath, true);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.Trace("Errors happen during copy back shortcut files [{0}]", ex.Message);
                    }

                    //Step 2: Filter and manage the product version link
                    try
                    {
                        //For other Eikon link , that not backup , in current machine should remove
                        List<String> eikonExeList = new List<string>();
                        // Shortcuts that FilterEikonLink returns for the current install folder
                        // were not part of the backup; they are released from the product-version
                        // folder.
                        if (theEikonDM.FilterEikonLink(theEikonDM.CurrentInstallFolder, ref eikonExeList) && eikonExeList.Count > 0)
                        {
                            logger.Trace("Rollback eikon shortcut that not keep as backup files.");
                            //Release the ProductVersion folder shortcut
                            theEikonDM.ManageShortcut(Constant.Command.FLAG_RELEASE_PF, eikonExeList);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Trace("Errors happen during migrate shortcut files [{0}]", ex.Message);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    logger.Trace("The configuration user manual shortcut has failed. Some manual shortcut will not work properly. [{0}]", ex.Message);
                }

                // Removing the TRD backup file means the next run no longer detects a pending 3.x
                // rollback, so it is kept when a package failed to install.
                if (imResult == (int)Constant.ErrorCode.ALL_OK)
                    fileUtilities.RemoveFile(theEikonDM.PreEikon4Config.PathToTRDXML);

                // Step 5 is reported with imResult, even though the configuration and shortcut
                // steps cannot change it.
                theUIObject.FinishExecution(currentStep, totalSteps, imResult);


                // ALL_OK is returned even if the configuration or shortcut steps failed. Only the
                // earlier backup checks and a failed package install make this method fail.
                return imResult;
            }
        }
        /// <summary>
        /// Check if any Eikon product is running before installation or removal.
        /// </summary>
        /// <param name="theUIObject">IUIObject </param>
        /// <param name="shouldContinue">If no process and service is running, then this variable is true. Otherwise it is false</param>
        /// <returns>0 - No running processes; otherwise the rollback error code</returns>
        int CheckProcessRunning(IUIObject theUIObject, ref bool shouldContinue, bool includeEikonDM)
        {

            // CheckForProcess fills this with the names of running processes, which are shown on
            // the process-check page.
            string processRunning = string.Empty;

            // In silent mode the process check runs once; nobody is asked to close anything, and
            // any running process fails the check.
            if (this.theEikonDM.parameters.GetValue(Constant.Command.Silent_Mode) == "1")
            {
                if (systemUtilities.CheckForProcess(true, includeEikonDM, ref processRunning, "") != (int)Constant.ErrorCode.ALL_OK)
                {
                    logger.Error("Cannot rollback product. Eikon processes and/or Excel are running");
                    return (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_ERROR;
                }

                return (int)Constant.ErrorCode.ALL_OK;
            }


            // Repeats the check until no matching process runs or the user declines on the
            // process-check page. includeEikonDM decides whether this tool's own process counts.
            while (systemUtilities.CheckForProcess(true, includeEikonDM, ref processRunning, "") != (int)Constant.ErrorCode.ALL_OK)  // find any EikonDT running processes, 
            {
                theUIObject.SetProgressText(theEikonDM.GetMessage("CLOSE_PROCESS_ROLLBACK_MSG"));
                theUIObject.SetData(Constant.UIAction.PROCESS_RUNNING, processRunning);
                // The user's answer becomes shouldContinue. A false answer ends the loop and makes
                // the method return CANT_ROLLBACK_WITH_ERROR.
                shouldContinue = theUIObject.ShouldContinueWhenFailed(Constant.UIPage.PROCESS_CHECK, 0);

                if (!shouldContinue)
                    break;
            }

            if (shouldContinue)
            {
                // Clears the running-process display once nothing blocks the rollback.
                theUIObject.SetData(Constant.UIAction.HIDE_PROCESS_RUNNING);  // Hide controls which can inform user that there are any running process
            }
            else
            {
                logger.Error("Cannot rollback product. Eikon processes and/or Excel are running");
                return (int)Constant.ErrorCode.CANT_ROLLBACK_WITH_ERROR;
            }

            return (int)Constant.ErrorCode.ALL_OK;
        }


     
        /// <summary>
        /// Restores the 3.x configuration. It finds the TRD backup, locates the rdmc tool in that
        /// backup's install folder, and copies the update agent ini file back if it is missing. It
        /// then runs rdmc silently with the backed-up configuration XML and writes the backup's
        /// local cache folder into the current TRD XML. Any failure returns ERROR_IN_COMMAND_LINE
        /// and DoRollback3X only warns.
        /// </summary>
        int RunRdmcConfig()
        {
            using (var blocLog = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string rdmcPath = string.Empty;
                string rdmcArg = string.Empty;
                string configFile = string.Empty;
                int procRet = 0;

                // The backup file is looked for in the common QUADARIO folder first and in
                // LocalApplicationData otherwise. Its location decides where the Connect database
                // folder is looked for.
                string backupTrdXml = FileUtilities.Combine(theEikonDM.CommonTRFolder, Constant.CommonTRDBackupFileName);
                // The live TRD XML, which receives the AppTempFolder value at the end.
                string currentTrdXml = FileUtilities.Combine(theEikonDM.CommonTRFolder, Constant.CommonTRDXMLName);

                // A separate configuration object filled only from the backup file found here; it
                // does not touch theEikonDM.PreEikon4Config.
                PreEikon4Configuration preEikon4 = new PreEikon4Configuration();

                if (!fileUtilities.FileExists(backupTrdXml))
                {
                    // Fallback location is the local application data TR folder with the same
                    // backup file name.
                    backupTrdXml = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constant.TRFolder + Constant.BackSlash + Constant.CommonTRDBackupFileName);
                }

                logger.Trace("TRD_8.xml.bk = [{0}]", backupTrdXml);

                if (fileUtilities.FileExists(backupTrdXml))
                {
                    preEikon4.InitializeFromFile(backupTrdXml);
                    logger.Trace("Initialize 3.x config from file [{0}]", backupTrdXml);
                    // rdmc is looked for inside the install folder named in the backup, not the
                    // current one.
                    rdmcPath = fileUtilities.Combine(preEikon4.InstallFolder, Constant.PreEikon4RdmcPath);

                    // make sure rdmc.exe is available
                    if (!fileUtilities.FileExists(rdmcPath))
                    {
                        logger.Warning("Cannot find rdmc.exe, configuration cannot be applied after rollback. [{0}]", rdmcPath);
                        return (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;
                    }

                    logger.Trace("Use rdmc.exe to save configuration. [{0}]", rdmcPath);
                }

                string connectIniPath = string.Empty;
                string backupIniPath = string.Empty;
                string destIniPath = string.Empty;


                // The Connect database folder is taken relative to the grandparent folder of the
                // backup file, so its location follows where the backup was found.
                connectIniPath = fileUtilities.Combine(fileUtilities.GetParentFolder(fileUtilities.GetParentFolder(backupTrdXml)), Constant.ConnectDatabaseFolder); //"FLEXnet\\Connect\\Database"
                // The ini file is named after the MSIProductCode from the backup configuration,
                // such as "<code>.ini".
                destIniPath = fileUtilities.Combine(connectIniPath, preEikon4.MSIProductCode + ".ini"); // MSI product code
                backupIniPath = fileUtilities.Combine(theEikonDM.PreEikon4Config.SetupCacheFolder + Constant.Registration, preEikon4.MSIProductCode + ".ini");
                
                logger.Trace("Rollback ini file for update agent");
                logger.Trace("Backup ini file [{0}]",backupIniPath);
                logger.Trace("Destination ini file [{0}]",destIniPath);
                // The backup ini is copied only when the destination is absent, with no overwrite,
                // so an existing agent ini is kept.
                if (!fileUtilities.FileExists(destIniPath))
                {
                    fileUtilities.CopyFile(backupIniPath, destIniPath, false);
                    logger.Information("Copy ini file from [{0}] to [{1}]", backupIniPath, destIniPath);
                }
                
                configFile = fileUtilities.Combine(theEikonDM.PreEikon4Config.SetupCacheFolder, Constant.BackupConfigurationXml);

                // Without the backed-up configuration XML there is nothing for rdmc to load, so
                // the method stops here.
                if (!fileUtilities.FileExists(configFile))
                {
                    logger.Warning("Backup configuration file not found, configuration cannot be applied after rollback");
                    return (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;

                }

                // Runs rdmc silently with LOAD,CONFIG on the quoted configuration file path.
                rdmcArg = "_silentMode=1 _execute=LOAD,CONFIG _configFileName=" + fileUtilities.AddDoubleQuote(configFile);

                rdmcPath = fileUtilities.AddDoubleQuote(rdmcPath);

                logger.Trace("Run [{0}] with command: [{1}]", rdmcPath, rdmcArg);

                ProcessStartInfo processInfo = new ProcessStartInfo()
                {
                    FileName = rdmcPath,
                    Arguments = rdmcArg,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };

                // SecureProcess.Start returning null is treated as a failed launch.
                Process processUtil = SecureProcess.Start(processInfo);

                if (processUtil == null)
                {
                    logger.Warning("Failed to start a RDMC process.");
                    return (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;
                }

                // Waits with no timeout, so a hung rdmc process blocks the rollback at this step.
                processUtil.WaitForExit();
                procRet = processUtil.ExitCode;

                // Any non-zero exit code counts as failure, and the AppTempFolder update is
                // skipped.
                if (procRet != 0)
                {
                    logger.Warning("Cannot save configuration file for backup.");
                    return (int)Constant.ErrorCode.ERROR_IN_COMMAND_LINE;
                }

                string tempFolder = preEikon4.LocalCacheFolder;

                // AppTempFolder is set only when the backup had a local cache folder and the
                // current TRD XML loads; otherwise the value is left unchanged.
                if (!string.IsNullOrEmpty(tempFolder))
                {
                    XmlDocument currentXml = new XmlDocument();
                    if (xmlUtilities.loadDocumentFromUrl(ref currentXml, currentTrdXml) == (int)Constant.ErrorCode.ALL_OK)
                    {
                        xmlUtilities.SetNodeChildText(currentXml.DocumentElement, "AppTempFolder", tempFolder);
                        xmlUtilities.saveDocument(currentXml, currentTrdXml, true);
                    }
                }

                return (int)Constant.ErrorCode.ALL_OK;
            }
        }

        /// <summary>
        /// Checks service privileges and registry changes for each rollback component against the
        /// backup product's setup cache. It does nothing when there is no backup product or when
        /// that product is a 3.x one.
        /// </summary>
        private void CheckServicePrivilegeAndRegistryKeys(string components)
        {
            IProductManager productHelper = ObjectProvider.GetInstance<IProductManager>();

            QUADARIO.EikonDM.Tools.IO.IPath path = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IPath>();

            //Get the rollback product version.
            Product product = productHelper.GetBackupProduct();

            if (product == null || product is Product3X)
            {
                return;
            }
            
            // Split keeps empty entries, so a trailing '|' gives a final empty component, which is
            // combined with SetupCacheFolder like any other name.
            string[] componentsList = components.Split('|');

            foreach (string component in componentsList)
            {
                // Any component whose name contains "Product", in any case, is checked at the
                // setup cache root with an empty component name. Every other component is checked
                // in its own subfolder.
                if (component.IndexOf("Product", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    productHelper.CheckServicePrivilegeAndRegistryChanges(product.EikonXml.SetupCacheFolder, "");
                    continue;
                }

                string currentComponentPath = path.Combine(product.EikonXml.SetupCacheFolder, component);

                productHelper.CheckServicePrivilegeAndRegistryChanges(currentComponentPath, component);
            }
        }

        #endregion Private Methods
    }
}
