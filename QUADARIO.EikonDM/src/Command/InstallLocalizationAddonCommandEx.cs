/*
 * Installs a language-pack add-on into an installed product whose major version is "4". Execute
 * maps the _updateTitle parameter to a pack id and takes a global mutex keyed by the install id.
 * It requires administrator rights for machine-wide installs, downloads the pack with the
 * _registerInformation value into the product's to-install folder, writes an install workflow
 * listing the downloaded files into %TEMP%, and runs the installer on it. The download handlers
 * update the UI object stored in _theUIObject and set _isDownloadSuccess, which Execute reads once
 * GetAddon returns. Every return inside the mutex block reports its code through FinishExecution.
 */
using System;
using System.ComponentModel;
using System.Linq;

using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Download;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

using UIObject = QUADARIO.EikonDM.UI.IUIObject;

namespace QUADARIO.EikonDM.Command
{
    internal class InstallLocalizationAddonCommandEx : ICommand
    {
        /// <summary>
        /// Services are resolved once here and kept in fields, and the updater is initialized as
        /// soon as the command is constructed, before any Execute call.
        /// </summary>
        public InstallLocalizationAddonCommandEx()
        {
            var eikonUpdater = Factory.ObjectProvider.GetInstance<Updater.IEikonUpdater>();
            eikonUpdater.Initialize();

            _logger = Factory.ObjectProvider.GetInstance<ILogger>();
            _mutexManager = Factory.ObjectProvider.GetInstance<IMutex>();
            _messagesManager = Factory.ObjectProvider.GetInstance<IMessagesManager>();
            _system = Factory.ObjectProvider.GetInstance<ISystemTool>();
            _parameters = Factory.ObjectProvider.GetInstance<IParameters>();
            _directory = Factory.ObjectProvider.GetInstance<IDirectory>();
            _path = Factory.ObjectProvider.GetInstance<IPath>();
            _file = Factory.ObjectProvider.GetInstance<IFile>();
        }

        /// <summary>
        /// Gives 2, the count Execute passes to StartProcessing and FinishExecution; Execute moves
        /// _currentStep to 1 before downloading and to 2 before installing.
        /// </summary>
        public int GetTotalSteps()
        {
            var totalSteps = 0;

            // Exit Eikon/EikonBox
            totalSteps++;

            // Download files and install the language pack
            totalSteps++;

            return totalSteps;
        }

        public string GetName()
        {
            return "Install Localization Addon";
        }

        public string GetHelp()
        {
            return "_execute=INSTALL_LOCALIZATION_ADDON _updateTitle=\"*Language Pack*[ja-JP]*|*Language Pack*[ja]*\" _logLevel=5 _registerInformation=....";
        }

        public string GetExample()
        {
            return "This is to install localization Addon (ja-JP|zh-CN)";
        }

        public string ExportToXML()
        {
            return (string.Empty);
        }

        #region Events
        /// <summary>
        /// Shows the percentage as a sub-step out of 100 and keeps the text so OnDownloadStopped
        /// can log the last value reached; for example, 45 becomes "Download progress 45%".
        /// </summary>
        private void OnDownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            _theUIObject.SetProgressValueSubStep(e.ProgressPercentage, 100);
            _progressPercent = "Download progress " + e.ProgressPercentage + "%";
            _theUIObject.SetProgressText(_progressPercent, false);
        }

        private void OnDownloadStopped(object sender, EventArgs e)
        {
            // Logs the last progress text, which is null if the download stopped before any
            // progress event.
            _logger.Trace(this._progressPercent);
            _logger.Trace("OnDownloadStopped");
        }

        private void OnDownloadStarted(object sender, EventArgs e)
        {
            _logger.Trace("OnDownloadStarted");
        }

        private void OnDownloadCompleted(object sender, EventArgs e)
        {
            _logger.Trace("OnDownloadCompleted");
            // Only this handler sets the flag, so a download that stops without completing leaves
            // it false, and Execute treats that as a failure with -301.
            _isDownloadSuccess = true;
            _theUIObject.SetProgressText("Download completed", true);
        }
        #endregion

        #region Execute
        /// <summary>
        /// Does no work and reports ROK; the install runs only through Execute.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            return (exitCode.ROK);
        }

        public void Initialize(IEikonDM theEikonDM)
        {
        }

        public int Execute(IEikonDM theEikonDM, UIObject theUIObject)
        {
            using (var log = new BlocLog("InstallLocalizationAddonCommandEx.Execute"))
            {
                var parameterManager = Factory.ObjectProvider.GetInstance<IParameters>();
                // The proxy variable is considered only when an environment-variable file path was
                // supplied. It is copied into this process's environment only when its expanded
                // value is exactly "true" (an ordinal, case-sensitive match), so processes this
                // one starts afterwards inherit it.
                var strOsEnvVarPath = parameterManager.GetValue("_envVarFilePath");
                if (!string.IsNullOrEmpty(strOsEnvVarPath))
                {
                    var enableProxyAgentEnvVar = parameterManager.ExpandValue("%EnableProxyAgentEnvVar%");
                    if (enableProxyAgentEnvVar == "true")
                    {
                        Environment.SetEnvironmentVariable("EnableProxyAgentEnvVar", enableProxyAgentEnvVar, EnvironmentVariableTarget.Process);
                    }
                }

                // Get current product
                var pm = Factory.ObjectProvider.GetInstance<IProductManager>();
                var thisProduct = pm.GetCurrentProduct();
                // A missing product, one that is not installed, or one whose major version is not
                // "4" is rejected with -601, before the mutex is taken and without calling
                // FinishExecution.
                if (thisProduct == null || !thisProduct.IsInstalled || thisProduct.ProductInfo.Major != "4")
                {
                    return -601;
                }

                // Init InstallInfo
                var info = pm.GetInstallInfo();
                // The add-on flag is set on both the install info and the EikonDM object, so it is
                // already in place when the installer is called further down.
                info.IsCmdInstallLocalizationAddOn = true;
                theEikonDM.isCmdInstallLocalizationAddOn = true;

                // The mutex is named by the install id and released when this using block ends, on
                // every return below.
                using (var globalMutex = _mutexManager.CreateGlobalMutex(info.EikonRootXml.InstallId))
                {
                    // An existing mutex means another deployment holds the same install id, so the
                    // run ends with -10, reported as step 0 of 0.
                    if (!globalMutex.IsNewlyCreated())
                    {
                        _logger.Information(_messagesManager.GetMessage("DEPLOYMENT_RUNNING_MSG"));
                        theUIObject.FinishExecution(0, 0, -10);
                        return -10;
                    }

                    // Only machine-wide installs need administrator rights; otherwise the run ends
                    // with -501.
                    if (info.EikonRootXml.InstallType == "MACHINE" && !_system.IsAdministrator())
                    {
                        theUIObject.FinishExecution(0, 0, -501);
                        return -501;
                    }

                    // Stored before the download so the event handlers, which receive only sender
                    // and args, can reach the UI.
                    _theUIObject = theUIObject;

                    var strLanguagePackSelected = GetLanguageStringIDFromInputParameter();
                    if (string.IsNullOrWhiteSpace(strLanguagePackSelected))
                    {
                        // An unknown or missing language leaves the id empty. The check below
                        // reports this using the step fields, which are still 0 on a new instance.
                        _currentError = -2;
                    }

                    if (_currentError != 0)
                    {
                        _logger.Error("Cannot identify string id from parameter _updatetitle={0}", _parameters.GetValue("_updateTitle"));
                        theUIObject.FinishExecution(_currentStep, _totalSteps, _currentError);
                        return _currentError;
                    }

                    // Initialize
                    _totalSteps = GetTotalSteps();
                    _currentStep = 0;

                    // 0%                    
                    _currentStep++;
                    theUIObject.StartProcessing(_currentStep, _totalSteps, _messagesManager.GetMessage("DownloadingStep_MSG"));
                    theUIObject.SetProgressText(_messagesManager.GetMessage("DownloadingStep_MSG"), true);

                    // Surrounding double quotes are trimmed from the registration value; if
                    // nothing but whitespace remains, the run ends with -301 at step 1 of 2.
                    var strLogIn = _parameters.GetValue("_registerInformation").Trim('"');
                    if (string.IsNullOrWhiteSpace(strLogIn))
                    {
                        _currentError = -301;
                        _logger.Error("Cannot get the log-in information.");
                        theUIObject.FinishExecution(_currentStep, _totalSteps, _currentError);
                        return _currentError;
                    }

                    // Download files and install the language pack
                    var theToInstallFolder = pm.GetToInstallFolder();
                    _logger.Trace("LPStringID={0}", strLanguagePackSelected);
                    _logger.Trace("downloadPath={0}", theToInstallFolder);

                    // Start download and return the downloaded files
                    theUIObject.IncreaseProgressLevel();
                    // Handlers are attached before GetAddon so that events raised during the
                    // download reach them; the fourth argument is true when _silentMode is "1".
                    var downloader = ObjectProvider.GetInstance<IDownloader>().Create();
                    downloader.DownloadStarted += OnDownloadStarted;
                    downloader.DownloadProgress += OnDownloadProgress;
                    downloader.DownloadCompleted += OnDownloadCompleted;
                    downloader.DownloadStopped += OnDownloadStopped;
                    var downloadedFiles = downloader.GetAddon(strLogIn, strLanguagePackSelected, theToInstallFolder, _parameters.GetValue("_silentMode") == "1", true);
                    theUIObject.DecreaseProgressLevel();

                    _logger.Trace("isDownloadSuccess={0}", _isDownloadSuccess.ToString());
                    // Success is judged by the completed event, not by the returned list; on
                    // failure the download folder is removed and -301 is returned at step 1 of 2.
                    if (!_isDownloadSuccess)
                    {
                        _currentError = -301;
                        theUIObject.SetProgressText(_messagesManager.GetMessage("Download_ERROR", string.Empty), true);
                        _logger.Error("isDownloadSuccess={0}. Download failed.", _isDownloadSuccess.ToString());
                        _directory.Delete(theToInstallFolder, recursive: true);
                        theUIObject.FinishExecution(_currentStep, _totalSteps, _currentError);
                        return _currentError;
                    }            

                    // 100%
                    // Installation step the installation will start after the download finished
                    _currentStep++;
                    theUIObject.StartProcessing(_currentStep, _totalSteps, _messagesManager.GetMessage("InstallingProgress_MSG"));
                    theUIObject.SetProgressText(_messagesManager.GetMessage("InstallingProgress_MSG"), true);

                    // A completed download that yields no files still ends with -301, now reported
                    // at step 2 of 2.
                    if (downloadedFiles.Count <= 0)
                    {
                        _currentError = -301;
                        _directory.Delete(theToInstallFolder, recursive: true);
                        theUIObject.FinishExecution(_currentStep, _totalSteps, _currentError);
                        return _currentError;
                    }

                    // Write the install workflow into the temporary folder
                    var strTempFolder = _parameters.ExpandValue("%TEMP%");
                    // The workflow file is named after the pack id, so LPja-JP gives LPja-JP.xml
                    // inside the expanded TEMP folder.
                    var directWorkflowFile = _path.Combine(strTempFolder, strLanguagePackSelected + ".xml");
                    _logger.Trace("directWorkflowFile={0}", directWorkflowFile);

                    var workflow = InstallWorkflow.Create();
                    // Null entries are skipped, and each remaining file becomes one RunTask, in
                    // the order the downloader returned them.
                    foreach (var filename in downloadedFiles.Where(filename => filename != null))
                    {
                        _logger.Trace("{0}", filename);
                        workflow.Tasks.Add(new RunTask { Filename = filename });
                    }

                    workflow.InstallMethod = "Web Install";
                    // The workflow is saved before SetInstallMethod and Install are called,
                    // because both are given its path.
                    workflow.Save(directWorkflowFile);
                    ObjectProvider.GetInstance<IInstallMethod>().SetInstallMethod(directWorkflowFile);

                    theUIObject.IncreaseProgressLevel();
                    // The installer's result becomes the exit code, and the workflow file and
                    // download folder are deleted after it returns, whatever the code.
                    _currentError = ObjectProvider.GetInstance<IInstaller>().Install(workflow, directWorkflowFile, theEikonDM, theUIObject);
                    _file.Delete(directWorkflowFile);
                    _directory.Delete(theToInstallFolder, recursive: true);
                    theUIObject.FinishExecution(_currentStep, _totalSteps, _currentError);
                    return _currentError;
                }
            }
        }
         #endregion

        #region private methods

        /// <summary>
        /// Maps the title to a pack id by substring match, testing ja-JP before zh-CN. The help
        /// example "*Language Pack*[ja-JP]*|*Language Pack*[ja]*" gives LPja-JP, and a title
        /// containing neither gives an empty string. Because the match is ordinal and
        /// case-sensitive, "ja-jp" does not count.
        /// </summary>
        private string GetLanguageStringIDFromInputParameter()
        {
            string strLanguagePackID = string.Empty;
            var inputTitleInical = _parameters.GetValue("_updateTitle");
            if (string.IsNullOrWhiteSpace(inputTitleInical))
                return strLanguagePackID;

            // _updateTitle="*Language Pack*[ja-JP]*" or "*Language Pack*[zh-CN]*"
            if (inputTitleInical.Contains("ja-JP"))
            {
                strLanguagePackID = "LPja-JP";
            }
            else if (inputTitleInical.Contains("zh-CN"))
            {
                strLanguagePackID = "LPzh-CN";
            }

            return strLanguagePackID;
        }
        #endregion

        Tools.System.IMutex _mutexManager;
        Controller.IMessagesManager _messagesManager;
        Log.ILogger _logger;
        Tools.System.ISystemTool _system;
        Configuration.IParameters _parameters;
        Tools.IO.IDirectory _directory;
        Tools.IO.IPath _path;
        Tools.IO.IFile _file;

        /// <summary>
        /// Set by OnDownloadProgress and read by OnDownloadStopped.
        /// </summary>
        private string _progressPercent;
        UIObject _theUIObject;

        /// <summary>
        /// The error code and step counters live in fields because the failure paths pass them to
        /// FinishExecution; they start at 0 on a new instance.
        /// </summary>
        private int _currentError;
        private int _totalSteps;
        private int _currentStep;
        /// <summary>
        /// Starts false and is set only by OnDownloadCompleted.
        /// </summary>
        private bool _isDownloadSuccess;
    }
}
