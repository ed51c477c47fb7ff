/*
 * Describes a direct-install workflow source, where Type says whether Path is a local path or a
 * URL, and DownloadedPath is kept separately.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    /// <summary>
    /// LocalPath is 0, so an unset Type reads as LocalPath.
    /// </summary>
    enum DirectWorkflowPathType
    {
        LocalPath,
        URL,
    }
    interface IDirectWorkflowInfo
    {
        string Path {get;set;}
        string DownloadedPath { get; set; }
        DirectWorkflowPathType Type {get; set;}
    }
}
