using System;
using System.Runtime.Serialization;

namespace QUADARIO.EikonDM.Model
{
    /// <summary>
    /// Stored keys are the short Name values; keep them stable for files already written.
    /// </summary>
    [DataContract]
    public class CheckUpdateData
    {
            /// <summary>
            /// file datetime
            /// </summary>
            [DataMember(Name = "DTST")]
            public DateTime DStamp { get; set; }
            /// <summary>
            /// Version string of the downloaded update, as stored under DLVE.
            /// </summary>
            [DataMember(Name = "DLVE")]
            public string DownloadVersion { get; set; }

            /// <summary>
            /// Whether a Download Stopped event was raised or not.
            /// </summary>
            [DataMember(Name = "FDLS")]
            public bool FireDownloadStopped { get; set; }
			/// <summary>
			/// Partner of FDLS: records whether a download-completed event was raised.
			/// </summary>
			[DataMember(Name = "FDLC")]
            public bool FireDownloadCompleted { get; set; }

            /// <summary>
            /// Specific return code of Checkupdate.exe which inidcates what exactly is occurred during process.
            /// </summary>
            [DataMember(Name = "RETC")]
            public int ReturnCode { get; set; }

            /// <summary>
            /// If status is not succeeded, Installer doesn't track informations in this data.
            /// </summary>
            [DataMember(Name = "Status")]
            public bool Status { get; set; }

            /// <summary>
            /// Eikon version at the time of the check, stored under EVER.
            /// </summary>
            [DataMember(Name = "EVER")]
            public string EikonVersion { get; set; }
            
    }
}
