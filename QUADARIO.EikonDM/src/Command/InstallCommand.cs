/*
 * Runs the install command from start to finish. Execute takes a machine-wide named mutex and
 * rejects upgrades whose version or per-user/per-machine context does not fit. It then walks the
 * steps counted by GetTotalSteps (prerequisite check, download, install, configure), advancing
 * currentStep and reporting each step to the UI object. The fields shouldContinue,
 * pathToDirectWorkflow, isHttp and isPendingRollback carry decisions from one step to the next.
 * Downloads run on a static download manager whose event handlers set isDownloadSuccess and signal
 * the AutoResetEvent the caller waits on. Results go out through a named pipe and the collected
 * install data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using AdminPortal.ModelsClient;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Installation;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Process;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.SystemTestWrapper;

namespace QUADARIO.EikonDM.Command
{
    //_execute=INSTALL /_forceInstall=1 /_installWorkflow=demoWorkflow.xml
    //e.g. /_execute=INSTALL /_silentMode=1 /_installWorkflow=c:\Minerex\ToInstall\demoWorkflow.xml
    internal class InstallCommand: ICommand
    {
        /// <summary>
        /// Pipe name used for install result callbacks when the _pipename parameter is empty; see
        /// InstallResultCallbackPipeName.
        /// </summary>
        public static readonly string DefaultPipeName = "UpdateManualUI";
        /// <summary>
        /// Static event that blocks the installing thread until a package download ends. It is
        /// signalled by dm_DownloadCompleted, dm_DownloadStopped, or by the download thread itself
        /// when a download call returns false. Because it is static, every instance of this command
        /// shares it.
        /// </summary>
        private static System.Threading.AutoResetEvent auto = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Static download manager used for both the package download and the direct-workflow
        /// download. Event handlers are attached to it each time a download begins, and its results
        /// are read back in dm_DownloadStopped.
        /// </summary>
        private static QUADARIO.EikonUpdater.DownloadManager dm = new QUADARIO.EikonUpdater.DownloadManager(new QUADARIO.EikonDM.Configuration.UpdaterLogger());
        /// <summary>
        /// Static outcome flag shared with the download event handlers. dm_DownloadCompleted sets
        /// it to true; dm_DownloadStopped sets it to true or false depending on the core package
        /// result. RunDownloadPackage and downloadPackageFromDirectWorkflow read it after the wait
        /// returns.
        /// </summary>
        private static bool isDownloadSuccess = false;

        /// <summary>
        /// Logger and utility services copied from the IEikonDM instance in Initialize; every
        /// method below assumes Initialize has run first.
        /// </summary>
        private QUADARIO.EikonDM.Log.ILogger logger;
        private IEikonDM theEikonDM;
        private IFileUtilities fileUtilities;
        private ISystemUtilities systemUtilities;
        private IXmlUtilities xmlUtilities;
        private IRegUtilities regUtilities;
        
        /// <summary>
        /// Set by Initialize; Execute calls Initialize itself when this is still false, so the
        /// utility fields are filled before first use.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Set by IsDirectWorkflowAvailable when the workflow came from an http URL; Execute then
        /// downloads its packages with downloadPackageFromDirectWorkflow instead of
        /// RunDownloadPackage.
        /// </summary>
        private bool isHttp = false;
        /// <summary>
        /// Copied from the install workflow after a successful switch; when true,
        /// ManageConfigurationAndShortcut skips RunConfigure and the cleanup of the previous
        /// installation.
        /// </summary>
        private bool isPendingRollback = false;
        /// <summary>
        /// Set on the download thread when a cached embedded core file was copied into the download
        /// folder. Both the success check after the wait and dm_DownloadStopped treat this as
        /// enough to go on with installing.
        /// </summary>
        private bool embeddedCoreIsInDownloadFolder = false;

        /// <summary>
        /// Step count and current step index, passed to every StartProcessing and FinishExecution
        /// call. Execute fills totalSteps from GetTotalSteps and increments currentStep once per
        /// step actually run.
        /// </summary>
        private int totalSteps;
        private int currentStep;
        /// <summary>
        /// UI object kept on the instance so the download event handlers, which only receive sender
        /// and event arguments, can still report progress.
        /// </summary>
        private IUIObject theUIObject;

        /// <summary>
        /// Gate checked before each later step. A block, a declined prerequisite or process check,
        /// or a failed download or install sets it false, and the remaining steps are then skipped.
        /// </summary>
        private bool shouldContinue = true;

        /// <summary>
        /// Workflow file handed to InstallWorkflow. It is filled by IsDirectWorkflowAvailable, by
        /// the _eikPath handling in Execute, or by the download methods once they write a new
        /// DirectWorkflow.xml. An empty value means packages still have to be downloaded.
        /// </summary>
        private string pathToDirectWorkflow = string.Empty;
        //This variable preprocesses _eikPath for direct workflow. Not data members for direct workflow.

        private QUADARIO.EikonUpdater.DownloadManager dlManager = new QUADARIO.EikonUpdater.DownloadManager(new QUADARIO.EikonDM.Configuration.UpdaterLogger());
        /// <summary>
        /// Last progress text, shared by the download handlers so it can be logged again when a
        /// download stops.
        /// </summary>
        private static string progressPercent;
        /// <summary>
        /// Instance event released by the direct-workflow download handlers;
        /// IsDirectWorkflowAvailable blocks on it while DirectWorkflow.xml downloads.
        /// </summary>
        private System.Threading.AutoResetEvent autoEvent = new System.Threading.AutoResetEvent(false);

        // ICollectUpdateDataManager for collecting update data.
        private ICollectUpdateDataManager _collectInstallData;

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="theEikonDM"></param>
        public void Initialize(IEikonDM theEikonDM)
        {
            //Set EikonDM instance
            logger = theEikonDM.logger;
            // Keeping the instance lets the private helpers, such as NeedPreRequisiteCheck and
            // GetValueFromRegistry, read parameters without passing it along.
            this.theEikonDM = theEikonDM;

            //Gets all utility instances from EikonDM
            fileUtilities = theEikonDM.fileUtilities;
            systemUtilities = theEikonDM.systemUtilities;
            xmlUtilities = theEikonDM.xmlUtilities;
            regUtilities = theEikonDM.regUtilities;
            // Marked before the collector is fetched, so a failure in ObjectProvider would still
            // leave the command marked as initialized.
            initialized = true;

            // Install data collector. Its InstallInfo is filled with a return code and a block
            // reason on each early exit, and SendInstallationDataToServer is called on most exit
            // paths.
            _collectInstallData = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
        }
		
		/// <summary>
		/// Always returns zero; the install work is done in Execute, which takes a UI object.
		/// </summary>
		public int Exec(IEikonDM theEikonDM)
		{
			return 0;
		}

       

        /// <summary>
        /// Return the name of this command.
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return "Install";
        }

        /// <summary>
        /// Return examples of using this command.
        /// </summary>
        /// <returns></returns>
        public string GetExample()
        {
            return "_execute=INSTALL";
        }

        /// <summary>
        /// Return the help of this command.
        /// </summary>
        /// <returns></returns>
        public string GetHelp()
        {
            return "This is the Install command.";
        }

        /// <summary>
        /// Export this command (and related component/product) to XML, usually for Chrome extension.
        /// </summary>
        /// <returns></returns>
        public string ExportToXML()
        {
            return "";
        }

        /// <summary>
        /// Pipe name for callback progress to client.
        /// </summary>
        public string InstallResultCallbackPipeName
        {
            get
            {
                // Lets the caller choose the pipe. For example, _pipename=MyPipe makes
                // SendInstallResultCallback write to \\.\pipe\MyPipe, and an empty value falls
                // back to DefaultPipeName.
                var pipename = Parameters.Instance.GetValue("_pipename");
                if (string.IsNullOrEmpty(pipename))
                {
                    return InstallCommand.DefaultPipeName;
                }
                else
                {
                    return pipename;
                }
            }
        }

        /// <summary>
        /// Counts the progress steps Execute will report, so the UI can show "step n of total". The
        /// download step is counted only when there is no direct workflow and no _eikPath. Example:
        /// with no _forceInstall, no workflow and no _eikPath the result is 4; with _forceInstall=1
        /// and _eikPath set it is 2. IsDirectWorkflowAvailable has side effects: it may set
        /// pathToDirectWorkflow and isHttp, and may download DirectWorkflow.xml. For an http
        /// workflow it returns false, so the download step is still counted.
        /// </summary>
        public int GetTotalSteps()
        {
            // Install and configure are always counted, so the result is at least 2 and at most 4.
            int totalSteps = 0;

            //1. Check Pre-Requisites
            if (NeedPreRequisiteCheck())
                totalSteps++;
            //2. Download flexnet
            if (!IsDirectWorkflowAvailable() && string.IsNullOrWhiteSpace(theEikonDM.parameters.GetValue("_eikPath")))
                totalSteps++;
            //3. Install
            totalSteps++;
            //4. Configure
            totalSteps++;
            // This sum must match the currentStep increments in Execute, or progress will report a
            // wrong total.
            return totalSteps;
        }

        /// <summary>
        /// Install.
        /// </summary>
        /// <param name="theEikonDM"></param>
        /// <param name="theUIObject"></param>
        /// <returns></returns>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            try
            {
                // BlocLog wraps the whole command in a named log block, disposed when Execute
                // returns by any path.
                using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
                {
                    // Without both objects no progress can be reported, so the command fails at
                    // once, before any state is touched.
                    if (theEikonDM == null || theUIObject == null)
                        return (int)ExeReturnValue.FailedUnspecified;

                    // Initialize fills the utility fields used by every check below.
                    if (!initialized)
                        Initialize(theEikonDM);

                    int rt = 0;
                    // A pending installation is a switch started by an earlier run. The override
                    // file is removed first, and the pending workflow or pending updates file must
                    // still exist for the switch to go on.
                    if (theEikonDM.IsPendingInstallation())
                    {
                        fileUtilities.RemoveFile(theEikonDM.OverrideEikonExeXml);
                        // Which file is required depends on IsOnePendingElement: the pending
                        // install workflow when it is false, the pending updates file when it is
                        // true. If the required file is missing, the pending state is cleared, the
                        // product is started again, and NoPendingXML is reported.
                        if ((!fileUtilities.FileExists(theEikonDM.PendingInstallWorkflowPath) && !theEikonDM.IsOnePendingElement()) ||
                                    (!fileUtilities.FileExists(theEikonDM.PendingUpdatesPath) && theEikonDM.IsOnePendingElement()))
                        {
                            theEikonDM.RemovePendingInstallation();
                            theEikonDM.StartProduct();
                            _collectInstallData.InstallInfo.ReturnCode = (int)ExeReturnValue.NoPendingXML;
                            _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.PendingXmlIsMissing;
                            _collectInstallData.SendInstallationDataToServer();
                            return (int)ExeReturnValue.NoPendingXML;
                        }
                    }

                    /*RUS-60 - Mutex to prevent multiple installer*/
                    bool createdNew = false;
                    // The mutex name is built from InstallID under the Global namespace, so a
                    // second installer with the same InstallID, in any session, finds it already
                    // created.
                    string MTX_SYSTEM_NAME = "Global\\" + theEikonDM.InstallID;
                    // The mutex grants full control to the World SID, so processes running as
                    // other accounts can still open it and see that an install is running.
                    MutexAccessRule mutexAccessRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                    MutexSecurity mutexSecurity = new MutexSecurity();
                    mutexSecurity.AddAccessRule(mutexAccessRule);

                    // Taking initial ownership with createdNew reports whether this process
                    // created the mutex. A false value means another install holds it.
                    Mutex m = new Mutex(true, MTX_SYSTEM_NAME, out createdNew, mutexSecurity);
                    try
                    {
                        // Another installer is running. This run reports CreateNewMutexFailed and
                        // returns without touching the installation.
                        if (!createdNew)
                        {
                            theEikonDM.logger.Information(theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG"));
                            theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.CreateNewMutexFailed);
                            
                            // Preserve the vertion of Eikon ER when after cancelling Eikon 4.x 3rd party add-on's process in Eikon ER product.
                            if (theEikonDM.IsPendingInstallation())
                            {
                                // When a pending switch was interrupted this way, the current
                                // product is started again and the override executable file is
                                // recreated.
                                theEikonDM.StartProduct();

                                theEikonDM.CreateOverrideEikonExe(true);
                            }

                            return (int)ExeReturnValue.CreateNewMutexFailed;
                        }

                        //SPW-269 : Eikon 4.0 not supported to be upgraded via RUS for EikonAPI < 12.x.x
                        // If Eikon 4.0+ is installed, we should prevent upgrade process if EikonAPI is not compatible
                        if (theEikonDM.PreEikon4Config.IsProductInstalled)
                        {
                            // When PreEikon4Config reports an installed product, the RDMC process
                            // must be stopped before upgrading; if it cannot be stopped, the
                            // command returns StopRDMCProcessFailed.
                            rt = systemUtilities.KillOneProcess("RDMC");
                            if (rt != (int)ExeReturnValue.OK)
                            {
                                theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.StopRDMCProcessFailed);
                                logger.Error("RDMC.exe process could not be stopped before upgrading Eikon.");
                                return (int)ExeReturnValue.StopRDMCProcessFailed;
                            }
                        }

                        if (theEikonDM.PreEikon4Config.IsProductInstalled && systemUtilities.CompareVersion
                            (theEikonDM.PreEikon4Config.MSIProductVersion, "8.0.0.0") < 0)
                        {
                            theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.RUSNotSupported);
                            logger.Error("Upgrading to Eikon 4.0 and later are not supported in Eikon version ( " + theEikonDM.PreEikon4Config.MSIProductVersion + ")");
                            return (int)ExeReturnValue.RUSNotSupported;
                        }

                        // Block perMachine install if there exists per-user installtion
                        // If user has NO administrator right, only one product is installed (and selectable)
                        // In other words, detecting "per-machine install upgrade per-user Eikon" is out of scope
                        if (theEikonDM.IsEikon3xInstalled)
                        {
                            // The installer's own context is derived from admin rights only. A
                            // non-admin user who finds a MACHINE install type is blocked, because
                            // upgrading it needs administrator rights.
                            string isPerMachine = theEikonDM.UserIsAdmin ? "MACHINE" : "USER";

                            // Per-user Eikon but machine user, block
                            if (isPerMachine == "USER" && theEikonDM.PreEikon4Config.InstallType == "MACHINE")
                            {
                                theUIObject.SetData("OTHER_INSTALL_INSTANCES", "");
                                theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.MachineInstallOverPerUserInstall);
                                logger.Error("Mismatch installation type for upgrading Eikon. You need administrator rights to upgrade per-machine installation.");
                                logger.Error(theEikonDM.GetMessage1("CHECK_ALREADY_INSTALLED_FOR_ALL_DETAILS_MSG", theEikonDM.IsEikon3xInstalled ? theEikonDM.PreEikon4Config.MSIProductVersion : theEikonDM.CurrentVersion));
                                return (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                            }
                        }

                        // PerUser install of this user or "other per-user installtions" block per-machine upgrade user
                        // In other words, "Per-Machine upgrade of per-user" block happens only when user is Administrator
                        if (theEikonDM.UserIsAdmin && theEikonDM.DetectAllPerUserEikon3xInstallations() > 0)
                        {
                            // An admin upgrade is blocked when any per-user installation is found;
                            // their locations are passed to the UI as OTHER_INSTALL_INSTANCES.
                            theUIObject.SetData("OTHER_INSTALL_INSTANCES", theEikonDM.OtherPerUserEikon3XLocations);
                            theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.MachineInstallOverPerUserInstall);
                            logger.Error("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.");
                            logger.Error("{0}", theEikonDM.GetMessage("CHECK_ALREADY_INSTALLED_PER_USERS_MSG"));
                            return (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                        }

                        //--Prepare
                        //----Load
                        Load();

                        //-- Prepare parameters
                        bool preReqCheckFailed = false;
                        // The step count is taken here, after the early blocks, so those blocks
                        // report a zero totalSteps. The call also runs IsDirectWorkflowAvailable,
                        // which fills pathToDirectWorkflow before the _eikPath handling below.
                        totalSteps = GetTotalSteps();
                        currentStep = 0;

                        // Parameters fetched through ObjectProvider; read the same way as
                        // theEikonDM.parameters elsewhere in this method.
                        IParameters p = ObjectProvider.GetInstance<IParameters>();

                        // Default value for _useMSI is 1 which indicates using MSI
                        // If users pass _useMSi as 0, it means Eikon is going to be installed directly to AppData
                        bool isPerUserInstall = (p.GetValue("_useMSI") == "0");

                        //Per-user scenario user has no privileges - block
                        if (theEikonDM.PerMachine)
                        {
                            // A non-admin per-machine upgrade is allowed only when the command was
                            // started by the service or by a check for updates.
                            // GetNotLocalizedBooleanValue maps each raw value to "false" or "true"
                            // before the comparison.
                            string runByService = p.GetValue("_runByService");
                            string runByServiceValue = runByService.GetNotLocalizedBooleanValue("false", "true");

                            string cCheckUpdate = p.GetValue("_calledByCheckUpdate");
                            string calledByCheckUpdateValue = cCheckUpdate.GetNotLocalizedBooleanValue("false", "true");

                            // A non-admin user who was not launched by the service or by the
                            // update check cannot upgrade a per-machine install. The block reason
                            // UserIsNotAdmin is recorded and sent.
                            if (!theEikonDM.UserIsAdmin && runByServiceValue == "false" && calledByCheckUpdateValue == "false")
                            {
                                theUIObject.SetData("OTHER_INSTALL_INSTANCES", "");
                                theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.MachineInstallOverPerUserInstall);
                                logger.Error(theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"));
                                logger.Error(theEikonDM.GetMessage1("CHECK_ALREADY_INSTALLED_FOR_ALL_DETAILS_MSG", theEikonDM.IsEikon3xInstalled? theEikonDM.PreEikon4Config.MSIProductVersion : theEikonDM.CurrentVersion));
                                shouldContinue = false;

                                //add follow for sending usage data to server.
                                _collectInstallData.InstallInfo.ReturnCode = (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                                _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.UserIsNotAdmin;
                                _collectInstallData.SendInstallationDataToServer();

                                return (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                            }
                            // Block per-machine upgrade if there exists per-user installation
                            else if ((theEikonDM.DetectAllPerUserInstallations() > 0))
                            {
                                // Per-machine upgrades are refused while per-user installations
                                // exist, and the locations found are handed to the UI.
                                theUIObject.SetData("OTHER_INSTALL_INSTANCES",theEikonDM.OtherPerUserLocations);
                                theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.MachineInstallOverPerUserInstall);
                                logger.Error("Mismatch installation type for upgrading Eikon. Other per-user installtions are detected.");
                                logger.Error("{0}",theEikonDM.GetMessage("CHECK_ALREADY_INSTALLED_PER_USERS_MSG"));
                                shouldContinue = false;

                                //add follow for sending usage data to server.
                                _collectInstallData.InstallInfo.ReturnCode = (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                                _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.DetectedPerUserInstallation;
                                _collectInstallData.SendInstallationDataToServer();

                                return (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                            }
                        }
                        else if (theEikonDM.PerUser && theEikonDM.UserIsAdmin)
                        {
                            // Per-user installation of this user cannot be upgraded in per-machine context
                            theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.MachineInstallOverPerUserInstall);
                            logger.Error("Mismatch installation type for upgrading Eikon. Per-user installtion of this user is detected and cannot be upgraded in per-machine context.");
                            //Ask user to upgrade by himself.
                            logger.Error("{0}", theEikonDM.GetMessage("CHECK_ALREADY_INSTALLED_PER_USER_MSG"));

                            //Collect installation data
                            _collectInstallData.InstallInfo.ReturnCode = (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                            _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.DetectedPerUserInstallation;
                            _collectInstallData.SendInstallationDataToServer();
                            return (int)ExeReturnValue.MachineInstallOverPerUserInstall;
                        }

                        // Needed both for the service account check below and for the folder
                        // permissions set after installing.
                        ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();

                        // The service account is validated only for a fresh per-machine MSI
                        // install. An empty account skips the check; otherwise the account must be
                        // a service account or pass IsWindowsAccountValid with the given password.
                        if (shouldContinue && theEikonDM.PerMachine && theEikonDM.FreshInstallFlag && !isPerUserInstall)
                        {
                            string updateServiceAccount = p.GetValue("_updateServiceAccount");
                            string updateServicePwd = p.GetValue("_updateServicePwd");
                            if (!String.IsNullOrEmpty(updateServiceAccount)
                                && !systemTool.IsServiceUserAccount(updateServiceAccount)
                                && !systemTool.IsWindowsAccountValid(updateServiceAccount, updateServicePwd))
                            {
                                theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.InvalidUpdateServiceAccount);
                                logger.Error("{0}", theEikonDM.GetMessage("UPDATE_SERVICE_ACCOUNT_INVILD_MSG"));
                                shouldContinue = false;
                                return (int)ExeReturnValue.InvalidUpdateServiceAccount;
                            }
                        }

                        // An _eikPath is honoured only when no direct workflow was found earlier,
                        // so a workflow file given by parameter or found in the web start folder
                        // takes precedence.
                        if (String.IsNullOrWhiteSpace(pathToDirectWorkflow))
                        {
                            //processing for eikPath parameter
                            string eikPath = theEikonDM.parameters.GetValue("_eikPath");

                            if (shouldContinue && !String.IsNullOrWhiteSpace(eikPath))
                            {
                                string directWorkflowFile = "";
                                // Builds a one-task workflow in TempPath named after the package.
                                // For example, _eikPath C:\pkgs\core.eik gives a file named
                                // GetFileName of that path plus .xml, holding <install><run
                                // filename="C:\pkgs\core.eik" /></install>. Any old copy is
                                // deleted first so WriteXmlStringToFile starts clean.
                                string fileName = fileUtilities.GetFileName(eikPath);

                                directWorkflowFile = fileUtilities.Combine(theEikonDM.TempPath, fileName + ".xml");
                                logger.Trace("directWorkflowFile={0}", directWorkflowFile);

                                if (fileUtilities.FileExists(directWorkflowFile))
                                    fileUtilities.RemoveFile(directWorkflowFile);

                                string xmlString = @"<install>";
                                xmlString = xmlString + @"<run filename=""" + eikPath + @""" />";
                                xmlString += @"</install>";
                                logger.Trace("xmlString={0}", xmlString);

                                rt = xmlUtilities.WriteXmlStringToFile(xmlString, directWorkflowFile, true);
                                // Setting the path here means the download step below is skipped
                                // and RunInstallPackage installs the given package directly.
                                pathToDirectWorkflow = directWorkflowFile;
                            }
                        }

                        // The prerequisite step runs unless _forceInstall is exactly "1", and it
                        // counts as a step only when it runs, matching GetTotalSteps.
                        if (shouldContinue && NeedPreRequisiteCheck())
                        {
                            currentStep++;

                            string calledByMSI = theEikonDM.parameters.GetValue("_calledByMSI");

                            // When launched with _calledByMSI=1, product info comes from the
                            // _installWorkflow parameter, or its differently cased spelling, as a
                            // local path. Otherwise it comes from the direct workflow resolved
                            // above.
                            if (calledByMSI == "1")
                            {
                                string installWorkFlow = theEikonDM.parameters.GetValue("_installWorkflow");

                                if (string.IsNullOrEmpty(installWorkFlow))
                                {
                                    installWorkFlow = theEikonDM.parameters.GetValue("_InstallWorkflow");
                                }
                                // self extracting exe's workflow file path is local path
                                theEikonDM.SetProductInfoToInstall(installWorkFlow, true);
                                
                            }
                            else
                            {
                                //Setting pathToDirectWorkflow to system test to execute 4.x pre-recommendations during upgrade.
                                // pathToDirectWorkflow contains DirectWorkflow.xml and eik files                             
                                theEikonDM.SetProductInfoToInstall(pathToDirectWorkflow, false);                                

                            }                           

                            // A failed check asks the UI whether to go on. If the user continues,
                            // the process and ad screens are adjusted; if not, preReqCheckFailed
                            // suppresses the final FinishExecution call.
                            rt = RunPreRequisitesCheck(theEikonDM, theUIObject);
                            if (rt != (int)ExeReturnValue.OK)
                            {
                                shouldContinue = theUIObject.ShouldContinueWhenFailed("PREREQUISITES_CHECK", rt);
                                if (shouldContinue)
                                {
                                    theUIObject.SetData("HIDE_PROCESS_RUNNING", ""); //this check is already done. don't need to be check later.
                                    theUIObject.SetData("SHOW_ADS", ""); //so next step can show ADS if needed.
                                }
                                else preReqCheckFailed = true;
                            }
                            // Stopping after the prerequisite step records PrerequisiteFailed and
                            // returns the check's code. Unlike the other blocks, the collected
                            // data is not sent here.
                            if (!shouldContinue)
                            {
                                //add follow for sending usage data to server.
                                _collectInstallData.InstallInfo.IsSwitch = false;
                                _collectInstallData.InstallInfo.IsSwitchLater = false;
                                _collectInstallData.InstallInfo.ReturnCode = rt;
                                _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.PrerequisiteFailed;
                                return rt;
                            }
                        }

                        // Tells the UI it may start showing images during the long steps that
                        // follow.
                        if (theUIObject != null)
                        {
                            theUIObject.SetData("START_RANDOM_IMAGE", "");
                        }

                        if (shouldContinue)
                        {
                            // Starts at FailedUnspecified but is only read after
                            // CheckProcessRunning assigns it.
                            int checkProcessRunningReturnValue = (int)ExeReturnValue.FailedUnspecified;

                            if (theEikonDM.IsEikon3xInstalled)
                            {
                                // Running processes are checked only when IsEikon3xInstalled is
                                // set. A non-OK result ends Execute here with that code; the mutex
                                // is still disposed in the finally block.
                                checkProcessRunningReturnValue = CheckProcessRunning(theUIObject, ref shouldContinue, false);
                                if (checkProcessRunningReturnValue != (int)ExeReturnValue.OK)
                                    return checkProcessRunningReturnValue;
                                theUIObject.SetData("SHOW_ADS", ""); //so next step can show ADS if needed.
                            }

                            //CheckProcessRunning method will kill some processes so this method should behind CheckProcessRunning method
                            if (theEikonDM.FreshInstallFlag && theEikonDM.parameters.GetValue("_killDependentProcesses") == "1")
                            {
                                // Must follow CheckProcessRunning, as the comment above says.
                                // Applies only to fresh installs that pass
                                // _killDependentProcesses=1.
                                this.systemUtilities.ForceKillDependentProcesses();
                            }
                        }
                     
                        // With no workflow yet, packages are fetched from the download service;
                        // this branch and the isHttp branch are the download step counted in
                        // GetTotalSteps.
                        if (shouldContinue && String.IsNullOrWhiteSpace(pathToDirectWorkflow))
                        {
                            currentStep++;

                            List<string> addon3xList = new List<string>();
                            if (theEikonDM.IsEikon3xInstalled)
                            {
                                logger.Trace("theEikonDM.IsEikon3xInstalled");
                                // The add-on list of the installed 3x product is passed to the
                                // download so the same add-ons can be fetched for the new version.
                                addon3xList = theEikonDM.PreEikon4Config.PreEikon4AddonDatabaseNoVersion;
                                if (addon3xList.Count > 0)
                                {
                                    for (int i = 0; i < addon3xList.Count; i++)
                                    {
                                        logger.Trace("addon3xList[{0}]={1}", i, addon3xList[i]);
                                    }
                                }
                            }

                            // On success RunDownloadPackage sets pathToDirectWorkflow to the
                            // DirectWorkflow.xml it wrote, which the install step then uses.
                            rt = RunDownloadPackage(theEikonDM, theUIObject, addon3xList, theEikonDM.IsEikon3xInstalled);

                            if (rt != (int)ExeReturnValue.OK)
                            {
                                // A failed download stops the later steps but does not return.
                                // Configuration, cleanup and the final report still run, and they
                                // report this rt.
                                shouldContinue = false;

                                //add follow for sending usage data to server.
                                _collectInstallData.InstallInfo.IsSwitch = false;
                                _collectInstallData.InstallInfo.IsSwitchLater = false;
                                _collectInstallData.InstallInfo.ReturnCode = rt;
                                _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.DownloadFailed;
                            }
                        }
                        else if (isHttp)
                        {
                            // An http workflow was downloaded by IsDirectWorkflowAvailable; here
                            // the packages it lists are downloaded and the workflow is rewritten.
                            currentStep++;

                            rt = downloadPackageFromDirectWorkflow(theEikonDM, theUIObject);
                            if (rt != (int)ExeReturnValue.OK)
                            {
                                shouldContinue = false;

                                //add follow for sending usage data to server.
                                _collectInstallData.InstallInfo.IsSwitch = false;
                                _collectInstallData.InstallInfo.IsSwitchLater = false;
                                _collectInstallData.InstallInfo.ReturnCode = rt;
                                _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToDownloadFromHttp;
                            }
                        }

                        ICollectOpsConsoleDataInstallInfo _collectOpsConsoleData;

                        // The same collector type is fetched here for timing the install and
                        // switch phases; the process keys are opaque strings matched by the
                        // collector.
                        _collectOpsConsoleData = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();

                        if (shouldContinue)
                        {
                            currentStep++;
                            string CollectOpsConsoleTimeProcessType;

                            // The timing key depends on whether this run performs a pending switch
                            // or a normal upgrade.
                            if (!theEikonDM.IsPendingInstallation())
                            {
                                CollectOpsConsoleTimeProcessType = "EKNUPGPRT";
                            }
                            else
                            {
                                CollectOpsConsoleTimeProcessType = "EKNUPGSWT";
                            }

                            _collectOpsConsoleData.StartCollectTimeForProcess(CollectOpsConsoleTimeProcessType);

                            // Runs the workflow at pathToDirectWorkflow; rollback and pending
                            // switch handling happen inside RunInstallPackage.
                            rt = RunInstallPackage(theEikonDM, theUIObject);

                            // For a normal upgrade, the timer is stopped only when no switch
                            // completed; both results are then written to the console.
                            if (!theEikonDM.IsPendingInstallation())
                            {
                                if (!theEikonDM.SwitchCompleteFlag)
                                {
                                    _collectOpsConsoleData.StopCollectTimeForProcess("EKNUPGPRT");
                                }
                                _collectOpsConsoleData.WriteStatResultToOpsConsole("EKNUPGPRT");
                                _collectOpsConsoleData.WriteStatResultToOpsConsole("EKNUPGPRST");
                            }

                            // A failed install stops the remaining steps and sends OnInstallFailed
                            // with the code through the pipe. For example, code 5 is sent as
                            // "OnInstallFailed,5".
                            if (rt != (int)ExeReturnValue.OK)
                            {
                                shouldContinue = false;
                                //fire the install failed event
                                this.SendInstallResultCallback("OnInstallFailed," + rt);
                            }
                            else
                            {
                                // Set app config for the libs to re-load in new platform folder.
                                QUADARIO.EikonDM.Utilities.AssemblyResolver.SaveConfiguration(EikonDM.Instance.AssemblyConfigurationPath, true);

                                //If install completed without any error, let the uninstall mark be set in registry, open up the Control Panel
                                SendInstallResultCallback("OnInstallCompleted");
                            }
                        }

                        // if paused install detected during prerequisites, don't perform configuration
                        if (!theEikonDM.SwitchCompleteFlag && theEikonDM.IsMetaStockProRetAddOnAlreadyInstalled)
                        {
                            // Reported as its own result code; configuration and cleanup are
                            // skipped for this case.
                            theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.IsMetaStockProRetAddOnAlreadyInstalled);
                            return (int)ExeReturnValue.IsMetaStockProRetAddOnAlreadyInstalled;
                        }

                        // Configuration also runs after a failure when SwitchCompleteFlag is set,
                        // since ManageConfigurationAndShortcut checks either condition.
                        int rt2 = ManageConfigurationAndShortcut(theEikonDM, theUIObject);
                        // Keeps the first failure. If rt is DownloadFailed and configuring returns
                        // OK, DownloadFailed is reported; if rt is OK, the configure result is
                        // reported.
                        rt = rt == (int)ExeReturnValue.OK ? rt2 : rt;

                        string CollectOpsConsoleTimeProcessSwitchType;

                        // For a pending switch the switch timer is stopped, and the switch result
                        // is written only once the pending updates file is gone.
                        if (theEikonDM.IsPendingInstallation())
                        {
                            CollectOpsConsoleTimeProcessSwitchType = "EKNUPGSWT";

                            _collectOpsConsoleData.StopCollectTimeForProcess(CollectOpsConsoleTimeProcessSwitchType);

                            IFile file = ObjectProvider.GetInstance<IFile>();
                            if (!file.Exists(theEikonDM.PendingUpdatesPath))
                            {
                                _collectOpsConsoleData.WriteStatResultToOpsConsole("EKNUPGSWT");
                            }

                            // When no step status was recorded for the switch key, it is marked OK
                            // before being written.
                            if (string.IsNullOrEmpty(_collectOpsConsoleData.GetStepStatus("EKNUPGSWST")))
                            {
                                _collectOpsConsoleData.SetStepStatus("EKNUPGSWST", "OK");
                            }

                            _collectOpsConsoleData.WriteStatResultToOpsConsole("EKNUPGSWST");
                        }

                        // Per-machine folder permissions are adjusted whatever the install result,
                        // with the time taken recorded under its own key.
                        if (theEikonDM.PerMachine)
                        {
                            var _collectOpsConsoleData2 = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                            _collectOpsConsoleData2.StartCollectTimeForProcess("EKNDIRPER");

                            theEikonDM.AdjustCommonTRFolderPermission();

                            //call the DACL only for Fresh install - not needed for upgrade installation
                            if (theEikonDM.FreshInstallFlag && !isPerUserInstall)
                            {
                                // For fresh per-machine MSI installs, the parent of InstallFolder
                                // gets read and execute rights for authenticated users, at top
                                // directory level only. A non-empty _updateServiceAccount also
                                // gets full control there.
                                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                                string minerexFolder = directory.GetParent(theEikonDM.InstallFolder).FullName;

                                systemTool.SetDirectoryForAccount(minerexFolder, "authenticateduser", SearchOption.TopDirectoryOnly, FileSystemRights.ReadAndExecute);

                                String updateServiceAccount = ObjectProvider.GetInstance<IParameters>().GetValue("_updateServiceAccount");
                                if (!String.IsNullOrEmpty(updateServiceAccount))
                                {
                                    systemTool.SetDirectoryForAccount(minerexFolder, updateServiceAccount, SearchOption.TopDirectoryOnly, FileSystemRights.FullControl);
                                }
                            }
                            _collectOpsConsoleData2.StopCollectTimeForProcess("EKNDIRPER");
                            _collectOpsConsoleData2.WriteStatResultToOpsConsole("EKNDIRPER");

                            // Clean up per-user install folders after switch to per-machine
                            String shellFolder = "%LOCALAPPDATA%";
                            // %LOCALAPPDATA% is expanded by the parameters object before the
                            // leftover per-user and VirtualStore folders under it are removed.
                            theEikonDM.parameters.Expand(ref shellFolder);
                            // The data folder is removed or scheduled for deletion at reboot if it
                            // cannot be removed now. The final call on the parent folder passes
                            // false, leaving any content in place.
                            fileUtilities.RemoveEmptyFolderOrDelayUntilReboot(fileUtilities.Combine(shellFolder, "Minerex Calleria\\Eikon Data"), true);
                            fileUtilities.RemoveFolder(fileUtilities.Combine(shellFolder, "VirtualStore\\ProgramData\\Minerex Calleria"), true);
                            fileUtilities.RemoveFolder(fileUtilities.Combine(shellFolder, "VirtualStore\\Program Files (x86)\\Minerex Calleria"), true);
                            fileUtilities.RemoveFolder(fileUtilities.Combine(shellFolder, "VirtualStore\\Program Files\\Minerex Calleria"), true);
                            fileUtilities.RemoveEmptyFolderOrDelayUntilReboot(fileUtilities.Combine(shellFolder, "Minerex Calleria"), false);
                        }

                        // Set Eikon or Eikon Office permission if the product.xml exist
                        if (shouldContinue && theEikonDM.PerMachine)
                        {
                            // Product permissions and add-in keys are updated only after a
                            // successful per-machine run.
                            IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                            if (productManager != null)
                            {
                                productManager.UpdateProducts();
                            }

                            //Register Eikon Office if the indicator file exist
                            UpdateOfficeAddinKeys();
                        }
                        
                        if (shouldContinue && theEikonDM.SwitchCompleteFlag)
                        {
                            // The switchover tool is run after a completed switch, unless the
                            // service launched this run and its log-on account has the needed
                            // privilege.
                            string runByServiceValue = p.GetValue("_runByService").GetNotLocalizedBooleanValue("false", "true");
                            if (runByServiceValue == "false" || !ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege())
                            {
                                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                                productManager.RunSwitchoverTool();
                            }
                        }

                        // Deletes the environment variable file passed by the caller, on both
                        // success and failure paths.
                        CleanupEnvironmentVariableFile();

                        // When the user declined after a failed prerequisite check, the step
                        // already ended through ShouldContinueWhenFailed, so FinishExecution is
                        // not called again.
                        if (!preReqCheckFailed)
                        {
                            theUIObject.FinishExecution(currentStep, totalSteps, rt);
                        }

                        //add follow for sending usage data to server.
                        _collectInstallData.SendInstallationDataToServer();

                        // The return value is the combined rt, one of the ExeReturnValue codes.
                        return rt;
                    }
                    finally
                    {
                        if (m != null)
                        {                             
                            // Disposing the mutex lets a later installer create it again,
                            // whichever path left the try block.
                            m.Dispose();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the steps above ends the command as Unexpected. The UI is
                // told, a failure is sent through the pipe, and the collected data records
                // UnspecifiedError.
                if (theUIObject != null)
                {
                    theUIObject.FinishExecution(currentStep, totalSteps, (int)ExeReturnValue.Unexpected);
                }
                SendInstallResultCallback("OnInstallFailed," + (int)ExeReturnValue.Unexpected);
                //add follow for sending usage data to server.
                _collectInstallData.InstallInfo.IsSwitch = false;
                _collectInstallData.InstallInfo.IsSwitchLater = false;
                _collectInstallData.InstallInfo.ReturnCode = (int)ExeReturnValue.Unexpected;
                _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.UnspecifiedError;
                _collectInstallData.SendInstallationDataToServer();

                return (int)ExeReturnValue.Unexpected;
            }
        }

		/// <summary>
		/// Writes a result message to the result callback pipe.
		/// </summary>
		private void SendInstallResultCallback(string message)
        {
            // The message is terminated with a NUL character before sending. For example,
            // "OnInstallCompleted" is sent as "OnInstallCompleted\0"; a message already ending in
            // NUL is left as is.
            if(!message.EndsWith("\0"))
            {
                message += "\0";
            }
            string response = string.Empty;
            logger.Information(string.Format(@"\\.\pipe\{0}", InstallResultCallbackPipeName));
            // The send result and reply are only logged; a failed send does not change the install
            // result.
            int sendResult = Pipe.SendData(string.Format(@"\\.\pipe\{0}", InstallResultCallbackPipeName), message, ref response);
            logger.Information("Send pipe result: " + sendResult);
            logger.Information("Send pipe response: " + response);
        }

        /// <summary>
        /// Runs the install workflow. It records whether the result is a rollback and hands any
        /// pending switch over to the scheduler.
        /// </summary>
        private int RunInstallPackage(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Progress level is raised around the INSTALLDIR setup and again around the
                // workflow install, each paired with a decrease so nested progress returns to this
                // step's level.
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("InstallingProductStep_MSG"));
                theUIObject.SetProgressText(theEikonDM.GetMessage("InstallingProgress_MSG"), true);

                int rt = (int)ExeReturnValue.FailedUnspecified;
                
				theUIObject.IncreaseProgressLevel();

                if (theEikonDM.IsEikon3xInstalled)
                {
                    // For a 3x upgrade with no INSTALLDIR given, the old install folder is reused
                    // unless, with trailing backslashes trimmed, it ends with FolderName. For
                    // example, with FolderName "App", "C:\Apps\App\" trims to "C:\Apps\App" and is
                    // not reused, while "C:\Apps\" is.
                    string pathInParameters = theEikonDM.parameters.GetValue("INSTALLDIR");
                    if (string.IsNullOrWhiteSpace(pathInParameters))
                    {
                        if (!string.IsNullOrWhiteSpace(theEikonDM.PreEikon4Config.InstallFolder))
                        {
                            string ifd = theEikonDM.PreEikon4Config.InstallFolder.TrimEnd('\\');
                            if (!ifd.EndsWith(theEikonDM.PreEikon4Config.FolderName))
                            {
                                theEikonDM.parameters.SetValue("INSTALLDIR", theEikonDM.PreEikon4Config.InstallFolder, "n/a");
                            }
                        }
                    }
                }
                theUIObject.DecreaseProgressLevel();

                // Outside a pending switch, any stale pending state is cleared before a new
                // workflow runs.
                if (!theEikonDM.IsPendingInstallation())
                {
                    theEikonDM.RemovePendingInstallation();
                }

                logger.Trace("Collect Eikon Office Add-In registry keys before installation");
                // Registry keys are collected before and after the install so the collector can
                // compare them.
                _collectInstallData.CollectOfficeAddInRegistryKeys();

                // The install method is derived from the workflow path before InstallWorkflow
                // reads it.
                ObjectProvider.GetInstance<IInstallMethod>().SetInstallMethod(pathToDirectWorkflow);
                QUADARIO.EikonDM.Installation.InstallWorkflow iw = new QUADARIO.EikonDM.Installation.InstallWorkflow(theEikonDM, theUIObject, pathToDirectWorkflow, false, "");

                theUIObject.IncreaseProgressLevel();
                // After a successful switch, a rollback sets the rollback flag unless the update
                // check launched this run. In that case, and when there is no rollback, the flag
                // is removed.
                rt = iw.Install();
                if (rt == (int)ExeReturnValue.OK && theEikonDM.SwitchCompleteFlag)
                {
                    isPendingRollback = iw.isRollback;
                    if (iw.isRollback)
                    {
                        IParameters parameter = ObjectProvider.GetInstance<IParameters>();
                        if (parameter.GetValue("_calledByCheckUpdate") == "1")
                        {
                            theEikonDM.RemoveRollbackFlag();
                        }
                        else
                        {
                            theEikonDM.SetRollbackFlag();
                        }
                    }
                    else
                    {
                        theEikonDM.RemoveRollbackFlag();
                    }
                }

                logger.Trace("Collect Eikon Office Add-In registry keys after installation");
                _collectInstallData.CollectOfficeAddInRegistryKeys();

                // The download folder is removed once the workflow has run, whatever the result.
                string pendingInstallFolder = theEikonDM.ToInstallFolder;
                if (fileUtilities.FolderExists(pendingInstallFolder))
                    fileUtilities.RemoveFolder(pendingInstallFolder, true);

                theEikonDM.WriteRegistrationInformationFile();

                // ContinueInstall folder will be removed when switch 
                if (fileUtilities.FileExists(theEikonDM.PendingInstallWorkflowPath) || fileUtilities.FileExists(theEikonDM.PendingUpdatesPath))
                {
                    // Save the PendingUpdates for updater v2
                    theEikonDM.SavePendingUpdatesFile();

                    theEikonDM.AddDependentProcessesToPendingUpdatesFile();

                    //Send pipe to updater to start schedule.
                    string pipeName = theEikonDM.parameters.GetValue("_pipename");

                    if (string.IsNullOrWhiteSpace(pipeName))
                    {
                        pipeName = "EikonUpdateScheduler";
                    }

                    string response = string.Empty;
                    Pipe.SendData(@"\\.\pipe\" + pipeName, @"ReadyToSwitch" + "\0", ref response);
                }
                else
                {
                    theEikonDM.DeletePendingUpdatesFile();
                }

                // PauseOnSwitch is shown to the user as a cancelled upgrade warning; the code is
                // still returned unchanged.
                if (rt == (int)ExeReturnValue.PauseOnSwitch && theUIObject != null && rt != (int)ExeReturnValue.IsMetaStockProRetAddOnAlreadyInstalled)
                {
                    theUIObject.Warning("Installation failed. The new version could not be installed: the upgrade has been cancelled.");
                }
                theUIObject.DecreaseProgressLevel();

                return rt;
            }
        }

        /// <summary>
        /// Take care of ops console configuration and shortcuts
        /// </summary>
        /// <param name="theEikonDM"></param>
        /// <param name="theUIObject"></param>
        /// <returns></returns>
        public int ManageConfigurationAndShortcut(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Returns 0 when the step is skipped: neither shouldContinue nor SwitchCompleteFlag is
            // set.
            int rt = 0;

            if (shouldContinue || theEikonDM.SwitchCompleteFlag)
            {
                // This step is counted as the configure step in GetTotalSteps.
                currentStep++;

                ICollectOpsConsoleDataInstallInfo _collectOpsConsoleData;

                _collectOpsConsoleData = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();

                //OPS console
                _collectOpsConsoleData.StartCollectTimeForProcess("EKNMIGSHT");

                // Changing the version number for the shortcut must be done before
                // RunConfigure because it is using the shortcuts in configuration file
                if (theEikonDM.SwitchCompleteFlag)
                {
                    // Shortcuts are moved to the new version before RunConfigure, which reads them
                    // from the configuration file, and only after a completed switch.
                    theEikonDM.ManageShortcut("4", null);
                }
                _collectOpsConsoleData.StopCollectTimeForProcess("EKNMIGSHT");
                _collectOpsConsoleData.WriteStatResultToOpsConsole("EKNMIGSHT");

                _collectOpsConsoleData.StartCollectTimeForProcess("EKNRECONF");

                // After a rollback the old version stays active, so it is not reconfigured and the
                // previous installation is not cleaned up.
                if (!isPendingRollback)
                {
                    rt = RunConfigure(theEikonDM, theUIObject);

                    if (rt == (int)ExeReturnValue.OK)
                    {
                        // Only after successful configuration are the 3x cache data migrated and
                        // the old files cleaned up.
                        if (theEikonDM.IsEikon3xInstalled)
                        {
                            // migrate cache files
                            theEikonDM.MigrateCacheData3x();

                            // cleanup Eikon 3.x files.. and rename 3.x directory names.  MSI must be gone by this point.
                            theEikonDM.Cleanup3x();
                        }
                        // All old versions are removed when more than one is installed, or when
                        // exactly one is installed, _keepBackup is "0" and no pending workflow
                        // file exists. Any other _keepBackup value keeps a single version.
                        if (theEikonDM.InstalledVersions.Length > 1 ||
                                (theEikonDM.InstalledVersions.Length == 1 && theEikonDM.parameters.GetValue("_keepBackup") == "0" &&
                                !theEikonDM.fileUtilities.FileExists(theEikonDM.PendingInstallWorkflowPath)))
                            theEikonDM.RemoveAll3x();
                    }
                }
                _collectOpsConsoleData.StopCollectTimeForProcess("EKNRECONF");
                _collectOpsConsoleData.WriteStatResultToOpsConsole("EKNRECONF");
            }
            return rt;
        }

        /// <summary>
        /// Configure installed product.
        /// </summary>
        /// <param name="theEikonDM"></param>
        /// <param name="theUIObject"></param>
        /// <returns></returns>
        private int RunConfigure(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Runs all configuration through configurationManager at one deeper progress level and
            // shows a success text when it returns OK.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("ConfiguringStep_MSG"));
                theUIObject.SetProgressText(theEikonDM.GetMessage("ConfiguringProgress_MSG"), true);

                int rt = (int)ExeReturnValue.FailedUnspecified;

                theUIObject.IncreaseProgressLevel();
                rt = theEikonDM.configurationManager.ConfigureAll(theUIObject);

                theUIObject.DecreaseProgressLevel();
				
                if (rt == (int)ExeReturnValue.OK && theUIObject != null)
                {
                    theUIObject.SetProgressText(EikonDM.Instance.GetMessage("ConfigurationSuccess_MSG"), true);
                }

                return rt;
            }
        }

        /// <summary>
        /// Returns the registry value, or an empty string when path or key is empty, the read
        /// fails, or it throws.
        /// </summary>
        private string GetValueFromRegistry(string path, string key)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(key))
            {
                return "";
            }

            try
            {
                string value = "";
                if (theEikonDM.regUtilities.ReadRegistryValue(path, key, ref value, false))
                {
                    return value;
                }
            }
            catch (Exception)
            {
                logger.Trace("Unable to read path={0} key={1}", path, key);
            }
            return "";
        }

        /// <summary>
        /// Download package from server.
        /// </summary>
        /// <param name="theEikonDM"></param>
        /// <param name="theUIObject"></param>
        /// <returns></returns>
        private int RunDownloadPackage(IEikonDM theEikonDM, IUIObject theUIObject, List<string> addon3xList = null, bool isEikon3xInstalled = false)
        {    
            // Works out the package name from parameters, downloads it on a worker thread while
            // this thread waits on auto, then writes a DirectWorkflow.xml listing the downloaded
            // .eik files.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))    
            {   
                try
                {
                    this.theUIObject = theUIObject;
                    if (this.theUIObject != null)
                    {
                        theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("DownloadingStep_MSG"));
                        theUIObject.SetProgressText(theEikonDM.GetMessage("DownloadingProgress_MSG"), true);
                    }

                    int returnValue = (int)ExeReturnValue.OK;

                    // _logFilePath is read here but not used later in this method.
                    string tempRUSLogFile; // RUS Log file for RDMC
                    tempRUSLogFile = theEikonDM.parameters.GetValue("_logFilePath");

                    // Packages are downloaded into ToInstallFolder, which is deleted again if the
                    // download fails.
                    string downloadPath = theEikonDM.ToInstallFolder;
                    logger.Trace("downloadPath={0}", downloadPath);

                    // STEP 1: Setting up parameters: 
                    string productName = "";
                    string platformConfig = "";
                    string region = "";
                    string separator = "_"; // separator between package and platform config.

                    GetParamForUpdater();

                    // Get product name
                    productName = theEikonDM.parameters.GetValue("_product").ToUpper().Trim();
                    logger.Trace("parameter _product={0}", productName);
                    if (productName.Length <= 0)
                    {
                        // ERROR - There is no product specified
                        this.theUIObject.SetProgressText(EikonDM.Instance.GetMessage1(@"PARAMETER_ERROR_MSG", ""), true);
                        Logger.Instance.Error(@"_product parameter is not specified. Available values: EIKON32, EIKON64, EEWM32, EEWM64");
                        return (int)ExeReturnValue.InvalidParameter;
                    }
                    else
                    {
                        // For packages speicified in the 64bit platform remove the 64 at the end
                        if (productName.EndsWith("32") || productName.EndsWith("64"))
                        {
                            productName = productName.Substring(0,productName.Length - 2);
                        }
                    }

                    // Select the 32 or 64 bit package
                    string excelTarget = theEikonDM.parameters.GetValue("_excelTarget").ToLower().Trim();
                    // With no _excelTarget, AutoSelect3264Package supplies the suffix. Otherwise
                    // "x64" gives "64" and any other value gives "32". For example,
                    // _product=EIKON32 and _excelTarget=x64 give "EIKON64".
                    if (string.IsNullOrWhiteSpace(excelTarget))
                    {
                        productName += systemUtilities.AutoSelect3264Package();
                        logger.Trace("product (AutoSelectPackage)={0}", productName);
                    }
                    else
                    {
                        logger.Trace("parameter _excelTarget={0}", excelTarget);
                        if (excelTarget == "x64")
                        {
                            productName += "64";
                        }
                        else
                        {
                            productName += "32";
                        }
                        logger.Trace("product (specify excelTarget)={0}", productName);
                    }

                    // Get platform configuration
                    platformConfig = theEikonDM.parameters.GetValue("_platformConfig").ToUpper();
                    logger.Trace("platformConfig={0}", platformConfig);

                    // Get region
                    region = theEikonDM.parameters.GetValue("_region").ToUpper();
                    logger.Trace("_region={0}", region);

                    string packageName = productName;
                    // The platform configuration is appended after an underscore. For example,
                    // "EIKON64" with platformConfig "PRO" gives "EIKON64_PRO"; without it the name
                    // is just "EIKON64".
                    if (platformConfig.Length > 0)
                    {
                        packageName = productName + separator + platformConfig;
                    }

                    // STEP 2: Call Download Manager
                    logger.Trace("Calling Updater ({0},{1})",packageName,downloadPath);


                    // The download runs on its own thread while this thread waits on auto. The
                    // thread signals auto when a download call returns false, and the event
                    // handlers signal it on completion or stop.
                    Thread t = new Thread(() =>
                    {
                        #region events
                        // Handlers are added to the static dm on each call.
                        dm.DownloadStarted += dm_DownloadStarted;
                        dm.DownloadCompleted += dm_DownloadCompleted;
                        dm.DownloadStopped += dm_DownloadStopped;
                        dm.DownloadProgress += dm_DownloadProgress;
                        #endregion events
                        

                        string proxyServer = theEikonDM.parameters.GetValue("_proxyServer");
                        string proxyUser = theEikonDM.parameters.GetValue("_proxyUsername");
                        string proxyPass = theEikonDM.parameters.GetValue("_proxyPassword");
                        // Silent mode is passed on to the download manager.
                        dm.SilentMode = theEikonDM.IsSilentMode();

                        // FlexeraEikonVersion starts empty and is set only when a cached embedded
                        // core is copied.
                        QUADARIO.EikonUpdater.DownloadManager.DownloadInfo downloadInfo = new QUADARIO.EikonUpdater.DownloadManager.DownloadInfo();
                        downloadInfo.Product = productName;
                        downloadInfo.Platform = platformConfig;
                        downloadInfo.Region = region;
                        downloadInfo.FlexeraEikonVersion = string.Empty;

                        if (isEikon3xInstalled)
                        {
                            #region when Eikon_3x
                            // to download embeded core for Eikon_3x
                            logger.Trace("isEikon3xInstalled=true");

                            string embeddedCoreVersion = string.Empty;
                            string embeddedCorePath = string.Empty;
                            string embeddedCoreFileName = string.Empty;

                            embeddedCoreVersion = theEikonDM.parameters.GetValue("_embeddedCoreVersion");
                            embeddedCorePath = theEikonDM.parameters.GetValue("_embeddedCorePath");
                            logger.Trace("embeddedCoreVersion={0}", embeddedCoreVersion);
                            logger.Trace("embeddedCorePath={0}", embeddedCorePath);
                            // When an embedded core file is given and exists, the download folder
                            // is cleared. The file is copied in, its version is recorded, and
                            // embeddedCoreIsInDownloadFolder is set, which counts as a successful
                            // download after the wait.
                            if (!string.IsNullOrEmpty(embeddedCorePath) && fileUtilities.FileExists(embeddedCorePath))
                            {
                                // There may be an cached file, remove all first in case of any hack file
                                fileUtilities.RemoveFolder(downloadPath, false);

                                embeddedCoreFileName = fileUtilities.GetFileName(embeddedCorePath);
                                logger.Trace("Copying embedded core to ToInstall folder.");
                                if (fileUtilities.CopyFile(embeddedCorePath, fileUtilities.Combine(downloadPath, embeddedCoreFileName), false))
                                {
                                    downloadInfo.FlexeraEikonVersion = embeddedCoreVersion;
                                    logger.Trace("info.FlexeraEikonVersion={0}", downloadInfo.FlexeraEikonVersion);
                                    embeddedCoreIsInDownloadFolder = true;
                                }
                            }

                            // Proxy settings not given as parameters are read from the update
                            // agent service's registry Parameters key; each missing value becomes
                            // an empty string.
                            if (string.IsNullOrEmpty(proxyServer))
                            {
                                proxyServer = this.GetValueFromRegistry("HKLM\\SYSTEM\\CurrentControlSet\\services\\Minerex Calleria Update Agent\\Parameters\\", "ProxyServer");
                            }

                            if (string.IsNullOrEmpty(proxyUser))
                            {
                                proxyUser = this.GetValueFromRegistry("HKLM\\SYSTEM\\CurrentControlSet\\services\\Minerex Calleria Update Agent\\Parameters\\", "ProxyUserName");
                            }

                            if (string.IsNullOrEmpty(proxyPass))
                            {
                                proxyPass = this.GetValueFromRegistry("HKLM\\SYSTEM\\CurrentControlSet\\services\\Minerex Calleria Update Agent\\Parameters\\", "ProxyPassword");
                            }

                            // Revert to download flexera eikon 3.x version
                            string targetProductCode = string.Empty;
                            string targetProductVersion = string.Empty;
                            string previousProductCode = string.Empty;
                            string previousProductVersion = string.Empty;

                            // Get information to configure fnc to get embedded core
                            targetProductCode = theEikonDM.parameters.GetValue("_embeddedProductGUID");
                            // The embedded core version doubles as the target version for the
                            // add-on download below.
                            targetProductVersion = embeddedCoreVersion;
                            previousProductVersion = theEikonDM.PreEikon4Config.MSIProductVersion;
                            previousProductCode = theEikonDM.PreEikon4Config.MSIProductCode;

                            // The add-on download through a child process is tried only when every
                            // condition holds: silent mode, _calledByRuss not "0", all four codes
                            // and versions non-empty, and at least one add-on.
                            bool canUseFNC = theEikonDM.IsSilentMode()
                                && theEikonDM.parameters.GetValue("_calledByRuss") != "0"
                                && !String.IsNullOrWhiteSpace(targetProductCode)
                                && !String.IsNullOrWhiteSpace(targetProductVersion)
                                && !String.IsNullOrWhiteSpace(previousProductCode)
                                && !String.IsNullOrWhiteSpace(previousProductVersion)
                                && addon3xList.Count > 0;

                            logger.Trace("_calledByRuss : " + theEikonDM.parameters.GetValue("_calledByRuss"));
                            logger.Trace("targetProductCode : " + targetProductCode);
                            logger.Trace("targetProductVersion : " + targetProductVersion);
                            logger.Trace("previousProductCode : " + previousProductCode);
                            logger.Trace("previousProductVersion : " + previousProductVersion);

                            bool downLoadSucceededUsingFNC = false;
                            logger.Trace("Check if we need FNC for downloading the add-on");
                            if (canUseFNC)
                            {
                                logger.Trace("Begin using FNC to get the add-ons");
                                try
                                {
                                    // Any exception from the add-on download is swallowed, so it
                                    // is treated as a failure and the download manager path is
                                    // used instead.
                                    downLoadSucceededUsingFNC = (GetAddonsByUsingFNC(previousProductCode, previousProductVersion, targetProductCode, targetProductVersion, downloadPath, addon3xList) == (int)ExeReturnValue.OK);
                                }
                                catch (Exception)
                                {
                                }
                                logger.Trace("End using FNC to get the add-ons");
                            }
                            
                            if (!downLoadSucceededUsingFNC)
                            {
                                logger.Trace("dm.DownloadUpgradePackage");
                                // Credentials may be filled in by TryToUseEikonCredentials before
                                // the proxy is set on dm.
                                theEikonDM.TryToUseEikonCredentials(ref proxyServer, ref proxyUser, ref proxyPass);
                                dm.SetProxy(proxyServer, proxyUser, proxyPass);                    
                                // A false return sets auto at once so the waiting thread does not
                                // block. On a true return, release depends on the Completed or
                                // Stopped handler.
                                if (!dm.DownloadUpgradePackage(downloadInfo, addon3xList, downloadPath))
                                {
                                    auto.Set();
                                }
                            }
                            else
                            {
                                logger.Trace("Success to use FNC to get the add-ons");
                                // Success through the child process signals at once. The wait then
                                // returns, and isDownloadSuccess or embeddedCoreIsInDownloadFolder
                                // decides whether the step succeeded.
                                auto.Set();
                            }
                            #endregion
                        }
                        else
                        {

                            // Check if this machine supports differential updates or not
                            bool requestDiffPackage = fileUtilities.ValidateCheckSum();
                            // The result of ValidateCheckSum decides whether a differential
                            // package is requested.
                            logger.Trace("Request for diff package : {0}", requestDiffPackage);

                            logger.Trace("dm.DownloadPackage");
                            theEikonDM.TryToUseEikonCredentials(ref proxyServer, ref proxyUser, ref proxyPass);
                            dm.SetProxy(proxyServer, proxyUser, proxyPass);
                            if (!dm.DownloadPackage(downloadInfo, requestDiffPackage, downloadPath))
                            {
                                auto.Set();
                            }
                        }
                    });
                    // auto is reset before the thread starts, so a signal left over from an
                    // earlier download cannot release this wait early.
                    auto.Reset();

                    theUIObject.IncreaseProgressLevel();

                    t.Start();
                    // Blocks until the thread or a download handler signals auto; there is no
                    // timeout.
                    auto.WaitOne();

                    theUIObject.DecreaseProgressLevel();

                    Logger.Instance.Trace("Back to CallUpdater");
                    // A cached embedded core allows the install to go on even when the download
                    // manager reported failure.
                    if (isDownloadSuccess || embeddedCoreIsInDownloadFolder)
                    {
                        Logger.Instance.Trace("isDownloadSuccess={0}", isDownloadSuccess.ToString());
                        //Creating createList
                        string directWorkFlowFilePath = "";
                        directWorkFlowFilePath = fileUtilities.Combine(downloadPath, "DirectWorkflow.xml");
                        logger.Trace("directWorkflowFile={0}", directWorkFlowFilePath);

                        // All .eik files under the download folder are collected and ordered by
                        // SortDownloadedFiles before the workflow is written.
                        string[] filesList = fileUtilities.SearchFileByPattern(downloadPath, "*.eik", true);
                        List<string> newList = new List<string>(filesList);
                        //Sort using UserCount and environmentScore
                        List<string> resultList = fileUtilities.SortDownloadedFiles(newList);

                        // With no .eik files after a reported success, DownloadedPackageNotFound
                        // is returned and pathToDirectWorkflow stays unchanged.
                        if (resultList.Count >= 1)
                        {
                            // The workflow is marked as a web install and lists one run task per
                            // sorted file, in that order.
                            QUADARIO.EikonDM.Data.Xml.InstallWorkflow seWorkflowData = QUADARIO.EikonDM.Data.Xml.InstallWorkflow.Create();
                            seWorkflowData.InstallMethod = "Web Install";
                            foreach (String resultName in resultList)
                            {
                                seWorkflowData.Tasks.Add(new RunTask { Filename = resultName });
                            }
                            seWorkflowData.Save(directWorkFlowFilePath);
                            returnValue = (int)ExeReturnValue.OK;
                            // Setting the path hands the new workflow to RunInstallPackage.
                            pathToDirectWorkflow = directWorkFlowFilePath;
                        }
                        else
                        {
                            //If we have no Eik files in download folder after download completes, display error.
                            returnValue = (int)ExeReturnValue.DownloadedPackageNotFound;
                        }
                    }
                    else
                    {
                        // On failure the download folder is deleted and DownloadFailed is
                        // returned.
                        this.theUIObject.SetProgressText(EikonDM.Instance.GetMessage1("Download_ERROR", ""), true);
                        Logger.Instance.Error(@"isDownloadSuccess={0}. Download failed.", isDownloadSuccess.ToString());
                        fileUtilities.RemoveFolder(downloadPath, true);
                        return (int)ExeReturnValue.DownloadFailed;
                    }

                    return returnValue;
                }
                catch(Exception ex)
                {
                    // Any exception during setup or workflow writing is logged as a warning and
                    // mapped to FailedUnspecified.
                    Logger.Instance.Warning(ex.Message);
                    return (int)ExeReturnValue.FailedUnspecified;
                }                
            }
        }

        /// <summary>
        /// Fetches add-ons through a second run of the current executable with
        /// _execute=GET_ADDON_LIST and returns its exit code. Before launching, it creates a
        /// product .ini for the target product code by copying the previous one with the version
        /// replaced.
        /// </summary>
        private int GetAddonsByUsingFNC(string previousProductCode, string previousProductVersion,
            string targetProductCode, string targetProductVersion, string downloadPath, List<string> addon3xList)
        {
            // Any missing input, or no installed product, returns FailedUnspecified before any
            // file is touched.
            if (this.theEikonDM == null
                || this.theEikonDM.PreEikon4Config == null
                || !this.theEikonDM.PreEikon4Config.IsProductInstalled
                || String.IsNullOrWhiteSpace(previousProductCode)
                || String.IsNullOrWhiteSpace(previousProductVersion)
                || String.IsNullOrWhiteSpace(targetProductCode)
                || String.IsNullOrWhiteSpace(targetProductVersion)
                || String.IsNullOrWhiteSpace(downloadPath)
                || addon3xList.Count == 0)
            {
                return (int)ExeReturnValue.FailedUnspecified;
            }

            // Both .ini paths are under CommonApplicationData, one per product code.
            string fncPrevProductCodeIni = theEikonDM.fileUtilities.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FLEXnet\\Connect\\Database\\" + previousProductCode + ".ini");
            string fncProductCodeIni = theEikonDM.fileUtilities.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FLEXnet\\Connect\\Database\\" + targetProductCode + ".ini");
            if (!theEikonDM.fileUtilities.FileExists(fncPrevProductCodeIni))
            {
                theEikonDM.logger.Information("The file [" + fncPrevProductCodeIni + "] is not available.");
                return (int)ExeReturnValue.FailedUnspecified;
            }

            string iniContent = String.Empty;
            if (theEikonDM.fileUtilities.ReadFile(fncPrevProductCodeIni, ref iniContent) != (int)ExeReturnValue.OK)
            {
                theEikonDM.logger.Information("Failed to read the file [" + fncPrevProductCodeIni + "].");
                return (int)ExeReturnValue.FailedUnspecified;
            }

            // Every occurrence of the previous version string in the content is replaced. For
            // example, with versions 3.1.0 and 3.2.0, a line Version=3.1.0 becomes Version=3.2.0.
            iniContent = iniContent.Replace(previousProductVersion, targetProductVersion);
            theEikonDM.logger.Information("The ini content is " + iniContent);
            if (!theEikonDM.fileUtilities.WriteFile(fncProductCodeIni, iniContent))
            {
                theEikonDM.logger.Information("Failed to write the file [" + fncProductCodeIni + "].");
                return (int)ExeReturnValue.FailedUnspecified;
            }

            
            // Each add-on is followed by a semicolon, the last one included. For example,
            // ["A","B"] gives _targetAddonList="A;B;".
            string targetAddonList = " _targetAddonList=\"";
            for (int i = 0; i < addon3xList.Count; i++)
            {
                targetAddonList += addon3xList[i];
                targetAddonList += ";";
            }
            targetAddonList += "\"";

            string downloadToInstallFolder = " _toInstallFolder=\"" + downloadPath + "\"";
            string currentProductCode = " _productCode=\"" + targetProductCode + "\"";

            // Set option as getting add-on list only
            string arguments = "_silentMode=1 _sso=0 _logLevel=5 _execute=GET_ADDON_LIST _useRDMC=1";

            // Add proxy info
            string proxyServer = theEikonDM.parameters.GetValue("_proxyServer");
            string proxyUser = theEikonDM.parameters.GetValue("_proxyUsername");
            string proxyPass = theEikonDM.parameters.GetValue("_proxyPassword");

            // _useUpdateProxy falls back to the update agent's registry value when it is blank.
            string useUpdaterProxy = theEikonDM.parameters.GetValue("_useUpdateProxy");

            if (string.IsNullOrEmpty(proxyServer))
            {
                proxyServer = this.GetValueFromRegistry("HKLM\\SYSTEM\\CurrentControlSet\\services\\Minerex Calleria Update Agent\\Parameters\\", "ProxyServer");
            }

            if (string.IsNullOrEmpty(proxyUser))
            {
                proxyUser = this.GetValueFromRegistry("HKLM\\SYSTEM\\CurrentControlSet\\services\\Minerex Calleria Update Agent\\Parameters\\", "ProxyUserName");
            }

            if (string.IsNullOrEmpty(proxyPass))
            {
                proxyPass = this.GetValueFromRegistry("HKLM\\SYSTEM\\CurrentControlSet\\services\\Minerex Calleria Update Agent\\Parameters\\", "ProxyPassword");
            }
            
            if (string.IsNullOrWhiteSpace(useUpdaterProxy))
            {
                useUpdaterProxy = this.GetValueFromRegistry("HKLM\\SYSTEM\\CurrentControlSet\\services\\Minerex Calleria Update Agent\\Parameters\\",
                    "UpdateProxyurl");
            }

            // Order of the arguments: fixed options, product code, target folder, add-on list,
            // then optional proxy and log file arguments.
            arguments += currentProductCode;
            arguments += downloadToInstallFolder;
            arguments += targetAddonList;

            if (!String.IsNullOrWhiteSpace(useUpdaterProxy))
            {
                arguments += " _useUpdateProxy=\"" + useUpdaterProxy + "\"";
            }

            if (!String.IsNullOrEmpty(proxyServer))
            {
                arguments += " RUS_ProxyServer=\"" + proxyServer + "\"";
            }
            if (!String.IsNullOrEmpty(proxyUser))
            {
                arguments += " RUS_ProxyUserName=\"" + proxyUser + "\"";
            }
            if (!String.IsNullOrEmpty(proxyPass))
            {
                arguments += " RUS_ProxyPassword=\"" + proxyPass + "\"";
            }
            if (!String.IsNullOrWhiteSpace(theEikonDM.parameters.GetValue("_logFilePath")))
            {
                arguments += " _logFilePath=\"" + theEikonDM.parameters.GetValue("_logFilePath") + "\"";
            }

            // Hide the proxy password in the log
            string loggedArguments = arguments;
            // The logged copy replaces the proxy password with asterisks; the real arguments keep
            // it.
            if (!String.IsNullOrEmpty(proxyPass))
            {
                loggedArguments = arguments.Replace(" RUS_ProxyPassword=\"" + proxyPass + "\"", " RUS_ProxyPassword=\"******\"");
            }
            theEikonDM.logger.Information("Start EikonDM with argument : " + loggedArguments);
            // The child process is the entry assembly, so it runs this same program with the
            // arguments built above.
            string entryAssemblyLocation = System.Reflection.Assembly.GetEntryAssembly().Location;

            int installResult = (int)ExeReturnValue.FailedUnspecified;
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo()
                {
                    FileName = entryAssemblyLocation,
                    Arguments = arguments,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    UseShellExecute = false
                };

                // The call waits for the child with no timeout. An exception while starting leaves
                // the result at FailedUnspecified.
                Process process = QUADARIO.EikonDM.Tools.System.SecureProcess.Start(psi);
                process.WaitForExit();
                installResult = process.ExitCode;

            }
            catch (Exception ex)
            {
                theEikonDM.logger.Information("An exception occurred during starting process to get the add-on : " + ex.Message);
            }

            // The temporary target .ini is deleted whether the child succeeded or not.
            if (theEikonDM.fileUtilities.FileExists(fncProductCodeIni))
            {
                theEikonDM.fileUtilities.RemoveFile(fncProductCodeIni);
            }

            return installResult;
        }

        /// <summary>
        /// Run pre-requisites check.
        /// </summary>
        /// <param name="theUIObject"></param>
        /// <returns></returns>
        private int RunPreRequisitesCheck(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Runs the checks of the Tester one progress level deeper and returns its code
            // unchanged.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name)) 
            {
                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("CheckingPreRequisitesStep_MSG"));
                theUIObject.SetProgressText(theEikonDM.GetMessage("CheckingPreRequisitesProgress_MSG"), true);

                Tester tester = new Tester(theEikonDM);

                theUIObject.IncreaseProgressLevel();
                int rt = tester.CheckPrerequisites(theUIObject);
                theUIObject.DecreaseProgressLevel();
				
                return rt;
            }
        }

		/// <summary>
		/// Deletes the file named by _envVarFilePath, then removes empty folders starting at its
		/// parent; nothing happens when the parameter is blank.
		/// </summary>
		private void CleanupEnvironmentVariableFile()
        {
			//Check for environment variable file and delete the file if it exists
			string environmentFilePath = Parameters.Instance.GetValue("_envVarFilePath");
			if(!string.IsNullOrWhiteSpace(environmentFilePath))
			{		
				fileUtilities.RemoveFile(environmentFilePath);
                string environmentFileParentFolder = fileUtilities.GetParentFolder(environmentFilePath);
                fileUtilities.RemoveEmptyFolders(environmentFileParentFolder, true);
			}
        }

        /// <summary>
        /// Pre-requisites are checked unless the install is forced.
        /// </summary>
        /// <returns></returns>
        private bool NeedPreRequisiteCheck()
        {
            // Only the exact value "1" skips the check. For example, "true" or an empty value
            // still runs it.
            if (theEikonDM.parameters.GetValue("_forceInstall") != "1")
            {
                return true;
            }
            return false;
        }
		
        /// <summary>
        /// A direct workflow.xml file is available if it is online or stored in the web start folder
        /// </summary>
        /// <returns></returns>
        private bool IsDirectWorkflowAvailable()
        {      
            // Resolves the workflow from _installWorkflow or its differently cased spelling.
            // Returns true for a local file or a single DirectWorkflow.xml in _webStartPath. An
            // http URL is downloaded and returns false with isHttp set, so the download step still
            // runs for its packages.
            string installWorkFlow = theEikonDM.parameters.GetValue("_installWorkflow");
            if (string.IsNullOrEmpty(installWorkFlow))
            {
                installWorkFlow = theEikonDM.parameters.GetValue("_InstallWorkflow");
            }
                              
            if (String.IsNullOrWhiteSpace(installWorkFlow))
            {
                // Exactly one match is required in the web start folder; none or several leave
                // pathToDirectWorkflow unchanged and return false.
                string[] result = fileUtilities.SearchFileByPattern(theEikonDM.parameters.GetValue("_webStartPath"), "DirectWorkflow.xml", false);
                if (result.Length == 1)
                {
                    pathToDirectWorkflow = result[0];
                    return true;
                }
            }
            else if (installWorkFlow.StartsWith("http"))
            {
                try
                {
                    // DirectWorkflow.xml is queued into ToInstallFolder on dlManager. The started,
                    // completed, stopped and progress handlers are attached before Start.
                    dlManager.Add(@"DirectWorkflow.xml", installWorkFlow, theEikonDM.ToInstallFolder);

                    autoEvent.Reset();
                    dlManager.DownloadStarted += dm_DownloadDirectWorkFlowStarted;
                    dlManager.DownloadCompleted += dm_DownloadDirectWorkFlowCompleted;
                    dlManager.DownloadStopped += dm_DownloadDirectWorkFlowStopped;
                    dlManager.DownloadProgress += dm_DownloadDirectWorkFlowProgress;

                    dlManager.Start();
                    // Waits on autoEvent until the completed or stopped handler signals it.
                    autoEvent.WaitOne();
                }
                catch (Exception error)
                {
                    Logger.Instance.Error("Error during downloading DirectWorkflow.xml: {0}", error.Message);
                    return false;
                }

                // Whatever the download outcome, the file is used if exactly one
                // DirectWorkflow.xml now exists in ToInstallFolder.
                string[] result = fileUtilities.SearchFileByPattern(theEikonDM.ToInstallFolder, "DirectWorkflow.xml", false);
                if (result.Length == 1)
                {
                    pathToDirectWorkflow = result[0];
                    isHttp = true;
                    return false;
                }
            }
            else if (fileUtilities.FileExists(installWorkFlow))
            {
                // Any other value is treated as a local path and used when the file exists.
                pathToDirectWorkflow = installWorkFlow;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Downloads every package named in a downloaded DirectWorkflow.xml, then rewrites that
        /// workflow to list the local .eik files. A missing workflow file gives FailedUnspecified.
        /// </summary>
        private int downloadPackageFromDirectWorkflow(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            int rt = (int)ExeReturnValue.OK;
            if (fileUtilities.FileExists(pathToDirectWorkflow))
            {
                this.theUIObject = theUIObject;
                if (this.theUIObject != null)
                {
                    theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("DownloadingStep_MSG"));
                    theUIObject.SetProgressText(theEikonDM.GetMessage("DownloadingProgress_MSG"), true);
                }

                XmlDocument xmlDocument = new XmlDocument();
                // The workflow is loaded from its path, and the children of the first install
                // element are read.
                xmlUtilities.loadDocumentFromUrl(ref xmlDocument, pathToDirectWorkflow);

                XmlNodeList nodes = xmlDocument.DocumentElement.SelectSingleNode("//install").ChildNodes;

                // Any earlier activity on the shared dm is cancelled before new files are queued.
                dm.Cancel();
                for (int i = 0; i < nodes.Count; i++)
                {
                    XmlNode node = nodes[i];
                    // Only run elements are downloaded, matched by name without regard to case.
                    // Each is saved under its file name in ToInstallFolder.
                    if (String.Compare(node.Name, "run", true) == 0)
                    {
                        // Get the filename from the workflow
                        string fullFilename = xmlUtilities.GetNodeAttribute(node, "filename", "");
                        // Get the filename only
                        string fileName = fileUtilities.GetFileName(fullFilename);

                        dm.Add(fileName, fullFilename, theEikonDM.ToInstallFolder);
                    }
                }

                try
                {
                    // auto is reset before starting so the wait below blocks until a handler
                    // signals this download.
                    auto.Reset();
                    dm.DownloadStarted += dm_DownloadStarted;
                    dm.DownloadCompleted += dm_DownloadCompleted;
                    dm.DownloadStopped += dm_DownloadStopped;
                    dm.DownloadProgress += dm_DownloadProgress;

                    theUIObject.IncreaseProgressLevel();
                    dm.Start();
                    auto.WaitOne();
                    theUIObject.DecreaseProgressLevel();
                }
                catch (Exception error)
                {
                    if (this.theUIObject != null)
                    {
                        this.theUIObject.SetProgressText(EikonDM.Instance.GetMessage1("Download_ERROR", ""), true);
                    }
                    Logger.Instance.Error("Error during download packages from DirectWorkflow.xml: {0}", error.Message);
                    // If starting the download throws, the folder is deleted and DownloadFailed is
                    // returned.
                    fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);
                    return (int)ExeReturnValue.DownloadFailed;
                }

                if (isDownloadSuccess)
                {
                    string directWorkFlowFilePath = "";
                    directWorkFlowFilePath = fileUtilities.Combine(theEikonDM.ToInstallFolder, "DirectWorkflow.xml");

                    // The local .eik files are sorted and listed in a new DirectWorkflow.xml in
                    // ToInstallFolder, which replaces the downloaded one. With no files, rt stays
                    // OK and the path is left as it was.
                    string[] filesList = fileUtilities.SearchFileByPattern(theEikonDM.ToInstallFolder, "*.eik", true);
                    List<string> newList = new List<string>(filesList);
                    //Sort using UserCount and environmentScore
                    List<string> resultList = fileUtilities.SortDownloadedFiles(newList);

                    if (resultList.Count >= 1)
                    {
                        fileUtilities.RemoveFile(pathToDirectWorkflow);
                        string xmlString = @"<install>";
                        for (int i = 0; i < resultList.Count; i++)
                        {
                            logger.Trace("resultList[{0}]={1}", i, resultList[i]);
                            xmlString = xmlString + @"<run filename=""" + resultList[i] + @""" />";
                        }
                        
                        xmlString += @"</install>";
                        logger.Trace("xmlString={0}", xmlString);

                        // The write result becomes the return value, so a failed write is reported
                        // by this step.
                        rt = xmlUtilities.WriteXmlStringToFile(xmlString, directWorkFlowFilePath, true);
                        pathToDirectWorkflow = directWorkFlowFilePath;
                    }
                }
                else
                {
                    if (this.theUIObject != null)
                    {
                        this.theUIObject.SetProgressText(EikonDM.Instance.GetMessage1("Download_ERROR", ""), true);
                    }
                    Logger.Instance.Error(@"isDownloadSuccess={0}. Download failed.", isDownloadSuccess.ToString());
                    fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);
                    return (int)ExeReturnValue.DownloadFailed;
                }
            }
            else
            {
                rt = (int)ExeReturnValue.FailedUnspecified;
            }

            return rt;
        }

        /// <summary>
        /// Progress of the direct-workflow download is only logged, not shown in the UI.
        /// </summary>
        private void dm_DownloadDirectWorkFlowProgress(object sender, ProgressChangedEventArgs e)
        {
            progressPercent = "Download progress " + e.ProgressPercentage + "%";
            Logger.Instance.Trace(progressPercent);
        }

        /// <summary>
        /// A stopped direct-workflow download releases the wait in IsDirectWorkflowAvailable, just
        /// like a completed one.
        /// </summary>
        private void dm_DownloadDirectWorkFlowStopped(object sender, EventArgs e)
        {
            Logger.Instance.Trace(progressPercent);

            Logger.Instance.Trace("stop downloading");

            /**********\
            * Callback *
            \**********/
            autoEvent.Set();
        }

        private static void dm_DownloadDirectWorkFlowStarted(object sender, EventArgs e)
        {
            Logger.Instance.Trace("start downloading");
        }

        private void dm_DownloadDirectWorkFlowCompleted(object sender, EventArgs e)
        {
            Logger.Instance.Trace("Download completed.");

            /**********\
            * Callback *
            \**********/
            autoEvent.Set();
        }

        private void GetParamForUpdater()
        {
        }

        /// <summary>
        /// Shows the package download percentage as a sub-step out of 100.
        /// </summary>
        void dm_DownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            if (this.theUIObject != null)
            {
                theUIObject.SetProgressValueSubStep(e.ProgressPercentage, 100);
                progressPercent = "Download progress " + e.ProgressPercentage + "%";
                theUIObject.SetProgressText(progressPercent, false);
            }
        }

        /// <summary>
        /// Decides success when the download stops early. Missing add-ons are accepted, so
        /// isDownloadSuccess becomes true when no core package is listed, the core downloaded, or
        /// an embedded core was copied; otherwise the flag is left as it was.
        /// </summary>
        void dm_DownloadStopped(object sender, EventArgs e)
        {
            // SPW-2973: Can continue install if any add-on's download fails.
            // but the package must be in the downloaded package result list. if the package's download fails
            try
            {
                List<DownloadedPackageInfo> downloadedFilesWithResult = dm.GetDownloadedFilesWithResult();
                // SingleOrDefault throws when more than one core entry exists, and the catch below
                // then marks the download as failed.
                DownloadedPackageInfo coreItem = downloadedFilesWithResult.SingleOrDefault(x => x.PackageType.ToLower() == "core");

                logger.Trace("Checking core package.");
                if (coreItem == null)
                {
                    logger.Trace("This update does not require downloading core package.");
                }
                else
                {
                    logger.Trace("This update requires downloading core package.");

                    logger.Trace("Core file name = {0}.", coreItem.FileName);
                    logger.Trace("Core download status = {0}.", coreItem.Result);

                }
                
                if (coreItem == null || coreItem.Result == QUADARIO.EikonUpdater.DownloadState.Success || embeddedCoreIsInDownloadFolder)
                {
                    isDownloadSuccess = true;
                    logger.Trace("Some add-ons cannot download.");
                }
            }
            catch (Exception ex)
            {
                // An exception while reading results marks the download as failed; auto is still
                // set below so the waiting thread resumes.
                isDownloadSuccess = false;
                logger.Trace("Exception in dm_DownloadStopped:" + ex.Message);
            }
            Logger.Instance.Trace(progressPercent);
            Logger.Instance.Trace("dm_DownloadStopped");

            /**********\
            * Callback *
            \**********/
            auto.Set();
        }

        private static void dm_DownloadStarted(object sender, EventArgs e)
        {
            Logger.Instance.Trace("dm_DownloadStarted");
        }

        /// <summary>
        /// A completed download always counts as success, then releases the waiting thread through
        /// auto.
        /// </summary>
        void dm_DownloadCompleted(object sender, EventArgs e)
        {
            Logger.Instance.Trace("dm_DownloadCompleted");
            isDownloadSuccess = true;

            if (this.theUIObject != null)
            {
                this.theUIObject.SetProgressText("Download completed", true);
            }

            Logger.Instance.Trace("isDownloadSuccess={0}", isDownloadSuccess.ToString());

            /**********\
            * Callback *
            \**********/
            auto.Set();
        }
		
		/// <summary>
		/// Loads desktop and input configuration; must run before GetTotalSteps and the checks that
		/// read parameters in Execute.
		/// </summary>
		private void Load()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                LoadParameters();
                LoadDesktop.Instance.LoadDesktopAll(theEikonDM, theUIObject);
                ConfigurationManager.Instance.LoadInputConfiguration();
                LoadRUS();
            }
        }
        private void LoadRUS()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
            }
        }

        private void LoadParameters()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
            }
        }

        /// <summary>
        /// Makes sure no blocking process is running. In silent mode it checks once; otherwise it
        /// repeats the check while the user chooses to continue. Returns OK or EikonIsRunning.
        /// </summary>
        private int CheckProcessRunning(IUIObject theUIObject, ref bool shouldContinue, bool includeEikonDM)
        {
            //Per instruction from Flexera, we are supposed to stop and restart the service before and after performing our actions
            //  In this case, shutting the CyvaVio_Eikon_Data_Update service.  We can remove the restarting if we find
            //  via testing that it is an action that is no longer needed, but for now it stays per instruction.
            bool restartEikonUpdateService = false;
            // For admins, a running update service is stopped first and started again only when
            // the check fails.
            if (theEikonDM.UserIsAdmin)
            {
                restartEikonUpdateService = theEikonDM.IsUpdateServiceRunning();
                if (restartEikonUpdateService)
                {
                    theEikonDM.StopUpdateService();
                }
            }

            string eikonProcessName = string.Empty;
            int result = (int)ExeReturnValue.OK;

            // With _killDependentProcesses=1, dependent processes are killed before the check so
            // they do not count as running.
            if (theEikonDM.parameters.GetValue("_killDependentProcesses") == "1")
            {
                this.systemUtilities.ForceKillDependentProcesses();
            }

            // Silent mode cannot prompt, so a single failed check gives EikonIsRunning.
            if (theEikonDM.parameters.GetValue("_silentMode") == "1")
            {
                if (systemUtilities.CheckForProcessEikon3x(true, includeEikonDM, ref eikonProcessName) != (int)ExeReturnValue.OK)
                {
                    result = (int)ExeReturnValue.EikonIsRunning;
                }
            }
            else
            {
                //check for Eikon process
                while (systemUtilities.CheckForProcessEikon3x(true, includeEikonDM, ref eikonProcessName) != (int)ExeReturnValue.OK)
                {
                    // Each loop pass asks the user to close the processes. Declining sets the
                    // caller's shouldContinue to false, through ref, and ends the loop.
                    theUIObject.SetProgressText(theEikonDM.GetMessage("CLOSE_PROCESS_INSTALL_MSG"), false);
                    shouldContinue = theUIObject.ShouldContinueWhenFailed("PROCESS_CHECK", (int)ExeReturnValue.OK);
                    if (!shouldContinue)
                        break;
                }

                if (shouldContinue)
                {
                    theUIObject.SetData("HIDE_PROCESS_RUNNING", ""); //this check is already done. don't need to be check later.
                }
                else
                {
                    result = (int)ExeReturnValue.EikonIsRunning;
                }
            }
            
            // When the check fails, the error is logged and the update service stopped earlier is
            // started again.
            if (result == (int)ExeReturnValue.EikonIsRunning)
            {
                logger.Error("Cannot install product. Eikon processes and/or Microsoft Office are running");
                if (restartEikonUpdateService)
                {
                    theEikonDM.StartUpdateService();
                }
            }

            return result;
        }

        /// <summary>
        /// Register Eikon Office
        /// </summary>
        private static void UpdateOfficeAddinKeys()
        {
            //Register Eikon Office if the indicator file exist
            try
            {
                // Registers the add-ins, and InsertLink when an add-on component id starts with
                // "INSL". It runs only when _updateRegistry is UpdateOnlyHKCU or _execute is
                // INSTALL, compared without regard to case.
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                string updateRegValue = parameters.GetValue("_updateRegistry");

                string executeOption = parameters.GetValue("_execute");
                // Enum.Parse throws on an empty or unknown _updateRegistry value. The catch below
                // then ends the method with no registration.
                UpdateRegistryValue updateRegistryValue = (UpdateRegistryValue)System.Enum.Parse(typeof(UpdateRegistryValue), updateRegValue);
                if (updateRegistryValue != UpdateRegistryValue.UpdateOnlyHKCU && string.Compare(executeOption, "INSTALL", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return;
                }

                RegisterEikonOfficeCommand registerEikonOfficeCommand = new RegisterEikonOfficeCommand();
                registerEikonOfficeCommand.Execute(EikonDM.Instance, null);

                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                // The current product's add-on components decide whether InsertLink is registered;
                // a null list skips it.
                IEnumerable<InstallComponent> addOnComponents = productManager.GetCurrentProduct().AddOnComponents;

                if (addOnComponents != null && addOnComponents.Any(component => component.StringId.StartsWith("INSL")))
                {
                    //Register InsertLink if the indicator file exist
                    RegisterInsertlinkCommand registerInsertlinkCommand = new RegisterInsertlinkCommand();
                    registerInsertlinkCommand.Execute(EikonDM.Instance, null);
                }
            }
            catch (Exception)
            {
                // block possible exception to continue upgrade
            }
            
        }
    }
}
