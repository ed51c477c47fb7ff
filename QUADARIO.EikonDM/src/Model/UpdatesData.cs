using System;
using System.Runtime.Serialization;

namespace QUADARIO.EikonDM.Model
{
    /// <summary>
    /// Serialized with DataContractSerializer; the short Name values are the stored keys, so
    /// renaming a property is harmless but changing a Name breaks reading of existing files.
    /// </summary>
    [DataContract]
    public class UpdatesData
    {
            /// <summary>
            /// result of CheckUpdate
            /// </summary>
            [DataMember]
            public CheckUpdateData CheckUpdateData { get; set; }
            /// <summary>
            ///  result of ExtractFiles
            /// </summary>
            [DataMember]
            public ExtractionData ExtractionData { get; set; }
            /// <summary>
            /// Last time when EikonDM switch to Npacked Eik
            /// </summary>
            [DataMember]
            public SwitchData LastSwitchData { get; set; }

            /// <summary>
            /// No Name is given, so the property name itself is the key; renaming the property
            /// changes the stored format.
            /// </summary>
            [DataMember]
            public MachineData MachineData { get; set; }

            /// <summary>
            /// file datetime
            /// </summary>
            [DataMember(Name="DTST")]
            public DateTime DStamp { get; set; }

            /// <summary>
            /// some messages which is not so important but tracable.
            /// </summary>
            [DataMember(Name = "INFO")]
            public string AdditionalInfo { get; set; }
            /// <summary>
            /// EIKONDM.EKN and EIKONDM.EIK are existed.
            /// </summary>
            [DataMember(Name = "OVER")]
            public bool IsOverrideEikonExist { get; set; }

            /// <summary>
            /// Pending for Installation
            /// </summary>
            [DataMember(Name = "PEND")]
            public string PendingInstall { get; set; }

            /// <summary>
            /// result of Backup Eikon
            /// </summary>
            [DataMember(Name = "BKVE")]
            public string BackupVersion { get; set; }

            /// <summary>
            /// unique ID of each installation.
            /// </summary>
            [DataMember(Name = "UUID")]
            public string UUID { get; set; }

            /// <summary>
            /// Kept apart from UUID: UUID is per installation, MCID holds the machine's ID.
            /// </summary>
            [DataMember(Name = "MCID")]
            public string MachineUUID { get; set; }


            [DataMember(Name = "INID")]
            public string InstallationGuid { get; set; }

            /// <summary>
            /// EmailAccount
            /// </summary>
            [DataMember(Name = "MAIL")]
            public string EmailAccount { get; set; }

            /// <summary>
            /// Name matches the property name; renaming either one breaks compatibility with stored
            /// data.
            /// </summary>
            [DataMember(Name = "UpgradeState")]
            public UpgradeState UpgradeState { get; set; }

            [DataMember(Name = "UpgradeBlockedBy")]
            public UpgradeBlockedByState UpgradeBlockedBy { get; set; }
    }
}
