/*
 * Finds the DirectWorkflow.xml that drives the install and stores its location in the shared
 * installation info's DirectWorkflow.Path. Run calls GetPath, which tries sources in a fixed
 * order. First comes an _eikPath parameter, turned into a one-task workflow in TEMP. Next is a
 * path from InstallWorkflow.GetPathFromParameter: a local path is used as is, and for an HTTP path
 * the run-task files are downloaded and the XML is rewritten. Then comes a DirectWorkflow.xml
 * under _webStartPath, and last a web install that downloads packages and builds a new workflow.
 * Collaborators come from ObjectProvider, so state is shared through the IPackageInstallationInfo
 * and IParameters instances, and failures surface as exceptions that carry OpsConsoleStep,
 * OpsConsoleStatus and usually a CollectDataBlockedByState value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Download;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow
{
    /// <summary>
    /// Subclasses change single steps by overriding the virtual methods; the order in which GetPath
    /// tries the sources stays the same.
    /// </summary>
    internal class ManageDirectWorkflowTask : PackageInstallerTask
    {
        /// <summary>
        /// Returns EKN_Success whenever it returns at all; every failure inside GetPath reaches the
        /// caller as an exception rather than as a result code.
        /// </summary>
        internal override int Run()
        {
            using (var blocLog = new BlocLog("ManageDirectWorkflowTask.Run"))
            {
                IPackageInstallationInfo packageInstall = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                 IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
                 if (uiObject != null)
                 {
                     // Sends the START_RANDOM_IMAGE key with an empty value to the UI before any
                     // path resolution or download starts; this is skipped when no IUIObject is
                     // registered.
                     uiObject.SetData("START_RANDOM_IMAGE", string.Empty);
                 }
                 // Later tasks read the workflow location from this shared property, and the two
                 // log lines run only if GetPath did not throw.
                 packageInstall.DirectWorkflow.Path = GetPath();
                 ObjectProvider.GetInstance<ILogger>().Information("The DirectWorkflow.xml path is " + packageInstall.DirectWorkflow.Path);
                 ObjectProvider.GetInstance<ILogger>().Information("The ManageDirectWorkflow process has been completed.");

                 return (int)RESULTCODE.EKN_Success;
            }
        }

        /// <summary>
        /// InstallMethod is set to "Direct Install" first, and ManageWebInstall overwrites it with
        /// "Web Install" only when the last fallback is reached; the return value is always the
        /// path of an XML workflow file.
        /// </summary>
        protected virtual string GetPath()
        {
            IParameters parameters = ObjectProvider.GetInstance<IParameters>();
            IPackageInstallationInfo packageInstall = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            packageInstall.InstallMethod = "Direct Install";

            // A non-empty _eikPath takes priority over every other source, and none of the other
            // parameters are consulted in that case.
            string eikPath = parameters.GetValue("_eikPath");
            if (!string.IsNullOrEmpty(eikPath))
            {
                return ManageDoubleClickEik(eikPath);
            }

            // Get the DirectWorkflow.xml path from the parameters
            string msg = InstallWorkflow.GetPathFromParameter();

            // check the path is a http path
            Uri uri;
            // The HTTP test runs even when msg is empty, but its result is only used inside the
            // non-empty branch below.
            var isHttp = UriHelper.IsPathHttpOrHttps(msg, out uri);

            // the message is a path in the parameters, so return this path
            if (!string.IsNullOrEmpty(msg))
            {
                if (isHttp)
                {
                    // For an HTTP path, msg itself is not passed on: ManageHttpInstall works on
                    // DirectWorkflow.DownloadedPath, which the installation info already holds.
                    return ManageHttpInstall();
                }
                else
                {
                    return msg;
                }
            }
                
            // If _webStartPath parameter is specified, then get DirectWorkflow.xml from this location
            string webStartPath = parameters.GetValue("_webStartPath");
            // With no path from the parameters and no _webStartPath there is nothing left to try,
            // so the task stops here instead of falling back to a web install.
            if (string.IsNullOrEmpty(webStartPath))
            {
                throw new DirectWorkflowNotFoundException()
                {
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Invalid DirectWorkflow)"
                };
            }

            IPath path = ObjectProvider.GetInstance<IPath>();
            IFile file = ObjectProvider.GetInstance<IFile>();
            // For example, _webStartPath C:\share is checked for C:\share\DirectWorkflow.xml; if
            // that file is missing, the code downloads packages into ToInstallFolder rather than
            // failing.
            string directWorkflowPath = path.Combine(webStartPath, "DirectWorkflow.xml");
            if (!file.Exists(directWorkflowPath))
            {
                return ManageWebInstall();
            }
            return directWorkflowPath;
        }

        /// <summary>
        /// Returns the same DownloadedPath it was handed, after its HTTP run-task files have been
        /// fetched and the XML there has been rewritten to point at local copies.
        /// </summary>
        protected virtual string ManageHttpInstall()
        {
            using (new BlocLog("ManageDirectWorkflowTask.ManageHttpInstall"))
            {
                IPackageInstallationInfo packageInstall = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                string downloadedPath = packageInstall.DirectWorkflow.DownloadedPath;
                DownloadFilesInDirectWorkflow(downloadedPath);
                return downloadedPath;
            }
        }

        /// <summary>
        /// Loads the workflow, queues every RunTask whose Filename is an HTTP or HTTPS URI, and
        /// downloads them into ToInstallFolder. It then points those tasks at the downloaded files
        /// and saves the XML back to the same path. If nothing needs downloading, it returns early
        /// and leaves the file untouched.
        /// </summary>
        protected virtual void DownloadFilesInDirectWorkflow(string downloadedPath)
        {
            using (new BlocLog("ManageDirectWorkflowTask.DownloadFilesInDirectWorkflow"))
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                logger.Information("Start downloading files in {0}", downloadedPath);

                // Validate DirectWorkflow.xml from HTTP
                InstallWorkflow workflow = InstallWorkflow.Get(downloadedPath);
                // A null result means the XML at downloadedPath could not be loaded as a workflow,
                // so no tasks can be inspected.
                if (workflow == null)
                {
                    throw new DirectWorkflowInvalidException("Invalid DirectoWorkflow from HTTP location")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)",
                        CollectDataBlockedByState = UpgradeBlockedByState.DirectWorkflowIsMissing,
                    };
                }
                // Only RunTask entries reference files to fetch; other task types are left alone
                // and are never rewritten.
                var runTasks = workflow.Tasks.FindAll((item) => item is RunTask);
                if (runTasks.Count == 0)
                {
                    logger.Information("No file to be run in {0}", downloadedPath);
                    // No file to be run
                    return;
                }

                IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                IPath path = ObjectProvider.GetInstance<IPath>();
                var downloader = ObjectProvider.GetInstance<IDownloader>().Create();
                // The handlers are static and only log and update UI progress; download failures
                // are detected afterwards from the result list, not in these events.
                downloader.DownloadStarted += new EventHandler(OnDownloadStarted);
                downloader.DownloadProgress += new EventHandler<ProgressChangedEventArgs>(OnDownloadProgress);
                downloader.DownloadCompleted += new EventHandler(OnDownloadCompleted);
                downloader.DownloadStopped += new EventHandler(OnDownloadStopped);

                // Add the http files in DirectWorkflow.xml
                int httpFiles = 0;
                foreach (var item in runTasks)
                {
                    var runTask = item as RunTask;
                    if (runTask != null)
                    {
                        Uri uri;
                        var isHttp = UriHelper.IsPathHttpOrHttps(runTask.Filename, out uri);
                        if (isHttp)
                        {
                            // Each file is queued under the name that path.GetFileName returns for
                            // the absolute URI, with ToInstallFolder as its destination; entries
                            // that are not HTTP are kept as local paths and are not counted.
                            downloader.Add(path.GetFileName(uri.AbsoluteUri), uri.AbsoluteUri, packageInstallationInfo.Path.ToInstallFolder);
                            httpFiles++;
                        }
                    }
                }

                // Do not need to download anything, the packages for installation are already in local path
                if (httpFiles == 0)
                {
                    // No file to be downloaded
                    logger.Information("No file to be download in {0}", downloadedPath);
                    return;
                }

                // The results are read right after Start returns and are then used to decide
                // whether the installation can go on.
                downloader.Start();

                var downloadedList = downloader.GetDownloadedFilesWithResult();

                // If download failed, stop the installation
                var isFailedDownload = downloadedList.Any((item) => item.Result != DownloadState.Completed);
                // A single entry that did not end as Completed fails the whole installation; a
                // partial set of downloads is never used.
                if (isFailedDownload)
                {
                    throw new ManageDirectWorkflowExcecption(
                        (int)RESULTCODE.EKN_ERROR_DOWNLOAD,
                        ObjectProvider.GetInstance<IMessagesManager>().GetMessage("Download_ERROR"))
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToDownloadFromHttp,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Download Failed)"
                    };
                }

                // Replace files in DirectWorkflow.xml with real paths
                foreach (var item in runTasks)
                {
                    var runTask = item as RunTask;
                    if (runTask != null)
                    {
                        // Entries are matched by file name only: the downloaded FileName is
                        // compared with the file name part of the task's original Filename, and a
                        // task with no match keeps its Filename.
                        var downloaded = downloadedList.FirstOrDefault((item2) => item2.FileName == path.GetFileName(runTask.Filename));
                        if (downloaded != null)
                        {
                            runTask.Filename = downloaded.DestinationFile;
                        }
                    }
                }

                // Save downloadedPath\DirectWorkflow.xml
                workflow.Save(downloadedPath);
            }
        }
        
        /// <summary>
        /// The last fallback: it downloads the packages described by CreateDownloadInfo into
        /// ToInstallFolder and writes a new DirectWorkflow.xml there with one RunTask per
        /// downloaded file. It returns the path of that new file.
        /// </summary>
        protected virtual string ManageWebInstall()
        {
            using (new BlocLog("ManageDirectWorkflowTask.ManageWebInstall"))
            {
                IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
                IMessagesManager messageManager = ObjectProvider.GetInstance<IMessagesManager>();
                IPackageInstallationInfo packageInstall = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                EikonPath4X path = packageInstall.Path;
                uiObject.SetProgressText(messageManager.GetMessage("DownloadingProgress_MSG"), true);
                packageInstall.InstallMethod = "Web Install";

                // Download a latest version from DownloadManager web site.
                var downloadInfo = this.CreateDownloadInfo();

                var downloader = ObjectProvider.GetInstance<IDownloader>().Create();
                downloader.DownloadStarted += new EventHandler(OnDownloadStarted);
                downloader.DownloadProgress += new EventHandler<ProgressChangedEventArgs>(OnDownloadProgress);
                downloader.DownloadCompleted += new EventHandler(OnDownloadCompleted);
                downloader.DownloadStopped += new EventHandler(OnDownloadStopped);
                // When DownloadPackage reports failure, CheckDownloadedPackages throws if the core
                // package failed; otherwise it returns, and the installation goes on with whatever
                // was downloaded.
                if(!downloader.DownloadPackage(downloadInfo, false, path.ToInstallFolder))
                {
                    this.CheckDownloadedPackages(downloader);
                }

                // Get the downloaded package list
                List<string> downloadedList = downloader.GetDownloadedFiles(true);

                // if the downloadList is empty we should raise an exception
                this.ValidateDowloadedList(downloadedList);

                // Create DirectWorkflow.xml content with downloaded files
                IPath pathTool = ObjectProvider.GetInstance<IPath>();
                // The workflow is written into ToInstallFolder, the same folder the packages were
                // downloaded to.
                string directWorkflowPath = pathTool.Combine(path.ToInstallFolder, "DirectWorkflow.xml");
                InstallWorkflow directWorkflow = InstallWorkflow.Create();
                directWorkflow.InstallMethod = packageInstall.InstallMethod;

                // Adds one RunTask per downloaded file, in list order; for example, two downloaded
                // files give a workflow with two run tasks.
                foreach (string downloadedFile in downloadedList)
                {
                    directWorkflow.Tasks.Add(new RunTask()
                    {
                        Filename = downloadedFile
                    });
                }

                // The serializer reports a failed save by returning false, so the result has to be
                // checked here rather than caught.
                var isSaveDirectWorkFlow = ObjectProvider.GetInstance<IXmlSerializer>().Save(directWorkflowPath, directWorkflow);
                if (!isSaveDirectWorkFlow)
                {
                    throw new ManageDirectWorkflowExcecption(-330, "Failed to create DirectWorkflow.xml for web installation.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToCreateDirectWorkflowXml,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)"
                    };
                }

                // return new DirectWorkflow.xml path
                return directWorkflowPath;
            }
        }

        /// <summary>
        /// Check if the downloaded files are completed.
        /// </summary>
        /// <param name="downloader">
        /// The downloader.
        /// </param>
        private void CheckDownloadedPackages(IDownloader downloader)
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            // The exception is built up front so that a failed core package and any error while
            // inspecting the results both throw this same instance.
            var ex = new ManageDirectWorkflowExcecption(
                    (int)RESULTCODE.EKN_ERROR_DOWNLOAD,
                     ObjectProvider.GetInstance<IMessagesManager>().GetMessage("Download_ERROR"))
            {
                CollectDataBlockedByState = UpgradeBlockedByState.DownloadFailed,
                OpsConsoleStep = "EKNUPGPRST",
                OpsConsoleStatus = "Error (Download Failed)"
            };

            try
            {
                var downloadedList = downloader.GetDownloadedFilesWithResult();
                // PackageType is compared case-insensitively through ToLower. SingleOrDefault
                // throws when two entries are marked core, and that error lands in the catch below
                // and becomes the download exception.
                var coreInfo = downloadedList.SingleOrDefault(x => x.PackageType.ToLower() == "core");
                if (coreInfo != null && coreInfo.Result != DownloadState.Completed)
                {
                    logger.Trace("This update requires downloading core package.");
                    logger.Trace("Failed to download core package.");
                    logger.Trace("Core file name = {0}.", coreInfo.FileName);

                    // This throw is caught by the catch below, which logs its message and then
                    // throws the same exception again.
                    throw ex;
                }

                // Reaching this point means the core package is absent from the list or completed,
                // so the method returns normally and the caller continues with the add-ons that
                // did download.
                logger.Trace("This update does not require downloading core package.");
                logger.Trace("Some add-ons cannot download.");
            }
            catch (Exception exception)
            {
                logger.Trace("Exception in dm_DownloadStopped:" + exception.Message);
                throw ex;
            }
        }

        /// <summary>
        /// An empty list means nothing was downloaded, and the web install cannot build a workflow,
        /// so it stops with the download error; ManageDirectWorkflowUpgrade4XTask overrides this to
        /// only log.
        /// </summary>
        internal virtual void ValidateDowloadedList(List<string> downloadList)
        {
            using (new BlocLog("ManageDirectWorkflowTask.ValidateDowloadedList"))
            {
                if (downloadList.Count == 0)
                {
                    ManageDirectWorkflowExcecption exception = new ManageDirectWorkflowExcecption((int)RESULTCODE.EKN_ERROR_DOWNLOAD, ObjectProvider.GetInstance<IMessagesManager>().GetMessage("Download_ERROR")) 
                    { 
                         OpsConsoleStep = "EKNUPGPRST",
                         OpsConsoleStatus = "Error (Download Failed)", 
                         CollectDataBlockedByState = UpgradeBlockedByState.DownloadFailed 
                    };
                    throw exception;
                }
            }
        }

        public static void OnDownloadStarted(object sender, EventArgs e)
        {
            ObjectProvider.GetInstance<ILogger>().Trace("Download started.");
        }

        public static void OnDownloadStopped(object sender, EventArgs e)
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            logger.Trace("Download stopped."); 
        }

        public static void OnDownloadCompleted(object sender, EventArgs e)
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            logger.Trace("Download completed."); 
            // Besides logging, completion replaces the progress text with the Download_COMPLETED
            // message.
            ObjectProvider.GetInstance<IUIObject>().SetProgressText(ObjectProvider.GetInstance<IMessagesManager>().GetMessage("Download_COMPLETED"), true);
        }

        public static void OnDownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
            // The progress percentage is passed as a sub-step out of 100; for example, 40 percent
            // gives SetProgressValueSubStep(40, 100).
            uiObject.SetProgressValueSubStep(e.ProgressPercentage, 100);
            string msg = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("DownloadingProgressPercent_MSG", e.ProgressPercentage);
            uiObject.SetProgressText(msg, false);
        }

        /// <summary>
        /// Builds the download request from the _product, _excelTarget, _platformConfig and _region
        /// parameters. The bitness suffix of _product is replaced by one taken from _excelTarget
        /// or, if that parameter is empty, from GetOfficeBit.
        /// </summary>
        protected virtual IDownloadInfo CreateDownloadInfo()
        {
            using (new BlocLog("ManageDirectWorkflowTask.CreateDownloadInfo"))
            {
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                IPackageInstallationInfo packageInstall = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IMessagesManager messageManager = ObjectProvider.GetInstance<IMessagesManager>();

                EikonPath4X path = packageInstall.Path;
                string downloadPath = path.ToInstallFolder;

                logger.Trace("downloadPath={0}", downloadPath);

                // get the product for downloading package XML.
                string product = parameters.GetValue("_product").ToUpper().Trim();
                logger.Trace("_product={0}", product);
                // An empty or whitespace-only _product stops the install with a parameter error,
                // because the package list cannot be chosen without it.
                if (product.Length <= 0)
                {
                    logger.Warning("_product parameter is not specified. Available values: EIKON32, EIKON64, EEWM32, EEWM64");

                    ManageDirectWorkflowExcecption exception = new ManageDirectWorkflowExcecption(
                        (int)RESULTCODE.EKN_ERROR_PARAMETER,
                        messageManager.GetMessage("PARAMETER_ERROR_MSG", ""));
                    exception.OpsConsoleStep = "EKNUPGPRST";
                    exception.OpsConsoleStatus = "Error (Others)";
                    exception.CollectDataBlockedByState = UpgradeBlockedByState.FailedToCreateDirectWorkflowXml;
                    throw exception;
                }

                // Any 32 or 64 suffix is stripped and re-added below. For example, _product=p32
                // with _excelTarget=x64 becomes P and then P64.
                if (product.EndsWith("32") || product.EndsWith("64"))
                {
                    product = product.Substring(0, product.Length - 2);
                }

                // the product should be EIKON or EEWM.
                string exceltarget = parameters.GetValue("_excelTarget").ToLower().Trim();

                // if exceltarget parameter is not set, choose the correct setting according to the Office bit
                if (string.IsNullOrWhiteSpace(exceltarget))
                {
                    // With no _excelTarget, the suffix is whatever GetOfficeBit(false) returns,
                    // appended unchanged.
                    product += ObjectProvider.GetInstance<ISystemTool>().GetOfficeBit(false);
                    logger.Trace("product (AutoSelectPackage)={0}", product);
                }
                else
                {
                    logger.Trace("parameter _excelTarget={0}", exceltarget);
                    switch (exceltarget)
                    {
                        case "x86":
                            product += "32";
                            break;

                        case "x64":
                            product += "64";
                            break;

                        // After lowercasing and trimming, any value other than x86 or x64 falls
                        // back to 32 here without an error; ManageExcelTargetForFreshInstallTask
                        // is where such values are rejected.
                        default:
                            product += "32";
                            break;
                    }
                    logger.Trace("product (specify excelTarget)={0}", product);
                }

                // _platformConfig and _region are uppercased but not trimmed or validated before
                // being sent.
                string platformConfig = parameters.GetValue("_platformConfig").ToUpper();
                logger.Trace("platformConfig={0}", platformConfig);

                // Region
                string region = parameters.GetValue("_region").ToUpper();
                logger.Trace("_region={0}", region);

                // The version field is always sent empty.
                var message = new DownloadInfo()
                {
                    FlexeraEikonVersion = string.Empty,
                    Platform = platformConfig,
                    Product = product,
                    Region = region,
                };

                return message;
            }
        }

        /// <summary>
        /// Wraps a single file in a workflow. For example, eikPath C:\d\setup.eik gives
        /// %TEMP%\setup.eik.xml with one RunTask for C:\d\setup.eik. Any existing file at that path
        /// is deleted first so that only the new workflow is read.
        /// </summary>
        protected virtual string ManageDoubleClickEik(string eikPath)
        {
            using (new BlocLog("ManageDirectWorkflowTask.ManageDoubleClickEik"))
            {
                IPath path = ObjectProvider.GetInstance<IPath>();
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                IFile file = ObjectProvider.GetInstance<IFile>();

                string filename = path.GetFileName(eikPath);
                string directWorkflowPath = path.Combine(parameters.ExpandValue("%TEMP%"),
                                                filename + ".xml");
                if (file.Exists(directWorkflowPath))
                {
                    file.Delete(directWorkflowPath);
                }

                InstallWorkflow workflow = InstallWorkflow.Create();
                workflow.Tasks.Add(new RunTask() { Filename = eikPath });
                workflow.Save(directWorkflowPath);
                return directWorkflowPath;
            }
        }
    }
}
