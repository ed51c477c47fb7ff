/*
 * Wraps a DownloadManager and turns its asynchronous downloads into blocking calls: each operation
 * resets one AutoResetEvent, starts the manager and waits until a completed or stopped
 * notification sets the event again. Manager events are forwarded to this class's own events
 * before the wait is released. Proxy settings are pushed into the shared manager before downloads,
 * and results are read back from it afterwards, optionally reduced by
 * DownloadHelper.SortDownloadedFiles. It also offers simple HEAD checks and string downloads over
 * HTTP.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using AdminPortal.ModelsClient;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonUpdater;
using QUADARIO.EikonUpdater.Interface;
using EikonInfo = QUADARIO.EikonUpdater.DownloadManager.EikonInfo;
using FileDownloadInfo = QUADARIO.EikonUpdater.DownloadManager.FileDownloadInfo;

namespace QUADARIO.EikonDM.Tools.Download
{
    class Downloader : IDownloader
    {
        #region Fields

        /// <summary>
        /// Shared by every blocking call; set by the completed and stopped handlers and by a failed
        /// add-on download, so only one operation should wait on it at a time.
        /// </summary>
        private readonly AutoResetEvent _downloadEvent;
        private readonly DownloadManager _downloadManager;
        private readonly IPath _path;

        public event EventHandler DownloadStarted;
        public event EventHandler DownloadCompleted;
        public event EventHandler DownloadStopped;
        public event EventHandler<ProgressChangedEventArgs> DownloadProgress;

        #endregion

        #region Controller

        public Downloader()
        {
            _path = ObjectProvider.GetInstance<IPath>();
            _downloadManager = new DownloadManager(new UpdaterLogger());
            _downloadManager.DownloadStarted += OnDownloadStarted;
            _downloadManager.DownloadProgress += OnDownloadProgress;
            _downloadManager.DownloadCompleted += OnDownloadCompleted;
            _downloadManager.DownloadStopped += OnDownloadStopped;
            _downloadEvent = new AutoResetEvent(false);
        }

        public void SetProxy(string server, string username, string password)
        {
            _downloadManager.SetProxy(server, username, password);
        }

        #endregion

        #region IDownloader members

        public IDownloadInfo CreateDownloadInfo()
        {
            return new DownloadInfo();
        }

        public bool SilentMode { get; set; }

        /// <summary>
        /// Returns an empty list when the current product is not a Product4X or no parameter is
        /// given; otherwise every component is queued into the "ToInstall" folder under the Eikon
        /// data root and the call blocks until the manager finishes.
        /// </summary>
        public List<string> GetDownloadedFiles(InstallUpdateParameter parameter, bool sortTheList)
        {
            var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (currentProduct == null || parameter == null)
            {
                return new List<string>();
            }

            // The credentials object may adjust the proxy values before they reach the manager.
            var credentials = new ProxyCredentials(parameter.ProxyServer, parameter.ProxyUsername,
                                                                    parameter.ProxyPassword, "");
            credentials.TryToUseEikonCredentials();
            _downloadManager.SetProxy(credentials.Server, credentials.Username, credentials.Password);

            foreach (var addon in parameter.Component)
            {
                var request = new FileDownloadInfo
                {
                    FileName = addon.FileName,
                    Url = addon.Url,
                    PathToSave = _path.Combine(currentProduct.ProductInfo.Paths.EikonDataRootFolder, "ToInstall"),
                    Checksum = addon.Checksum
                };
                _downloadManager.Add(request);
            }

            // Reset before Start so a signal left from an earlier operation cannot end this wait
            // at once.
            _downloadEvent.Reset();
            _downloadManager.Start();
            _downloadEvent.WaitOne();

            var result = _downloadManager.GetDownloadedFiles();
            return sortTheList ? DownloadHelper.SortDownloadedFiles(result) : result;
        }

        public List<string> GetAddon(string registerInformation, string stringID, string targetFolder,
                                        bool isSilentMode, bool sortTheList)
        {

            // The add-on request arrives as serialized text; proxy, cookie and update server
            // values all come from its message parameter.
            var messageObject = UpdatePipeMessageObject.LoadFromString(registerInformation);
            var updatePipeMessageParameter = messageObject.message.parameter;

            var proxyCredentials = new ProxyCredentials(updatePipeMessageParameter.proxyserver,
                updatePipeMessageParameter.proxyusername,
                updatePipeMessageParameter.proxypassword, "");

            proxyCredentials.TryToUseEikonCredentials();

            var eikonInfo = new EikonInfo
            {
                CookieName = updatePipeMessageParameter.cookiename,
                CookieValue = updatePipeMessageParameter.cookievalue,
                UpdateServerURL = updatePipeMessageParameter.updaterserverurl
            };

            // On success the wait ends through the manager's completed or stopped events; a false
            // return from DownLoadAddon sets the event here instead, so the caller does not block
            // forever.
            var downloadThread = new Thread(() =>
            {
                _downloadManager.SetProxy(proxyCredentials.Server, proxyCredentials.Username, proxyCredentials.Password);
                if (_downloadManager.DownLoadAddon(eikonInfo, stringID, targetFolder) == false)
                {
                    _downloadEvent.Set();
                }
            });

            _downloadEvent.Reset();
            downloadThread.Start();
            _downloadEvent.WaitOne();

            // Results are read from the manager, not from the thread, so they reflect whatever it
            // recorded for this run.
            return GetDownloadedFiles(sortTheList);
        }

        #endregion

        #region	Event handling

        /// <summary>
        /// Forward first, then release the waiting caller, so subscribers see the stop before the
        /// blocking call returns.
        /// </summary>
        private void OnDownloadStopped(object sender, EventArgs e)
        {
            DownloadStopped(sender, e);
            _downloadEvent.Set();
        }

        private void OnDownloadCompleted(object sender, EventArgs e)
        {
            DownloadCompleted(sender, e);
            _downloadEvent.Set();
        }

        private void OnDownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            DownloadProgress(sender, e);
        }

        private void OnDownloadStarted(object sender, EventArgs e)
        {
            DownloadStarted(sender, e);
        }

        #endregion

        #region IDownloadManager members

        public IDownloader Create()
        {
            return new Downloader();
        }

        public void Add(string filename, string url, string pathToSave)
        {
            _downloadManager.Add(filename, url, pathToSave);
        }

        /// <summary>
        /// Blocks until the manager raises completed or stopped for the queued files.
        /// </summary>
        public void Start()
        {
            _downloadEvent.Reset();
            _downloadManager.Start();
            _downloadEvent.WaitOne();
        }

        /// <summary>
        /// Sorting defaults to on, which keeps only the newest core and the last add-on per prefix.
        /// </summary>
        public List<string> GetDownloadedFiles(bool sortTheList = true)
        {
            var result = _downloadManager.GetDownloadedFiles();

            return sortTheList ? DownloadHelper.SortDownloadedFiles(result) : result;
        }

        /// <summary>
        /// The event is reset before the request so the wait below covers only this upgrade
        /// download.
        /// </summary>
        public void DownloadUpgradePackage(IDownloadInfo downloadInfo, List<string> addonList, string downloadPath)
        {
            _downloadEvent.Reset();
            var downloadFileInformationForGetUpgrade = new DownloadManager.DownloadInfo
            {
                FlexeraEikonVersion = downloadInfo.FlexeraEikonVersion,
                Platform = downloadInfo.Platform,
                Product = downloadInfo.Product,
                Region = downloadInfo.Region,
            };

            _downloadManager.DownloadUpgradePackage(downloadFileInformationForGetUpgrade, addonList, downloadPath);

            _downloadEvent.WaitOne();
        }

        /// <summary>
        /// Returns true only when every recorded download has the Completed state; an empty result
        /// list also yields true.
        /// </summary>
        public bool DownloadPackage(IDownloadInfo downloadInfo, bool requestForDiff, string downloadPath)
        {
            _downloadEvent.Reset();
            var downloadFileInformationForGetUpgrade = new DownloadManager.DownloadInfo
            {
                FlexeraEikonVersion = downloadInfo.FlexeraEikonVersion,
                Platform = downloadInfo.Platform,
                Product = downloadInfo.Product,
                Region = downloadInfo.Region,
            };

            _downloadManager.DownloadPackage(downloadFileInformationForGetUpgrade, requestForDiff, downloadPath);

            _downloadEvent.WaitOne();

            var downloadedFiles = GetDownloadedFilesWithResult();

            int count = downloadedFiles.Where(item => item.Result != DownloadState.Completed).Count();
            return count == 0;
        }

        /// <summary>
        /// Each manager result is wrapped so callers see only the IDownloadedPackageInfo interface.
        /// </summary>
        public List<IDownloadedPackageInfo> GetDownloadedFilesWithResult()
        {
            List<DownloadedPackageInfo> downloadList = _downloadManager.GetDownloadedFilesWithResult();
            return downloadList.Select(result => new DownloadedPackageInfoWrapper(result)).Cast<IDownloadedPackageInfo>().ToList();
        }

        #endregion

        #region IWebConnection members

        /// <summary>
        /// Sends a HEAD request and returns true if a response arrives; a WebException (including
        /// error status codes) is logged and gives false, while other exceptions propagate.
        /// </summary>
        public bool CanGetData(string requestUriString)
        {
            HttpWebResponse response = null;

            try
            {
                var request = (HttpWebRequest) WebRequest.Create(requestUriString);
                request.Method = "HEAD";

                response = (HttpWebResponse) request.GetResponse();
                response.GetResponseStream();
                Logger.Instance.Trace("Use parameters from configuration file on the given URL.");
                return true;
            }
            catch (WebException exception)
            {
                Logger.Instance.Warning(exception.Message);
            }
            finally
            {
                // The response is closed in every path that obtained one.
                if (response != null)
                    response.Close();
            }

            return false;
        }

        /// <summary>
        /// Any exception, not only network errors, yields an empty string, so callers cannot tell a
        /// failure from an empty body.
        /// </summary>
        public string DownloadString(string filename)
        {
            try
            {
                var forDownload = new WebClient();
                return forDownload.DownloadString(filename);
            }
            catch(Exception)
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
