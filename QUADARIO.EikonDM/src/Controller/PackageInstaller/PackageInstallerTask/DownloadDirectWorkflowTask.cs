/*
 * Fetches a workflow file from an http or https address given as a parameter and records where it
 * was saved. Run returns 0 without doing anything when the parameter is blank or is not a web
 * address. Otherwise DownloadFromHttp queues one download into the install folder and attaches log
 * and progress handlers before starting it. On success it stores the local path and the URL type
 * on the shared IPackageInstallationInfo.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Download;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask {
    class DownloadDirectWorkflowTask : PackageInstallerTask {
        internal override int Run() {
            using var _ = new BlocLog("DownloadDirectWorkflowTask.Run");

            // If DirectWorkflow is not --download= format, return 0.
            string directWorkflow = InstallWorkflow.GetPathFromParameter();
            // A blank value means no download is asked for, so the task succeeds as a no-op and
            // the task sequence continues.
            if (string.IsNullOrWhiteSpace(directWorkflow))
                return 0;

            // If DirectWorkflow is not URL, return 0.
            bool urlFormat = UriHelper.IsPathHttpOrHttps(directWorkflow, out Uri directWorkflowUri);
            // Local file paths also return 0 here. Only http and https addresses lead to a
            // download, and the parsed Uri is reused below.
            if (!urlFormat)
                return 0;

            // Download from URL.
            return DownloadFromHttp(directWorkflowUri);
        }

        /// <summary>
        /// Returns 0 on success and throws DirectWorkflowNotFoundException otherwise, so a failed
        /// download never yields a non-zero code. It is virtual, so the download step can be
        /// replaced.
        /// </summary>
        protected virtual int DownloadFromHttp(Uri uri) {
            using var _ = new BlocLog("ValidateDirectWorkflowTask.DownloadFromHttp");

            var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

            var downloader = ObjectProvider.GetInstance<IDownloader>().Create();

            // The destination file name is derived from the absolute URI string and is also used
            // in the failure message.
            string fileName = ObjectProvider.GetInstance<IPath>().GetFileName(uri.AbsoluteUri);

            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
            // Opens a nested progress level so the percentage handler drives a sub-step. It is
            // closed again just before returning 0.
            uiObject.IncreaseProgressLevel();

            // Add to cleanup task
            ObjectProvider.GetInstance<ICleanupManager>().AddTask(packageInstallationInfo.Path.ToInstallFolder, false);

            // Exactly one entry is queued, into the install folder that was just handed to the
            // cleanup manager. The result check below depends on there being this single entry.
            downloader.Add(fileName, uri.AbsoluteUri, packageInstallationInfo.Path.ToInstallFolder);

            // Handlers are attached before Start so that the started event and early progress
            // events reach them.
            downloader.DownloadStarted += downloader_DownloadStarted;
            downloader.DownloadProgress += downloader_DownloadProgress;
            downloader.DownloadStopped += downloader_DownloadStopped;
            downloader.DownloadCompleted += downloader_DownloadCompleted;

            downloader.Start();

            var files = downloader.GetDownloadedFilesWithResult();
            // Success needs exactly one returned file whose Result is Completed. An empty list,
            // extra entries or a download in any other state all throw.
            if (files.Count != 1 || files[0].Result != DownloadState.Completed) {
                throw new DirectWorkflowNotFoundException(string.Format("Cannot get {0} from {1}", fileName, uri.AbsoluteUri)) { OpsConsoleStep = "EKNUPGPRST", OpsConsoleStatus = "Error (Invalid DirectWorkflow)" };
            }

            // The single entry's DestinationFile is the value stored as DownloadedPath below.
            string downloadFilePath = files.First().DestinationFile;

            // Set gotten DirectWorkflow.xml path
            packageInstallationInfo.DirectWorkflow.Type = DirectWorkflowPathType.URL;
            packageInstallationInfo.DirectWorkflow.DownloadedPath = downloadFilePath;

            uiObject.DecreaseProgressLevel();
            return 0;
        }

        private void downloader_DownloadCompleted(object sender, EventArgs e) {
            ObjectProvider.GetInstance<ILogger>().Trace("Download completed.");
        }

        private void downloader_DownloadStopped(object sender, EventArgs e) {
            ObjectProvider.GetInstance<ILogger>().Trace("Download stopped.");
        }

        private void downloader_DownloadProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
            // Maps the reported percentage onto a 0–100 sub-step scale. For example, 35 percent
            // gives SetProgressValueSubStep(35, 100), and the same number fills the formatted
            // progress text.
            uiObject.SetProgressValueSubStep(e.ProgressPercentage, 100);

            string downloadingMsg = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("DownloadingProgressPercent_MSG", e.ProgressPercentage);
            uiObject.SetProgressText(downloadingMsg, false);
        }

        /// <summary>
        /// Logs the start and shows a generic downloading text. The percentage text comes later
        /// from the progress handler.
        /// </summary>
        private void downloader_DownloadStarted(object sender, EventArgs e) {
            ObjectProvider.GetInstance<ILogger>().Trace("Download started.");

            IUIObject uiObject = ObjectProvider.GetInstance<IUIObject>();
            string downloadingMsg = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("DownloadingProgress_MSG");
            uiObject.SetProgressText(downloadingMsg, false);
        }
    }
}
