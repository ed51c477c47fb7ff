namespace QUADARIO.EikonUpdater
{
    /// <summary>
    /// Result of one file download: Success when the file is saved and its checksum matches.
    /// </summary>
    public enum DownloadState
    {
        Success,
        Failed
    }
}
