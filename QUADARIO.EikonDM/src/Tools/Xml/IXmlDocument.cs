/*
 * Wraps XmlDocument and XmlNode behind two interfaces. IXmlDocument extends IXmlNode, so a
 * document can be passed wherever a node is expected. Loading comes in two styles: LoadXml and
 * LoadFromPath return the document so calls can be chained, while Load and
 * LoadFromAssemblyResource return an int.
 */
using System.Xml;

namespace QUADARIO.EikonDM.Tools.Xml
{
    interface IXmlDocument : IXmlNode
    {
        IXmlDocument Create();
        #region loading methodd
        IXmlDocument LoadXml(string xml);
        IXmlDocument LoadFromPath(string path);
        int Load(string path);
        int LoadFromAssemblyResource(string resourceName);
        #endregion


        int SetNodeChildText(string xpath, string text);
        int Save(string path, bool Reformating = false);

        string GetNodeChildText(string xPath, string defaultValue);
        bool SaveFromResourceToFile(string resourceName, string path);
        IXmlNode CreateNode(XmlNodeType type, string name, string namespaceURI);
        IXmlNodeList SelectNodes(string xpath);
        /// <summary>
        /// This XmlDocument-typed Instance hides the XmlNode-typed Instance inherited from
        /// IXmlNode. Code holding an IXmlDocument therefore gets the document type without a cast.
        /// </summary>
        XmlDocument Instance { get; }
    }

    interface IXmlNode
    {
        IXmlNode SelectSingleNode(string xPath);
        string InnerText { get; set; }
        string InnerXml { get; set; }
        void AppendChild(IXmlNode Node);
        global::System.Xml.XmlNode Instance { get; }

        string GetAttributeValue(string attributeName, string defaultValue);
        string GetNodeChildTextXML(string nodeName, string defaultValue);
    }
}
