/*
 * XmlSerializer mapping for a files list whose root holds repeated folder and file elements side
 * by side. Each carries its path as element text, and a file may add an optional attribute kept as
 * a raw string.
 */
using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [XmlRoot(ElementName = "files")]
    [Serializable]
    public class NeededFilesForEikonDMXml
    {
        [XmlElement(ElementName = "folder", Type = typeof(NeededFilesForEikonDMFolderNode))]
        public NeededFilesForEikonDMFolderNode[] FoldersNode { get; set; }

        [XmlElement(ElementName = "file", Type = typeof(NeededFilesForEikonDMFileNode))]
        public NeededFilesForEikonDMFileNode[] FilesNode { get; set; }
    }

    [Serializable]
    public class NeededFilesForEikonDMFolderNode
    {
        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    public class NeededFilesForEikonDMFileNode
    {
        [XmlAttribute(AttributeName = "optional")]
        public string Optional { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
