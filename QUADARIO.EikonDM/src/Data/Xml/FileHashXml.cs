/*
 * XmlSerializer mapping for a Folder element with Name and Target attributes and repeated File
 * children. Each File carries Name, Key and Key.LAS attributes.
 */
using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [XmlRoot(ElementName = "Folder")]
    [Serializable]
    public class FileHashXml
    {

        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "Target")]
        public string Target { get; set; }

        [XmlElement("File", typeof(FileNodeForFileHash))]
        public FileNodeForFileHash[] Files { get; set; }
    }

    [Serializable]
    public class FileNodeForFileHash
    {
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "Key")]
        public string Key { get; set; }

        /// <summary>
        /// The XML attribute name contains a dot, so the C# property uses a different name.
        /// </summary>
        [XmlAttribute(AttributeName = "Key.LAS")]
        public string KeyLAS { get; set; }
    }
}
