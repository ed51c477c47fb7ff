/*
 * Runs the check-for-update step: a JSON request is parsed from the _registerInformation
 * parameter, then a missing update service, an IsCitrix environment or a second instance (found
 * through a machine-wide named mutex) ends the run early. For a ProductStart request it gathers
 * current, backup and pending versions, checks prerequisites and starts
 * MachineRegistration.CheckForUpdate on a worker thread while Execute waits on _autoEvent. The
 * worker's failure branch or the CheckUpdateCompleted and CheckUpdateStopped handlers store
 * _currentError and signal. Downloaded .eik files are listed in a DirectWorkflow.xml and installed
 * by relaunching the entry assembly, directly or through the update service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Model;
using XmlUtils = QUADARIO.EikonDM.Utilities.XmlUtilities;

using QUADARIO.EikonUpdater;
using QUADARIO.EikonDM.Configuration;
using System.Runtime.Serialization.Json;
using QUADARIO.EikonDM.SystemTestWrapper;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Tools.System;
using UpdaterLogger = QUADARIO.EikonDM.Configuration.UpdaterLogger;

using QUADARIO.EikonDM.Data.Xml;
using System.Reflection;
using QUADARIO.EikonDM.Tools;
using System.ServiceProcess;
using System.Diagnostics;

namespace QUADARIO.EikonDM.Command
{
	/// <summary>
	/// Implements ICommand, but only Execute does real work; the other interface members return
	/// empty strings or 0, and Initialize runs lazily on the first Execute.
	/// </summary>
	public class CheckUpdateCommand : ICommand
	{
		#region Constants
		/// <summary>
		/// Pipe used for JSON status messages when no _pipename parameter is set; see PipeName.
		/// </summary>
		public static readonly string DefaultPipeName = "UpdateManualUI";
		/// <summary>
		/// Keys under which results are recorded through OpsConsoleWrapper.WriteStatResult:
		/// download time, package type, check result, download status, resume flag, failed
		/// prerequisites and checksum validation, in the order declared.
		/// </summary>
		public static readonly string EikonDownloadTimeTestCaseName = "EKNDLPKG";
		public static readonly string EikonDownloadPkgTypeTestCaseName = "EKNPKGTP";
		public static readonly string EikonCheckupdateResultTestCaseName = "EKNCHKUPD";
		public static readonly string EikonDownloadStatusTestCaseName = "EKNDLSTAT";
		public static readonly string EikonDownloadResumeEnabledTestCaseName = "EKNDLRES";
		public static readonly string EikonPrerequisiteTestCaseName = "EKNPREREQ";
		public static readonly string EikonCheckupdateValidateCheckSumTestCaseName = "EKNBASECHK";
		#endregion
		#region Properties
		/// <summary>
		/// Read through the Parameters.Instance singleton on every access, so a null or empty
		/// _pipename falls back to DefaultPipeName; Execute instead reads _pipename from
		/// theEikonDM.parameters for its CheckUpdateDone notice, without this fallback.
		/// </summary>
		public string PipeName
		{
			get
			{
				string param = Parameters.Instance.GetValue("_pipename");
				if (string.IsNullOrEmpty(param))
					return CheckUpdateCommand.DefaultPipeName;
				else
					return param;
			}
		}
		#endregion
		#region Fields
		/// <summary>
		/// Set by Initialize; Execute checks it so the collaborators are created once per instance.
		/// </summary>
		private bool _initialized = false;
		private IEikonDM _theEikonDM;
		private MachineRegistration _machineRegister;

		/// <summary>
		/// Created per ProductStart run; Execute blocks on it until the worker thread or one of the
		/// MachineRegistration event handlers signals that _currentError holds the outcome.
		/// </summary>
		private AutoResetEvent _autoEvent;
		/// <summary>
		/// Result code shared across threads: the worker and handlers write it before setting
		/// _autoEvent, and Execute reads it after WaitOne. Values assigned in this class include
		/// -2, -301, -501 and -901, plus whatever InstallUpdateFiles returns.
		/// </summary>
		private int _currentError;

		private IXmlUtilities _xmlUtilities;
		private IFileUtilities _fileUtilities;

		private ICollectUpdateDataManager _collectUpdateData;
		/// <summary>
		/// Collects the blocked-by state, return code and download flags of one run; it is sent to
		/// the server through _collectUpdateData on every return path except the one taken when
		/// another instance holds the mutex.
		/// </summary>
		private CheckupdateInformation _checkupdateInformation;
		/// <summary>
		/// Taken from the request's opsfilelocation; the handlers build their own OpsConsoleWrapper
		/// from it, and InstallUpdateFiles forwards it to the child process.
		/// </summary>
		private string _opsConsoleFileLocation;
		/// <summary>
		/// Parsed from enabledownloadresume; while it is false, ToInstallFolder is deleted after a
		/// failed check.
		/// </summary>
		private bool _isResume;
		#endregion
		#region Methods
		/// <summary>
		/// Returns an empty string; this command exposes no name, help text, example or XML export.
		/// </summary>
		public string GetName()
		{
			return string.Empty;
		}
		public string GetHelp()
		{
			return string.Empty;
		}
		public string GetExample()
		{
			return string.Empty;
		}
		public string ExportToXML()
		{
			return string.Empty;
		}
		/// <summary>
		/// Does nothing and reports 0; the work happens in Execute, which also receives the UI
		/// object used by the prerequisite check.
		/// </summary>
		public int Exec(IEikonDM theEikonDM)
		{
			return 0;
		}

		/// <summary>
		/// Takes the file and XML helpers from theEikonDM and resolves the data collector through
		/// ObjectProvider; it also starts a fresh CheckupdateInformation, so calling it again
		/// discards data gathered so far.
		/// </summary>
		public void Initialize(IEikonDM theEikonDM)
		{
			this._theEikonDM = theEikonDM;
			this._fileUtilities = theEikonDM.fileUtilities;
			this._xmlUtilities = theEikonDM.xmlUtilities;
			this._initialized = true;
            this._collectUpdateData = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
			this._checkupdateInformation = new CheckupdateInformation();
		}

		/// <summary>
		/// Returns -901 when a per-machine install lacks the update service, success for the
		/// IsCitrix case, -10 when another instance holds the mutex, 919 when prerequisites fail,
		/// the code left by the worker or handlers for ProductStart, and -2 for any other command,
		/// a missing request or an exception.
		/// </summary>
		public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
		{
			// BlocLog brackets the method in the log under the runtime type name plus the method
			// name.
			using (BlocLog bloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
			{
				// Lazy initialization lets Execute be called without a prior Initialize call.
				if (!this._initialized)
				{
					this.Initialize(theEikonDM);
				}

				// Stays null when there is no request, no opsfilelocation, or the wrapper's
				// constructor throws; every later use checks for null, so stat reporting is
				// optional.
				OpsConsoleWrapper opsConsoleWrapper = null;

				// The request is parsed before the service check so the stat file location is
				// known even for the early error returns.
				UpdatePipeMessageObject pipeMessageObject = GetUpdatePipeMessageObject();
				if (pipeMessageObject != null)
				{
					this._opsConsoleFileLocation = pipeMessageObject.message.parameter.opsfilelocation;
					if (!string.IsNullOrEmpty(this._opsConsoleFileLocation))
					{
						try
						{
							opsConsoleWrapper = new OpsConsoleWrapper(this._opsConsoleFileLocation);
						}
						catch (Exception e)
						{
							opsConsoleWrapper = null;
							Logger.Instance.Trace("Could not create instance of ops console with error {0}", e.Message);
						}
					}
				}

				// A per-machine install depends on the update service; without it the run reports
				// -901 with ServiceIsNotInstalled and returns before taking the mutex, and this
				// path sends no CheckUpdateDone message.
				if (theEikonDM.PerMachine && !theEikonDM.IsUpdateServiceInstalled())
				{
					theEikonDM.logger.Error("Cannot perform any update action since the required service is not installed.");
					this._currentError = -901;
					this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.ServiceIsNotInstalled;
					this._checkupdateInformation.ReturnCode = this._currentError;
                    this._collectUpdateData.SendCheckupdateDataToServer(this._checkupdateInformation);

					if (opsConsoleWrapper != null)
						opsConsoleWrapper.WriteStatResult(EikonCheckupdateResultTestCaseName, "Error (Service Not Installed)");
					return this._currentError;
				}

				// Pipe for the CheckUpdateDone notice, read without the DefaultPipeName fallback
				// that PipeName applies.
				string pipename = theEikonDM.parameters.GetValue("_pipename");
				// Either the _setCitrixMode=1 override or IsCitrix() ends the check as a success
				// with no update, after telling the caller through CheckUpdateDone.
				if (theEikonDM.parameters.GetValue("_setCitrixMode") == "1" || theEikonDM.systemUtilities.IsCitrix())//if citrix,no check update return
				{
					theEikonDM.logger.Information("No update available for Citrix environment.");
					string dummy = string.Empty;
					// The message ends in a null character, as every pipe message in this class
					// does; SendPipeToAboutBox appends the same terminator to its JSON.
					Pipe.SendData(@"\\.\pipe\" + pipename, "CheckUpdateDone\0", ref dummy);
					this._currentError = ErrorHandling.SUCCEEDED;
					this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.CheckUpdateNoUpdateCitrix;
					this._checkupdateInformation.ReturnCode = this._currentError;
					this._checkupdateInformation.IsNoUpdate = true;
                    this._collectUpdateData.SendCheckupdateDataToServer(this._checkupdateInformation);
					return this._currentError;
				}


				//Check whether there is another deployment manager doing some kind of update action
				string NamedGlobalMutex = @"Global\" + theEikonDM.InstallID + "CHECKUPDATECOMMAND";
				// Grants full control to the world SID so that processes under any account can
				// open the same named mutex instead of failing with an access error.
				var allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
				
				var securitySettings = new MutexSecurity();
				securitySettings.AddAccessRule(allowEveryoneRule);
				
				bool isHaveNoOtherDMActive;
				// Initial ownership is requested; the out flag is false when the mutex already
				// existed, meaning another instance got there first. Disposing the handle at the
				// end of the using block lets the name go away once no other handle remains.
				using (new Mutex(true, NamedGlobalMutex, out isHaveNoOtherDMActive, securitySettings))
				{
					// The busy case sends CheckUpdateDone and returns -10 without sending data to
					// the server.
					if (!isHaveNoOtherDMActive)
					{
						theEikonDM.logger.Information(theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG"));//Deployment Manager is still running in another instance
						string dummy = string.Empty;
						Pipe.SendData(@"\\.\pipe\" + pipename, "CheckUpdateDone\0", ref dummy);
						return -10;//return cannot, couse there is another dm running to configure the update
					}

					// Without a parsed request nothing is checked, and control falls through to
					// the shared -2 ending below.
					if (pipeMessageObject != null)
					{
                        try
                        {
                            // ToInstallFolder receives the downloads; it is created up front and
                            // removed again on failure unless resume is enabled.
                            string updateFolder = theEikonDM.ToInstallFolder;
                            _fileUtilities.MakeDir(updateFolder);
                            // Only ProductStart is handled; any other command breaks out to the
                            // shared -2 ending.
                            switch (pipeMessageObject.message.command)
                            {
                                case "ProductStart":

                                    #region Backup Version List

                                    // Builds the version sets sent with the check: the current
                                    // folder's versions, and those of other installed folders
                                    // whose setup cache passes ValidateCheckSum, which are offered
                                    // as backups.
                                    List<MachineRegistration.InstalledVersionInfo> backupInstalledVersionList = new List<MachineRegistration.InstalledVersionInfo>();

                                    MachineRegistration.InstalledVersionInfo currentInstalledVersion = null;

                                    foreach (string installedFolder in theEikonDM.InstalledFolders)
                                    {
                                        MachineRegistration.InstalledVersionInfo installedVersionInfo = new MachineRegistration.InstalledVersionInfo();
                                        // Each installed folder describes itself in an XML file
                                        // under its Bin subfolder; folders without that file, or
                                        // whose file does not load, are skipped.
                                        string EikonXMl = this._fileUtilities.Combine(this._fileUtilities.Combine(installedFolder, "Bin"), "Eikon.xml");
                                        if (FileUtilities.FileExists(EikonXMl))
                                        {
                                            XmlDocument versionInfo = new XmlDocument();
                                            if (this._xmlUtilities.loadDocumentFromUrl(ref versionInfo, EikonXMl) == ErrorHandling.SUCCEEDED)
                                            {
                                                //Desktop
                                                XmlNode desktopXmlNode = versionInfo.DocumentElement.SelectSingleNode("/Product/Version/Desktop");
                                                // The Desktop version text and every Add-ons child
                                                // become string IDs of this folder; both nodes are
                                                // expected to exist, and a missing one leads to an
                                                // exception that the outer catch treats as a failed
                                                // check.
                                                installedVersionInfo.StringIdSet.Add(desktopXmlNode.InnerText);
                                                //AddOns
                                                XmlNode addOnsXmlNode = versionInfo.DocumentElement.SelectSingleNode("/Product/Version/Add-ons");
                                                List<string> addOnsList = new List<string>();
                                                foreach (XmlNode versionXmlNode in addOnsXmlNode.ChildNodes)
                                                {
                                                    addOnsList.Add(versionXmlNode.InnerText);
                                                    installedVersionInfo.StringIdSet.Add(versionXmlNode.InnerText);
                                                }
                                                // The current folder is reported as
                                                // CurrentInstalledVersion and is never added to the
                                                // backup list.
                                                if (installedFolder == theEikonDM.CurrentInstallFolder)
                                                {
                                                    currentInstalledVersion = installedVersionInfo;
                                                }
                                                else
                                                {
                                                    //Setup Cache folder
                                                    XmlNode setupCacheFolder =
                                                        versionInfo.DocumentElement.SelectSingleNode(
                                                            "/Product/SetupCacheFolder");
                                                    // Other folders count as backups only when
                                                    // ValidateCheckSum accepts their setup cache folder
                                                    // for the listed add-ons.
                                                    if (
                                                        FileUtilities.ValidateCheckSum(installedFolder,
                                                                                       setupCacheFolder.InnerText,
                                                                                       addOnsList))
                                                    {
                                                        backupInstalledVersionList.Add(installedVersionInfo);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    #region Install Pending Version

                                    // Pending versions come from the pending workflow file's
                                    // component list, see GetInstallPendingComponentList; an empty
                                    // list yields an empty set.
                                    MachineRegistration.InstalledVersionInfo installPendingVersion = new MachineRegistration.InstalledVersionInfo();
                                    List<string> installPendingList = GetInstallPendingComponentList();
                                    foreach (var component in installPendingList)
                                    {
                                        installPendingVersion.StringIdSet.Add(component);
                                    }

                                    #endregion

                                    #region Eikon Information

                                    string proxyserver =
                                        pipeMessageObject.message.parameter.proxyserver;
                                    string proxyusername =
                                        pipeMessageObject.message.parameter.proxyusername;
                                    string proxypassword =
                                        pipeMessageObject.message.parameter.proxypassword;
                                    // TryToUseEikonCredentials may replace the request's proxy
                                    // values; the ref arguments carry back whatever it chooses.
                                    theEikonDM.TryToUseEikonCredentials(ref proxyserver, ref proxyusername, ref proxypassword);

                                    // Flags arrive as strings and only a case-insensitive "true"
                                    // enables them; a missing resume flag keeps the value
                                    // _isResume already had on this instance, which starts as
                                    // false.
                                    if (pipeMessageObject.message.parameter.enabledownloadresume != null)
                                    {
                                        _isResume = pipeMessageObject.message.parameter.enabledownloadresume.ToLower() == "true";
                                    }

                                    if (opsConsoleWrapper != null)
                                        opsConsoleWrapper.WriteStatResult(EikonDownloadResumeEnabledTestCaseName, this._isResume);

                                    bool isInternetURLEnabled = false;
                                    if (pipeMessageObject.message.parameter.enableinterneturl != null)
                                    {
                                        isInternetURLEnabled = pipeMessageObject.message.parameter.enableinterneturl.ToLower() == "true";
                                    }

                                    bool enablesha256 = false;
                                    if (pipeMessageObject.message.parameter.enablesha256 != null)
                                    {
                                        enablesha256 =pipeMessageObject.message.parameter.enablesha256.ToLower() == "true";
                                    }

                                    bool enableHttps = false;
                                    if (pipeMessageObject.message.parameter.enablehttps != null)
                                    {
                                        enableHttps = pipeMessageObject.message.parameter.enablehttps.ToLower() == "true";
                                    }

                                    // Bundles everything CheckForUpdate needs: session cookie,
                                    // UUID, proxy, server URL, deployment mode, the three version
                                    // sets, silent and rollback flags, throttle and transfer
                                    // options.
                                    MachineRegistration.EikonInfo eikonInformation =
                                        new MachineRegistration.EikonInfo
                                            {
                                                CookieName = pipeMessageObject.message.parameter.cookiename,
                                                CookieValue = pipeMessageObject.message.parameter.cookievalue,
                                                UUID = pipeMessageObject.message.parameter.uuid,
                                                ProxyServer = proxyserver,
                                                ProxyUsername = proxyusername,
                                                ProxyPassword = proxypassword,
                                                UpdateServerURL = pipeMessageObject.message.parameter.updaterserverurl,
                                                DeploymentMode = pipeMessageObject.message.parameter.deploymentmode,
                                                BackupInstalledVersionList = backupInstalledVersionList,
                                                PendingInstallVersion = installPendingVersion,
                                                CurrentInstalledVersion = currentInstalledVersion,
                                                IsSilentMode = theEikonDM.IsSilentMode(),
                                                RollbackFlag = theEikonDM.RollbackFlag,
                                                DownloadThrottle = pipeMessageObject.message.parameter.downloadthrottle,
                                                IsDownloadResumeEnabled = this._isResume,
                                                IsInternetUrlEnabled = isInternetURLEnabled,
                                                UseSha256 = enablesha256,
                                                UseHttps = enableHttps
                                            };
                                    int timeOut;
                                    // A timeout that does not parse as an integer, including a
                                    // missing one, becomes null; "30" gives 30 and "abc" gives
                                    // null.
                                    eikonInformation.DownloadInfoTimeout =
                                        (int.TryParse(pipeMessageObject.message.parameter.downloadinfotimeout, out timeOut))
                                            ? timeOut
                                            : (int?)null;

                                    // When the proxy agent is enabled and has a URI, that URI
                                    // replaces the proxy server; an empty URI keeps the earlier
                                    // value.
                                    if (QUADARIO.EikonUpdater.Utilities.ProxyAgentUtils.IsProxyAgentEnabled)
                                    {
                                        eikonInformation.ProxyServer = string.IsNullOrEmpty(QUADARIO.EikonUpdater.Utilities.ProxyAgentUtils.ProxyAgentUri) ? eikonInformation.ProxyServer : QUADARIO.EikonUpdater.Utilities.ProxyAgentUtils.ProxyAgentUri;
                                    }

                                    #endregion

                                    // Marks the currently installed product as the one to install
                                    // and records the final proxy settings on theEikonDM.
                                    theEikonDM.ProductIDToInstall = theEikonDM.ProductID;
                                    theEikonDM.ExcelTargetToInstall = theEikonDM.ExcelTarget;
                                    theEikonDM.ProductNameToInstall = theEikonDM.ProductName;
                                    theEikonDM.ProxyServerUrl = eikonInformation.ProxyServer;
                                    theEikonDM.ProxyUsername = eikonInformation.ProxyUsername;
                                    theEikonDM.ProxyPassword = eikonInformation.ProxyPassword;

                                    // Status texts follow a CheckUpdate|Stage pattern and carry a
                                    // local-time timestamp without a time zone.
                                    var responseObj = new ComponentResponse
                                                          {
                                                              ResponseText = "CheckUpdate|CheckPreReq",
                                                              ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
                                                          };
                                    SendPipeToAboutBox(responseObj);

                                    Tester sysTestTool = new Tester(theEikonDM);
                                    // Only return code 919 is treated as a prerequisite failure;
                                    // any other value lets the check continue.
                                    int returnCode = sysTestTool.CheckPrerequisites(theUIObject);
                                    if (returnCode == 919)
                                    {
                                        theEikonDM.logger.Information("Pre-requisite check fails. Error Code " + returnCode);
                                        responseObj.ResponseText = "CheckUpdate|CheckPreReqFailed";
                                        responseObj.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                                        SendPipeToAboutBox(responseObj);

                                        string dummy = string.Empty;
                                        Pipe.SendData(@"\\.\pipe\" + pipename, "CheckUpdateDone\0", ref dummy);
                                        this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.PrerequisiteFailed;
                                        this._checkupdateInformation.ReturnCode = returnCode;
                                        this._collectUpdateData.SendCheckupdateDataToServer(this._checkupdateInformation);

                                        // Failed case names go to the stat file as one
                                        // comma-joined string, so failures A and B give "A,B";
                                        // nothing is written when the list is empty.
                                        List<string> failedCases = sysTestTool.GetFailedCases();

                                        if(failedCases.Count > 0 && opsConsoleWrapper != null)
                                            opsConsoleWrapper.WriteStatResult(EikonPrerequisiteTestCaseName, string.Join(",", failedCases));

                                        return returnCode;
                                    }

                                    responseObj.ResponseText = "CheckUpdate|DownloadInProgress";
                                    responseObj.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                                    SendPipeToAboutBox(responseObj);
                                    // A fresh MachineRegistration per run; its completion or stop
                                    // event decides the result and triggers the install.
                                    _machineRegister = new MachineRegistration(new UpdaterLogger());
                                    _machineRegister.CheckUpdateCompleted += CheckUpdateCompleted;
                                    _machineRegister.CheckUpdateStopped += CheckUpdateStopped;
                                    _machineRegister.CheckUpdateProgress += CheckUpdateProgress;

                                    // Starts unsignalled; the Reset just before the thread starts
                                    // keeps it that way.
                                    _autoEvent = new AutoResetEvent(false);

                                    var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                                    // The checksum result is both written to the stat file as OK
                                    // or Error and used to gate the diff request.
                                    bool validateResult = this._fileUtilities.ValidateCheckSum();
                                    string validateMessage = validateResult ? "OK" : "Error";

                                    if (opsConsoleWrapper != null)
                                        opsConsoleWrapper.WriteStatResult(EikonCheckupdateValidateCheckSumTestCaseName, validateMessage );

                                    // A diff package is requested only when IsShortNameEnable is
                                    // true and the checksum passed; true with a failed checksum
                                    // gives false.
                                    bool requestForDiff = systemTool.IsShortNameEnable && validateResult;
									theEikonDM.logger.Trace("Request for diff package : {0}", requestForDiff);
									
                                    // The worker signals only when CheckForUpdate returns false;
                                    // after a true return the signal is left to
                                    // CheckUpdateCompleted or CheckUpdateStopped, which set
                                    // _currentError first.
                                    Thread workingThread = new Thread(() =>
                                                                          {
                                                                              if (!_machineRegister.CheckForUpdate(eikonInformation, requestForDiff, theEikonDM.ToInstallFolder))
                                                                              {
                                                                                  // A failed call is recorded as -2 with
                                                                                  // UnspecifiedError and IsRequireCorePackage set to
                                                                                  // true.
                                                                                  _currentError =-2;
                                                                                  this._checkupdateInformation.UpgradeBlockedByState= UpgradeBlockedByState.UnspecifiedError;
                                                                                  this._checkupdateInformation.ReturnCode = this._currentError;
                                                                                  this._checkupdateInformation.IsRequireCorePackage = true;
                                                                                  int checkUpdateErrorCode = _machineRegister.GetCheckupdateReturnCode();

                                                                                  if (opsConsoleWrapper != null)
                                                                                      opsConsoleWrapper.WriteStatResult(EikonCheckupdateResultTestCaseName, GetOpsConsoleMsg(checkUpdateErrorCode));

                                                                                  _autoEvent.Set();
                                                                              }
                                                                          });

                                    _autoEvent.Reset();
                                    workingThread.Start();
                                    // Blocks the calling thread, with no timeout, until one of the
                                    // signalling paths runs.
                                    _autoEvent.WaitOne();

                                    // After the wait, _currentError holds the value written by
                                    // whichever path signalled.
                                    if (this._currentError != ErrorHandling.SUCCEEDED)
                                    {
                                        responseObj.ResponseText = "CheckUpdate|CheckUpdateFailed";
                                        responseObj.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                                        SendPipeToAboutBox(responseObj);

                                        theEikonDM.logger.Warning("Failed to check updates.");
                                        // -902 gets extra handling through HandleTheError and is
                                        // tagged ServiceDisable.
                                        if (this._currentError == -902)
                                        {
                                            theEikonDM.HandleTheError(this._currentError);
                                            this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.ServiceDisable;
                                        }

                                        // Without resume the partial download folder is deleted
                                        // recursively, so the next run starts empty.
                                        if (!this._isResume)
                                        {
                                            this._fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);
                                        }

                                    }

                                    // CheckUpdateDone and the server report are sent for success
                                    // and failure alike before returning the stored result.
                                    string dataSendout = string.Empty;
                                    Pipe.SendData(@"\\.\pipe\" + pipename, "CheckUpdateDone\0", ref dataSendout);
                                    this._checkupdateInformation.ReturnCode = this._currentError;
                                    this._collectUpdateData.SendCheckupdateDataToServer(this._checkupdateInformation);
                                    return this._currentError;
                                default:
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception in the ProductStart branch reports CheckUpdateFailed,
                            // cleans up unless resuming, and then falls through to the -2 ending.
                            ComponentResponse responseObj = new ComponentResponse();
                            responseObj.ResponseText = "CheckUpdate|CheckUpdateFailed";
                            responseObj.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                            SendPipeToAboutBox(responseObj);

                            theEikonDM.logger.Warning("Failed to check updates.(exception):{0}", e);
                            if (!this._isResume)
                            {
                                this._fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);
                            }
                        }
						
					}
					else
					{
						theEikonDM.logger.Error("Cannot get the log in information.");
					}		

					// Shared ending for an exception, an unknown command or a missing request:
					// CheckUpdateDone is sent, then -2 is reported with UnspecifiedError.
					string targetCheckUpdateInfo = string.Empty;
					Pipe.SendData(@"\\.\pipe\" + pipename, "CheckUpdateDone\0", ref targetCheckUpdateInfo);
					this._currentError = -2;
					this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.UnspecifiedError;
					this._checkupdateInformation.ReturnCode = this._currentError;
                    this._collectUpdateData.SendCheckupdateDataToServer(this._checkupdateInformation);
					return this._currentError;
				}
			}
		}

		/// <summary>
		/// Forwards each progress percentage as a status text; 40 percent gives
		/// CheckUpdate|DownloadProgress|40.
		/// </summary>
		void CheckUpdateProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			var responseObj = new ComponentResponse();
			responseObj.ResponseText = "CheckUpdate|DownloadProgress|" + e.ProgressPercentage;
			responseObj.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
			SendPipeToAboutBox(responseObj);
		}

		/// <summary>
		/// Prefers the pending install workflow file and falls back to the pending updates file,
		/// then splits the install/switch ComponentList attribute on '|', so "Product|AddA" gives
		/// two entries with "Product" rewritten as a version. A missing or unloadable file gives an
		/// empty list, while a loaded file without the switch node gives one empty string, because
		/// splitting "" returns one element.
		/// </summary>
		private List<string> GetInstallPendingComponentList()
		{
			string filePath = _fileUtilities.FileExists(this._theEikonDM.PendingInstallWorkflowPath) ? this._theEikonDM.PendingInstallWorkflowPath : this._theEikonDM.PendingUpdatesPath;
			if (FileUtilities.FileExists(filePath))
			{
				XmlDocument doc = new XmlDocument();
				if (XmlUtilities.loadDocumentFromUrl(ref doc, filePath) == ErrorHandling.SUCCEEDED)
				{
					string componentListKey = string.Empty;
					XmlNode switchXmlNode = doc.SelectSingleNode("//install/switch");
					if (switchXmlNode != null) componentListKey = XmlUtilities.GetNodeAttribute(switchXmlNode, "ComponentList", string.Empty);
					List<string> ret = componentListKey.Split('|').ToList() ;
					
					for(int i = 0;i<ret.Count;i++)
					{
						//normal product fatch CIS version from install node
						if (ret[i]=="Product") //Work around solution to override the suffix of product version to number
						{
							string Version = string.Empty;
							XmlNode productNode = doc.SelectSingleNode("//install");
							if (productNode != null)
							{
								// PackageVersion is used, or RollbackVersion when PackageVersion
								// is empty.
								Version = XmlUtilities.GetNodeAttribute(productNode, "PackageVersion", string.Empty);
								if (string.IsNullOrEmpty(Version))
								{
									Version = XmlUtilities.GetNodeAttribute(productNode, "RollbackVersion", string.Empty);
								}
							}

							//Replace Version suffix with Number for Path matching
							try
							{
								int pos = Version.LastIndexOf('.');
								string preVersion = Version.Substring(0, pos);
								String tailVersion = Version.Substring(pos + 1, Version.Length - pos - 1);
								string replaceVersion = string.Format(@"{0}.{1}", preVersion, tailVersion.TrimStart(new[] { '0' }));
								ret[i] = string.Format("EIKON{0}", replaceVersion);
							}
							catch(Exception ex)
							{
								this._theEikonDM.logger.Trace("Unexpected error : "+ex.Message);
							}
						}
					}
					return ret;
				}
			}

			return new List<string>();
		}

		/// <summary>
		/// Handles a stopped download: records stats, rejects a per-machine install whose update
		/// service lacks logon privilege with -501, then installs the .eik files found in
		/// ToInstallFolder when there was no core package or it downloaded successfully; otherwise
		/// ManageFileList gets an empty list and returns -301. Every path ends by setting
		/// _autoEvent so Execute resumes.
		/// </summary>
		void CheckUpdateStopped(object sender, EventArgs e)
		{
			using (BlocLog bloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
			{
				try
				{
					// The handler builds its own wrapper from the stored location; a failure in
					// creation or in any write skips the remaining stats.
					OpsConsoleWrapper opsConsoleWrapper = null;
					if (!string.IsNullOrEmpty(this._opsConsoleFileLocation))
					{
						try
						{
							opsConsoleWrapper = new OpsConsoleWrapper(this._opsConsoleFileLocation);

							int downloadErrorCode = _machineRegister.GetDownloadReturnCode();
							opsConsoleWrapper.WriteStatResult(EikonDownloadStatusTestCaseName, GetOpsConsoleMsgForDownload(downloadErrorCode));
							
							int checkUpdateErrorCode = _machineRegister.GetCheckupdateReturnCode();
							opsConsoleWrapper.WriteStatResult(EikonCheckupdateResultTestCaseName, GetOpsConsoleMsg(checkUpdateErrorCode));
						}
						catch (Exception ex)
						{
							opsConsoleWrapper = null;
							Logger.Instance.Trace("Could not create instance of ops console with error {0}", ex.Message);
						}
					}

					// Privilege is checked before any file is used; unlike CheckUpdateCompleted,
					// no add-on match can lift the block here.
					bool isPerMachine = ObjectProvider.GetInstance<IProductManager>().IsPerMachineInstallType();
					bool isService = ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();

					if (isPerMachine && !isService)
					{
						this._currentError = -501;
						this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.LowServicePrivilege;
						ObjectProvider.GetInstance<ILogger>().Trace("Eikon Update Service does not have enough privilege to update products");
						this._autoEvent.Set();
						return;
					}

					List<AdminPortal.ModelsClient.DownloadedPackageInfo> downloadedFiles = _machineRegister.GetDownloadFilesWithResult();
					// The core package is the one whose PackageType equals "core"
					// case-insensitively; its presence sets IsRequireCorePackage.
					AdminPortal.ModelsClient.DownloadedPackageInfo coreDownloadResult = downloadedFiles.FirstOrDefault(x => x.PackageType.ToLower() == "core");
					// Extra install arguments come from the first downloaded package only, see
					// GetAdditionalCommands.
					string additionalCommands = GetAdditionalCommands(downloadedFiles);

					Logger.Instance.Trace("Checking core package.");
					if (coreDownloadResult == null)
					{
						Logger.Instance.Trace("This update does not require downloading core package.");
						this._checkupdateInformation.IsRequireCorePackage = false;
					}
					else
					{
						Logger.Instance.Trace("This update requires downloading core package.");
						Logger.Instance.Trace("Core file name = {0}.", coreDownloadResult.FileName);
						Logger.Instance.Trace("Core download status = {0}.", coreDownloadResult.Result);

						//Collect data
						this._checkupdateInformation.IsRequireCorePackage = true;
					}

					//read only *.eik files for install
					List<string> files = new List<string>();

					if (coreDownloadResult == null || coreDownloadResult.Result == DownloadState.Success)
					{
						Logger.Instance.Trace("Some add-ons cannot download.");
						// The folder is searched recursively, so every .eik file already in it is
						// installed, not only those reported for this run.
						string[] fileList = this._fileUtilities.SearchFileByPattern(_theEikonDM.ToInstallFolder, @"*.eik", true);
						files = new List<string>(fileList);

						if (coreDownloadResult != null)
						{
							if(opsConsoleWrapper != null)
							{
								opsConsoleWrapper.WriteStatResult(EikonDownloadTimeTestCaseName, coreDownloadResult.TimeUsage);
								opsConsoleWrapper.WriteStatResult(EikonDownloadPkgTypeTestCaseName, coreDownloadResult.PackageType);
							}
						}
					}

					// -301 marks a stop with nothing to install; otherwise the result of
					// InstallUpdateFiles becomes the outcome.
					this._checkupdateInformation.IsDownloadStopped = true;
					this._currentError = this.ManageFileList(files, -301, additionalCommands);
					this._autoEvent.Set();
				}
				catch (Exception ex)
				{
					// An exception in the body still sets -2 and signals, so Execute's wait is
					// released.
					this._currentError = -2;
					this._autoEvent.Set();
				}
			}



		}

		/// <summary>
		/// Handles a finished check in priority order: a possible rollback runs
		/// RollbackByCheckUpdate and succeeds; no update succeeds with the NoUpdate or backup
		/// state; a per-machine install lacking service privilege gets -501 when add-ons differ or
		/// _useMSI=1 is requested; otherwise every downloaded file goes to ManageFileList, with -2
		/// for an empty list. Each branch sets _currentError before signalling _autoEvent.
		/// </summary>
		private void CheckUpdateCompleted(object sender, MachineRegistration.CheckUpdateEventArgs e)
		{
			using (BlocLog bloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
			{
				try
				{
					OpsConsoleWrapper opsConsoleWrapper = null;
					if (!string.IsNullOrEmpty(this._opsConsoleFileLocation))
					{
						try
						{
							opsConsoleWrapper = new OpsConsoleWrapper(this._opsConsoleFileLocation);
						}
						catch (Exception ex)
						{
							opsConsoleWrapper = null;
							QUADARIO.EikonDM.Log.Logger.Instance.Trace("Could not create instance of ops console with error {0}", ex.Message);
						}
					}

					// Read once for the no-update branch, where code 5 is reported as an update
					// that requires a restart.
					int checkUpdateErrorCode = _machineRegister.GetCheckupdateReturnCode();

					if (e.canRollback)
					{
						//start rollback process
						this._theEikonDM.RollbackByCheckUpdate();
						this._currentError = ErrorHandling.SUCCEEDED;
						this._autoEvent.Set();
						return;
					}
					//Is no other update
					if (e.isNoUpdate)
					{
						this._currentError = ErrorHandling.SUCCEEDED;
						this._checkupdateInformation.IsNoUpdate = true;
						this._checkupdateInformation.UpgradeBlockedByState = e.IsBackup ? UpgradeBlockedByState.CheckUpdateNoUpdateButBackup : UpgradeBlockedByState.CheckUpdateNoUpdate;

						if (opsConsoleWrapper != null)
						{
							if(checkUpdateErrorCode == 5)
								opsConsoleWrapper.WriteStatResult(EikonCheckupdateResultTestCaseName, "OK (Update requires restart)");
							else
								opsConsoleWrapper.WriteStatResult(EikonCheckupdateResultTestCaseName, e.IsBackup ? "OK (Update exists as backup)" : "OK (Product is up to date)");
						}

						this._autoEvent.Set();
						return;
					}

					// Download and check results are recorded here only when an update is actually
					// being processed.
					if (opsConsoleWrapper != null)
					{
						int downloadErrorCode = _machineRegister.GetDownloadReturnCode();
						opsConsoleWrapper.WriteStatResult(EikonDownloadStatusTestCaseName, GetOpsConsoleMsgForDownload(downloadErrorCode));
						
						int currentCheckUpdateErrorCode = _machineRegister.GetCheckupdateReturnCode();
						opsConsoleWrapper.WriteStatResult(EikonCheckupdateResultTestCaseName, GetOpsConsoleMsg(currentCheckUpdateErrorCode));
					}
						 

					List<AdminPortal.ModelsClient.DownloadedPackageInfo> downloadedFiles = _machineRegister.GetDownloadFilesWithResult();
					string additionalCommands = GetAdditionalCommands(downloadedFiles);

					bool isPerMachine = ObjectProvider.GetInstance<IProductManager>().IsPerMachineInstallType();
					bool isService = ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();

					if (isPerMachine && !isService)
					{
						//If diff will be used and expected core and addon version match the current version,
						//EK components will be copy from current installation to download folder .
						//So TPs cannot be updated
						if (!this.IsCurrentAddOnsMatchTargetAddOns() || additionalCommands.Contains("_useMSI=1"))
						{
							this._currentError = -501;
							this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.LowServicePrivilege;
							ObjectProvider.GetInstance<ILogger>().Trace("Eikon Update Service does not have enough privilege to update products");
							this._autoEvent.Set();
							return;
						}
					}

					AdminPortal.ModelsClient.DownloadedPackageInfo coreDownloadResult = downloadedFiles.FirstOrDefault(x => x.PackageType.ToLower() == "core");

					if (coreDownloadResult != null && opsConsoleWrapper != null)
					{
						opsConsoleWrapper.WriteStatResult(EikonDownloadTimeTestCaseName, coreDownloadResult.TimeUsage);
						opsConsoleWrapper.WriteStatResult(EikonDownloadPkgTypeTestCaseName, coreDownloadResult.PackageType);
					}

					// Unlike CheckUpdateStopped, the install list is the DestinationFile of every
					// reported package rather than a folder search; files missing on disk are
					// filtered later in InstallUpdateFiles.
					List<string> fileList = downloadedFiles.Select(x => x.DestinationFile).ToList();
					this._currentError = ManageFileList(fileList, -2, additionalCommands);

					// IsDownloadCompleted is set even when ManageFileList reports a failure.
					this._checkupdateInformation.IsDownloadCompleted = true;
					this._autoEvent.Set();
				}
				catch (Exception ex)
				{
					this._currentError = -2;
					this._autoEvent.Set();
				}
			}

		}

		/// <summary>
		/// Returns true when no current product is known or on any exception. It returns false when
		/// the number of downloaded IDs not starting with EIKON (case-insensitive) differs from the
		/// current add-on count, or when some current add-on's StringID prefix starts no downloaded
		/// ID; that prefix test is case-sensitive.
		/// </summary>
		private bool IsCurrentAddOnsMatchTargetAddOns()
		{
			using (new BlocLog("CheckUpdateCommand.IsCurrentAddOnsMatchTargetAddOns"))
			{
				try
				{
					IProductManager ip = ObjectProvider.GetInstance<IProductManager>();
					Data.Product.Product product = ip.GetCurrentProduct();

					if (product == null)
						return true;

					var downloadedComponent = this._machineRegister.GetDownloadedStringIDs();

					//No add-ons downloaded
					if (downloadedComponent.Count(comp => !comp.StartsWith("EIKON", StringComparison.OrdinalIgnoreCase)) != product.EikonXml.Version.AddOns.Count)
						return false;

					//Make sure that each add-on with same pattern can be found in downloaded components
					foreach (EikonAddOnNode addon in product.EikonXml.Version.AddOns)
					{
						var addonPrefix = new StringID(addon.Text).Prefix;
						if (!downloadedComponent.Any(addon1 => addon1.StartsWith(addonPrefix)))
						{
							ObjectProvider.GetInstance<ILogger>().Trace("There is no {0} downloaded.", addon);
							return false;
						}
					}
                    
					return true;
				}
				catch (Exception ex)
				{
					ObjectProvider.GetInstance<ILogger>().Trace("Unexpected error : {0}", ex.Message);
					return true;
				}
			}

		}

		/// <summary>
		/// Takes AdditionalInstallParameters of the first package only; an empty list or a null
		/// value gives an empty string, and the value is logged only when the list is not empty.
		/// </summary>
		private string GetAdditionalCommands(List<AdminPortal.ModelsClient.DownloadedPackageInfo> packageList)
		{
			var additionalCommands = string.Empty;

			if (packageList.Count > 0)
			{
				if (packageList[0].AdditionalInstallParameters != null)
				{
					additionalCommands = packageList[0].AdditionalInstallParameters;
				}

				ObjectProvider.GetInstance<ILogger>().Trace("GetAdditionalCommands() returns \"{0}\".", additionalCommands);
			}

			return additionalCommands;
		}

		/// <summary>
		/// Writes a DirectWorkflow.xml into the folder of the first existing file, then starts the
		/// entry assembly in INSTALL mode on that folder. Per-user installs, and per-machine
		/// installs whose service lacks logon privilege, start the process directly and return 0;
		/// otherwise the command goes to the update service and its result is returned. Null, empty
		/// or all-missing input and write or start failures give -2 and set the blocked state.
		/// </summary>
		private int InstallUpdateFiles(IList<string> listOfFilename, string additionalCommands)
		{
			if (listOfFilename == null || listOfFilename.Count == 0)
			{
				return -2;
			}

			string executionLines = string.Empty;
			string deletionLines = string.Empty;
			bool allMissed = true;
			string workFlowPath = string.Empty;

			// Input order is kept, so the order from SortDownloadedFiles becomes the run order;
			// entries that are empty or missing on disk are skipped.
			foreach (var filename in listOfFilename.Where(filename => !string.IsNullOrEmpty(filename) && this._theEikonDM.fileUtilities.FileExists(filename)))
			{
				if (string.IsNullOrWhiteSpace(workFlowPath))
				{
					workFlowPath = _theEikonDM.fileUtilities.GetParentFolder(filename);
				}
				allMissed = false;
				// SecurityElement.Escape replaces XML special characters, so paths containing & or
				// quotes keep the attribute well formed.
				executionLines += string.Format(@"<run filename=""{0}""/>", SecurityElement.Escape(filename));
				deletionLines += string.Format(@"<delete filename=""{0}""/>", SecurityElement.Escape(filename));
			}

			if (allMissed)
			{
				this._currentError = -2;
				this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.FailedToCreateDirectWorkflowXml;
				return -2;
			}

			string workFlowPathFile = _theEikonDM.fileUtilities.Combine(workFlowPath, "DirectWorkflow.xml");

			// For files a.eik and b.eik the document holds: run a, run b, delete a, delete b, and
			// finally a delete of the workflow file itself.
			string tempXML = string.Format("<?xml version=\"1.0\"?><install>{0}{1}<delete filename=\"{2}\"/></install>",
				executionLines,
				deletionLines, SecurityElement.Escape(workFlowPathFile));

			if (!_theEikonDM.fileUtilities.WriteFile(workFlowPathFile, tempXML))
			{
				this._currentError = -2;
				this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.FailedToCreateDirectWorkflowXml;
				return -2;
			}

			try
			{
				// The child process is this same executable, located through the entry assembly.
				string targetPath =  Assembly.GetEntryAssembly().Location;

				string pipename = _theEikonDM.parameters.GetValue("_pipename");

				// _webStartPath points the child at the folder holding the workflow and
				// _calledByCheckUpdate=1 marks the launch; additional commands are appended as raw
				// text.
				var arguments = string.Format("_silentMode=1 _logLevel=5 _execute=INSTALL _forceInstall=1 _webStartPath=\"{0}\" _pipename={1} _calledByCheckUpdate=1 {2}",
				workFlowPath,
				pipename,
				string.IsNullOrEmpty(additionalCommands) ? string.Empty : additionalCommands);

				// The stat file location is passed only when it contains no double quote, since it
				// is wrapped in double quotes on the command line.
				if(!string.IsNullOrEmpty(_opsConsoleFileLocation) && _opsConsoleFileLocation.IndexOf('"') < 0)
				{
					arguments = string.Format("{0} {1}=\"{2}\"", arguments, "_opsConsoleLocation", _opsConsoleFileLocation);
				}

				ObjectProvider.GetInstance<ILogger>().Trace("argument : " + arguments);

                var updateService = ObjectProvider.GetInstance<IUpdateService>();
				
                // Defaults to true, so a missing or uninstalled service keeps a per-machine
                // install on the service route.
                var finishInUpdateService = true;
                if(updateService != null && updateService.IsInstalled())
					finishInUpdateService = updateService.IsEikonUpdateServiceLogOnHasPrivilege();

				if (_theEikonDM.PerUser || (_theEikonDM.PerMachine && !finishInUpdateService))
				{
					var processStartInfo = new ProcessStartInfo
												{
													FileName = targetPath,
													Arguments = arguments, 
													WindowStyle = ProcessWindowStyle.Hidden,
													RedirectStandardError = true, 
													RedirectStandardOutput = true, 
													CreateNoWindow = true, 
													UseShellExecute = false
												};
					// 0 is returned right after SecureProcess.Start, without any result from the
					// child.
					SecureProcess.Start(processStartInfo); 
					return 0;

				}
				
			    // The service request is a small XML message with the path and argument text
			    // escaped.
			    string messageBody = "<StartProcess>";
			    messageBody = messageBody + "<Path>" + SecurityElement.Escape(targetPath) + "</Path>";
			    messageBody = messageBody + "<Argument>" + SecurityElement.Escape(arguments) + "</Argument>";
			    messageBody += "</StartProcess>";

                // The service is stopped right after the message; only -2 from ExecuteMessage is
                // mapped to FailedToSendPipe, and any other value is returned as is.
                var sendingResult = UpdateService.Instance.ExecuteMessage(messageBody, true);
				UpdateService.Instance.StopService();
				if (sendingResult == -2)
				{
					this._currentError = -2;
					this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.FailedToSendPipe;
				}

				return sendingResult;
			}
			catch (Exception)
			{
				this._currentError = -2;
				this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.UnspecifiedError;
				return -2;
			}
		}

		/// <summary>
		/// Serializes the response with DataContractJsonSerializer, decodes the bytes as UTF-8,
		/// appends a null terminator when missing and sends the text to PipeName; any reply lands
		/// in a discarded string.
		/// </summary>
		private void SendPipeToAboutBox(ComponentResponse response)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ComponentResponse));
				serializer.WriteObject(stream, response);
				string jsonString = Encoding.UTF8.GetString(stream.ToArray());

				string dummy = "";
				if (!jsonString.EndsWith("\0"))
					jsonString += "\0";

				Pipe.SendData(string.Format(@"\\.\pipe\{0}", this.PipeName), jsonString, ref dummy);
			}
		}

		/// <summary>
		/// Records the first path containing "core", case-insensitively, as CoreEikFilePath (null
		/// when none, empty when a null entry throws). A non-empty list is announced as Installing
		/// and installed in sorted order; an empty one is announced as DownloadFailed and returns
		/// returnCodeIfError with the DownloadFailed state.
		/// </summary>
		private int ManageFileList(List<string> fileList, int returnCodeIfError, string additionalCommands)
		{
			try
			{
				this._checkupdateInformation.CoreEikFilePath =
									   fileList.FirstOrDefault(
										   filename => filename.IndexOf("core", StringComparison.OrdinalIgnoreCase) >= 0);
			}
			catch (Exception ex)
			{
				this._checkupdateInformation.CoreEikFilePath = string.Empty;
			}

			if (fileList.Count > 0)
			{
				SendPipeToAboutBox(new ComponentResponse
				{
					ResponseText = "CheckUpdate|Installing",
					ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
				});
				List<string> sortedFiles = _fileUtilities.SortDownloadedFiles(fileList);
				return InstallUpdateFiles(sortedFiles, additionalCommands);
			}
			else
			{
				SendPipeToAboutBox(new ComponentResponse
				{
					ResponseText = "CheckUpdate|DownloadFailed",
					ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")
				});
				this._currentError = returnCodeIfError;
				this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.DownloadFailed;
				return returnCodeIfError;
			}
		}

		/// <summary>
		/// Reads _registerInformation, strips surrounding double quotes and parses the rest as
		/// JSON; a blank value gives null, as does a parse error, which is logged.
		/// </summary>
		private UpdatePipeMessageObject GetUpdatePipeMessageObject()
		{
			string encryptedEikonInfo = this._theEikonDM.parameters.GetValue("_registerInformation");
			encryptedEikonInfo = encryptedEikonInfo.Trim('"');
			if (!string.IsNullOrWhiteSpace(encryptedEikonInfo))
			{
				try
				{
					DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(UpdatePipeMessageObject));
					// The text is handed over as UTF-16 bytes, which the serializer's JSON reader
					// accepts.
					MemoryStream stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(encryptedEikonInfo));
					UpdatePipeMessageObject messageObject = (UpdatePipeMessageObject)serializer.ReadObject(stream);
					stream.Close();
					return messageObject;
				}
				catch (Exception ex)
				{
					Logger.Instance.Error("Unexpected error : {0}", ex.Message);
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Maps check codes 0 to 5 to fixed texts and any other value to an HTTP-range text through
		/// GetWebExceptionOpsConsoleMsg; 404 gives Error (Web Exception 400).
		/// </summary>
		private string GetOpsConsoleMsg(int result)
		{
			switch (result)
			{
				case 0: return "OK (Update available on server)";
				case 2: return "Error (URL Empty)";
				case 4: return "Error (Stream)";
				case 3: return "Error (.eik Checksum)";
				case 1: return "Error (Unknown)";
				case 5: return "OK (Update requires restart)";
				default: return this.GetWebExceptionOpsConsoleMsg(result);
			}
		}

		/// <summary>
		/// Same mapping as GetOpsConsoleMsg, except that 0 reads plain OK.
		/// </summary>
		private string GetOpsConsoleMsgForDownload(int result)
		{
			switch (result)
			{
				case 0: return "OK";
				case 2: return "Error (URL Empty)";
				case 4: return "Error (Stream)";
				case 3: return "Error (.eik Checksum)";
				case 1: return "Error (Unknown)";
				case 5: return "OK (Update requires restart)";
				default: return this.GetWebExceptionOpsConsoleMsg(result);
			}
		}

		/// <summary>
		/// Gets the client-side web exception message for open console. Ex: Error (Web Exception 500)
		/// </summary>
		/// <param name="httpStatusCode"></param>
		/// <returns></returns>
		private string GetWebExceptionOpsConsoleMsg(int httpStatusCode)
		{
			// Values are bucketed by hundreds from the top, so 503 gives the 500 text and 250 the
			// 200 text; anything below 100, including negatives, gives an empty string.
			if (httpStatusCode >= 500)
			{
				return "Error (Web Exception 500)";
			}
			else if (httpStatusCode >= 400)
			{
				return "Error (Web Exception 400)";
			}
			else if (httpStatusCode >= 300)
			{
				return "Error (Web Exception 300)";
			}
			else if (httpStatusCode >= 200)
			{
				return "Error (Web Exception 200)";
			}
			else if (httpStatusCode >= 100)
			{
				return "Error (Web Exception 100)";
			}
			else
			{
				return string.Empty;
			}
		}
		#endregion

	}
}
