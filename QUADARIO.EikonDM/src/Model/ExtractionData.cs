using System;
using System.Runtime.Serialization;

namespace QUADARIO.EikonDM.Model
{
    /// <summary>
    /// Stored under short keys; SucceededFiles is expected to be at most TotalFiles, e.g. 5 of 6
    /// with one name in FAIL.
    /// </summary>
    [DataContract]
    public class ExtractionData
    {
        /// <summary>
        /// file datetime
        /// </summary>
        [DataMember(Name="DTST")]
        public DateTime DStamp { get; set; }

        /// <summary>
        /// total files
        /// </summary>
        [DataMember(Name="TOTF")]
        public int TotalFiles { get; set; }

        /// <summary>
        /// succeeded files
        /// </summary>
        [DataMember(Name="FSUC")]
        public int SucceededFiles { get; set; }

        /// <summary>
        /// failed files package names
        /// </summary>
        [DataMember(Name="FAIL")]
        public string FailedPackageNames { get; set; }

        /// <summary>
        /// If status is not succeeded, Installer doesn't track informations in this data.
        /// </summary>
        [DataMember(Name="Status")]
        public bool Status { get; set; }

        /// <summary>
        /// Version string recorded for this extraction.
        /// </summary>
        [DataMember(Name = "EVER")]
        public string EikonVersion { get; set; }

        /// <summary>
        /// Specific return code of Checkupdate.exe which inidcates what exactly is occurred during process.
        /// </summary>
        [DataMember(Name="RETC")]
        public int ReturnCode { get; set; }
    }
}
