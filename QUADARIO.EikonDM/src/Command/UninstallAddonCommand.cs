/*
 * Uninstalls one add-on, chosen by a string ID, from an installed product and reports progress to
 * a UI object. Execute takes a machine-wide named mutex, checks that uninstalling is allowed and
 * can kill dependent processes. A first run started from the install folder launches a second
 * instance through ReRun and returns. Otherwise it waits for blocking processes to close and calls
 * Run_UninstallAddOn. That method handles each "Add-on*Installation.xml" in the ID's cache folder:
 * it deletes the listed files, clears registry entries and the MSI or control-panel declarations,
 * edits Eikon.xml and appends a history record, and deletes the cache folder on its last pass.
 * Execute must set theUIObject and currentStep before the helpers run, because they report
 * progress through those fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using QUADARIO.EikonDM.Commands;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Installation;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Command reached through ICommand. Execute does the work, while Exec does nothing and returns
    /// 0. Services and progress counters live in fields, so the helper methods expect Execute to
    /// have run first on the same instance.
    /// </summary>
    class UninstallAddonCommand : ICommand
    {
        ILogger logger = null;
        IEikonDM theEikonDM = null;
        IFileUtilities fileUtilities = null;
        IXmlUtilities xmlUtilities = null;
        IMSIUtilities msiUtilities = null;
        ISystemUtilities systemUtilities = null;
        /// <summary>
        /// Set by Execute. CheckProcessRunning, ReRun_CopyAndUninstall and Run_UninstallAddOn
        /// report through this field rather than a parameter, so they need it set before they are
        /// called.
        /// </summary>
        IUIObject theUIObject = null;

        /// <summary>
        /// Filled from theEikonDM.LogFolder in Execute just before the rerun branch.
        /// ReRun_CopyAndUninstall passes it as _logFilePath so the new instance logs to the same
        /// folder.
        /// </summary>
        string msiLogPath = string.Empty;
        /// <summary>
        /// Last-resort ID for Run_UninstallAddOn. It is used only when neither _stringId nor
        /// ADDONID yields a non-blank value, and it is set through the AddOnStringID property.
        /// </summary>
        private string addOnStringID = string.Empty;

        /// <summary>
        /// Lets Execute skip Initialize when the services are already copied. Nothing resets it, so
        /// a reused instance keeps the services from its first Initialize call.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Execute resets this to 0. Each phase increments it before calling StartProcessing, so a
        /// single add-on xml moves through steps 1 (processes), 2 (files), 3 (MSI), 4 (xml) and 5
        /// (cache).
        /// </summary>
        int currentStep = 0;
        int totalSteps = 0;

        #region ICommand Members

        /// <summary>
        /// Copies the logger and utility services out of theEikonDM into fields. Parameters are not
        /// cached here; they are read through theEikonDM.parameters or ObjectProvider where needed.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            logger = theEikonDM.logger;
            this.theEikonDM = theEikonDM;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.msiUtilities = theEikonDM.msiUtilities;
            this.systemUtilities = theEikonDM.systemUtilities;

            initialized = true;
        }

        /// <summary>
        /// Does nothing and returns 0. The uninstall runs only through Execute.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        public string GetExample()
        {
            return "EikonDM.exe _silentMode=1 _execute=UNINSTALLADDON";
        }

        public string GetHelp()
        {
            return "Uninstalls all files and registry keys of the add-on.";
        }

        public string ExportToXML()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns GeneralError at once if either argument is null. Otherwise the order is: take
        /// the named mutex, ask CanUninstall, optionally kill dependent processes, then either hand
        /// over to a rerun instance or uninstall in this process. Most early exits pass a code to
        /// FinishExecution before returning; the rerun success path closes the UI instead.
        /// </summary>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (BlocLog bloclog = new BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                if (theEikonDM != null && theUIObject != null)
                {
                    // Stored first because every helper called below reads the field, not a
                    // parameter.
                    this.theUIObject = theUIObject;
                    bool shouldContinue = true;
                    // Five phases, matching the five StartProcessing calls made for one add-on
                    // xml: processes, remove files, uninstall MSI, update xml, remove cache.
                    totalSteps = 5;
                    currentStep = 0;
                    int returnValue = (int)QUADARIO.EikonDM.Utilities.ErrorCode.GeneralError;

                    if (!initialized)
                    {
                        Initialize(theEikonDM);
                    }

                    string strErrorMsg = "";
                    int nCanUninstall = (int)QUADARIO.EikonDM.Utilities.ErrorCode.GeneralError;

                    // The Mutex constructor sets this to true only when the call created the named
                    // mutex. False means another process using the same InstallID already created
                    // it.
                    bool createNew = false;

                    // The Global\ prefix puts the name in the machine-wide namespace, so runs in
                    // other user sessions see the same mutex and cannot overlap with this one.
                    string mutexName = "Global\\" + theEikonDM.InstallID;

                    var securitySettings = new MutexSecurity();
                    // Grants full control to the World SID, so a process under another account can
                    // open this mutex instead of failing on access.
                    var allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                    securitySettings.AddAccessRule(allowEveryoneRule);

                    // initiallyOwned is true, so a newly created mutex is held by this thread. The
                    // using block disposes the handle on every return path below.
                    using (Mutex m = new Mutex(true, mutexName, out createNew, securitySettings))
                    {
                        // Another deployment already holds the name, so this run reports
                        // DeploymentRunning and changes nothing.
                        if (!createNew)
                        {
                            theEikonDM.logger.Information(theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG"));
                            theUIObject.FinishExecution(currentStep, totalSteps, (int)QUADARIO.EikonDM.Utilities.ErrorCode.DeploymentRunning);
                            return (int)QUADARIO.EikonDM.Utilities.ErrorCode.DeploymentRunning;
                        }

                        // CanUninstall fills strErrorMsg when it refuses. Any result other than
                        // Success shows that text, passes the specific code to FinishExecution,
                        // and returns GeneralError to the caller.
                        nCanUninstall = theEikonDM.CanUninstall(true, ref strErrorMsg);
                        msiLogPath = theEikonDM.LogFolder;
                        theUIObject.SetData(OperationData.HIDE_PROGRESSBAR, "");
                        if (nCanUninstall != (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success)
                        {
                            theUIObject.SetProgressText(strErrorMsg, false);
                            theUIObject.FinishExecution(currentStep, totalSteps, nCanUninstall);
                            logger.Warning("Cannot uninstall product with : {0}", strErrorMsg);
                            return (int)QUADARIO.EikonDM.Utilities.ErrorCode.GeneralError;
                        }

                        //_killDependentProcesses from File
                        if (theEikonDM.parameters.GetValue("_killDependentProcesses") == "1")
                        {
                            // Runs only when the parameter is exactly "1". Any other value leaves
                            // the processes running, and CheckProcessRunning then stops or waits
                            // on them.
                            systemUtilities.ForceKillDependentProcesses();
                        }

                        // A first run started from the install folder does not uninstall anything
                        // itself. After the process check it asks ReRun to start another instance
                        // and returns SuccessfulReRun, leaving the work to that instance.
                        if (!theEikonDM.IsReRun() && theEikonDM.RunFromInstallFolder())
                        {
                            returnValue = CheckProcessRunning(ref shouldContinue, false);
                            if (returnValue != (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success)
                            {
                                return returnValue;
                            }


                            // Elevation is asked for only on per-machine installs, and only when
                            // the user can elevate or is already admin. For example, PerMachine
                            // true, UserIsAdmin false and CanElevate true give true; PerMachine
                            // false gives false whatever the rest.
                            bool elevate = (theEikonDM.CanElevate() || theEikonDM.UserIsAdmin) && theEikonDM.PerMachine;

                            string elevationMsg = string.Empty;
                            // After a failure, an empty elevationMsg means a general rerun error.
                            // A non-empty one is the elevation-required text set by
                            // ReRun_CopyAndUninstall, and Execute reports it as
                            // OperationCancelled.
                            if (!ReRun_CopyAndUninstall(elevate, ref elevationMsg))
                            {
                                if (elevationMsg == "")
                                {
                                    theUIObject.SetProgressText(theEikonDM.GetMessage("ERROR_WHILE_RERUN"), false);
                                    theUIObject.SetData(OperationData.SHOW_DETAILS, "");
                                    theUIObject.FinishExecution(this.currentStep, this.totalSteps, (int)QUADARIO.EikonDM.Utilities.ErrorCode.ErrorWhileReRun);
                                    logger.Error("Failed to run the rerun mode.");
                                    return (int)QUADARIO.EikonDM.Utilities.ErrorCode.ErrorWhileReRun;
                                }
                                else
                                {
                                    theUIObject.SetProgressText(elevationMsg, true);
                                    theUIObject.SetData(OperationData.HIDE_DETAILS, "");
                                    theUIObject.FinishExecution(this.currentStep, this.totalSteps, (int)QUADARIO.EikonDM.Utilities.ErrorCode.OperationCancelled);
                                    logger.Error("Failed to run the rerun mode.");
                                    return (int)QUADARIO.EikonDM.Utilities.ErrorCode.OperationCancelled;
                                }
                            }
                            else
                            {
                                // The new instance carries on, so this one closes its UI and
                                // returns without calling FinishExecution.
                                theUIObject.SetData(OperationData.CLOSE, "");
                                return (int)QUADARIO.EikonDM.Utilities.ErrorCode.SuccessfulReRun;
                            }
                        }


                        // Reached on a rerun or when not started from the install folder; the
                        // uninstall runs in this process from here.
                        theUIObject.SetProgressText(theEikonDM.GetMessage("UninstallingProgress_MSG"), true);
                        theUIObject.IncreaseProgressLevel();
                        theUIObject.SetData(OperationData.SHOW_PROGRESSBAR, "");
                        theUIObject.SetData(OperationData.HIDE_DETAILS, "");
                        currentStep++;
                        theUIObject.StartProcessing(currentStep, totalSteps, "processes");

                        theUIObject.SetProgressText(theEikonDM.GetMessage("CHECKINGPROCESS_MSG"), true);
                        theUIObject.IncreaseProgressLevel();
                        // Checked again here, because the rerun branch above, which holds the only
                        // other check, is skipped on this path.
                        returnValue = CheckProcessRunning(ref shouldContinue, false);
                        if (returnValue != (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success)
                        {
                            return returnValue;
                        }

                        theUIObject.SetData(OperationData.HIDE_DETAILS, "");

                        // Lowers the progress level raised for the process check before
                        // Run_UninstallAddOn starts its own phases.
                        theUIObject.DecreaseProgressLevel();

                        string strProductName = "";
                        // strProductName receives the Name from each add-on xml as it is read, so
                        // the failure message names the add-on that failed. It stays empty if the
                        // run stops before any xml is read.
                        bool bUnInstalled = Run_UninstallAddOn(ref strProductName);

                        if (!bUnInstalled)
                        {
                            string strMsg = "Failed to uninstall " + strProductName;
                            logger.Error(strMsg);
                            returnValue = (int)QUADARIO.EikonDM.Utilities.ErrorCode.GeneralError;
                        }
                        else
                        { //Set exit code to 0
                            returnValue = 0;
                        }
                        theUIObject.FinishExecution(currentStep, totalSteps, returnValue);
                        return 0;
                    }
                }
                // Reached only when theEikonDM or theUIObject was null.
                return (int)QUADARIO.EikonDM.Utilities.ErrorCode.GeneralError;
            }
        }

        /// <summary>
        /// In silent mode (_silentMode is "1") it checks once and returns ProcessRunning if
        /// anything is running, since no one can be asked to close it. Otherwise it loops: each
        /// pass shows the running list and asks the UI whether to go on, until CheckForProcess
        /// returns 0 or the user declines. shouldContinue is ref so the caller sees that choice;
        /// only the interactive branch writes it.
        /// </summary>
        private int CheckProcessRunning(ref bool shouldContinue, bool includeEikonDM)
        {
            string processRunningList = string.Empty;

            if (theEikonDM.parameters.GetValue("_silentMode") == "1")
            {
                if (systemUtilities.CheckForProcess(true, includeEikonDM, ref processRunningList) != 0)
                {
                    logger.Error("Cannot uninstall product. Eikon processes and/or Excel are running");
                    return (int)QUADARIO.EikonDM.Utilities.ErrorCode.ProcessRunning;
                }
                return (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success;
            }
            else
            {
                // Each call refreshes processRunningList through its ref argument before the list
                // is shown.
                while (systemUtilities.CheckForProcess(true, includeEikonDM, ref processRunningList) != 0)
                {
                    theUIObject.SetProgressText(theEikonDM.GetMessage("CLOSE_PROCESS_UNINSTALL_MSG"), false);
                    theUIObject.SetData(OperationData.PROCESS_RUNNING, processRunningList);
                    shouldContinue = theUIObject.ShouldContinueWhenFailed("PROCESS_CHECK", (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success);
                    if (!shouldContinue)
                    {
                        break;
                    }
                }
            }

            // Still true after the loop means CheckForProcess found nothing, because a true answer
            // from the user only repeats the check. The running-process panel is then hidden.
            if (shouldContinue)
            {
                theUIObject.SetData(OperationData.HIDE_PROCESS_RUNNING, "");
            }
            else
            {
                logger.Error("Cannot uninstall product. Eikon processes and/or Excel are running");
                return (int)QUADARIO.EikonDM.Utilities.ErrorCode.ProcessRunning;
            }

            return (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success;
        }

        public string GetName()
        {
            return "UninstallAddOn";
        }

        /// <summary>
        /// Asks theEikonDM.ReRun to start a new instance with the shared log folder, the current
        /// default log file name and a fixed log level. An empty returned string counts as success.
        /// The not-admin message becomes ELEVATION_REQUIRED_UNINSTALL in strMsg. Any other message
        /// is shown as an error and leaves strMsg unchanged, which Execute then reports as a rerun
        /// error.
        /// </summary>
        private bool ReRun_CopyAndUninstall(bool elevate, ref string strMsg)
        {
            using (BlocLog bloclog = new BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                string reRunMessage = "";
                bool result = false;
                // The new instance gets this file name, so both processes write into one log file.
                string logFilename = logger.GetDefaultFilename();

                // AddDoubleQuote keeps a log folder path that contains spaces as a single argument
                // on the new command line.
                reRunMessage = theEikonDM.ReRun(true, elevate,
                    "_logFilePath=" + fileUtilities.AddDoubleQuote(msiLogPath) + " _logFileName=" + logFilename + " _logLevel=5",
                    false,
                    false,
                    "");
                //harcoded log level because it is shared between processes

                if (reRunMessage == "")
                {
                    result = true;
                    logger.Trace("ReRun_CopyAndUninstall({0}) -> {1}", elevate, result);
                }
                else
                {
                    // ReRun signals a missing admin right by returning this exact message text, so
                    // the check compares the strings.
                    if (reRunMessage == theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"))
                    {
                        strMsg = theEikonDM.GetMessage("ELEVATION_REQUIRED_UNINSTALL");
                        theUIObject.SetProgressText(strMsg, true);
                    }
                    else
                    {
                        theUIObject.Error(reRunMessage);
                        logger.Warning("ReRun_CopyAndUninstall({0}) -> {1} with {2}", elevate, result, reRunMessage);
                    }
                }

                return result;
            }

        }

        /// <summary>
        /// Maps a legacy ADDONID value to the full string ID listed in the installed product's
        /// Eikon.xml. The input is returned unchanged, with a warning, if any link is missing: no
        /// current product, no file, xml that does not load, no add-ons, or no match.
        /// </summary>
        private string GetRealStringID(string stringId)
        {
            using (BlocLog block = new BlocLog("UninstallAddonCommand.GetRealStringID(" + stringId + ")"))
            {
                IProductManager controller = ObjectProvider.GetInstance<IProductManager>();

                Product Product = controller.GetCurrentProduct();
                if (Product == null)
                {
                    logger.Warning("No product is currently installed.");
                    return stringId;
                }

                IFile File = ObjectProvider.GetInstance<IFile>();
                string Path = Product.Info.Paths.EikonXmlFile;
                if (!File.Exists(Path))
                {
                    logger.Warning("Eikon.xml does not exist.");
                    return stringId;
                }

                IXmlSerializer Serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonXml Xml = null;
                // A load failure is logged with the same text as a missing file, so the log does
                // not tell the two apart.
                if (!Serializer.TryLoad<EikonXml>(Path, out Xml))
                {
                    logger.Warning("Eikon.xml does not exist.");
                    return stringId;
                }

                if (Xml.Version.AddOns == null || Xml.Version.AddOns.Count == 0)
                {
                    logger.Warning("No addons installed.");
                    return stringId;
                }

                // Each entry is matched on its StringID Data or its Prefix, ignoring case, so
                // either a full ID or just its prefix finds it. When several match, the first in
                // document order wins.
                List<EikonAddOnNode> AddOns = Xml.Version.AddOns.FindAll((item) =>
                { 
                    if (new StringID(item.Text).Data.Equals(stringId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                    if (new StringID(item.Text).Prefix.Equals(stringId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                    return false;
                });
                if (AddOns.Count != 0)
                {
                    return AddOns[0].Text;
                }

                logger.Warning("No match string ID.");

                return stringId;
            }
        }

        /// <summary>
        /// Resolves the ID in this order: _stringId as given; else ADDONID expanded through
        /// GetRealStringID; else the AddOnStringID property. It then handles each
        /// Add-on*Installation.xml in the ID's cache folder and returns true only when all of them
        /// finish. The first failure returns false and leaves any later files unprocessed.
        /// </summary>
        public bool Run_UninstallAddOn(ref string addonproductname)
        {
            using (BlocLog bloclog = new BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                IParameters Parameters = ObjectProvider.GetInstance<IParameters>();
                string id = Parameters.GetValue("_stringId");
                // ADDONID is read only when _stringId is null or empty. A _stringId made only of
                // spaces skips ADDONID and is replaced by addOnStringID below.
                if (string.IsNullOrEmpty(id))
                {
                    id = Parameters.GetValue("ADDONID"); //Kept for backward compatible
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        id = GetRealStringID(id); //Find full string id based on prefix
                    }
                }
                if (string.IsNullOrWhiteSpace(id))
                {
                    id = addOnStringID;
                }
                if (string.IsNullOrWhiteSpace(id))
                {
                    logger.Error("String ID is not provided");
                    theUIObject.Error("String ID is not provided.");
                    return false;
                }

                IFile File = ObjectProvider.GetInstance<IFile>();
                IPath Path = ObjectProvider.GetInstance<IPath>();

                // Infor from add-on
                string addOnCacheFolder = theEikonDM.SetupCacheFolder;
                // The file paths listed in the add-on xml are relative to this folder.
                string platformInstallPath = theEikonDM.InstallFolder;

                // The cache folder is named after the ID. For example, ID ABC is looked up in ABC
                // under the setup cache folder.
                string addOnUninstallDirectory = Path.Combine(addOnCacheFolder, id);

                // Information of Add-on files. We support only uninstall multi add-ons from same family. For example, Get all DataScope Analytics Add-ons
                string[] installationSearchResult = File.SearchFileByPattern(addOnUninstallDirectory, "Add-on*Installation.xml", false);
                // Zero matches fails the whole call with "The add-on xml file does not exist".
                int numberOfAddon = installationSearchResult.Length;

                if (numberOfAddon > 0)
                {
                    // Loop through all add-ons which we found

                    for (uint i = 0; i < numberOfAddon; i++)
                    {
                        // Copy Add-on xml to the temp folder and unzip it
                        string fileName = Path.GetFileName(installationSearchResult[i]);
                        // The xml is copied into TempPath under its own file name, overwriting any
                        // earlier copy with that name.
                        string unzipTempAddOnForUninstalling = Path.Combine(this.theEikonDM.TempPath, fileName);
                        // The xml is copied to the temp folder first because the cache folder, the
                        // original location, is deleted at the end of the last pass. The copy is then
                        // used for the history entry.
                        File.Copy(installationSearchResult[i], unzipTempAddOnForUninstalling, true);

                        string addonXML = unzipTempAddOnForUninstalling;
                        
                        if (File.Exists(addonXML))
                        {
                            logger.Information("Uninstall Add-on using : {0}", addonXML);
                           
                            XmlDocument xmlDoc = new XmlDocument();
                            // A load failure stops the uninstall before any file or registry entry
                            // for this add-on is touched.
                            if ((this.xmlUtilities.loadDocumentFromUrl(ref xmlDoc, addonXML) == (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success))
                            {
                                // *** ADD-ON INFORMATION ***
                                XmlNode nodeAddOnID = xmlDoc.DocumentElement.SelectSingleNode("/Item/ID");
                                // ID, Name, Version and MSIProductCode are read as plain text,
                                // with "" as the default for each.
                                string strAddOnID = this.xmlUtilities.GetNodeChildText(nodeAddOnID, "/Item/ID", "");

                                XmlNode nodeAddOnProductName = xmlDoc.DocumentElement.SelectSingleNode("/Item/Name");
                                addonproductname = this.xmlUtilities.GetNodeChildText(nodeAddOnProductName, "/Item/Name", "");

                                XmlNode nodeAddOnProductVersion = xmlDoc.DocumentElement.SelectSingleNode("/Item/Version");
                                string strAddOnProductVersion = this.xmlUtilities.GetNodeChildText(nodeAddOnProductVersion, "/Item/Version", "");

                                XmlNode nodeAddOnGUID = xmlDoc.DocumentElement.SelectSingleNode("/Item/MSIProductCode");
                                string strAddOnGUID = this.xmlUtilities.GetNodeChildText(nodeAddOnGUID, "/Item/MSIProductCode", "");

                                theUIObject.SetData(OperationData.ADDON_PRODUCTNAME, addonproductname);
                                theUIObject.SetData(OperationData.ADDON_PRODUCTVERSION, strAddOnProductVersion);

                                // The xml's ID must match the resolved ID exactly; the !=
                                // comparison is case-sensitive. For example, a resolved id of abc
                                // against an xml ID of ABC stops here with nothing removed.
                                if (strAddOnID != id)
                                {
                                    logger.Error("String ID in parameter [{0}] does not equal inside xml [{1}].", id, strAddOnID);
                                    theUIObject.Error("String ID in add-on xml and folder name does not match.");
                                    return false;
                                }

                                // *** UNINSTALL ADD-ON FILES ***
                                currentStep++;
                                theUIObject.StartProcessing(currentStep, totalSteps, "Remove files");
                                theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_FILES_MSG"), true);
                                
                                XmlNode nodeAddOnFiles = xmlDoc.DocumentElement.SelectSingleNode("/Item/Files");
                                XmlNodeList oAddOnFilesNodeList = nodeAddOnFiles.ChildNodes;
                                if (oAddOnFilesNodeList != null)
                                {
                                    int oItemIndex, oItemCount = oAddOnFilesNodeList.Count;
                                    for (oItemIndex = 0; oItemIndex < oItemCount; oItemIndex++)
                                    {
                                        // Each child's text is joined onto the install folder.
                                        // After a file is deleted, its folder is removed only if
                                        // now empty, and only that one level; emptied folders
                                        // higher up stay.
                                        string filePath = fileUtilities.Combine(platformInstallPath, oAddOnFilesNodeList[oItemIndex].InnerText);

                                        if (fileUtilities.FileExists(filePath))
                                        {
                                            string parentPath = fileUtilities.GetParentFolder(filePath);
                                            fileUtilities.RemoveFile(filePath);

                                            if (fileUtilities.IsDirectoryEmpty(parentPath))
                                            {
                                                // A folder that cannot be removed is only logged,
                                                // and the loop goes on with the next file.
                                                if (!fileUtilities.TryToRemove(parentPath))
                                                {
                                                    logger.Warning("Cannot remove this empty folder [{0}]", parentPath);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Registry cleanup depends on the ID prefix, ignoring case. DFO
                                // and INSL each build a RegistryManager over the Registration
                                // subfolder of this ID's cache folder. A failure only logs a
                                // warning and the uninstall continues.
                                if (id.StartsWith("DFO", StringComparison.OrdinalIgnoreCase))
                                {
                                    theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_REGISTRATION_MSG"), true);

                                    // Registration
                                    RegistryManager registrationRegistry = new RegistryManager(this.theEikonDM, fileUtilities.Combine(addOnUninstallDirectory, "Registration"), true);
                                    int returnValue = registrationRegistry.UninstallDFORegistry();
                                    if (returnValue != (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success)
                                    {
                                        logger.Warning("Cannot uninstall registry key for Datastream for Office Add-Ons");
                                    }
                                }

                                if (id.StartsWith("INSL", StringComparison.OrdinalIgnoreCase))
                                {

                                    theUIObject.SetProgressText(theEikonDM.GetMessage("REMOVING_REGISTRATION_MSG"), true);

                                    // Registration
                                    RegistryManager oRegistryManagerRegistration2 = new RegistryManager(this.theEikonDM, fileUtilities.Combine(addOnUninstallDirectory, "Registration"), true);
                                    int returnValue = oRegistryManagerRegistration2.UninstallInsertLinkRegistry();
                                    if (returnValue != (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success)
                                    {
                                        logger.Warning("Cannot uninstall registry key for Insertlink Add-Ons");
                                    }
                                }

                                // *** DECLARATION PART ***
                                currentStep++;
                                // Step 3 removes the add-on's declaration, either through its MSI
                                // or through control panel and shortcut managers.
                                theUIObject.StartProcessing(currentStep, totalSteps, "Uninstall MSI");

                                // Remove control panel declaration and shortcuts
                                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                                // No product manager means the declaration cannot be removed, so
                                // the add-on fails before Eikon.xml is changed.
                                if (productManager != null)
                                {
                                    // UseMsi and Error both take the MSI path. NoMsi removes the
                                    // control-panel entry and the shortcuts. Any other value
                                    // fails.
                                    CurrentUseMsiValue useMsi = productManager.GetCurrentUseMsi();
                                    switch (useMsi)
                                    {
                                        case CurrentUseMsiValue.UseMsi:
                                        case CurrentUseMsiValue.Error:
                                            // A product code that Windows Installer does not
                                            // report as installed is treated as a failure, not
                                            // skipped.
                                            if (msiUtilities.ProductIsInstalled(strAddOnGUID))
                                            {
                                                string msiProductName;
                                                try
                                                {
                                                    msiProductName = msiUtilities.GetMsiProductInfo(strAddOnGUID, "ProductName");
                                                    // Spaces become underscores in the name used for the
                                                    // log file, and a null name falls back to Add-on. An
                                                    // exception from the lookup also falls back to
                                                    // Add-on.
                                                    msiProductName = (msiProductName != null) ? msiProductName.Replace(" ", "_") : "Add-on";
                                                }
                                                catch (Exception ex)
                                                {
                                                    logger.Trace("Cannot get ProductName for this add-on [{0}]. MSI will set log file name by using Eikon instead.", ex.Message);
                                                    msiProductName = "Add-on";
                                                }

                                                string msiLog = msiUtilities.GetDefaultMsiLogFilename(msiProductName, MSIUtilities.MSIAction.Uninstall);
                                                // The MSI log goes into the expanded log folder.
                                                msiLog = fileUtilities.Combine(theEikonDM.LogFolderExpand, msiLog);

                                                // A failed MSI uninstall stops the run before
                                                // Eikon.xml and the cache are touched.
                                                // "CALLEDBYDM=1" is passed as a property to the
                                                // installer.
                                                if (!msiUtilities.msiUninstallProduct(strAddOnGUID, msiLog, "CALLEDBYDM=1"))
                                                {
                                                    // The error is shown one progress level deeper and
                                                    // the level is restored afterwards; every failure
                                                    // branch below follows the same pattern.
                                                    theUIObject.IncreaseProgressLevel();
                                                    theUIObject.Error("Failed to uninstall add-on msi");
                                                    theUIObject.DecreaseProgressLevel();
                                                    logger.Error("Failed to Uninstall add-on msi");
                                                    return false;
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                theUIObject.IncreaseProgressLevel();
                                                theUIObject.Error("Failed to uninstall add-on msi");
                                                theUIObject.DecreaseProgressLevel();
                                                logger.Error("Failed to Uninstall add-on msi");
                                                return false;
                                            }
                                        case CurrentUseMsiValue.NoMsi:
                                            {
                                                logger.Trace("UseMSI = false");

                                                // Each manager call must succeed; a false result
                                                // stops the uninstall before Eikon.xml is edited.
                                                if (!ObjectProvider.GetInstance<IControlPanelManager>().Uninstall(id))
                                                {
                                                    logger.Error("Failed to uninstall add-on control panel declaration");
                                                    theUIObject.IncreaseProgressLevel();
                                                    theUIObject.Error("Failed to uninstall add-on control panel declaration");
                                                    theUIObject.DecreaseProgressLevel();
                                                    logger.Error("Failed to uninstall add-on control panel declaration");
                                                    return false;
                                                }
                                                if (!ObjectProvider.GetInstance<IShortcutManager>().ManageShortcuts(id))
                                                {
                                                    logger.Error("Failed to uninstall add-on shortcuts");
                                                    theUIObject.IncreaseProgressLevel();
                                                    theUIObject.Error("Failed to uninstall add-on shortcuts");
                                                    theUIObject.DecreaseProgressLevel();
                                                    logger.Error("Failed to uninstall add-on shortcuts");
                                                    return false;	
                                                }
                                            }
                                            break;
                                        default:
                                            theUIObject.IncreaseProgressLevel();
                                            theUIObject.Error("Cannot uninstall add-on");
                                            theUIObject.DecreaseProgressLevel();
                                            logger.Error("Cannot uninstall add-on");
                                            return false;
                                    }
                                }
                                else
                                {
                                    theUIObject.IncreaseProgressLevel();
                                    theUIObject.Error("Failed to uninstall add-on");
                                    theUIObject.DecreaseProgressLevel();
                                    logger.Error("Failed to uninstall add-on");
                                    return false;
                                }

                                // *** END DECLARATION PART ***

                                // Update eikon xml
                                currentStep++;
                                // Step 4 removes the ID from the Add-ons list of the installed
                                // Eikon.xml under Bin. If that file is missing or does not load,
                                // the step does nothing and the run continues.
                                theUIObject.StartProcessing(currentStep, totalSteps, "Update xml");
                                theUIObject.SetProgressText("Removing add-on declaration...", true);
                                try
                                {
                                    string eikonInstalledPath = fileUtilities.Combine(fileUtilities.Combine(platformInstallPath, "Bin"), "Eikon.xml");
                                    if (fileUtilities.FileExists(eikonInstalledPath))
                                    {
                                        XmlDocument xmlIO = new XmlDocument();
                                        XmlNode preXmlToRemove = null;
                                        if (xmlUtilities.loadDocumentFromUrl(ref xmlIO, eikonInstalledPath) == (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success)
                                        {
                                            // Only the first child whose whole inner text equals
                                            // the ID, case-sensitive, is selected for removal.
                                            XmlNode addons = xmlIO.DocumentElement.SelectSingleNode("/Product/Version/Add-ons");
                                            XmlNodeList nodes = addons.ChildNodes;
                                            int itemCount = nodes.Count;
                                            if (itemCount > 0)
                                            {
                                                for (int index = 0; index < itemCount; index++)
                                                {
                                                    if (nodes[index].InnerText == id)
                                                    {
                                                        preXmlToRemove = nodes[index];
                                                        break;
                                                    }
                                                }
                                                try
                                                {
                                                    addons.RemoveChild(preXmlToRemove);
                                                    // A failed save returns false, so the history record
                                                    // and the cache removal are skipped.
                                                    if (xmlUtilities.saveDocument(xmlIO, eikonInstalledPath, true) != (int)QUADARIO.EikonDM.Utilities.ErrorCode.Success)
                                                    {
                                                        theUIObject.Error("The uninstllation process cannot delete string ID from Eikon.xml.");
                                                        logger.Error("The uninstllation process cannot delete string ID [{0}] in [{1}].", id, eikonInstalledPath);
                                                        return false;
                                                    }
                                                    
                                                    //Copy to 64bit folder
                                                    theEikonDM.CopyEikonXmlToX64();
                                                }
                                                catch (Exception ex)
                                                {
                                                    theUIObject.Error("The uninstllation process cannot delete string ID from Eikon.xml.");
                                                    logger.Error("The uninstllation process cannot delete string ID from Eikon.xml. [{0}]", ex.Message);
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Exceptions outside the inner try are only logged as a
                                    // warning, so the history and cache steps still run. Failures
                                    // inside the inner try return false.
                                    logger.Warning("The uninstllation process may cannot delete string ID from Eikon.xml. Need to recheck in EIkon.xml file. [{0}]", ex.Message);
                                }

                                // Manage UpdatesHistory.xml file
                                ManageUpdatesHistoryXml(addonXML);

                                // Remove Add-on files
                                currentStep++;
                                // Step 5 removes cached add-on files. Each xml pass reaches this
                                // step, but only the last pass deletes anything.
                                theUIObject.StartProcessing(currentStep, totalSteps, "Remove cache");
                                // The whole cache folder for the ID is deleted on the last pass of
                                // the loop, once every add-on xml found in it has been handled.
                                if (i + 1 == numberOfAddon)
                                {
                                    // The folder is deleted only on the last pass, after every xml
                                    // copy has been taken from it. For example, with two matches
                                    // (numberOfAddon 2) it is removed when i is 1.
                                    fileUtilities.RemoveFolder(fileUtilities.Combine(addOnCacheFolder, id), true);
                                    fileUtilities.RemoveEmptyFolders(fileUtilities.Combine(addOnCacheFolder, id), true);
                                }
                                // Goes on to the next xml. The else branches below end the whole
                                // call with false instead.
                                continue;
                            }
                            else
                            {
                                theUIObject.Error("Failed to load add-on xml file.");
                                logger.Error("This file cannot load properly [{0}]. EikonDM cannot continue the process.", addonXML);
                                return false;
                            }
                        }
                        else
                        {
                            theUIObject.Error("The add-on xml file does not exist.");
                            logger.Error("This file does not exist [{0}]. EikonDM cannot continue the process.", addonXML);
                            return false;
                        }
                    }
                }
                else
                {
                    // No installation xml was found in the cache folder for this ID.
                    theUIObject.Error("The add-on xml file does not exist.");
                    logger.Error("The add-on xml file does not exist.");
                    return false;
                }

                // Reached only after every xml file passed all steps without returning false.
                return true;
            }
        }

        /// <summary>
        /// Sets the fallback ID that Run_UninstallAddOn uses when both parameters are blank.
        /// </summary>
        public string AddOnStringID
        {
            get { return addOnStringID; }
            set { addOnStringID = value; }
        }
        #endregion

        #region "Manage UpdauteHistory.xml file functions"

        /// <summary>
        /// Appends an Uninstall record, built from the temp copy of the add-on xml, to the
        /// UpdatesHistory.xml path that the product manager reports. If that file is missing or
        /// does not load, a new history holding only this record is saved in its place. Every
        /// failure here is logged or ignored and never stops the uninstall.
        /// </summary>
        private void ManageUpdatesHistoryXml(string addOnXMLFile)
        {
            try
            {
                IFile FileHandler = ObjectProvider.GetInstance<IFile>();
                IXmlSerializer Serializer = ObjectProvider.GetInstance<IXmlSerializer>();

                AddOnInstallationXml Addon = null;
                if(!Serializer.TryLoad<AddOnInstallationXml>(addOnXMLFile, out Addon))
                {
                    // An add-on xml that does not load returns with no log entry and no history
                    // change.
                    return;
                }

                // ActionDate uses the current culture's short date and short time patterns, so its
                // text depends on the machine's culture settings.
                DateTime now = DateTime.Now;

                UpdateNode node = new UpdateNode()
                {
                    Action = "Uninstall",
                    ActionDate = string.Format("{0:d} {1:t}", now, now),
                    Type = Addon.Type,
                    Name = Addon.Name,
                    Version = Addon.Version,
                    Build = Addon.Build,
                    InstallMethod = ObjectProvider.GetInstance<IInstallMethod>().GetDisplayMessage()
                };

                string path = ObjectProvider.GetInstance<IProductManager>().GetInstallInfo().InstallingPaths.UpdatesHistoryXmlFile;
                UpdateHistoryXml History = null; 
                // A file that exists but does not load is treated like a missing one. The save
                // below then writes a history holding only the new record.
                if (FileHandler.Exists(path) && Serializer.TryLoad<UpdateHistoryXml>(path, out History))
                {
                    History.AppendNode(node);
                }
                else
                {
                    History = new UpdateHistoryXml()
                    {
                        Updates = new UpdateNode[] { node }
                    };
                }
                // Save reporting false is only logged.
                if (!Serializer.Save<UpdateHistoryXml>(path, History))
                {
                    logger.Error("Unable to save UpdatesHistory.xml.");
                }
            }
            catch (Exception e)
            {
                logger.Error("Unable to save UpdatesHistory.xml, " + e.Message);
            }
        }

        #endregion
    }
}
