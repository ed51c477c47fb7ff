using global::System.Xml.Serialization;

namespace QUADARIO.EikonDM.Tools.Extension
{
    /// <summary>
    /// Last check-for-update answer kept in UpdatesHistory.xml: the upgrade data and the encoded
    /// registration information.
    /// </summary>
    public class UpdatesResult
    {
        [XmlElement("UpgradeData")]
        public string UpgradeData { get; set; }

        [XmlElement("RegisterInformation")]
        public string RegisterInformation { get; set; }
    }
}
