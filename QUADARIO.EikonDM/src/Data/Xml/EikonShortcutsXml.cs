/*
 * XmlSerializer mapping for a Shortcuts document: repeated Component elements, each named by an
 * attribute, hold repeated Shortcut elements. Each shortcut's Name, Directory, Target, Icon and
 * Arguments are child elements, not attributes.
 */
using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [XmlRoot(ElementName = "Shortcuts")]
    [Serializable]
    public class EikonShortcutsXml
    {
        /// <summary>
        /// XmlElement on an array maps each item to a sibling element directly under the parent,
        /// with no wrapper element.
        /// </summary>
        [XmlElement(ElementName = "Component", Type = typeof(EikonShortcutsComponentNode))]
        public EikonShortcutsComponentNode[] Components { get; set; }
    }

    [Serializable]
    public class EikonShortcutsComponentNode
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "Shortcut", Type = typeof(EikonShortcutsShortcutNode))]
        public EikonShortcutsShortcutNode[] Shortcuts { get; set; }
    }

    [Serializable]
    public class EikonShortcutsShortcutNode
    {
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "Directory")]
        public string Directory { get; set; }

        [XmlElement(ElementName = "Target")]
        public string Target { get; set; }

        [XmlElement(ElementName = "Icon")]
        public string Icon { get; set; }

        [XmlElement(ElementName = "Arguments")]
        public string Arguments { get; set; }
    }
}
