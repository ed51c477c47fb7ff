/*
 * Downloads and installs a Japanese or Chinese language pack through the UI path. Execute guards
 * with a machine-wide named mutex, checks admin rights for per-machine installs, maps _updateTitle
 * to a pack id, decodes registration JSON from _registerInformation, and starts a worker thread
 * that drives the EikonUpdater DownloadManager. The calling thread blocks on an AutoResetEvent
 * that the completed or stopped handlers, or a failed start, signal; isDownloadSuccess, written by
 * the completed handler, decides whether the downloaded .eik files are wrapped in a temporary
 * install-workflow XML and run through InstallWorkflow. Outcomes go to the UI through
 * FinishExecution and are returned as an ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.Serialization.Json;

using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Installation;
using QUADARIO.EikonUpdater;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Install ja-JP, zh-CN release e.g localization add on command
    /// Usage:_execute=INSTALL_LOCALIZATION_ADDON _logLevel=5 _webstartpath="*Language Pack*[ja-JP]*" or _webstartpath="*Language Pack*[ja]*"
    /// </summary>
    public class InstallLocalizationAddonCommand : ICommand 
    {
        /// <summary>
        /// Created once per command instance; its events are subscribed inside the worker thread on
        /// each download run.
        /// </summary>
        EikonUpdater.DownloadManager dlManager = new  EikonUpdater.DownloadManager( new Configuration.UpdaterLogger());
        /// <summary>
        /// Starts unsignaled; Execute resets it before starting the worker and blocks on it until
        /// Dm_DownloadCompleted, Dm_DownloadStopped or a false return from DownLoadAddon sets it.
        /// </summary>
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Holds the result Execute returns; set by the title check and each later step, with the
        /// install result overwriting the XML-writing result.
        /// </summary>
        private int currentError = ErrorCode.NoError;
        private bool initialized = false;

        // Specific to this command.
        private IEikonDM theEikonDM;
        /// <summary>
        /// These four services are copied from the IEikonDM by Initialize.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Last progress text, kept so Dm_DownloadStopped can log how far the download had got.
        /// </summary>
        private string progressPercent;
        /// <summary>
        /// Written only by Dm_DownloadCompleted and read by Execute after the wait returns; it
        /// stays false when the download stops or never starts.
        /// </summary>
        private bool isDownloadSuccess = false;
        private IFileUtilities fileUtilities;
        private ISystemUtilities systemUtilities;
        private IXmlUtilities xmlUtilities;

        /// <summary>
        /// Step counters passed to the UI; with two steps, downloading is step 1 of 2 and
        /// installing is step 2 of 2.
        /// </summary>
        private int totalSteps;
        private int currentStep;

        /// <summary>
        /// Stored by Execute so the download event handlers, which run outside Execute, can update
        /// progress.
        /// </summary>
        private UI.IUIObject theUIObject;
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
            return string.Empty;
        }

        /// <summary>
        /// Get the total Steps for progressbar.
        /// </summary>
        /// <returns></returns>
        public int GetTotalSteps()
        {
            // Fixed at two, matching the two currentStep increments in Execute.
            int totalSteps = 0;

            // Add 1 step for Downloading.
            totalSteps++;

            // Add 1 step for Installing.
            totalSteps++;
           
            return totalSteps;
        }

        /// <summary>
        /// The console path does nothing and reports success; the work happens only in Execute.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            return ErrorCode.NoError;
        }

        /// <summary>
        /// Execute calls this only when no earlier call has set initialized.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            this.theEikonDM = theEikonDM;
            this.logger = theEikonDM.logger;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.systemUtilities = theEikonDM.systemUtilities;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            initialized = true;
        }

        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            using (Log.BlocLog bloc = new Log.BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Both arguments are required; a null returns Error before anything is shown on
                // the UI.
                if ((theEikonDM == null) || theUIObject == null)
                {
                    return ErrorCode.Error;
                }
                this.theUIObject = theUIObject;
                // The flag on the shared IEikonDM is set before any check, so it is set even when
                // a later check fails.
                theEikonDM.isCmdInstallLocalizationAddOn = true;
                if (initialized == false)
                {
                    Initialize(theEikonDM);
                }

                bool createdNew;
                // http://msdn.microsoft.com/en-us/library/system.threading.mutex.aspx
                string mutexName = @"Global\" + theEikonDM.InstallID;
                // Granting full control to the World SID lets processes under any account open the
                // mutex.
                MutexAccessRule allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);

                MutexSecurity mSec = new MutexSecurity();
                mSec.AddAccessRule(allowEveryoneRule);

                // If this not the first instance of installer, installer will shows install is running.
                using (Mutex mutex = new Mutex(true, mutexName, out createdNew, mSec))
                {
                    // createdNew is false when the name already exists; the command then reports
                    // DeploymentIsRunning with zero steps.
                    if (!createdNew)
                    {
                        theEikonDM.logger.Information(theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG"));
                        theUIObject.FinishExecution(0, 0, ErrorCode.DeploymentIsRunning);
                        return ErrorCode.DeploymentIsRunning;
                    }
                    else
                    {
                        // Per-machine installs need administrator rights; per-user installs skip
                        // this check.
                        if (theEikonDM.PerMachine)
                        {
                            if (QUADARIO.EikonDM.Utilities.SystemUtilities.IsAdmin() == false)
                            {
                                theUIObject.FinishExecution(0, 0, ErrorCode.NotEnoughPrivillages);
                                return ErrorCode.NotEnoughPrivillages;
                            }
                        }


                        string lpStringID = "";
                        // _updateTitle "*Language Pack*[ja-JP]*" gives LPja-JP; "*Language
                        // Pack*[ja]*" contains neither tag, so currentError becomes Error and
                        // nothing is downloaded. A blank _updateTitle sets no error and leaves the
                        // id empty.
                        string updateTitle = theEikonDM.parameters.GetValue("_updateTitle");
                        if (!string.IsNullOrWhiteSpace(updateTitle))
                        {

                            // ja-JP is tested first, so a title containing both tags maps to
                            // LPja-JP.
                            if (updateTitle.Contains("ja-JP"))
                            {
                                lpStringID = "LPja-JP";
                            }
                            else if (updateTitle.Contains("zh-CN"))
                            {
                                lpStringID = "LPzh-CN";
                            }
                            else
                            {
                                lpStringID = "";
                                currentError = ErrorCode.Error;
                            }
                        }

                        if (currentError == ErrorCode.NoError)
                        {
                            // Start Processing.
                            totalSteps = this.GetTotalSteps();
                            // Counters restart on each run so the UI shows step 1 of 2 while
                            // downloading.
                            currentStep = 0;
                           
                            // Download
                            {

                                currentStep++;
                                theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("DownloadingStep_MSG"));
                                theUIObject.SetProgressText(theEikonDM.GetMessage("DownloadingProgress_MSG"), true);


                                logger.Trace("LPStringID={0}", lpStringID);
                                logger.Trace("downloadPath={0}", theEikonDM.ToInstallFolder);



                                // Read eikon information.
                                string eikonString = theEikonDM.parameters.GetValue("_registerInformation");
                                // Surrounding double quotes are stripped before the blank check,
                                // so a value made only of quotes counts as blank.
                                eikonString = eikonString.Trim('"');
                                if (!string.IsNullOrWhiteSpace(eikonString))
                                {
                                    try
                                    {
                                        UpdatePipeMessageObject registerInfoObject = new UpdatePipeMessageObject();
                                        // Prepare to registration

                                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(UpdatePipeMessageObject));
                                        // The JSON text becomes UTF-16 bytes, an encoding
                                        // DataContractJsonSerializer detects and reads.
                                        MemoryStream stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(eikonString));

                                        registerInfoObject = (UpdatePipeMessageObject)serializer.ReadObject(stream);
                                        stream.Close();

                                        // Cookie name, cookie value and update server URL from the
                                        // registration message are handed to DownLoadAddon as the
                                        // EikonInfo.
                                        EikonUpdater.DownloadManager.EikonInfo ei = new EikonUpdater.DownloadManager.EikonInfo
                                        {
                                            CookieName = registerInfoObject.message.parameter.cookiename,
                                            CookieValue = registerInfoObject.message.parameter.cookievalue,
                                            UpdateServerURL = registerInfoObject.message.parameter.updaterserverurl
                                        };

                                        string server = registerInfoObject.message.parameter.proxyserver;
                                        string username = registerInfoObject.message.parameter.proxyusername;
                                        string password = registerInfoObject.message.parameter.proxypassword;
                                        // Proxy values are passed by reference so this call can
                                        // change them before they reach SetProxy.
                                        theEikonDM.TryToUseEikonCredentials(ref server, ref username, ref password);

                                        // The download runs on its own thread while this thread
                                        // waits; handlers are attached on every run, inside the
                                        // thread, before DownLoadAddon is called.
                                        Thread trd = new Thread(new ThreadStart(() =>
                                            {
                                                // Register Events and configure proxy
                                                dlManager.DownloadStarted += Dm_DownloadStarted;
                                                dlManager.DownloadCompleted += Dm_DownloadCompleted;
                                                dlManager.DownloadStopped += Dm_DownloadStopped;
                                                dlManager.DownloadProgress += Dm_DownloadProgress;
                                                dlManager.SilentMode = theEikonDM.IsSilentMode();
                                                dlManager.SetProxy(server, username, password);

                                                // On a false return the thread sets the event itself
                                                // so Execute stops waiting; isDownloadSuccess stays
                                                // false, so the failure branch runs.
                                                if (dlManager.DownLoadAddon(ei, lpStringID, theEikonDM.ToInstallFolder) == false)
                                                {
                                                    autoEvent.Set();
                                                }
                                            }));

                                        // Reset clears any signal left from an earlier run before
                                        // the worker starts, and WaitOne blocks until one of the
                                        // three signalers fires; the progress level is raised only
                                        // for the span of the download.
                                        autoEvent.Reset();
                                        theUIObject.IncreaseProgressLevel();
                                        trd.Start();
                                        autoEvent.WaitOne();
                                        theUIObject.DecreaseProgressLevel();


                                        Logger.Instance.Trace("isDownloadSuccess={0}", isDownloadSuccess.ToString());
                                        if (this.isDownloadSuccess == true)
                                        {
                                            currentStep++;
                                            theUIObject.StartProcessing(currentStep, totalSteps, theEikonDM.GetMessage("InstallingProgress_MSG"));
                                            theUIObject.SetProgressText(theEikonDM.GetMessage("InstallingProgress_MSG"), true);

                                            // Search for *.eik
                                            string[] resultList = fileUtilities.SearchFileByPattern(theEikonDM.ToInstallFolder, "*.eik", true);

                                            List<string> eikFileList = new List<string>(resultList);

                                            if (eikFileList.Count >= 1)
                                            {
                                                // Create XML for Install Workflow File.
                                                string directWorkflowFile = fileUtilities.Combine(theEikonDM.TempPath, lpStringID + ".xml");
                                                logger.Trace("directWorkflowFile={0}", directWorkflowFile);
                                                string xmlString = "<install>";
                                                // Each file becomes one run element; two files give
                                                // <install><run filename="C:\dl\a.eik"  /><run
                                                // filename="C:\dl\b.eik"  /></install>.
                                                for (int j = 0; j < eikFileList.Count; j++)
                                                {
                                                    logger.Trace("resultList[{0}]={1}", j, eikFileList[j]);

                                                    xmlString = xmlString + "<run filename=\"" + eikFileList[j] + "\" "; // Full Path in local and can be relative path as well.
                                                    xmlString = xmlString + " />";
                                                }

                                                xmlString += "</install>";

                                                logger.Trace("xmlString={0}", xmlString);

                                                // This result is overwritten by Install's result, so
                                                // only the install outcome reaches the caller.
                                                currentError = xmlUtilities.WriteXmlStringToFile(xmlString, directWorkflowFile, true);
                                                // Install Downloaded files.
                                                InstallWorkflow theInstallWorkflow = new InstallWorkflow(theEikonDM, theUIObject, directWorkflowFile, false, "");
                                                theUIObject.IncreaseProgressLevel();

                                                currentError = theInstallWorkflow.Install();
                                                // Remove directWorkflow file
                                                fileUtilities.RemoveFile(directWorkflowFile);
                                                // Remove download folder.
                                                fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);

                                                theUIObject.FinishExecution(currentStep, totalSteps, currentError);

                                            }
                                            else
                                            {
                                                // Download succeeded but produced no .eik file:
                                                // reported as a generic Error, and the downloaded
                                                // folder is still removed.
                                                currentError = ErrorCode.Error;
                                                logger.Error("No *.eik file found in {0}.", theEikonDM.ToInstallFolder);
                                                // Remove download folder.
                                                fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);
                                                theUIObject.FinishExecution(currentStep, totalSteps, currentError);
                                            }
                                        }
                                        else
                                        {
                                            // Remove download folder.
                                            currentError = ErrorCode.DownloadFailed;
                                            this.theUIObject.SetProgressText(QUADARIO.EikonDM.EikonDM.Instance.GetMessage1("Download_ERROR", ""), true);
                                            Logger.Instance.Error("isDownloadSuccess={0}. Download failed.", isDownloadSuccess.ToString());
                                            fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);
                                            theUIObject.FinishExecution(currentStep, totalSteps, currentError);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Any exception while decoding the JSON, downloading or
                                        // installing is reported as DownloadFailed; the download
                                        // folder is not removed on this path.
                                        currentError = ErrorCode.DownloadFailed;
                                        this.theUIObject.SetProgressText(QUADARIO.EikonDM.EikonDM.Instance.GetMessage1("Download_ERROR", ""), true);
                                        logger.Error("Failed to download localization package. Exception {0}", e.Message);
                                        theUIObject.FinishExecution(currentStep, totalSteps, currentError);
                                    }
                                }
                                else
                                {
                                    // An empty registration string means no download is attempted;
                                    // reported as DownloadFailed at step 1.
                                    currentError = ErrorCode.DownloadFailed;
                                    theEikonDM.logger.Error("Cannot get the log-in information.");
                                    theUIObject.FinishExecution(currentStep, totalSteps, currentError);
                                }
                            }
                        }
                        else
                        {
                            // Reached only when _updateTitle named neither pack.
                            theEikonDM.logger.Error("Cannot identify string id from parameter _updatetitle={0}", updateTitle);

                            theUIObject.FinishExecution(currentStep, totalSteps, currentError);
                        }
                        // The mutex stays held until this return leaves the using block.
                        return currentError;
                    }

                }
            }
        }


        /// <summary>
        /// Maps the manager's percentage onto the UI sub-step bar out of 100 and shows text such as
        /// "Download progress 42%".
        /// </summary>
        void Dm_DownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            theUIObject.SetProgressValueSubStep(e.ProgressPercentage, 100);

            progressPercent = "Download progress " + e.ProgressPercentage + "%";
            theUIObject.SetProgressText(progressPercent, false);
        }
        /// <summary>
        /// Logs the last progress text and releases Execute's wait; isDownloadSuccess is left as it
        /// was, so a stop counts as failure.
        /// </summary>
        void Dm_DownloadStopped(object sender, EventArgs e)
        {

            Logger.Instance.Trace(progressPercent);
            Logger.Instance.Trace("dm_DownloadStopped");
            autoEvent.Set();
        }
        void Dm_DownloadStarted(object sender, EventArgs e)
        {
            Logger.Instance.Trace("dm_DownloadStarted");
        }
        void Dm_DownloadCompleted(object sender, EventArgs e)
        {
            List<string> files = dlManager.GetDownloadedFiles();

            Logger.Instance.Trace("dm_DownloadCompleted");

            // The success flag is set before the event, so Execute reads true once WaitOne
            // returns.
            isDownloadSuccess = true;
            theUIObject.SetProgressText("Download completed", true);
            Logger.Instance.Trace("isDownloadSuccess={0}", isDownloadSuccess.ToString());
            autoEvent.Set();
        }
  
    }
}
