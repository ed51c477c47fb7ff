/*
 * Maps a pending-updates XML file rooted at Updates. It holds timing and method attributes, a list
 * of update titles, a Processes string, an install node with version, type and switch details, and
 * an EikonDM path and argument. Element names are matched by case, so install, switch and
 * startProduct must be lower-case in the file, while Update, Title and Processes must be
 * capitalised. Every value stays a string.
 */
using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [Serializable]
    [XmlRoot(ElementName = "Updates")]
    public class PendingUpdateXml
    {
        [XmlAttribute(AttributeName = "SwitchInterval")]
        public String SwitchInterval { get; set; }

        [XmlAttribute(AttributeName = "method")]
        public string Method { get; set; }

        [XmlAttribute(AttributeName = "timestamp")]
        public string Timestamp { get; set; }

        /// <summary>
        /// Each Update element repeats directly under the root and holds one Title child.
        /// </summary>
        [XmlElement(ElementName = "Update", Type = typeof(PendingUpdateTitleNode))]
        public PendingUpdateTitleNode[] Updates { get; set; }

        [XmlElement(ElementName = "Processes")]
        public string Processes { get; set; }

        [XmlElement(ElementName = "install", Type = typeof(PendingUpdateInstallNode))]
        public PendingUpdateInstallNode Install { get; set; }

        [XmlElement(ElementName = "EikonDM", Type = typeof(PendingUpdateEikonDmNode))]
        public PendingUpdateEikonDmNode EikonDm { get; set; }
    }

    [Serializable]
    public class PendingUpdateTitleNode
    {
        [XmlElement("Title")]
        public string Title { get; set; }
    }

    [Serializable]
    public class PendingUpdateInstallNode
    {
        /// <summary>
        /// PackageVersion and RollbackVersion are plain strings, and no version format is checked
        /// when the file is read.
        /// </summary>
        [XmlAttribute(AttributeName = "PackageVersion")]
        public string PackageVersion { get; set; }

        [XmlAttribute(AttributeName = "RollbackVersion")]
        public string RollbackVersion { get; set; }

        [XmlAttribute(AttributeName = "PackageType")]
        public string PackageType { get; set; }

        [XmlAttribute(AttributeName = "InstallMethod")]
        public string InstallMethod { get; set; }

        [XmlElement("switch", Type = typeof(PendingUpdateSwitchNode))]
        public PendingUpdateSwitchNode Switch { get; set; }

        [XmlElement("startProduct")]
        public string StartProduct { get; set; }
    }

    [Serializable]
    public class PendingUpdateSwitchNode
    {
        [XmlAttribute(AttributeName = "ComponentList")]
        public string ComponentList { get; set; }
    }

    [Serializable]
    public class PendingUpdateEikonDmNode
    {
        [XmlElement("Path")]
        public string Path { get; set; }

        [XmlElement("Arg")] 
        public string Arg { get; set; }
    }
}
