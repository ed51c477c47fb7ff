/*
 * Maps the root element Eikon to folder paths and a list of component nodes for XmlSerializer.
 * Every value is held as a string, so nothing is parsed or checked on load. Any element missing
 * from the file leaves its string property null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    /// <summary>
    /// Eikon.exe.xml (and OverrideEikon.exe.xml): where the starter finds the binaries and which
    /// components it can start.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Eikon")]
    public class EikonExeXml
    {
        [XmlElement("BinFolder")]
        public string BinFolder { get; set; }

        /// <summary>
        /// The file uses the element name Binx64Folder, with a lowercase x; only the element name
        /// has to match the file.
        /// </summary>
        [XmlElement("Binx64Folder")]
        public string BinX64Folder { get; set; }

        [XmlElement("PendingUpdatesPath")]
        public string PendingUpdatesPath { get; set; }

        [XmlElement("ExcelShimBaseline")]
        public string ExcelShimBaseline { get; set; }

        /// <summary>
        /// The items are component elements nested in a Components element, for example a
        /// Components element containing component elements that each hold a Name.
        /// </summary>
        [XmlArray("Components")]
        [XmlArrayItem("component")]
        public List<EikonExeComponentNode> Components { get; set; }
    }

    /// <summary>
    /// Each property is read from a child element of one component element.
    /// </summary>
    [Serializable]
    public class EikonExeComponentNode
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Type")]
        public string Type { get; set; }

        [XmlElement("FileName")]
        public string FileName { get; set; }

        [XmlElement("Arg")]
        public string Arg { get; set; }

        [XmlElement("OverrideCommand")]
        public string OverrideCommand { get; set; }

        /// <summary>
        /// "true" for the component started by default.
        /// </summary>
        [XmlElement("Default")]
        public string Default { get; set; }
    }
}
