/*
 * Download contracts: a request description, a per-file result with its DownloadState and time
 * taken, and a downloader that queues files, raises events, takes a proxy, and fetches packages,
 * add-ons or strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Tools.Download
{
    /// <summary>
    /// Result of download package
    /// </summary>
    public enum DownloadState : byte
    {
        /// <summary>
        /// downloading package is not performed
        /// </summary>
        NotStarted = 0,
        /// <summary>
        /// downloading package is performing
        /// </summary>
        Working,
        /// <summary>
        /// downloading part is completed
        /// </summary>
        Completed,
        /// <summary>
        /// downloading package is cancelled
        /// </summary>
        Cancelled,
        /// <summary>
        /// downloading package is failed
        /// </summary>
        Error
    };

    /// <summary>
    /// Product, platform, region and version that pick which package to fetch.
    /// </summary>
    interface IDownloadInfo
    {
        string Product { get; set; }
        string Platform { get; set; }
        string Region { get; set; }
        string FlexeraEikonVersion { get; set; }
    }

    interface IDownloadedPackageInfo
    {
        string DestinationFile {get;}
	    string FileName {get;}
	    string PackageType {get;}
	    /// <summary>
	    /// NotStarted is 0, so an unset result reads as not started.
	    /// </summary>
	    DownloadState Result {get;}
	    string TimeUsage {get;}
    }

    internal interface IDownloader
    {
        event EventHandler DownloadStarted;
        event EventHandler DownloadCompleted;
        event EventHandler DownloadStopped;
        event EventHandler<ProgressChangedEventArgs> DownloadProgress;

        List<string> GetDownloadedFiles(InstallUpdateParameter parameter, bool sortTheList);
        List<string> GetAddon(string registerInformation, string stringID, string targetFolder, bool isSilentMode, bool sortTheList);
        /// <summary>
        /// A call with no argument binds here and sorts, since sortTheList defaults to true.
        /// </summary>
        List<string> GetDownloadedFiles(bool sortTheList = true);
        void SetProxy(string server, string username, string password);
        /// <summary>
        /// Add carries the file details and Start takes none, so Start works on what was added
        /// before it.
        /// </summary>
        void Add(string filename, string url, string pathToSave);
        void Start();
        /// <summary>
        /// Returns another IDownloader from an existing one, so a caller can get fresh instances
        /// without knowing the concrete type.
        /// </summary>
        IDownloader Create();
        IDownloadInfo CreateDownloadInfo();
        bool SilentMode { get; set; }
        void DownloadUpgradePackage(IDownloadInfo downloadInfo, List<string> addonList, string downloadPath);
        /// <summary>
        /// Unlike DownloadUpgradePackage, which returns nothing, this reports success as a bool.
        /// </summary>
        bool DownloadPackage(IDownloadInfo downloadInfo, bool requestForDiff, string downloadPath);
        List<IDownloadedPackageInfo> GetDownloadedFilesWithResult();
        bool CanGetData(string requestUriString);
        string DownloadString(string filename);
    }
}
