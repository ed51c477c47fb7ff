using System.Runtime.Serialization;

namespace QUADARIO.EikonDM.Model
{
    /// <summary>
    /// Machine facts gathered for support; keys as named below.
    /// </summary>
    [DataContract]
    public class MachineData
    {
            /// <summary>
            /// ENVIRONMENT VARIABLE: when StartsWith or EndsWith ';', return true.
            /// </summary>
            [DataMember(Name = "ENSC")]
            public bool IsPathEnvironmentContainsSemiColon { get; set; }

            /// <summary>
            /// Installed products which is about 
            /// </summary>
            [DataMember(Name = "ANTI")]
            public string AntiVirusProduct { get; set; }

            /// <summary>
            /// Stored as strings so the raw system values are kept without parsing.
            /// </summary>
            [DataMember(Name = "WCOP")]
            public string WindowsCodePage { get; set; }

            [DataMember(Name = "REGI")]
            public string RegionalSetting { get; set; }

            /// <summary>
            /// Stored under its own property name, not a short key.
            /// </summary>
            [DataMember(Name = "IsAdmin")]
            public bool IsAdmin { get; set; }
    }
}
