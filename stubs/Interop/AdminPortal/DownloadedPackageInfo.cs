// Stand-in for the update portal's client model of one downloaded package (AdminPortal.ModelsClient),
// as the updater library hands it back after a download.
namespace AdminPortal.ModelsClient
{
    public enum DownloadState
    {
        NotStarted,
        Working,
        Success,
        Failed,
        Cancelled
    }

    public class DownloadedPackageInfo
    {
        public string FileName { get; set; }
        public string DestinationFile { get; set; }
        public string PackageType { get; set; }
        public DownloadState Result { get; set; }
        public string TimeUsage { get; set; }
        public string AdditionalInstallParameters { get; set; }
    }
}
