/*
 * Downloads the components recorded in the setup cache's UpdatesList.json and hands them to a
 * separate install run. Execute takes the machine-wide mutex for the installation, DownloadUpdate
 * queues each component on the DownloadManager and blocks until the completed or stopped handler
 * signals downloadEvent, and InstallUpdate writes a DirectWorkflow.xml next to the files and
 * starts the same executable with _execute=INSTALL, directly for per-user installs or through the
 * update service for per-machine ones. Download events, and some final results, are sent as JSON
 * over a named pipe, by default UpdateManualUI; cachedParam, set during download, carries the
 * component list into that result.
 */
using System;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;

using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonUpdater;

using AdminPortal.ModelsClient;

using QUADARIO.EikonDM.Update;
using System.Security.AccessControl;
using System.Security.Principal;
using QUADARIO.EikonDM.Communication;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// This command downloads the components listed in the setup cache and installs them.
    /// </summary>
    public class InstallUpdateCommand : ICommand
    {
        /// <summary>
        /// Pipe used when no _pipename parameter is given.
        /// </summary>
        public static readonly string DefaultPipeName = "UpdateManualUI";

        private bool isInitialized = false;
        private IEikonDM eikonDM { get; set; }
        private ILogger logger { get; set; }
        private IFileUtilities fileUtilities { get; set; }


        private ConfigReader configMgr;
        private DownloadManager downloadMgr;

        /// <summary>
        /// Filled by DownloadUpdate from the JSON file and reused by RespondDownloadResult to list
        /// the components.
        /// </summary>
        private InstallUpdateParameter cachedParam { get; set; }
        private int currentError = ErrorCode.NoError;
        /// <summary>
        /// Starts unsignaled; DownloadUpdate waits on it and the completed and stopped handlers set
        /// it.
        /// </summary>
        private AutoResetEvent downloadEvent = new AutoResetEvent(false);

        public InstallUpdateCommand()
        {
            configMgr = new ConfigReader();
            downloadMgr = new DownloadManager(new Configuration.UpdaterLogger());

            // Handlers are attached once here, so each download run on this instance raises the
            // same four handlers.
            downloadMgr.DownloadStarted += OnDownloadStarted;
            downloadMgr.DownloadProgress += OnDownloadProgress;
            downloadMgr.DownloadCompleted += OnDownloadCompleted;
            downloadMgr.DownloadStopped += OnDownloadStopped;
        }

        public string PipeName
        {
            get
            {
                // Read on every access, so a _pipename set after construction still takes effect.
                string param = Parameters.Instance.GetValue("_pipename");
                return (string.IsNullOrEmpty(param) ? DefaultPipeName : param);
            }
        }

        public string EikonUpdateSchedulerPipeName
        {
            get { return "EikonUpdateScheduler"; }
        }

        #region ICommand Interface

        /// <summary>
        /// The descriptive methods all return empty strings.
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

        public void Initialize(IEikonDM eikonDM)
        {
            this.eikonDM = eikonDM;
            this.logger = eikonDM.logger;
            this.fileUtilities = eikonDM.fileUtilities;
            isInitialized = true;
        }

        /// <summary>
        /// The console path does nothing; only Execute downloads and installs.
        /// </summary>
        public int Exec(IEikonDM eikonDM)
        {
            return ErrorCode.NoError;
        }

        public int Execute(IEikonDM eikonDM, UI.IUIObject uiObject)
        {
            // initialize the eikonDM first
            if (isInitialized == false)
            {
                Initialize(eikonDM);
            }

            logger.Information("Execute: InstallUpdateCommand");

            // http://msdn.microsoft.com/en-us/library/system.threading.mutex.aspx
            bool createdNew;
            // Same Global\ name form as the localization command; the World SID rule lets
            // processes under any account open the mutex.
            string mutexName = @"Global\" + eikonDM.InstallID;
            MutexAccessRule allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);

            MutexSecurity mSec = new MutexSecurity();
            mSec.AddAccessRule(allowEveryoneRule);

            List<string> downloadedFiles;
            using (var mutex = new Mutex(true, mutexName, out createdNew, mSec))
            {
                if (!createdNew)
                {
                    eikonDM.logger.Information(eikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG"));

                    // cachedParam has not been filled by this run, so the response lists the
                    // components of an earlier run on this instance, or none.
                    RespondDownloadResult(cachedParam, ErrorCode.DeploymentIsRunning);
                    return ErrorCode.DeploymentIsRunning;
                }

                // Download the update
                downloadedFiles = DownloadUpdate();

                // Joins the paths with commas and drops the trailing one, so a.zip and b.eik log
                // as "a.zip,b.eik".
                StringBuilder filelist = new StringBuilder();
                foreach(string file in downloadedFiles)
                {
                    filelist.AppendFormat("{0},", file);
                }
                if (filelist.Length > 0)
                {
                    filelist.Remove(filelist.Length - 1, 1);
                }
                logger.Information("Downloaded files: {0}", filelist.ToString());
            }

            // Install the update
            int exitCode = InstallUpdate(downloadedFiles);

            // Respond with download result to UpdateManualUI
            RespondDownloadResult(cachedParam, exitCode);

            logger.Information("Executed: InstallUpdateCommand return with code {0}", exitCode);

            return exitCode;
        }

        private void OnDownloadStarted(object sender, EventArgs e)
        {
            logger.Trace("OnDownloadStarted");

            // Each event is forwarded as a ComponentResponse whose text names the event, stamped
            // with local time in the form yyyy-MM-ddTHH:mm:ss.
            ComponentResponse response = new ComponentResponse();
            response.ResponseText = "OnDownloadStarted";
            response.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

            SendPipeToAboutBox(response);
        }

        private void OnDownloadStopped(object sender, EventArgs e)
        {
            try
            {
                logger.Trace("OnDownloadStopped (Failed)");

                ComponentResponse response = new ComponentResponse();
                response.ResponseText = "OnDownloadStopped (Failed)";
                response.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

                SendPipeToAboutBox(response);
            }
            finally
            {
                // Set in finally so that a throwing log or pipe send still releases
                // DownloadUpdate's wait.
                downloadEvent.Set();
            }
        }

        private void OnDownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                logger.Trace("OnDownloadCompleted (Successfully)");

                ComponentResponse response = new ComponentResponse();
                response.ResponseText = "OnDownloadCompleted (Successfully)";
                response.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

                SendPipeToAboutBox(response);
            }
            finally
            {
                downloadEvent.Set();
            }
        }

        private void OnDownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            ComponentResponse response = new ComponentResponse();
            // The percentage follows a comma, e.g. "OnDownloadProgress,42".
            response.ResponseText = "OnDownloadProgress," + e.ProgressPercentage;
            response.ResponseTimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

            SendPipeToAboutBox(response);
        }
#endregion

        #region Private Methods
        /// <summary>
        /// Reads the component list, sets the proxy and queues one FileDownloadInfo per component
        /// into ToInstallFolder, then blocks until a completed or stopped event; the returned list
        /// is ordered by SortDownloadedFiles. A missing file or unreadable JSON throws out to
        /// Execute.
        /// </summary>
        private List<string> DownloadUpdate()
        {
            // Prepare to get the list of components to download
            string fileName = Path.Combine(eikonDM.SetupCacheFolder, "UpdatesList.json");

            byte[] data;

            data = File.ReadAllBytes(fileName);

            logger.Trace("Read download from: {0}", fileName);

            // Read componenets to be installed
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(InstallUpdateParameter));
            MemoryStream stream = new MemoryStream(data);

            cachedParam = serializer.ReadObject(stream) as InstallUpdateParameter;
            stream.Close();

            // Read the server info
            string proxyServer = cachedParam.ProxyServer;
            string proxyUser = cachedParam.ProxyUsername;
            string proxyPassword = cachedParam.ProxyPassword;

            // Proxy values go by reference so TryToUseEikonCredentials can change them before
            // SetProxy.
            eikonDM.TryToUseEikonCredentials(ref proxyServer, ref proxyUser, ref proxyPassword);

            downloadMgr.SetProxy(proxyServer, proxyUser, proxyPassword);

            foreach (PackageInfoForGetNewAddons component in cachedParam.Component)
            {
                DownloadManager.FileDownloadInfo fileInfo = new DownloadManager.FileDownloadInfo();

                fileInfo.FileName = component.FileName;
                fileInfo.Url = component.Url;
                fileInfo.PathToSave = eikonDM.ToInstallFolder;
                fileInfo.Checksum = component.Checksum;
                downloadMgr.Add(fileInfo);
            }

            // Reset before Start drops any signal left from an earlier run, so WaitOne waits for
            // this run's completed or stopped event.
            downloadEvent.Reset();
            downloadMgr.Start();
            downloadEvent.WaitOne();


            // Files are fetched after either event; InstallUpdate later skips any path that no
            // longer exists.
            List<string> files = downloadMgr.GetDownloadedFiles();
            List<string> sortedList = fileUtilities.SortDownloadedFiles(files);
            return sortedList;
        }

        /// <summary>
        /// Builds the workflow from files that still exist and starts a separate install; the
        /// parent folder of the first existing file hosts DirectWorkflow.xml and is passed as
        /// _webStartPath.
        /// </summary>
        private int InstallUpdate(List<string> sortedFileList)
        {
            StringBuilder sbRun = new StringBuilder();
            StringBuilder sbDelete = new StringBuilder();

            string folderLocation = string.Empty;
            bool bFileExists = false;

            foreach (string file in sortedFileList)
            {
                // [SL-41576]
                // Some downloaded file may be deleted (mostly zip), 
                // we need to check file existance before insert it into DirectWorkflow.xml
                // to prevent crash with file not found exception.
                if (fileUtilities.FileExists(file))
                {
                    bFileExists = true;

                    if (string.IsNullOrWhiteSpace(folderLocation))
                    {
                        folderLocation = fileUtilities.GetParentFolder(file);
                    }

                    sbRun.AppendFormat("<run filename=\"{0}\"/>", file);
                    sbDelete.AppendFormat("<delete filename=\"{0}\"/>", file);
                }
            }

            // If none of the files exist, nothing is written and Error is returned.
            if (bFileExists == false)
            {
                return ErrorCode.Error;
            }

            // Compose XML string to install components
            string directWorkflowFilepath = fileUtilities.Combine(folderLocation, "DirectWorkflow.xml");
            // For one file C:\dl\a.eik this gives <?xml version="1.0"?><install><run
            // filename="C:\dl\a.eik"/><delete filename="C:\dl\a.eik"/><delete
            // filename="C:\dl\DirectWorkflow.xml"/></install>: all runs precede all deletes, and
            // the workflow file deletes itself last.
            string installUpdateCommand = string.Format("<?xml version=\"1.0\"?><install>{0}{1}<delete filename=\"{2}\"/></install>", sbRun.ToString(), sbDelete.ToString(), directWorkflowFilepath);
            
            if (fileUtilities.WriteFile(directWorkflowFilepath, installUpdateCommand) == true)
            {
                // Start EikonStartupChecker.exe(/perUser or /perMachine) /performUpdate
                // This will install the component in folder, which will install all downloaded components
                try
                {
                    // The entry assembly's own path, so the install runs in a new instance of the
                    // same executable.
                    string eikonStartupChecker = Assembly.GetEntryAssembly().Location;

                    // The child gets folderLocation as _webStartPath and this command's pipe name
                    // as _pipename.
                    string argument = string.Format("_silentMode=1 _logLevel=5 _execute=INSTALL _forceInstall=1 _webStartPath=\"{0}\" _pipename={1}",
                        folderLocation, PipeName);

                    int exitCode = ErrorCode.NoError;
                    // Per-user: the child is started hidden and not waited on, so exitCode stays
                    // NoError whatever the child does.
                    if (eikonDM.PerUser == true)
                    {
                        logger.Information("InstallUpdate: PerUser with argument {0}", argument);

                        // Install in perUser mode
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = eikonStartupChecker,
                            Arguments = argument,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            RedirectStandardError = true,
                            RedirectStandardOutput = true,
                            CreateNoWindow = true,
                            UseShellExecute = false
                        };

                        Process.Start(startInfo);
                    }
                    else
                    {
                        // Install in perMachine mode
                        string message = "<StartProcess>";
                        message = message + "<Path>" + eikonStartupChecker + "</Path>";
                        message = message + "<Argument>" + argument + "</Argument>";
                        message = message + "</StartProcess>";
                        logger.Information("InstallUpdate: PerMachine with message {0}", message);

                        // Send instruction to EikonUpdateService
                        exitCode = Update.UpdateService.Instance.ExecuteMessage(message);

                        Update.UpdateService.Instance.StopService();       // Let EikonUpdateService quit so the new EikonUpdateService can be loaded.
                    }

                    // Return any error code.
                    return exitCode;
                }
                catch (Exception)
                {
                    // Any exception while starting the child or messaging the service becomes
                    // Error.
                    return ErrorCode.Error;
                }
            }

            return ErrorCode.Error;
        }

        private void RespondDownloadResult(InstallUpdateParameter param, int errorCode)
        {
            // Marks every cached component installed when errorCode is NoError and failed
            // otherwise.
            ComponentResponse response = new ComponentResponse();
            response.Addons = new List<PackageInfoForGetNewAddonsWithResult>();
            response.IsRefresh = false;

            if (errorCode != ErrorCode.NoError)
            {
                // ResponseText is set only for failures.
                response.ResponseText = string.Format("OnDownloadStopped (Failed)");
            }

            if (param != null)
            {
                foreach (PackageInfoForGetNewAddonsWithResult format in param.Component)
                {
                    format.IsInstalled = (errorCode == ErrorCode.NoError);
                    format.IsFailed = (!format.IsInstalled);

                    response.Addons.Add(format);
                }
            }

            // will communicate with UpdateManualUI if
            // error is ErrorCode.FailedToStartUpdateService
            // to stop 
            if (errorCode == ErrorCode.FailedToStartUpdateService || errorCode == ErrorCode.DeploymentIsRunning)
            {
                SendPipeToAboutBox(response);
            }
        }

        private void SendPipeToAboutBox(ComponentResponse response)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractJsonSerializer componentSerializer = new DataContractJsonSerializer(typeof(ComponentResponse));
                componentSerializer.WriteObject(stream, response);
                string jsonString = Encoding.UTF8.GetString(stream.ToArray());
                string jsonResponse = "";
                // The NUL terminator is added once and not doubled if the JSON already ends with
                // one.
                if (jsonString.EndsWith("\0") == false)
                    jsonString += "\0";

                // Sent to \\.\pipe\<PipeName>; the reply is discarded.
                Communication.Pipe.SendData(string.Format("\\\\.\\pipe\\{0}", PipeName), jsonString, ref jsonResponse);
            }
        }
        #endregion
    }
}
