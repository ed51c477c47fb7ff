/*
 * Maps an XML file that lists, for each folder, the files to add, remove or patch. Folders is the
 * root element, and each Folder child has Name and Target attributes. Because the arrays use
 * XmlElement, the File and Folder entries repeat directly under their parent, with no wrapper
 * element. Child elements that are missing deserialize as null.
 */
using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [Serializable]
    [XmlRoot(ElementName = "Folders")]
    public class FilesDiffXml
    {
        [XmlElement(ElementName = "Folder", Type = typeof(DiffFolderNode))]
        public DiffFolderNode[] Folders { get; set; }
    }

    [Serializable]
    public class DiffFolderNode
    {
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "Target")]
        public string Target { get; set; }

        [XmlElement(ElementName = "Add", Type = typeof(AddNode))]
        public AddNode Add { get; set; }

        [XmlElement(ElementName = "Remove", Type = typeof(RemoveNode))]
        public RemoveNode Remove { get; set; }

        [XmlElement(ElementName = "Patch", Type = typeof(PatchNode))]
        public PatchNode Patch { get; set; }
    }

    [Serializable]
    public class AddNode
    {
        [XmlElement("File")]
        public string[] Files { get; set; }
    }

    [Serializable]
    public class RemoveNode
    {
        [XmlElement("File")]
        public string[] Files { get; set; }

        /// <summary>
        /// Remove may list whole folders as well as single files, unlike Add and Patch.
        /// </summary>
        [XmlElement("Folder")] 
        public string[] Folders { get; set; }
    }

    [Serializable]
    public class PatchNode
    {
        [XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }

        [XmlElement("File")]
        public string[] Files { get; set; }
    }
}
