/*
 * Runs one update check for the installed product and reports each stage to an about-box client
 * and a named pipe. Execute hands off to DoCheckupdate, which stops early for an unsupported
 * environment, a missing product or service, or a concurrent run (a global mutex keyed by install
 * id). It then parses the registration message and runs prerequisites before StartCheckingUpdates
 * asks an IMachineRegistration to check and download. That object's completed, stopped and
 * progress events call back into this class, which writes the downloaded .eik files into a
 * DirectWorkflow.xml and launches a second EikonDM process to install them, either directly or
 * through the update service. The fields _currentError and _checkupdateInformation are shared by
 * all these steps: handlers write them, StartCheckingUpdates reads them afterwards, and the final
 * information object goes to the server, while HandleException maps any exception to a return code
 * and its own set of messages.
 */
namespace QUADARIO.EikonDM.Command
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using AdminPortal.ModelsClient;
    using Tools.Extension;
    using Tools.IO;
    using Tools.System;
    using Tools.EikonDMProcess;
    using Communication;
    using Update;
    using UI;
    using Factory;
    using Model;
    using Data;
    using Data.Product;
    using Data.Xml;
    using EikonDMException;
    using EikonDMException.Update;
    using Controller;
    using Configuration;
    using Log;
    using SystemTest;
    using QUADARIO.EikonUpdater;
    using static QUADARIO.EikonUpdater.MachineRegistration;
    using Tools;
    using Tools.Download;
    using Updater;
    /// <summary>
    /// Using MachineRegistration class for checking update 
    /// </summary>
    internal class CheckUpdateCommandEx : ICommand
    {
        /// <summary>
        /// The checkupdate information model. This root object collects as much checkupdate information as possible.
        /// It needs to be serialized and sent with the HandleException method. 
        /// </summary>
        private readonly CheckupdateInformation _checkupdateInformation = new CheckupdateInformation();

        /// <summary>
        /// This stores the current error code that will be sent via pipe at the end of the check update command execution.
        /// </summary>
        int _currentError = 0;
        /// <summary>
        /// Set to true only by OnCheckUpdateCompleted, when no update is available and the check
        /// return code is not 5. StartCheckingUpdates then looks for an EIKON entry among pending
        /// updates and, if one is found, starts a REMOVEPENDING run. Nothing in this class sets it
        /// back to false for the life of the instance.
        /// </summary>
        bool _toBeRemovePending = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckUpdateCommandEx" /> class.
        /// </summary>
        public CheckUpdateCommandEx()
        {
            // Both services are fetched and initialized as soon as the command object is built, so
            // their Initialize calls happen before Execute and before any check starts.
            var eikonUpdater = ObjectProvider.GetInstance<IEikonUpdater>();
            eikonUpdater.Initialize();

            var systemTest = ObjectProvider.GetInstance<ISystemTest>();
            systemTest.Initialize();
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns> The name. </returns>
        public string GetName()
        {
            // GetName, GetHelp, GetExample and ExportToXML all return an empty string, so this
            // command exposes no name, help text or XML of its own.
            return string.Empty;
        }

        /// <summary>
        /// Gets the help string.
        /// </summary>
        /// <returns> The help string. </returns>
        public string GetHelp()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the example string.
        /// </summary>
        /// <returns> The example string. </returns>
        public string GetExample()
        {
            return string.Empty;
        }

        /// <summary>
        /// Export to XML.
        /// </summary>
        /// <returns> The resulting XML string. </returns>
        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Execution of EikonDM.
        /// </summary>
        /// <param name="theEikonDM"> The instance of EikonDM. </param>
        /// <returns> Always zero. Check <see cref="_currentError" /> for actual return code. </returns>
        public int Exec(IEikonDM theEikonDM)
        {
            // Exec does no work; the check runs only through Execute with a UI object, and its
            // result is the value Execute returns.
            return 0;
        }

        /// <summary>
        /// Initializes the specified instance of EikonDM.
        /// </summary>
        /// <param name="theEikonDM"> The instance of EikonDM. </param>
        public void Initialize(IEikonDM theEikonDM)
        {
        }

        /// <summary>
        /// Executes check update command, and sends results via a pipe.
        /// The pipe name is pulled from command line parameters with "_pipename".
        /// </summary>
        /// <param name="theEikonDM">The instance of EikonDM.</param>
        /// <param name="theUIObject">The UI object.</param>
        /// <returns>The return code.</returns>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.Execute"))
            {
                try
                {
                    // Registers the caller's UI object so that later
                    // ObjectProvider.GetInstance<IUIObject> calls, such as the one in
                    // CheckPrerequisites, get this same instance; it has to happen before
                    // DoCheckupdate runs.
                    ObjectProvider.RegisterFactoryFunc<IUIObject>(args => theUIObject, typeof(IUIObject), true);

                    // On the normal path this returns _currentError as left by DoCheckupdate and
                    // the update event handlers; on any exception HandleException chooses the
                    // return code from the exception type instead.
                    return DoCheckupdate();
                }
                catch (Exception ex)
                {
                    return HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Gets the date time now in the format $"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}".
        /// </summary>
        /// <value>The date time now.</value>
        private static string DateTimeNowInString
        {
            get
            {
                // Local time on a 24-hour clock, to the second, with no time zone or fraction.
                // Every ComponentResponse timestamp in this class is read from here at the moment
                // it is sent.
                return $"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}";
            }
        }


        /// <summary>
        /// Does the checkupdate.
        /// </summary>
        /// <returns></returns>
        protected virtual int DoCheckupdate()
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.DoCheckupdate"))
            {
                // Reset at the start of each run, because the event handlers and
                // StartEikonDMProcess only overwrite this field, and SendPipeToAboutBox stamps it
                // onto every client message.
                _currentError = 0;

                var parameters = ObjectProvider.GetInstance<IParameters>();
                // Either the _setCitrixMode parameter being "1" or the system tool's own detection
                // ends the run; HandleException turns this exception into return code 0 with
                // IsNoUpdate set.
                if ((parameters.GetValue("_setCitrixMode") == "1" || ObjectProvider.GetInstance<ISystemTool>().IsCitrix()))
                {
                    throw new NoUpdateInCitrixException();
                }

                // Only a Product4X counts as an installed product here. Any other product type,
                // like null, ends in NoProductInstalledException, which HandleException logs and
                // then handles as the generic -2 failure.
                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                if (product == null)
                {
                    throw new NoProductInstalledException();
                }

                // Per-machine installs, where InstallType is exactly "MACHINE", need the update
                // service because StartEikonDMProcess may route the install through it; per-user
                // installs skip this check.
                bool isMachineType = product.ProductInfo.InstallType == "MACHINE";
                if (isMachineType && ObjectProvider.GetInstance<IUpdateService>().IsInstalled() == false)
                {
                    throw new NoUpdateServiceInstalledException();
                }

                var mutex = ObjectProvider.GetInstance<IMutex>();
                // The name joins the Global\ prefix, which on Windows puts it in the machine-wide
                // namespace, with the product's install id and a fixed suffix. At most one check
                // per installation therefore runs at a time, and a second run finds the mutex
                // already existing.
                var mutexName = @"Global\" + product.EikonXml.InstallId + "CHECKUPDATECOMMAND";
                using (var checkupdateMutex = mutex.CreateGlobalMutex(mutexName))
                {
                    // The using block holds the mutex through StartCheckingUpdates, so it is
                    // released only after the install launch and the server report. When an
                    // exception escapes, the mutex is disposed before HandleException runs.
                    if (checkupdateMutex.IsNewlyCreated() == false)
                    {
                        throw new AnotherCheckupdateIsRunningException();
                    }

                    // Reads and parses the _registerInformation parameter. Null means the value
                    // was absent, blank or could not be parsed.
                    var pipeMessage = this.GetUpdatePipeMessageObject();
                    if (pipeMessage == null)
                    {
                        throw new RequiredUpdateInformationNotFoundException();
                    }

                    // The console location is stored, quoted, before the command check below, so
                    // it is set even when the message turns out not to be ProductStart.
                    // InstallUpdateFiles later reads it back into the install argument.
                    var opsfilelocation = pipeMessage.message.parameter.opsfilelocation;
                    if (string.IsNullOrEmpty(opsfilelocation) == false)
                    {
                        ObjectProvider.GetInstance<IParameters>().SetValue("_opsConsoleLocation", opsfilelocation.EnclosedByDoubleQuote(), "CheckUpdateCommandEx");
                    }

                    // Any command other than "ProductStart" throws a plain Exception, which
                    // HandleException treats in its generic branch and answers with -2.
                    if (pipeMessage.message.command != "ProductStart")
                    {
                        throw new Exception("Cannot get the log in information.");
                    }

                    var appTempFolder = product.EikonXml.AppTempFolder;
                    var processManager = ObjectProvider.GetInstance<IEikonDMProcess>();
                    // An invalid AppTempFolder ends the run with -125. HandleException writes only
                    // the console status for this case and returns without sending CheckUpdateDone
                    // or any server data.
                    if (!processManager.ValidateAppTempFolder(appTempFolder))
                    {
                        var message = $"The USERCONFIGFOLDER value is invalid: \"{appTempFolder}\"";
                        ObjectProvider.GetInstance<ILogger>().Error(message);
                        throw new FailedToCheckUpdateException(-125);
                    }

                    // Order matters here: the prerequisite check runs first, and when it fails it
                    // throws before any download starts.
                    this.CheckPrerequisites();   
                    this.StartCheckingUpdates(pipeMessage);
                }

                // Returns whatever StartCheckingUpdates and the handlers left in the field, for
                // example -501 when the update service lacks privilege, or 0 after a no-update
                // result.
                return _currentError;
            }
        }

        /// <summary>
        /// Starts the checking updates.
        /// </summary>
        /// <param name="messageObject">The message object.</param>
        /// <exception cref="System.Exception">
        /// Failed to create Eikon information for DDP server.
        /// </exception>
        protected virtual void StartCheckingUpdates(UpdatePipeMessageObject messageObject)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.StartCheckingUpdate"))
            {
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                // The product is looked up again here, and a missing Product4X throws the same
                // exception as in DoCheckupdate.
                var product = productManager.GetCurrentProduct() as Product4X;
                if (product == null)
                {
                    throw new NoProductInstalledException();
                }

                // Get all addon version info.
                EikonInfo eikonInfo = this.GetEikonInfo(messageObject);
                // GetEikonInfo returns null when the product, EikonRoot.xml or its folder list is
                // missing. That null becomes a plain Exception here, which HandleException answers
                // with -2.
                if (eikonInfo == null)
                {
                    throw new Exception("Failed to create Eikon information for DDP server.");
                }

                // This response object is reused further down for the failure message; its text
                // and timestamp are overwritten rather than a new object being created.
                ComponentResponse responsePipe = new ComponentResponse
                {
                    ResponseText = "CheckUpdate|DownloadInProgress",
                    ResponseTimestamp = DateTimeNowInString
                };

                this.SendPipeToAboutBox(responsePipe);

                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                logger.Trace("Start validating the current files..");
                var checkSumConditionChecker = ObjectProvider.GetInstance<ICheckSumConditionChecker>();
                // Checksum validation of the current install feeds two things: the EKNBASECHK
                // console status, and whether a diff package may be requested.
                var checkCurrentProductResult = ObjectProvider.GetInstance<ICheckSumValidator>().CheckCurrentProduct(checkSumConditionChecker);
                var productManager2 = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                productManager2.SetAndWriteStatResultToOpsConsole("EKNBASECHK", checkCurrentProductResult ? "OK" : "Error");

                // A diff package is requested only when short names are enabled and the current
                // files pass the checksum check; if either is false, the full package is
                // requested.
                bool requestDiffPackage = (ObjectProvider.GetInstance<ISystemTool>().IsShortNameEnable && checkCurrentProductResult);
                logger.Trace("Request for diff package : {0}", requestDiffPackage);

                // A new registration object is created for each run. The three handlers are
                // attached before CheckForUpdate so its events reach this instance and fill
                // _currentError and _checkupdateInformation, which the code after the call then
                // reads.
                var machineRegistration = ObjectProvider.CreateInstance<IMachineRegistration>();
                machineRegistration.CheckUpdateCompleted += this.OnCheckUpdateCompleted;
                machineRegistration.CheckUpdateProgress += this.OnCheckUpdateProgress;
                machineRegistration.CheckUpdateStopped += this.OnCheckUpdateStopped;

                var toInstallFolder = product.ProductInfo.Paths.ToInstallFolder;
                // Leftover EikonDM_ subfolders are removed before the check downloads into the
                // same ToInstall folder.
                this.CleanupToInstallFolder(toInstallFolder);

                // A false result forces -2 and the UnspecifiedError state, overwriting anything a
                // handler set. It also writes the check return code to the console as text, so 2
                // gives "Error (URL Empty)".
                if (!machineRegistration.CheckForUpdate(eikonInfo, requestDiffPackage, toInstallFolder))
                {
                    this._currentError = -2;
                    this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.UnspecifiedError;
                    this._checkupdateInformation.ReturnCode = this._currentError;
                    this._checkupdateInformation.IsRequireCorePackage = true;

                    var checkupdateReturnCode = machineRegistration.GetCheckupdateReturnCode();
                    productManager2.SetAndWriteStatResultToOpsConsole("EKNCHKUPD", this.GetOpsConsoleMsg(checkupdateReturnCode));
                }

                // Any non-zero code takes this failure path. It can come from the false result
                // above or from a handler, such as -301, -501, or a code returned by the install
                // launch.
                if (this._currentError != 0)
                {
                    responsePipe.ResponseText = "CheckUpdate|CheckUpdateFailed";
                    responsePipe.ResponseTimestamp = DateTimeNowInString;
                    this.SendPipeToAboutBox(responsePipe);

                    logger.Warning("Failed to check updates.");
                   
                    // This class never assigns -902 directly. It can only arrive as a code the
                    // update service returns through StartEikonDMProcess and ManageFileList, and
                    // it also triggers removal of pending updates and the ServiceDisable state.
                    if (this._currentError == -902)
                    {
                        //Remove dawnloaded packages as they should be removed as well
                        productManager.RemovePendingUpdatesBecauseOf(this._currentError);
                        _checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.ServiceDisable;
                    }
               
                    // Without download resume, the whole ToInstall folder is deleted recursively,
                    // downloads included; with resume enabled, the folder is left in place.
                    if (!eikonInfo.IsDownloadResumeEnabled)
                    {
                        ObjectProvider.GetInstance<IDirectory>().Delete(toInstallFolder, true);
                    }               
                }

                //Remove pending updates when already installed
                //and OPS has EIKON installed, then run uninstall
                if (_toBeRemovePending)
                {
                    // Pending entries named "Product" come back from
                    // GetInstallPendingComponentList as EIKON plus a version, so the
                    // Contains("EIKON") test matches them. A match starts a REMOVEPENDING run, and
                    // its result replaces _currentError.
                    var pendingUpdatesPath = product.EikonExeXml.PendingUpdatesPath;
                    var pendingUpdatesInstallComponentList = GetInstallPendingComponentList(pendingUpdatesPath);
                    if (pendingUpdatesInstallComponentList.Exists(c => c.Contains("EIKON")))
                    {
                        var removePendingArgument = $"_silentMode=1 _execute=REMOVEPENDING _calledByCheckUpdate=1 _rerun=1";
                        _currentError = StartEikonDMProcess(removePendingArgument);
                    }
                }

                string pipeResult = string.Empty;
                // CheckUpdateDone goes to the pipe path \\.\pipe\ plus PipeName on every path that
                // reaches this point, whether the check succeeded or failed.
                SendDataViaPipe(@"\\.\pipe\" + PipeName, "CheckUpdateDone" + '\0', out pipeResult);

                // ReturnCode is set last so it includes the REMOVEPENDING result; the whole
                // collected object is then sent to the server.
                _checkupdateInformation.ReturnCode = _currentError;

                ObjectProvider.GetInstance<ICollectUpdateDataManager>().SendCheckupdateDataToServer(_checkupdateInformation);
            }                      
        }

        /// <summary>
        /// Cleanups the directory. 
        /// This removes any EikonDM_ folders in the toInstall folder if there is any.
        /// </summary>
        /// <param name="toInstallFolder">The ToInstall Folder.</param>
        private void CleanupToInstallFolder(string toInstallFolder)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.CleanupToInstallFolder"))
            {
                var directory = ObjectProvider.GetInstance<IDirectory>();
                // Nothing happens when the ToInstall folder does not exist.
                if (directory.Exists(toInstallFolder) == true) //if the toInstall exists
                {
                    var logger = ObjectProvider.GetInstance<ILogger>();
                    logger.Information("Start cleaning up ToInstall folder....");

                    // Only direct child folders whose names start with EikonDM_ are matched. Files
                    // and deeper folders are left alone, and each matched folder is deleted
                    // together with its contents.
                    var dirList = directory.GetDirectories(toInstallFolder, "EikonDM_*", SearchOption.TopDirectoryOnly);

                    if (dirList == null || dirList.Length == 0)
                    {
                        logger.Information("No EikonDM_ folder found.");
                        return;
                    }

                    foreach (var dir in dirList)
                    {
                        logger.Information("Removing " + dir);
                        directory.Delete(dir, true);
                    }
                }
            }
        }

        /// <summary>
        /// Called when [check update stopped].
        /// </summary>
        private void OnCheckUpdateStopped(object sender, EventArgs e)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.OnCheckUpdateStopped"))
            {
                try
                {
                    // Events from any sender that is not an IMachineRegistration are ignored and
                    // leave _currentError unchanged.
                    var updater = sender as IMachineRegistration;
                    if (updater == null)
                    {
                        return;
                    }

                    var productManager = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                    var logger = ObjectProvider.GetInstance<ILogger>();
                    // Both codes are read from the updater and written to the console as text: the
                    // download code through GetOpsConsoleMsgForDownload, and the check code
                    // through GetOpsConsoleMsg.
                    var returnCode = updater.GetDownloadReturnCode();
                    var dlPCKCode = updater.GetCheckupdateReturnCode();

                    productManager.SetAndWriteStatResultToOpsConsole("EKNDLSTAT", this.GetOpsConsoleMsgForDownload(returnCode));
                    productManager.SetAndWriteStatResultToOpsConsole("EKNCHKUPD", this.GetOpsConsoleMsg(dlPCKCode));

                    var cpm = ObjectProvider.GetInstance<IProductManager>();
                    bool isMachineType = cpm.IsPerMachineInstallType();
                    bool isEikonUpdateServiceLogOnHasPrivilege = ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();

                    // A per-machine install whose update service lacks logon privilege stops here
                    // with -501, before any file is installed. Unlike OnCheckUpdateCompleted,
                    // there is no add-on match or _useMSI exception on this path.
                    if (isMachineType == true && isEikonUpdateServiceLogOnHasPrivilege == false)
                    {
                        this._currentError = -501;
                        this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.LowServicePrivilege;
                        logger.Trace("Eikon Update Service does not have enough privilege to update products");
                        return;
                    }

                    var packageList = updater.GetDownloadFilesWithResult();
                    // Package types are compared after ToLower, so Core or CORE also count. A null
                    // PackageType throws and ends in -2 through the catch below.
                    var corePkg = packageList.FirstOrDefault(x => x.PackageType.ToLower() == "core");

                    // Additional install parameters come only from the first package in the list.
                    var additionalCommands = this.GetAdditionalCommands(packageList);

                    logger.Trace("Checking core package.");
                    if (corePkg == null)
                    {
                        logger.Trace("This update does not require downloading core package.");
                        this._checkupdateInformation.IsRequireCorePackage = false;
                    }
                    else
                    {
                        logger.Trace("This update requires downloading core package.");
                        logger.Trace("Core file name = {0}.", corePkg.FileName);
                        logger.Trace("Core download status = {0}.", corePkg.Result);
                        this._checkupdateInformation.IsRequireCorePackage = true;
                    }

                    var localEikFileList = new List<string>();
                    // Files from the ToInstall folder are used only when there is no core package
                    // or the core package failed. A core package that did not fail leaves the list
                    // empty, so ManageFileList reports DownloadFailed and returns -301.
                    if (corePkg == null || corePkg.Result == QUADARIO.EikonUpdater.DownloadState.Failed)
                    {
                        logger.Trace("Some add-ons cannot download.");

                        var product = cpm.GetCurrentProduct();
                        // Every file matching *.eik under ToInstall is taken, with the search's
                        // third argument true, no matter which download produced it.
                        var eikFileList = ObjectProvider.GetInstance<IFile>().SearchFileByPattern(product.ProductInfo.Paths.ToInstallFolder, "*.eik", true);
                        localEikFileList = eikFileList.ToList();

                        // Core timing and type reach the console only when a core package exists,
                        // which on this branch means a failed one.
                        if (corePkg != null)
                        {
                            productManager.SetAndWriteStatResultToOpsConsole("EKNDLPKG", corePkg.TimeUsage);
                            productManager.SetAndWriteStatResultToOpsConsole("EKNPKGTP", corePkg.PackageType);
                        }
                    }

                    this._checkupdateInformation.IsDownloadStopped = true;
                    // -301 is the code for an empty list; a non-empty list instead yields whatever
                    // InstallUpdateFiles returns.
                    this._currentError = this.ManageFileList(localEikFileList, -301, additionalCommands);
                }
                catch (Exception)
                {
                    // Any exception above, including one from the install launch, leaves -2
                    // without changing UpgradeBlockedByState.
                    this._currentError = -2;
                }
            }
        }

        /// <summary>
        /// Called when on check update progress.
        /// </summary>
        /// <param name="sender">The object.</param>
        /// <param name="e">Provides data for the ProgressChanged event.</param>
        private void OnCheckUpdateProgress(object sender, ProgressChangedEventArgs e)
        {
            // Forwards the updater's percentage unchanged, so 42 gives
            // "CheckUpdate|DownloadProgress|42". SendPipeToAboutBox adds the current _currentError
            // as ErrorCode.
            ComponentResponse responsePipe = new ComponentResponse
            {
                ResponseText = "CheckUpdate|DownloadProgress|" + e.ProgressPercentage.ToString(),
                ResponseTimestamp = DateTimeNowInString
            };

            this.SendPipeToAboutBox(responsePipe);
        }

        /// <summary>
        /// Called when [check update completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnCheckUpdateCompleted(object sender, CheckUpdateEventArgs e)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.OnCheckUpdateCompleted"))
            {
                try
                {
                    // Same sender guard as in OnCheckUpdateStopped: any other sender type is
                    // ignored.
                    var updater = sender as IMachineRegistration;
                    if (updater == null)
                    {
                        return;
                    }

                    var logger = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                    var checkupdateReturnCode = updater.GetCheckupdateReturnCode();
                    // Rollback takes priority over every other result. A rollback run is started
                    // and the method returns at once, with no console status and no download
                    // handling.
                    if (e.canRollback)
                    {
                        this.RollbackByCheckUpdate();
                        // This assignment comes after the rollback call, so it replaces any -2
                        // that StartEikonDMProcess stores on failure; the rollback's own return
                        // value is discarded.
                        this._currentError = 0;
                        return;
                    }

                    // A no-update result also leaves 0, and records which no-update case applies:
                    // a backup copy of the update exists, or the product is already current.
                    if (e.isNoUpdate)
                    {
                        this._currentError = 0;
                        this._checkupdateInformation.IsNoUpdate = true;

                        this._checkupdateInformation.UpgradeBlockedByState = e.IsBackup
                           ? UpgradeBlockedByState.CheckUpdateNoUpdateBackup
                           : UpgradeBlockedByState.CheckUpdateNoUpdateProductUpToDate;

                        // Return code 5 is reported as needing a restart and leaves pending
                        // updates alone. Any other code sets _toBeRemovePending, so
                        // StartCheckingUpdates may remove a pending EIKON update.
                        if (checkupdateReturnCode == 5)
                        {
                            logger.SetAndWriteStatResultToOpsConsole("EKNCHKUPD", "OK (Update requires restart)");
                        }
                        else
                        {
                            logger.SetAndWriteStatResultToOpsConsole("EKNCHKUPD", e.IsBackup ? "OK (Update exists as backup)" : "OK (Product is up to date)");
                            _toBeRemovePending = true;
                        }
                        return;
                    }
                    // From here on, the updater reported a downloaded update, and both its
                    // download and check codes are written to the console as text.
                    var returnCode = updater.GetDownloadReturnCode();
                    logger.SetAndWriteStatResultToOpsConsole("EKNDLSTAT", this.GetOpsConsoleMsgForDownload(returnCode));

                    var dlPCKCode = updater.GetCheckupdateReturnCode();
                    logger.SetAndWriteStatResultToOpsConsole("EKNCHKUPD", this.GetOpsConsoleMsg(dlPCKCode));

                    var packageList = updater.GetDownloadFilesWithResult();
                    // Additional install parameters are taken from the first package and used both
                    // for the _useMSI test below and for the install argument.
                    var additionalCommands = this.GetAdditionalCommands(packageList);

                    // Need to check here whether the current user has enough privilege in order to
                    // continue the update.
                    var cpm = ObjectProvider.GetInstance<IProductManager>();
                    bool isMachineType = cpm.IsPerMachineInstallType();
                    bool isEikonUpdateServiceLogOnHasPrivilege = ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();

                    // If the product is installer per machine, the current Eikon Update Service must be 
                    // an admin type if the install engine is MSI because EikonDM will upgrade Eikon 
                    // using ToInstall folder process.
                    if (isMachineType == true && isEikonUpdateServiceLogOnHasPrivilege == false)
                    {
                        // The downloaded string IDs feed the add-on comparison in the condition
                        // below.
                        var stringIDs = updater.GetDownloadedStringIDs();

                        // The following behaviors still supported by Update Service
                        // 1. EikonDM 2.x versus others Eikon 2.x : 
                        //      Update Service has enough privilege to perform default installation workflow.
                        // 2. Product Tools is installed on the current machine and the only add-on being downloaded is Product Tools:
                        //      Update Service has enough privilege to perform default installation workflow.
                        if (!IsCurrentAddOnsMatchTargetAddOns(stringIDs) ||
                             additionalCommands.Contains("_useMSI=1"))
                        {
                            // A low-privilege service may still proceed when the downloaded
                            // add-ons match the installed ones and the additional parameters do
                            // not contain _useMSI=1, which is a plain substring test. Otherwise
                            // the result is -501 and nothing is installed.
                            this._currentError = -501;
                            this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.LowServicePrivilege;
                            ObjectProvider.GetInstance<ILogger>().Trace("Eikon Update Service does not have enough privilege to update products");
                            return;
                        }
                    }

                    // The core package is detected the same case-insensitive way as in
                    // OnCheckUpdateStopped, but here only for the console statistics; the file
                    // list below takes every package.
                    var corePkg = packageList.FirstOrDefault(x => x.PackageType.ToLower() == "core");
                    if (corePkg != null)
                    {
                        logger.SetAndWriteStatResultToOpsConsole("EKNDLPKG", corePkg.TimeUsage);
                        logger.SetAndWriteStatResultToOpsConsole("EKNPKGTP", corePkg.PackageType);
                    }

                    // Every package's DestinationFile is passed on, whatever its download result;
                    // InstallUpdateFiles later drops names that are empty or missing on disk.
                    var localEikFileList = packageList.Select(x => x.DestinationFile).ToList();

                    // -2 is the code for an empty list. IsDownloadCompleted is set once
                    // ManageFileList returns, whatever code it gave.
                    this._currentError = this.ManageFileList(localEikFileList, -2, additionalCommands);
                    _checkupdateInformation.IsDownloadCompleted = true;

                }
                catch (Exception)
                {
                    this._currentError = -2;
                }
            }
        }

        /// <summary>
        /// Decides whether the downloaded IDs cover exactly the installed add-ons, and a missing
        /// product counts as a match. For example, IDs EIKON1.2, A1.0 and B2.0 give a target count
        /// of 2. With two installed add-ons whose StringID prefixes each begin one of those IDs,
        /// the result is true; a third installed add-on makes the counts differ and returns false.
        /// </summary>
        private bool IsCurrentAddOnsMatchTargetAddOns(List<string> stringIDs)
        {
            using (var l = new BlocLog("CheckUpdateCommand.IsCurrentAddOnsMatchTargetAddOns"))
            {
                var cpm = ObjectProvider.GetInstance<IProductManager>();
                var currentProduct = cpm.GetCurrentProduct();
                if (currentProduct == null)
                {
                    //We have no current product, go for it!
                    return true;
                }

                // Filter the comparing collection to exclude EIKON from the count
                var targetAddOnsCount = stringIDs.Count(comp => !comp.StartsWith("EIKON", StringComparison.OrdinalIgnoreCase));

                //Remove the Desktop and count the add ons installed in Current Product
                var currentAddOnsCount = currentProduct.EikonXml.Version.AddOns.Count;
                // Only IDs not starting with EIKON (ordinal, ignoring case) are counted against
                // the installed add-on count, and any difference fails at once.
                if (targetAddOnsCount != currentAddOnsCount)
                {
                    return false;
                }

                var logger = ObjectProvider.GetInstance<ILogger>();

                var addOns = currentProduct.EikonXml.Version.AddOns;
                // When both counts are zero, there is nothing to compare and the lists match.
                if (addOns == null || addOns.Count == 0)
                {
                    return true;
                }

                foreach (var currentAddon in currentProduct.EikonXml.Version.AddOns)
                {
                    // Each installed add-on's StringID prefix must begin at least one downloaded
                    // ID. This uses the default StartsWith overload, which is case-sensitive.
                    var currentNodeName = new StringID(currentAddon.Text).Prefix;
                    if (!stringIDs.Any(addon => addon.StartsWith(currentNodeName)))
                    {
                        logger.Trace("There is no {0} downloaded.", currentAddon);
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Managements the file list.
        /// </summary>
        /// <param name="fileList">The file list.</param>
        /// <param name="returnCodeIfError">The return code if error.</param>
        /// <param name="additionalCommands">Additional commands.</param>
        /// <returns></returns>
        private int ManageFileList(List<string> fileList, int returnCodeIfError, string additionalCommands)
        {
            try
            {
                // The core path is the first name containing "core" in any case. A null entry
                // makes IndexOf throw, and the path then falls back to an empty string.
                _checkupdateInformation.CoreEikFilePath = fileList.FirstOrDefault(filename => filename.IndexOf("core", StringComparison.OrdinalIgnoreCase) >= 0);
            }
            catch (Exception)
            {
                _checkupdateInformation.CoreEikFilePath = string.Empty;
            }

            // We do not really need to check here since 
            // we already do check before downloading the updates.
            if (fileList.Count > 0)
            {
                //Input is valid file, then start install virtual pipe messages
                ComponentResponse responsePipe = new ComponentResponse
                    {
                        ResponseText = "CheckUpdate|Installing",
                        ResponseTimestamp = DateTimeNowInString
                    };

                // Installing is reported before the files are sorted and handed to
                // InstallUpdateFiles, whose result becomes this method's return value.
                this.SendPipeToAboutBox(responsePipe);

                // DownloadHelper.SortDownloadedFiles sets the order in which the install tasks are
                // written to the workflow.
                var sortedFileList = DownloadHelper.SortDownloadedFiles(fileList);
                return this.InstallUpdateFiles(sortedFileList, additionalCommands);
            }

            // We could not be able to find any update files downloaded at ToInstall folder.
            ComponentResponse pipeResponse = new ComponentResponse
            {
                ResponseText = "CheckUpdate|DownloadFailed",
                ResponseTimestamp = DateTimeNowInString
            };

            // SendPipeToAboutBox stamps _currentError as it stands before the assignment below, so
            // this DownloadFailed message carries the earlier code.
            this.SendPipeToAboutBox(pipeResponse);

            // The code is both stored here and returned; both callers also assign the return value
            // to _currentError.
            this._currentError = returnCodeIfError;
            this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.DownloadFailed;

            return returnCodeIfError;
        }

        /// <summary>
        /// Installs the update files.
        /// </summary>
        /// <param name="listOfFilename">The list of filename.</param>
        /// <param name="additionalCommands">Additional commands.</param>
        /// <returns></returns>
        private int InstallUpdateFiles(IList<string> listOfFilename, string additionalCommands)
        {
            // A null or empty list returns -2 without touching _currentError or the blocked state,
            // unlike the other failures in this method.
            if (listOfFilename == null || listOfFilename.Count == 0)
            {
                return -2;
            }

            var emptyList = true;
            var parentDirectory = string.Empty;
            var file = ObjectProvider.GetInstance<IFile>();
            var path = ObjectProvider.GetInstance<IPath>();
            var directory = ObjectProvider.GetInstance<IDirectory>();
            var installTaskList = new List<InstallWorkflowTask>();
            var cleanupTaskList = new List<InstallWorkflowTask>();
            // The filter is lazy: empty names and files that no longer exist are skipped, so the
            // list can end up empty even when names were given.
            var filteredFileList = listOfFilename.Where(filename => string.IsNullOrEmpty(filename) == false && file.Exists(filename));
            foreach (var filename in filteredFileList)
            {
                // The workflow file and _webStartPath use the parent directory of the first
                // surviving file only; files in other directories are still listed by full name.
                if (string.IsNullOrWhiteSpace(parentDirectory))
                {
                    parentDirectory = directory.GetParentDirectory(filename);
                }

                emptyList = false;
                // Each surviving file gets a RunTask and a matching DeleteTask.
                installTaskList.Add(new RunTask { Filename = filename });
                cleanupTaskList.Add(new DeleteTask { Filename = filename });
            }

            if (emptyList)
            {
                this._currentError = -2;
                this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.FailedToCreateDirectWorkflowXml;
                return -2;
            }

            var collectTasksPath = path.Combine(parentDirectory, "DirectWorkflow.xml");
            var installWorkflow = InstallWorkflow.Create();
            // All run tasks are added before all delete tasks, keeping the sorted order: for a.eik
            // and b.eik the workflow is Run a, Run b, Delete a, Delete b.
            installWorkflow.Tasks.AddRange(installTaskList);
            installWorkflow.Tasks.AddRange(cleanupTaskList);
            installWorkflow.Save(collectTasksPath);

            // The saved DirectWorkflow.xml must exist next to the files; if it is missing after
            // Save, the result is -2 with FailedToCreateDirectWorkflowXml.
            if (file.Exists(collectTasksPath) == false)
            {
                this._currentError = -2;
                this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.FailedToCreateDirectWorkflowXml;
                return -2;
            }

            var logger = ObjectProvider.GetInstance<ILogger>();

            var pipeName = this.PipeName;
            // With the default pipe and no extra parameters, the argument is _silentMode=1
            // _logLevel=5 _execute=INSTALL _forceInstall=1 _webStartPath="folder"
            // _pipename=UpdateManualUI _calledByCheckUpdate=1 followed by a trailing space. Extra
            // parameters are appended verbatim at the end.
            var argument = $"_silentMode=1 _logLevel=5 _execute=INSTALL _forceInstall=1 _webStartPath=\"{parentDirectory}\" _pipename={pipeName} _calledByCheckUpdate=1 {(string.IsNullOrEmpty(additionalCommands) ? string.Empty : additionalCommands)}";

            //If we have opsConsoleLocation from pipe, add it to argument
            var opsLocation = ObjectProvider.GetInstance<IParameters>().GetValue("_opsConsoleLocation").EnclosedByDoubleQuote();
            // Reads back the console location that DoCheckupdate stored and passes it through
            // EnclosedByDoubleQuote again before appending it as _opsConsoleLocation=value.
            if (!string.IsNullOrEmpty(opsLocation))
            {
                argument = $"{argument} {"_opsConsoleLocation"}={opsLocation}";
            }

            logger.Trace("argument : " + argument);

            // The result of starting the process, not a check of the install itself, is what this
            // method returns.
            return StartEikonDMProcess(argument);
        }

        /// <summary>
        /// Only the first package's AdditionalInstallParameters are used. An empty list or a null
        /// value yields an empty string, and the trace is written only when the list has entries.
        /// </summary>
        protected virtual string GetAdditionalCommands(List<DownloadedPackageInfo> packageList)
        {
            string addition = string.Empty;
            if (packageList.Count > 0)
            {
                if (packageList[0].AdditionalInstallParameters != null)
                {
                    addition = packageList[0].AdditionalInstallParameters;
                }

                ObjectProvider.GetInstance<ILogger>().Trace("GetAdditionalCommands() returns \"{0}\".", addition);
            }

            return addition;
        }

        /// <summary>
        /// Checks the prerequisites.
        /// </summary>
        /// <exception cref="QUADARIO.EikonDM.EikonDMException.SystemTestExcpetion"></exception>
        protected virtual void CheckPrerequisites()
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.CheckPrerequisites"))
            {
                ComponentResponse systemTestResponse = new ComponentResponse
                {
                    ResponseText = "CheckUpdate|CheckPreReq",
                    ResponseTimestamp = DateTimeNowInString
                };

                this.SendPipeToAboutBox(systemTestResponse);

                var systemTester = ObjectProvider.GetInstance<ISystemTester>();
                // The tester uses the UI object that Execute registered.
                systemTester.UIObject = ObjectProvider.GetInstance<IUIObject>();
                var systemTestResult = systemTester.RunPrerequisitesCheck();

                // Only the result 919 stops the run; any other result lets the check continue. The
                // tester travels with the exception so HandleException can list its failed cases.
                if (systemTestResult == 919)
                {
                    throw new SystemTestExcpetion(systemTestResult) { Tester = systemTester };
                }
            }
        }

        /// <summary>
        /// Sends the pipe data to AboutBox (NG) client.
        /// </summary>
        protected virtual void SendPipeToAboutBox(ComponentResponse response)
        {
            // Every client message carries the current _currentError as text, so the order of
            // assignments and sends decides which code the client sees. HandleException's messages
            // also carry this field, not the code that method returns.
            response.ErrorCode = this._currentError.ToString();
            ObjectProvider.GetInstance<IPipeManager>().SendToAboutBox(response);
        }

        protected virtual EikonInfo GetEikonInfo(UpdatePipeMessageObject messageObject)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.GetEikonInfo"))
            {
                // Returns null when there is no Product4X, when EikonRoot.xml cannot be loaded, or
                // when it lists no folders; StartCheckingUpdates turns that null into an
                // exception.
                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                if (product == null)
                {
                    return null;
                }

                // Read "EikonRoot.xml" initially.
                var xmlManager = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonRootXml eikonRootXml;
                if (xmlManager.TryLoad(product.ProductInfo.Paths.EikonRootXmlFile, out eikonRootXml) == false)
                {
                    return null;
                }

                if (eikonRootXml.Folders == null || eikonRootXml.Folders.Length == 0)
                {
                    return null;
                }

                var path = ObjectProvider.GetInstance<IPath>();
                var file = ObjectProvider.GetInstance<IFile>();
                var installed = new InstalledVersionInfo();
                var backup = new List<InstalledVersionInfo>();
                var logger = ObjectProvider.GetInstance<ILogger>();

                logger.Trace("Collecting information from all install folders.");

                foreach (var folder in eikonRootXml.Folders)
                {
                    // Each listed folder is looked up as InstallRootFolder, then the folder name,
                    // then Bin\Eikon.xml. Folders whose file is missing or unreadable are skipped
                    // without error.
                    var binFolder = path.Combine(new string[] { product.ProductInfo.Paths.InstallRootFolder, folder.Name, "Bin" });
                    var eikonXmlFile = path.Combine(binFolder, "Eikon.xml");

                    EikonXml eikonXml;
                    if (file.Exists(eikonXmlFile) == true && xmlManager.TryLoad(eikonXmlFile, out eikonXml) == true)
                    {
                        var versionInfo = new InstalledVersionInfo();
                        // The set holds the desktop ID followed by every add-on ID from that
                        // folder's Eikon.xml.
                        versionInfo.StringIdSet.Add(eikonXml.Version.Desktop);

                        var addonList = new List<string>();
                        foreach (var addon in eikonXml.Version.AddOns)
                        {
                            addonList.Add(addon.Text);
                            versionInfo.StringIdSet.Add(addon.Text);
                        }

                        // The folder whose Bin path equals the product's Bin folder is the
                        // running version. Every other readable folder counts as a backup. If none
                        // matches, installed stays as an empty InstalledVersionInfo.
                        if (binFolder == product.ProductInfo.Paths.BinFolder)
                        {
                            installed = versionInfo;
                        }
                        else
                        {
                            backup.Add(versionInfo);
                        }
                    }
                }

                var pend = new InstalledVersionInfo();

                // Pending updates are read through the same method StartCheckingUpdates uses, so a
                // pending Product entry appears here as EIKON plus its version.
                var pendingUpdatesInstallComponentList = GetInstallPendingComponentList(product.EikonExeXml.PendingUpdatesPath);
                foreach (var item in pendingUpdatesInstallComponentList)
                {
                    pend.StringIdSet.Add(item);
                }

                var proxyserver = messageObject.message.parameter.proxyserver;
                var proxyusername = messageObject.message.parameter.proxyusername;
                var proxypassword = messageObject.message.parameter.proxypassword;
                // Proxy values from the message seed the credentials, and TryToUseEikonCredentials
                // may replace them. The three values are read back afterwards so the EikonInfo
                // below uses the result; the fourth constructor argument is an empty string.
                var proxyCredentials = new ProxyCredentials(proxyserver, proxyusername, proxypassword, "");

                // We'll use user credentials
                proxyCredentials.TryToUseEikonCredentials();

                proxyserver = proxyCredentials.Server;
                proxyusername = proxyCredentials.Username;
                proxypassword = proxyCredentials.Password;

                // Collecting is download resume
                bool isResume = false;
                // Each enable* flag is true only when its text is "true" in any case; null or any
                // other text gives false.
                if (messageObject.message.parameter.enabledownloadresume != null)
                {
                    isResume = messageObject.message.parameter.enabledownloadresume.ToLower() == "true";
                }
                var processManager = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                // The resume flag is written as bool.ToString text, which is True or False.
                processManager.SetAndWriteStatResultToOpsConsole("EKNDLRES", isResume.ToString());

                bool isInternetUrlEnabled = false;
                if (messageObject.message.parameter.enableinterneturl != null)
                {
                    isInternetUrlEnabled = messageObject.message.parameter.enableinterneturl.ToLower() == "true";
                }

                bool sha256 = false;
                if (messageObject.message.parameter.enablesha256 != null)
                {
                    sha256 = messageObject.message.parameter.enablesha256.ToLower() == "true";
                }

                bool https = false;
                if (messageObject.message.parameter.enablehttps != null)
                {
                    https = messageObject.message.parameter.enablehttps.ToLower() == "true";
                }

                logger.Trace("Creating EikonInfo object.");

                // DownloadInfoTimeout is an int when the text parses, so "30" gives 30, and null
                // for null, empty or non-numeric text. IsSilentMode comes from the _silentMode
                // parameter being "1", and RollbackFlag from EikonRoot.xml's Rollback being "1".
                var eikonInfo = new EikonInfo
                {
                    CookieName = messageObject.message.parameter.cookiename,
                    CookieValue = messageObject.message.parameter.cookievalue,
                    UUID = messageObject.message.parameter.uuid,
                    ProxyServer = proxyserver,
                    ProxyUsername = proxyusername,
                    ProxyPassword = proxypassword,
                    UpdateServerURL = messageObject.message.parameter.updaterserverurl,
                    DeploymentMode = messageObject.message.parameter.deploymentmode,
                    BackupInstalledVersionList = backup,
                    PendingInstallVersion = pend,
                    CurrentInstalledVersion = installed,
                    IsSilentMode = ObjectProvider.GetInstance<IParameters>().GetValue("_silentMode") == "1",                                       
                    RollbackFlag = eikonRootXml.Rollback == "1",
                    DownloadThrottle = messageObject.message.parameter.downloadthrottle,
                    IsDownloadResumeEnabled = isResume,
                    UseSha256 = sha256,
                    UseHttps = https,
                    IsInternetUrlEnabled = isInternetUrlEnabled,
                    DownloadInfoTimeout = int.TryParse(messageObject.message.parameter.downloadinfotimeout, out var timeout) ? timeout : (int?)null,
                };

                var proxyAgent = ObjectProvider.GetInstance<IProxyAgent>();
                // An enabled proxy agent with a non-empty Uri replaces the proxy server taken from
                // the message and credentials; the username and password are kept.
                if (proxyAgent.Enabled == true)
                {
                    eikonInfo.ProxyServer = string.IsNullOrEmpty(proxyAgent.Uri) ? eikonInfo.ProxyServer : proxyAgent.Uri;
                }

                return eikonInfo;
            }
        }

        /// <summary>
        /// Gets the install pending component list.
        /// </summary>
        protected virtual List<string> GetInstallPendingComponentList(string pendingUpdatesPath)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.GetInstallPendingComponentList(" + pendingUpdatesPath + ")"))
            {
                List<string> installComponentList = new List<string>();
                // A missing file or a failed XML load gives an empty list. Otherwise ComponentList
                // is split on '|', so "Product|X" gives two entries.
                if (ObjectProvider.GetInstance<IFile>().Exists(pendingUpdatesPath) == false)
                {
                    return installComponentList;
                }

                PendingUpdateXml pendingUpdate;
                bool b = ObjectProvider.GetInstance<IXmlSerializer>().TryLoad(pendingUpdatesPath, out pendingUpdate);
                if (b == false)
                {
                    return installComponentList;
                }

                var pendingUpdateList = pendingUpdate.Install.Switch.ComponentList;
                installComponentList = pendingUpdateList.Split('|').ToList();

                // Only entries exactly equal to Product are rewritten; every other entry passes
                // through unchanged.
                for (int k = 0; k < installComponentList.Count; k++)
                {
                    if (installComponentList[k] == "Product")
                    {
                        // PackageVersion is preferred; RollbackVersion is used when PackageVersion
                        // is null, empty or whitespace.
                        var packageVersion = pendingUpdate.Install.PackageVersion;
                        if (string.IsNullOrWhiteSpace(packageVersion) == true)
                        {
                            packageVersion = pendingUpdate.Install.RollbackVersion;
                        }

                        try
                        {
                            var last = packageVersion.LastIndexOf('.');
                            var mainVersion = packageVersion.Substring(0, last);
                            var e = packageVersion.Substring(last + 1, packageVersion.Length - last - 1);
                            var eikonVersion = $"{mainVersion}.{e.TrimStart('0')}";
                            installComponentList[k] = $"EIKON{eikonVersion}";
                        }
                        catch (Exception ex)
                        {
                            ObjectProvider.GetInstance<ILogger>().Trace("Unexpected error : " + ex.Message);
                        }
                    }
                }
                return installComponentList;
            }
        }

        private string PipeName
        {
            get
            {
                // Uses the _pipename parameter when it is set, otherwise UpdateManualUI. The same
                // name is used for the install argument and for the CheckUpdateDone pipe path.
                var pipeName = ObjectProvider.GetInstance<IParameters>().GetValue("_pipename");
                if (!string.IsNullOrEmpty(pipeName))
                {
                    return pipeName;
                }

                return "UpdateManualUI";
            }
        }


        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="exec">The exec.</param>
        protected virtual int HandleException(Exception exec)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.HandleException"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                var checkupdateCollector = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
                // A fresh information object is built here, so data gathered in
                // _checkupdateInformation before the exception is not sent by this method.
                CheckupdateInformation checkupdateResult = new CheckupdateInformation();
                var messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
                var productManager = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                ComponentResponse responsePipe = new ComponentResponse();

                logger.Trace("Exception happend " + exec.Message);

                // Returns -901 and reports to the server, the console and the about box, but sends
                // no CheckUpdateDone on the named pipe.
                if (exec is NoUpdateServiceInstalledException)
                {
                    logger.Error("Cannot perform any update action since the required service is not installed.");
                    var errorCode = -901;
                    checkupdateResult.UpgradeBlockedByState = UpgradeBlockedByState.ServiceIsNotInstalled;
                    checkupdateResult.ReturnCode = errorCode;
                    checkupdateCollector.SendCheckupdateDataToServer(checkupdateResult);

                    productManager.SetAndWriteStatResultToOpsConsole("EKNCHKUPD", "Error (Service Not Installed)");

                    responsePipe.ResponseText = "CheckUpdate|CheckUpdateFailed";
                    responsePipe.ResponseTimestamp = DateTimeNowInString;
                    this.SendPipeToAboutBox(responsePipe);
                    return errorCode;
                }

                // A second concurrent run sends CheckUpdateDone and a failure message but no
                // server data, and returns -10.
                if (exec is AnotherCheckupdateIsRunningException)
                {
                    logger.Information(messagesManager.GetMessage("DEPLOYMENT_RUNNING_MSG"));

                    string pipeResult;
                    SendDataViaPipe(@"\\.\pipe\" + PipeName, "CheckUpdateDone" + '\0', out pipeResult);

                    responsePipe.ResponseText = "CheckUpdate|CheckUpdateFailed";
                    responsePipe.ResponseTimestamp = DateTimeNowInString;
                    this.SendPipeToAboutBox(responsePipe);

                    return -10;
                }

                // This environment counts as a no-update result: return code 0 and IsNoUpdate go
                // to the server, while the client still receives CheckUpdateFailed.
                if (exec is NoUpdateInCitrixException)
                {
                    logger.Information("No update available for Citrix environment.");

                    string pipeResult2;
                    SendDataViaPipe(@"\\.\pipe\" + PipeName, "CheckUpdateDone" + '\0', out pipeResult2);

                    var errorCode = 0;
                    checkupdateResult.UpgradeBlockedByState = UpgradeBlockedByState.CheckUpdateNoUpdateCitrix;
                    checkupdateResult.ReturnCode = errorCode;
                    checkupdateResult.IsNoUpdate = true;
                    checkupdateCollector.SendCheckupdateDataToServer(checkupdateResult);

                    responsePipe.ResponseText = "CheckUpdate|CheckUpdateFailed";
                    responsePipe.ResponseTimestamp = DateTimeNowInString;
                    this.SendPipeToAboutBox(responsePipe);

                    return errorCode;
                }

                // The returned code is the tester's own result, which is 919 when thrown from
                // CheckPrerequisites.
                if (exec is SystemTestExcpetion)
                {
                    var systemTestException = exec as SystemTestExcpetion;
                    logger.Information("Pre-requisite check fails. Error Code " + systemTestException.ErrorCode);

                    string pipeResult;
                    SendDataViaPipe(@"\\.\pipe\" + PipeName, "CheckUpdateDone" + '\0', out pipeResult);

                    checkupdateResult.UpgradeBlockedByState = UpgradeBlockedByState.PrerequisiteFailed;
                    checkupdateResult.ReturnCode = systemTestException.ErrorCode;
                    checkupdateCollector.SendCheckupdateDataToServer(checkupdateResult);

                    var errList = systemTestException.Tester.GetFailedCases();
                    if (errList.Count > 0)
                    {
                        productManager.SetAndWriteStatResultToOpsConsole("EKNPREREQ", string.Join(",", errList));
                    }

                    // The first failed case name follows the last separator. With no failed cases,
                    // FirstOrDefault gives null, which concatenates as nothing.
                    responsePipe.ResponseText = "CheckUpdate|CheckPreReqFailed|" + errList.FirstOrDefault();
                    responsePipe.ResponseTimestamp = DateTimeNowInString;
                    this.SendPipeToAboutBox(responsePipe);

                    return systemTestException.ErrorCode;
                }

                // These two cases only log, then fall through to the generic handling below, which
                // returns -2.
                if (exec is RequiredUpdateInformationNotFoundException)
                {
                    logger.Error("Cannot get the log in information.");
                }

                if (exec is NoProductInstalledException)
                {
                    logger.Error("No product is installed on machine. The update process cannot be performed.");
                }

                // Returns -125 regardless of the code stored in the exception, and skips
                // CheckUpdateDone, the about-box message and the server data.
                if (exec is FailedToCheckUpdateException)
                {
                    productManager.SetAndWriteStatResultToOpsConsole("EKNCHKUPD", "Error (Invalid AppTempFolder)");
                    return -125;
                }

                //Send "CheckUpdateDone" message to UI
                string _pipeResult;
                // Generic path for every other exception, including the plain Exception instances
                // thrown in DoCheckupdate and StartCheckingUpdates.
                SendDataViaPipe(@"\\.\pipe\" + PipeName, "CheckUpdateDone" + '\0', out _pipeResult);

                checkupdateResult.UpgradeBlockedByState = UpgradeBlockedByState.UnspecifiedError;
                checkupdateResult.ReturnCode = -2;

                responsePipe.ResponseText = "CheckUpdate|CheckUpdateFailed";
                responsePipe.ResponseTimestamp = DateTimeNowInString;
                this.SendPipeToAboutBox(responsePipe);
                checkupdateCollector.SendCheckupdateDataToServer(checkupdateResult);

                return -2;
            }
        }


        /// <summary>
        /// The data parameter is ignored here: the body always sends "CheckUpdateDone" plus a
        /// terminating null character to the pipe path the callers pass ("\\.\pipe\" + PipeName).
        /// The return value and the reply in result are never checked by any caller in this class.
        /// </summary>
        protected virtual int SendDataViaPipe(string pipeName, string data, out string result)
        {
            string r = string.Empty;
            int res = Pipe.SendData(pipeName, "CheckUpdateDone" + '\0', ref r);
            result = r;
            return res;
        }

        protected virtual UpdatePipeMessageObject GetUpdatePipeMessageObject()
        {
            // The registration XML comes from the _registerInformation parameter, with surrounding
            // double quotes stripped first so a quoted command-line value still parses.
            var xml = ObjectProvider.GetInstance<IParameters>().GetValue("_registerInformation");
            xml = xml.Trim('"');
            if (String.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            // Parse errors are logged and reported as null, which DoCheckupdate turns into
            // RequiredUpdateInformationNotFoundException.
            try
            {
                return UpdatePipeMessageObject.LoadFromString(xml);
            }
            catch (Exception e)
            {
                ObjectProvider.GetInstance<ILogger>().Error("Unexpected error : {0}", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Gets the ops console message.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        protected virtual string GetOpsConsoleMsg(int result)
        {
            // Codes 0 to 6 map to fixed texts, with 0 and 5 the OK cases. Anything else is treated
            // as an HTTP status: 404 gives "Error (Web Exception 400)", while 7 to 99 or negative
            // values give an empty string.
            switch (result)
            {
                case 0:
                    return "OK (Update available on server)";
                case 2:
                    return "Error (URL Empty)";
                case 4:
                    return "Error (Stream)";
                case 3:
                    return "Error (.eik Checksum)";
                case 1:
                    return "Error (Unknown)";
                case 5:
                    return "OK (Update requires restart)";
                case 6:
                    return "Error (.eik FailedSHA)";
                default:
                    return this.GetWebExceptionOpsConsoleMsg(result);
            }
        }

        /// <summary>
        /// Gets the ops console message for download.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        protected virtual string GetOpsConsoleMsgForDownload(int result)
        {
            // Same table as GetOpsConsoleMsg, except that 0 maps to plain OK.
            switch (result)
            {
                case 0:
                    return "OK";
                case 2:
                    return "Error (URL Empty)";
                case 4:
                    return "Error (Stream)";
                case 3:
                    return "Error (.eik Checksum)";
                case 6:
                    return "Error (.eik FailedSHA)";
                case 1:
                    return "Error (Unknown)";
                case 5:
                    return "OK (Update requires restart)";
                default:
                    return this.GetWebExceptionOpsConsoleMsg(result);
            }
        }

        /// <summary>
        /// Gets the web exception ops console message.
        /// </summary>
        /// <param name="httpStatusCode">The HTTP status code.</param>
        /// <returns></returns>
        protected virtual string GetWebExceptionOpsConsoleMsg(int httpStatusCode)
        {
            // Buckets by hundreds from the top, so 503 gives the 500 text, and any value of 600 or
            // more is also reported as 500.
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
            return string.Empty;
        }

        /// <summary>
        /// Starts the eikon dm process.
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected virtual int StartEikonDMProcess(string argument)
        {
            using (var l = new BlocLog("CheckUpdateCommandEx.StartEikonDMProcess"))
            {
                try
                {
                    var logger = ObjectProvider.GetInstance<ILogger>();
                    var assemblyTool = ObjectProvider.GetInstance<IAssemblyTool>();
                    // The child process is the same executable as the running entry assembly,
                    // started with the given argument.
                    var fileName = assemblyTool.GetEntryAssembly().Location;

                    // First, we get the current service status, and then, switch to Admin to operate on the service
                    var updateService = ObjectProvider.GetInstance<IUpdateService>();
                    // Defaults to true, so when no update service is installed, a per-machine
                    // install still takes the service branch below.
                    bool serviceHasPrivilege = true;
                    logger.Trace("Starting EikonDM process with arguments: {0}", argument);

                    if (updateService != null && updateService.IsInstalled() == true)
                    {
                        serviceHasPrivilege = updateService.IsEikonUpdateServiceLogOnHasPrivilege();
                    }

                    var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                    if (product == null)
                    {
                        throw new Exception("The current product cannot be found.");
                    }

                    bool isMachineType = product.ProductInfo.InstallType == "MACHINE";
                    // Per-user installs, and per-machine installs whose service lacks privilege,
                    // start the process directly and hidden under the current user. This branch
                    // returns 0 right after Start, and no exit code is read.
                    if (isMachineType == false || serviceHasPrivilege == false)
                    {
                        var procInfo = ObjectProvider.CreateInstance<IProcessStartInfo>();
                        procInfo.FileName = fileName;
                        procInfo.Arguments = argument;
                        procInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        procInfo.RedirectStandardError = true;
                        procInfo.RedirectStandardOutput = true;
                        procInfo.CreateNoWindow = true;
                        procInfo.UseShellExecute = false;

                        var process = ObjectProvider.GetInstance<IProcess>();
                        logger.Trace("Start an installation process with current user privillage");
                        process.Start(procInfo, false);
                        return 0;
                    }

                    // Use update service
                    if (updateService == null)
                    {
                        throw new Exception("The update service cannot be found.");
                    }

                    StartProceessMessageXml message = new StartProceessMessageXml()
                    {
                        Path = fileName,
                        Argument = argument
                    };

                    logger.Trace("Use service for starting an installation process.");
                    // The service receives the path and argument as XML, and its code comes back
                    // here; the service is stopped afterwards whenever ExecuteMessage returns
                    // without throwing.
                    var errorCode = updateService.ExecuteMessage(message.GetXml(), true);

                    // We'll stop the update service after it finishes its job
                    updateService.StopService();

                    // Any code other than -2, including -902 which StartCheckingUpdates handles,
                    // is returned as-is without touching state; -2 records FailedToSendPipe.
                    if (errorCode != -2)
                    {
                        return errorCode;
                    }

                    _currentError = -2;
                    this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.FailedToSendPipe;
                    return errorCode;
                }
                catch (Exception)
                {
                    // Any exception here, such as a missing product or a missing service, gives -2
                    // with UnspecifiedError.
                    _currentError = -2;
                    this._checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.UnspecifiedError;
                    return -2;
                }
            }
        }

        /// <summary>
        /// Calls EikonDM.exe to perform the rollback operation.
        /// </summary>
        /// <returns></returns>
        protected virtual int RollbackByCheckUpdate()
        {
            // Starts a silent rollback run, flagged as called by the check and as a rerun;
            // OnCheckUpdateCompleted discards the value returned.
            var rollbackArgument = $"_silentMode=1 _execute=ROLLBACK _calledByCheckUpdate=1 _rerun=1";
            return StartEikonDMProcess(rollbackArgument);
        }
    }
}
