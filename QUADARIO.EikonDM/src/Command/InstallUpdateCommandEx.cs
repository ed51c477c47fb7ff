/*
 * Runs the update install for the current product. It requires a Product4X and takes a global
 * mutex keyed by that product's InstallId. It then reads the update list from the setup cache and
 * downloads the files, relaying each downloader event to the dialog pipe. After releasing the
 * mutex, it passes the downloaded files to the installer. Each outcome goes through
 * RespondDownloadResult and is also returned. _parameter is the state that Execute and
 * RespondDownloadResult share. On a first call it stays null until the list is loaded, so an early
 * exit reports no add-ons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Download;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Utilities;

using UIObject = QUADARIO.EikonDM.UI.IUIObject;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// This command downloads the components listed in UpdatesList.json of the setup cache and
    /// hands them to the installer, reporting to the update dialog over its pipe.
    /// </summary>
    internal class InstallUpdateCommandEx : ICommand
    {
        /// <summary>
        /// All services are resolved once, at construction, so they must be registered with
        /// ObjectProvider before the command is created.
        /// </summary>
        public InstallUpdateCommandEx()
        {
            _logger = ObjectProvider.GetInstance<ILogger>();
            _mutexManager = ObjectProvider.GetInstance<IMutex>();
            _messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
            _pipeManager = ObjectProvider.GetInstance<IPipeManager>();
            _path = ObjectProvider.GetInstance<IPath>();
        }

        public string GetName()
        {
            return "InstallUpdate";
        }

        public string GetHelp()
        {
            return "_execute=INSTALLUPDATE _pipename=UpdateManualUI";
        }

        public string GetExample()
        {
            return "This is to download and install the updates listed in UpdatesList.json";
        }

        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Exec does nothing and always reports success. The work is done in Execute.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            return ErrorCode.NoError;
        }

        public void Initialize(IEikonDM theEikonDM)
        {
        }

        /// <summary>
        /// The mutex is held only while downloading; the install is started after it is released.
        /// </summary>
        public int Execute(IEikonDM theEikonDM, UIObject theUIObject)
        {
            using (new BlocLog("InstallUpdateCommandEx.Execute"))
            {
                var pm = ObjectProvider.GetInstance<IProductManager>();
                // The as cast gives null both when there is no product and when the product is not
                // a Product4X; both cases end with ErrorCode.Error.
                var product = pm.GetCurrentProduct() as Product4X;
                if (product == null)
                {
                    _logger.Error("Cannot find current product installed on the machine.");
                    return ErrorCode.Error;
                }

                List<string> downloadedFiles;
                // The mutex is keyed by InstallId, so two runs for the same install exclude each
                // other. Disposing it at the end of the block releases it before the installer
                // starts.
                using (var globalMutex = _mutexManager.CreateGlobalMutex(product.EikonXml.InstallId))
                {
                    // If the mutex already existed, another run holds it. That run gets
                    // DeploymentIsRunning, which RespondDownloadResult sends to the dialog.
                    if (!globalMutex.IsNewlyCreated())
                    {
                        _logger.Information(_messagesManager.GetMessage("DEPLOYMENT_RUNNING_MSG"));
                        RespondDownloadResult(ErrorCode.DeploymentIsRunning);
                        return ErrorCode.DeploymentIsRunning;
                    }

                    var updatesList = _path.Combine(product.EikonXml.SetupCacheFolder, "UpdatesList.json");
                    _logger.Trace("Read download from: {0}", updatesList);
                    _parameter = InstallUpdateParameter.LoadFromFile(updatesList);

                    var downloader = ObjectProvider.GetInstance<IDownloader>().Create();
                    // The handlers are attached before GetDownloadedFiles, so every event of this
                    // download reaches the pipe. A progress of 45 is sent as
                    // "OnDownloadProgress,45".
                    downloader.DownloadStarted += (s, e) => SendResponse("OnDownloadStarted");
                    downloader.DownloadProgress += (s, e) => SendResponse("OnDownloadProgress," + e.ProgressPercentage);
                    downloader.DownloadCompleted += (s, e) => SendResponse("OnDownloadCompleted (Successfully)");
                    downloader.DownloadStopped += (s, e) => SendResponse("OnDownloadStopped (Failed)");
                    downloadedFiles = downloader.GetDownloadedFiles(_parameter, true);
                    _logger.Information("Downloaded files: {0}", string.Join(",", downloadedFiles));
                }

                // Per-user installs are started directly, other install types through the update
                // service; -2 when no downloaded file is left.
                var installer = (Installer)ObjectProvider.GetInstance<IInstaller>();
                // The installer receives the pipe name from the Key_PipeName parameter.
                var exitCode = installer.InstallUpdate(downloadedFiles, ObjectProvider.GetInstance<Configuration.IParameters>().GetValue(ParameterKeys.Key_PipeName));

                // The result is reported on every path, including success. RespondDownloadResult
                // decides whether anything is sent.
                RespondDownloadResult(exitCode);
                _logger.Information("Executed: InstallUpdateCommandEx return with code {0}", exitCode);
                return exitCode;
            }
        }

        private void SendResponse(string text)
        {
            _logger.Trace(text);
            // The timestamp is local time to the second, with no time zone, in the form
            // year-month-dayThour:minute:second.
            _pipeManager.SendToAboutBox(new ComponentResponse { ResponseText = text, ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") });
        }

        /// <summary>
        /// Marks every listed add-on installed or failed by the one result; only a deployment
        /// already running or a service that could not start is sent to the dialog.
        /// </summary>
        private void RespondDownloadResult(int errorCode)
        {
            var response = new ComponentResponse { Addons = new List<PackageInfoForGetNewAddonsWithResult>(), IsRefresh = false };
            if (errorCode != ErrorCode.NoError)
            {
                // Any nonzero code marks the response text as failed, whatever the cause.
                response.ResponseText = "OnDownloadStopped (Failed)";
            }

            if (_parameter != null)
            {
                foreach (var addon in _parameter.Component)
                {
                    // With NoError, each add-on gets IsInstalled true and IsFailed false; any
                    // other code gives the reverse. These flags are set on the loaded parameter
                    // objects themselves.
                    addon.IsInstalled = (errorCode == ErrorCode.NoError);
                    addon.IsFailed = !addon.IsInstalled;
                    response.Addons.Add(addon);
                }
            }

            // For any other result, including success, the updated flags remain only in
            // _parameter.
            if (errorCode == ErrorCode.FailedToStartUpdateService || errorCode == ErrorCode.DeploymentIsRunning)
            {
                _pipeManager.SendToAboutBox(response);
            }
        }

        private readonly ILogger _logger;
        private readonly IMutex _mutexManager;
        private readonly IMessagesManager _messagesManager;
        private readonly IPipeManager _pipeManager;
        private readonly IPath _path;
        /// <summary>
        /// Only Execute sets this field, and RespondDownloadResult reads it.
        /// </summary>
        private InstallUpdateParameter _parameter;
    }
}
