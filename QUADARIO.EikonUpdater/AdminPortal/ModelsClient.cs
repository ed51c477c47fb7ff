using System.Runtime.Serialization;
using QUADARIO.EikonUpdater;

namespace AdminPortal.ModelsClient
{
    /// <summary>
    /// A package as the update server lists it (update list, manual update list, add-on lookup).
    /// </summary>
    [DataContract]
    public class PackageInfoForGetNewAddons
    {
        [DataMember]
        public string PackageName { get; set; }
        [DataMember]
        public string PackageType { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string StringID { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public string Checksum { get; set; }
        [DataMember]
        public string AdditionalUrl { get; set; }
        [DataMember]
        public string AdditionalInstallParameters { get; set; }
    }

    /// <summary>
    /// A package as the about box shows it, with the full and the diff file.
    /// </summary>
    [DataContract]
    public class PackageInfoForAboutBox
    {
        [DataMember]
        public string PackageName { get; set; }
        [DataMember]
        public string PackageType { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string DiffFileName { get; set; }
        [DataMember]
        public string StringID { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public string DiffUrl { get; set; }
        [DataMember]
        public string Version { get; set; }
    }

    /// <summary>
    /// What became of one downloaded package.
    /// </summary>
    public class DownloadedPackageInfo
    {
        public string FileName { get; set; }
        public string DestinationFile { get; set; }
        public string PackageType { get; set; }
        public DownloadState Result { get; set; }
        /// <summary>
        /// Seconds the download took.
        /// </summary>
        public string TimeUsage { get; set; }
        public string AdditionalInstallParameters { get; set; }
    }
}
