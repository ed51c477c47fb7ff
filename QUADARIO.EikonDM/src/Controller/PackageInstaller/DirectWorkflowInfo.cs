using System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    /// <summary>
    ///     Holds information regarding current package installation process.
    /// </summary>
    class DirectWorkflowInfo : IDirectWorkflowInfo
    {
        /// <summary>
        /// Path of the direct workflow as given; DownloadedPath holds where the download step
        /// placed it.
        /// </summary>
        public string Path { get; set; }
        public string DownloadedPath { get; set; }
        public DirectWorkflowPathType Type { get; set; }
    }
}
