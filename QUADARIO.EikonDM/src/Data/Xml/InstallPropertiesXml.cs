/*
 * XmlSerializer mapping for a Properties document that lists Component elements by name attribute.
 * Each component has optional child elements such as ProductCode, ProductVersion or ExcelTarget,
 * all of the same node type. Every node keeps its value as element text plus a customizable
 * attribute stored as a raw string, so callers parse any flags themselves. A child element that is
 * absent deserializes as a null node.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [XmlRoot(ElementName = "Properties")]
    [Serializable]
    public class InstallPropertiesXml
    {
        [XmlElement("Component")]
        public List<InstallPropertiesComponent> Components { get; set; }
    }

    [Serializable]
    public class InstallPropertiesComponent
    {
        [XmlAttribute(AttributeName = "name")]
        public string ComponentName { get; set; }

        [XmlElement("FriendlyVersionName")]
        public InstallPropertiesNode FriendlyVersionName { get; set; }

        [XmlElement("ProductVersion")]
        public InstallPropertiesNode ProductVersion { get; set; }

        [XmlElement("ProductCode")]
        public InstallPropertiesNode ProductCode { get; set; }

        [XmlElement("UpgradeCode")]
        public InstallPropertiesNode UpgradeCode { get; set; }

        [XmlElement("ExcelTarget")]
        public InstallPropertiesNode ExcelTarget { get; set; }

        [XmlElement("StringID")]
        public InstallPropertiesNode StringID { get; set; }

        [XmlElement("ProductName")]
        public InstallPropertiesNode ProductName { get; set; }

        [XmlElement("HelpLink")]
        public InstallPropertiesNode HelpLink { get; set; }

        [XmlElement("URLInfoAbout")]
        public InstallPropertiesNode URLInfoAbout { get; set; }

        [XmlElement("Publisher")]
        public InstallPropertiesNode Publisher { get; set; }

        [XmlElement("Comments")]
        public InstallPropertiesNode Comments { get; set; }

        [XmlElement("Contact")]
        public InstallPropertiesNode Contact { get; set; }

        [XmlElement("NoRemove")]
        public InstallPropertiesNode NoRemove { get; set; }

        [XmlElement("UninstallString")]
        public InstallPropertiesNode UninstallString { get; set; }
    }

    [Serializable]
    public class InstallPropertiesNode
    {
        /// <summary>
        /// Kept as a string rather than bool, so any attribute text deserializes and a missing
        /// attribute yields null.
        /// </summary>
        [XmlAttribute(AttributeName = "customizable")]
        public string Customizable { get; set; }

        /// <summary>
        /// Holds the element's inner text, so a ProductCode element containing abc gives Text abc.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }
}
