/*
 * Maps an add-on installation XML file whose root element is Item. It holds descriptive fields,
 * plus three optional lists: folders to remove, files to remove and registry keys.
 * PrepareTaskExecutor reads Id and Files from it to decide which files to take out of a new
 * install folder.
 */
using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [Serializable]
    [XmlRootAttribute(ElementName = "Item")]
    public class AddOnInstallationXml
    {
        [XmlElement(ElementName = "Type")]
        public string Type { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Compared to the add-on's folder ID, ignoring case, before its Files list is used.
        /// </summary>
        [XmlElement("ID")]
        public string Id { get; set; }

        [XmlElement("Version")]
        public string Version { get; set; }

        [XmlElement("Build")]
        public string Build { get; set; }

        //MSIProductCode
        [XmlElement("MSIProductCode")]
        public string MsiProductCode { get; set; }

        //MSIProductVersion
        [XmlElement("MSIProductVersion")]
        public string MsiProductVersion { get; set; }

        [XmlElement("Comment")]
        public string Comment { get; set; }

        [XmlElement("is3rdParty")]
        public string Is3RdParty { get; set; }


        #region RegistryOnly

        /// <summary>
        /// This represents a registry only folders to be removed on uninstallation.
        /// </summary>
        [XmlElementAttribute(ElementName = "Folders",
                             Type = typeof(FoldersNode))]
        public FoldersNode Folders { get; set; }

        #endregion

        #region FileListingOnly

        /// <summary>
        /// This provides a file list to be removed on uninstallation.
        /// </summary>
        [XmlArrayAttribute("Files")]
        [XmlArrayItemAttribute("File", typeof(FileNode))]
        public FileNode[] Files { get; set; }

        #endregion

        #region RegistryFilesMigrationOnly

        /// <summary>
        /// Maps &lt;Keys&gt;&lt;Key&gt;text&lt;/Key&gt;...&lt;/Keys&gt;, each key's text becoming
        /// one KeyNode.
        /// </summary>
        [XmlArrayItemAttribute("Key", typeof(KeyNode))]
        [XmlArrayAttribute("Keys")]
        public KeyNode[] Keys { get; set; }

        #endregion
    }


    [Serializable]
    public class FileNode
    {
        /// <summary>
        /// The element's inner text, for example a path relative to the install folder.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    [Serializable]
    public class KeyNode
    {
        [XmlText]
        public string Text { get; set; }
    }

    [Serializable]
    public class FoldersNode
    {
        [XmlElementAttribute(ElementName = "Remove",
                             Type = typeof(RemoveFolderNode))]
        public RemoveFolderNode Remove { get; set; }
    }

    [Serializable]
    public class RemoveFolderNode
    {
        /// <summary>
        /// Repeated &lt;Folder&gt; elements placed directly under &lt;Remove&gt;, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("Folder")]
        public string[] Folder { get; set; }
    }
}
