using System;
using System.Runtime.Serialization;

namespace QUADARIO.EikonDM.Model
{
    /// <summary>
    /// Record of the last switch; keys are the short Name values and must stay stable.
    /// </summary>
    [DataContract]
    public class SwitchData
    {
            /// <summary>
            /// file datetime
            /// </summary>
            [DataMember(Name = "DTST")]
            public DateTime DStamp { get; set; }

            /// <summary>
            /// SWTC and SWTL record whether the switch happened now or was deferred.
            /// </summary>
            [DataMember(Name = "SWTC")]
            public bool IsSwitch { get; set; }

            [DataMember(Name = "SWTL")]
            public bool IsSwitchLater { get; set; }

            /// <summary>
            /// has blocking processes
            /// the coma seperated string value
            /// </summary>
            [DataMember(Name = "BPRO")]
            public string BlockingProcesses { get; set; }

            /// <summary>
            /// Specific return code of EIKONDM.exe which inidcates what exactly is occurred during process.
            /// </summary>
            [DataMember(Name = "RETC")]
            public int ReturnCode { get; set; }

            /// <summary>
            /// The msiMinorVersion value in the Component table
            /// </summary>
            [DataMember(Name = "MSIV")]
            public string MsiVersion { get; set; }

            /// <summary>
            /// MSI execution return code
            /// </summary>
            [DataMember(Name = "MSIR")]
            public string MsiReturnCode { get; set; }

            /// <summary>
            /// True when embedded transforms is applied.
            /// </summary>
            [DataMember(Name = "MSTF")]
            public bool MstTransforms { get; set; }

            /// <summary>
            /// path to execute batch file.
            /// </summary>
            [DataMember(Name = "BATP")]
            public string BatFilePath { get; set; }

            /// <summary>
            /// path to execute EdmExecutor.exe
            /// </summary>
            [DataMember(Name = "DMPA")]
            public string EikonDmPathToExecuteFromSmallEdm { get; set; }

            /// <summary>
            /// When false, other fields of this record are not tracked, as with the other data
            /// classes.
            /// </summary>
            [DataMember(Name = "Status")]
            public bool Status { get; set; }

            [DataMember(Name = "EVER")]
            public string EikonVersion { get; set; }
    }
}
