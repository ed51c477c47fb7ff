/*
 * Maps the update history XML: repeated Update records directly under the UpdateHistory root, plus
 * the latest check-for-update result. AppendNode grows the record array by one per call, keeping
 * earlier records in order.
 */
using System;
using System.Xml.Serialization;
using QUADARIO.EikonDM.Tools.Extension;

namespace QUADARIO.EikonDM.Data.Xml
{
    /// <summary>
    /// UpdatesHistory.xml: one Update element per install, uninstall or switch, and the last
    /// check-for-update result.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "UpdateHistory")]
    public class UpdateHistoryXml
    {
        /// <summary>
        /// XmlElement on an array writes each node as its own Update element under the root, with
        /// no wrapper element.
        /// </summary>
        [XmlElement("Update")]
        public UpdateNode[] Updates { get; set; }

        [XmlElement("UpdatesResult")]
        public UpdatesResult UpdatesResult { get; set; }

        /// <summary>
        /// Adds the node after the existing ones.
        /// </summary>
        public void AppendNode(UpdateNode node)
        {
            // A history with no Update elements deserializes to null; it is treated as empty, so
            // the first append gives a one-element array.
            UpdateNode[] updates = Updates ?? new UpdateNode[0];
            // Array.Resize copies into a new array one longer, so each append costs a full copy;
            // with 3 records the node lands at index 3 of a new 4-slot array.
            Array.Resize(ref updates, updates.Length + 1);
            updates[updates.Length - 1] = node;
            Updates = updates;
        }
    }

    [Serializable]
    public class UpdateNode
    {
        [XmlElement("Action")]
        public string Action { get; set; }

        [XmlElement("ActionDate")]
        public string ActionDate { get; set; }

        [XmlElement("InstallMethod")]
        public string InstallMethod { get; set; }

        [XmlElement("Type")]
        public string Type { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Version")]
        public string Version { get; set; }

        [XmlElement("Build")]
        public string Build { get; set; }
    }
}
