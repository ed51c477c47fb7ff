/*
 * XmlDocument and XmlNode helpers: loading from a URL, reading and writing attributes and child
 * text by XPath, saving, and removing children.
 */
using System;
using System.Xml;

namespace QUADARIO.EikonDM.Utilities
{
    public interface IXmlUtilities
    {
        /// <summary>
        /// The document is passed by ref, so the callee can assign a newly loaded instance to it.
        /// </summary>
        int loadDocumentFromUrl(ref XmlDocument XmlDocObj, string Url);
        String GetNodeAttribute(XmlNode xmlNodeObj, String xPath, String sDefault = "");
        String GetNodeChildText(XmlNode xmlNodeObj, String xPath, String sDefault = "");
        /// <summary>
        /// overwrite defaults to true.
        /// </summary>
        int WriteXmlStringToFile(string xmlContent, string filePath, Boolean overwrite = true);
        int saveDocument(XmlDocument XmlDocObj, String Filename, Boolean Reformat = false);
        XmlNodeList GetChildElement(XmlElement xmlNodeObj, String xPath);
        Boolean SetNodeAttribute(XmlNode xmlNodeObj, String xPath, string value);
        int SetNodeChildText(XmlNode xmlNodeObj, String xPath, String sValue);
        void RemoveChildren(XmlNode xmlNodeObj);
    }
}
