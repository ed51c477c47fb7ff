using AdminPortal.ModelsClient;

namespace QUADARIO.EikonDM.Tools.Download
{
    /// <summary>
    /// A downloaded package as the updater reports it; a successful download reads Completed, a
    /// failed one Error.
    /// </summary>
    internal class DownloadedPackageInfoWrapper : IDownloadedPackageInfo
    {
        private readonly DownloadedPackageInfo _info;

        public DownloadedPackageInfoWrapper(DownloadedPackageInfo info)
        {
            _info = info;
        }

        public string DestinationFile
        {
            get { return _info.DestinationFile; }
        }

        public string FileName
        {
            get { return _info.FileName; }
        }

        public string PackageType
        {
            get { return _info.PackageType; }
        }

        public DownloadState Result
        {
            get { return _info.Result == QUADARIO.EikonUpdater.DownloadState.Success ? DownloadState.Completed : DownloadState.Error; }
        }

        public string TimeUsage
        {
            get { return _info.TimeUsage; }
        }
    }

    /// <summary>
    /// Which build to download: product, platform, region and version.
    /// </summary>
    internal class DownloadInfo : IDownloadInfo
    {
        public string Product { get; set; }
        public string Platform { get; set; }
        public string Region { get; set; }
        public string FlexeraEikonVersion { get; set; }
    }
}
