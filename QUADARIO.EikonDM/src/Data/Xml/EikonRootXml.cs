using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    /// <summary>
    /// EikonRoot.xml: the installed versions, the current one and where its Eikon.xml lies.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Product")]
    public class EikonRootXml
    {
        [XmlElement("CurrentVersion")]
        public string CurrentVersion { get; set; }

        [XmlElement("HighestVersion")]
        public string HighestVersion { get; set; }

        /// <summary>
        /// Comma separated list of versions.
        /// </summary>
        [XmlElement("InstalledVersions")]
        public string InstalledVersions { get; set; }

        [XmlElement("PreparedVersion")]
        public PreparedVersionNode PreparedVersion { get; set; }

        [XmlElement("EikonXMLLocation")]
        public string EikonXmlLocation { get; set; }

        [XmlElement("EikonExeLocation")]
        public string EikonExeLocation { get; set; }

        [XmlElement("InstallType")]
        public string InstallType { get; set; }

        [XmlElement("InstallID")]
        public string InstallId { get; set; }

        [XmlElement("Rollback")]
        public string Rollback { get; set; }

        [XmlElement("KeepBackup")]
        public string KeepBackup { get; set; }

        [XmlElement("DesktopProxyDisabled")]
        public string DesktopProxyDisabled { get; set; }

        /// <summary>
        /// Null when the file has no Folders node (MSI installations).
        /// </summary>
        [XmlArray("Folders")]
        [XmlArrayItem("Folder")]
        public EikonRootFolderNode[] Folders { get; set; }
    }

    /// <summary>
    /// Folder of one installed version.
    /// </summary>
    [Serializable]
    public class EikonRootFolderNode
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Version")]
        public string Version { get; set; }

        [XmlAttribute("UseMSI")]
        public string UseMSI { get; set; }
    }

    /// <summary>
    /// The version prepared for the next switch; the text is the version.
    /// </summary>
    [Serializable]
    public class PreparedVersionNode
    {
        [XmlAttribute("Folder")]
        public string Folder { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
