/*
 * Maps one installed version's product XML onto plain objects for XmlSerializer. The root Product
 * element holds folder paths, MSI identifiers and install settings. A Version node lists the
 * desktop and add-on string IDs, and a Features list holds name/value pairs. Every value is kept
 * as the string written in the XML and nothing here parses or checks it. An element missing from
 * the file leaves its property null, so readers must allow null for any field, for Version, AddOns
 * and Features.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    /// <summary>
    /// Eikon.xml: name, folders, MSI data, installed add-ons and features of one installed version.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Product")]
    public class EikonXml
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("ProductID")]
        public string ProductId { get; set; }

        [XmlElement("FriendlyVersionName")]
        public string FriendlyVersionName { get; set; }

        [XmlElement("FolderName")]
        public string FolderName { get; set; }

        [XmlElement("UserFolderName")]
        public string UserFolderName { get; set; }

        [XmlElement("InstallFolder")]
        public string InstallFolder { get; set; }

        [XmlElement("BinFolder")]
        public string BinFolder { get; set; }

        [XmlElement("BinFolderX64")]
        public string BinFolderX64 { get; set; }

        [XmlElement("ProgramFolder")]
        public string ProgramFolder { get; set; }

        [XmlElement("ConfigFolder")]
        public string ConfigFolder { get; set; }

        [XmlElement("ConfigMachineFolder")]
        public string ConfigMachineFolder { get; set; }

        [XmlElement("SetupCacheFolder")]
        public string SetupCacheFolder { get; set; }

        [XmlElement("AppTempFolder")]
        public string AppTempFolder { get; set; }

        [XmlElement("LogFolder")]
        public string LogFolder { get; set; }

        [XmlElement("EikonRootXMLLocation")]
        public string EikonRootXmlLocation { get; set; }

        [XmlElement("UpdatesHistoryXMLLocation")]
        public string UpdatesHistoryXmlLocation { get; set; }

        [XmlElement("ExcelTarget")]
        public string ExcelTarget { get; set; }

        [XmlElement("MSIProductCode")]
        public string MsiProductCode { get; set; }

        [XmlElement("MSIProductVersion")]
        public string MsiProductVersion { get; set; }

        [XmlElement("InstallType")]
        public string InstallType { get; set; }

        [XmlElement("InstallID")]
        public string InstallId { get; set; }

        [XmlElement("CitrixMode")]
        public string CitrixMode { get; set; }

        [XmlElement("StartLink")]
        public string StartLink { get; set; }

        /// <summary>
        /// A nested element; when it is absent, Version and everything under it are null, not
        /// empty.
        /// </summary>
        [XmlElement("Version")]
        public EikonVersionNode Version { get; set; }

        /// <summary>
        /// Read from a Features wrapper element holding repeated Feature children; no wrapper gives
        /// null, an empty wrapper gives an empty array.
        /// </summary>
        [XmlArray("Features")]
        [XmlArrayItem("Feature")]
        public EikonFeatureNode[] Features { get; set; }
    }

    /// <summary>
    /// String IDs of the desktop and of its add-ons.
    /// </summary>
    [Serializable]
    public class EikonVersionNode
    {
        [XmlElement("Desktop")]
        public string Desktop { get; set; }

        /// <summary>
        /// The wrapper element name contains a hyphen, which is legal in XML, so it must be kept
        /// exactly as written here for existing files to bind.
        /// </summary>
        [XmlArray("Add-ons")]
        [XmlArrayItem("Add-on")]
        public List<EikonAddOnNode> AddOns { get; set; }

        /// <summary>
        /// Kept as a single string; any list structure inside it is left to the reader.
        /// </summary>
        [XmlElement("HotFixes")]
        public string HotFixes { get; set; }
    }

    /// <summary>
    /// The text is the add-on's string ID.
    /// </summary>
    [Serializable]
    public class EikonAddOnNode
    {
        /// <summary>
        /// XmlText binds the element's own text content, so an add-on is written as an Add-on
        /// element with its ID as text and no child element.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// One name/value pair; several Feature elements may share a Name, since the array keeps them
    /// all in file order.
    /// </summary>
    [Serializable]
    public class EikonFeatureNode
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Value")]
        public string Value { get; set; }
    }
}
