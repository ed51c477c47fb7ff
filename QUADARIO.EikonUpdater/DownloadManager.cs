using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using AdminPortal.ModelsClient;
using QUADARIO.EikonUpdater.Interface;

namespace QUADARIO.EikonUpdater
{
    /// <summary>
    /// Downloads queued files one after the other into their PathToSave and checks each against
    /// its checksum. Start runs on the caller's thread and ends with DownloadCompleted when every
    /// file arrived whole, with DownloadStopped otherwise.
    /// </summary>
    public class DownloadManager
    {
        public class EikonInfo
        {
            public string CookieName { get; set; }
            public string CookieValue { get; set; }
            public string UpdateServerURL { get; set; }
        }

        public class FileDownloadInfo
        {
            public string FileName { get; set; }
            public string Url { get; set; }
            public string PathToSave { get; set; }
            /// <summary>
            /// Hex SHA-256 (64 digits) or MD5 of the file; empty means not checked.
            /// </summary>
            public string Checksum { get; set; }
            internal string PackageType { get; set; }
            internal string AdditionalInstallParameters { get; set; }
        }

        public class DownloadInfo
        {
            public string FlexeraEikonVersion { get; set; }
            public string Product { get; set; }
            public string Platform { get; set; }
            public string Region { get; set; }
        }

        private readonly IUpdaterLogger _logger;
        private readonly ServerRequest _server;
        private readonly List<FileDownloadInfo> _queue = new List<FileDownloadInfo>();
        private List<DownloadedPackageInfo> _results = new List<DownloadedPackageInfo>();
        private volatile bool _cancelled;

        public event EventHandler DownloadStarted;
        public event EventHandler DownloadCompleted;
        public event EventHandler DownloadStopped;
        public event EventHandler<ProgressChangedEventArgs> DownloadProgress;

        public DownloadManager(IUpdaterLogger logger)
        {
            _logger = logger;
            _server = new ServerRequest(logger);
        }

        /// <summary>
        /// Set by callers running without a user; the updater shows no dialog either way.
        /// </summary>
        public bool SilentMode { get; set; }

        /// <summary>
        /// Of the last Start: 0 all downloaded, 3 checksum mismatch, 4 stream error, the HTTP status
        /// of a refused download, 1 any other failure.
        /// </summary>
        internal int ReturnCode { get; private set; }

        /// <summary>
        /// A file already in place with the right checksum is kept instead of fetched again.
        /// </summary>
        internal bool KeepCompleteFiles { get; set; }

        internal ServerRequest Server
        {
            get { return _server; }
        }

        public void SetProxy(string server, string username, string password)
        {
            _server.Proxy = ServerRequest.CreateProxy(server, username, password);
        }

        public void Add(FileDownloadInfo fileInfo)
        {
            lock (_queue)
            {
                _queue.Add(fileInfo);
            }
        }

        public void Add(string fileName, string url, string pathToSave)
        {
            Add(new FileDownloadInfo { FileName = fileName, Url = url, PathToSave = pathToSave });
        }

        /// <summary>
        /// Empties the queue and stops a running Start after its current file.
        /// </summary>
        public void Cancel()
        {
            _cancelled = true;
            lock (_queue)
            {
                _queue.Clear();
            }
        }

        public void Start()
        {
            List<FileDownloadInfo> files;
            lock (_queue)
            {
                files = new List<FileDownloadInfo>(_queue);
                _queue.Clear();
            }
            _cancelled = false;
            ReturnCode = 0;
            var results = new List<DownloadedPackageInfo>();
            _results = results;

            DownloadStarted?.Invoke(this, EventArgs.Empty);
            for (int i = 0; i < files.Count && !_cancelled; i++)
            {
                results.Add(Download(files[i]));
                DownloadProgress?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / files.Count, files[i].FileName));
            }

            bool complete = !_cancelled && results.All(r => r.Result == DownloadState.Success);
            (complete ? DownloadCompleted : DownloadStopped)?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the server in EikonInfo for the add-on's package and downloads it; false, with no
        /// event raised, when the server names no package.
        /// </summary>
        public bool DownLoadAddon(EikonInfo eikonInfo, string stringID, string targetFolder)
        {
            _server.CookieName = eikonInfo.CookieName;
            _server.CookieValue = eikonInfo.CookieValue;
            return DownloadListed(eikonInfo.UpdateServerURL, "Addon", new UpdateRequest { StringID = stringID }, targetFolder);
        }

        public bool DownloadPackage(DownloadInfo downloadInfo, bool requestForDiff, string downloadPath)
        {
            var request = CreateRequest(downloadInfo);
            request.RequestForDiff = requestForDiff;
            return DownloadListed(new ConfigReader().UpdateServerURL, "Package", request, downloadPath);
        }

        public bool DownloadUpgradePackage(DownloadInfo downloadInfo, List<string> addonList, string downloadPath)
        {
            var request = CreateRequest(downloadInfo);
            request.Addons = addonList;
            return DownloadListed(new ConfigReader().UpdateServerURL, "UpgradePackage", request, downloadPath);
        }

        /// <summary>
        /// Files of the last Start that arrived whole.
        /// </summary>
        public List<string> GetDownloadedFiles()
        {
            return _results.Where(r => r.Result == DownloadState.Success).Select(r => r.DestinationFile).ToList();
        }

        public List<DownloadedPackageInfo> GetDownloadedFilesWithResult()
        {
            return new List<DownloadedPackageInfo>(_results);
        }

        internal void Add(IEnumerable<PackageInfoForGetNewAddons> packages, string folder)
        {
            foreach (var package in packages)
            {
                Add(new FileDownloadInfo
                {
                    FileName = package.FileName,
                    Url = package.Url,
                    PathToSave = folder,
                    Checksum = package.Checksum,
                    PackageType = package.PackageType,
                    AdditionalInstallParameters = package.AdditionalInstallParameters
                });
            }
        }

        private static UpdateRequest CreateRequest(DownloadInfo downloadInfo)
        {
            return new UpdateRequest
            {
                Product = downloadInfo.Product,
                Platform = downloadInfo.Platform,
                Region = downloadInfo.Region,
                Version = downloadInfo.FlexeraEikonVersion
            };
        }

        private bool DownloadListed(string serverUrl, string action, UpdateRequest request, string folder)
        {
            var answer = _server.Ask(serverUrl, action, request);
            if (answer == null || answer.Packages.Count == 0)
            {
                ReturnCode = answer == null ? _server.ReturnCode : 1;
                // The package downloads' callers wait for an event; DownLoadAddon's signal themselves on false.
                if (action != "Addon") DownloadStopped?.Invoke(this, EventArgs.Empty);
                return false;
            }
            Add(answer.Packages, folder);
            Start();
            return true;
        }

        private DownloadedPackageInfo Download(FileDownloadInfo file)
        {
            var target = Path.Combine(file.PathToSave, file.FileName);
            var result = new DownloadedPackageInfo
            {
                FileName = file.FileName,
                DestinationFile = target,
                PackageType = file.PackageType ?? string.Empty,
                AdditionalInstallParameters = file.AdditionalInstallParameters,
                Result = DownloadState.Failed
            };
            var watch = Stopwatch.StartNew();
            try
            {
                Directory.CreateDirectory(file.PathToSave);
                if (!(KeepCompleteFiles && File.Exists(target) && ChecksumMatches(target, file.Checksum)))
                {
                    using (var response = _server.Create(file.Url).GetResponse())
                    using (var input = response.GetResponseStream())
                    using (var output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                    if (!ChecksumMatches(target, file.Checksum))
                    {
                        File.Delete(target);
                        ReturnCode = 3;
                        _logger.Warning("Checksum of {0} does not match; the file is removed.", file.FileName);
                        return result;
                    }
                }
                result.Result = DownloadState.Success;
                _logger.Trace("Downloaded {0} to {1}.", file.Url, target);
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                ReturnCode = response != null ? (int)response.StatusCode : 1;
                _logger.Warning("Download of {0} failed: {1}", file.Url, e.Message);
            }
            catch (IOException e)
            {
                ReturnCode = 4;
                _logger.Warning("Download of {0} failed: {1}", file.Url, e.Message);
            }
            catch (Exception e)
            {
                ReturnCode = 1;
                _logger.Warning("Download of {0} failed: {1}", file.Url, e.Message);
            }
            finally
            {
                result.TimeUsage = watch.Elapsed.TotalSeconds.ToString("0.##", CultureInfo.InvariantCulture);
            }
            return result;
        }

        private static bool ChecksumMatches(string path, string checksum)
        {
            if (string.IsNullOrEmpty(checksum))
            {
                return true;
            }
            using (HashAlgorithm algorithm = checksum.Length == 64 ? (HashAlgorithm)SHA256.Create() : MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                var hash = BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(hash, checksum, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
