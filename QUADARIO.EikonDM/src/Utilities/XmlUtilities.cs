using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// XML helpers over XmlDocument. The int results are 0 for success and -1 for failure.
    /// </summary>
    public static class XmlUtilities
    {
        private const int Ok = 0;
        private const int Failed = -1;

        public static XmlDocument CreateXmlDocument()
        {
            return new XmlDocument();
        }

        /// <summary>
        /// Loads the document from a file path or a URL into xmlDocObj.
        /// </summary>
        public static int loadDocumentFromUrl(ref XmlDocument xmlDocObj, string url)
        {
            try
            {
                var document = new XmlDocument();
                document.Load(url);
                xmlDocObj = document;
                return Ok;
            }
            catch (Exception)
            {
                return Failed;
            }
        }

        /// <summary>
        /// The loaded document, or null when it cannot be read.
        /// </summary>
        public static XmlDocument loadDocumentFromUrl(string url)
        {
            XmlDocument document = null;
            return loadDocumentFromUrl(ref document, url) == Ok ? document : null;
        }

        public static XmlDocument loadDocumentFromString(string xml)
        {
            XmlDocument document = null;
            return loadDocumentFromString(ref document, xml) == Ok ? document : null;
        }

        public static int loadDocumentFromString(ref XmlDocument xmlDocObj, string xml)
        {
            try
            {
                var document = new XmlDocument();
                document.LoadXml(xml);
                xmlDocObj = document;
                return Ok;
            }
            catch (Exception)
            {
                return Failed;
            }
        }

        /// <summary>
        /// Saves the document, creating its folder; reformat writes it indented.
        /// </summary>
        public static int saveDocument(XmlDocument xmlDocObj, string filename, bool reformat = false)
        {
            try
            {
                string folder = Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                if (File.Exists(filename))
                {
                    File.SetAttributes(filename, FileAttributes.Normal);
                }
                if (reformat)
                {
                    using (var writer = XmlWriter.Create(filename, new XmlWriterSettings { Indent = true }))
                    {
                        xmlDocObj.Save(writer);
                    }
                }
                else
                {
                    xmlDocObj.Save(filename);
                }
                return Ok;
            }
            catch (Exception)
            {
                return Failed;
            }
        }

        /// <summary>
        /// Writes the XML text to the file; it must be well-formed. An existing file is kept unless
        /// overwrite is set.
        /// </summary>
        public static int WriteXmlStringToFile(string xmlContent, string filePath, bool overwrite = true)
        {
            var document = new XmlDocument();
            if (loadDocumentFromString(ref document, xmlContent) != Ok || (File.Exists(filePath) && !overwrite))
            {
                return Failed;
            }
            return saveDocument(document, filePath, false);
        }

        /// <summary>
        /// The text of the first node at xPath in the file, or empty.
        /// </summary>
        public static string ReadFromXML(string filePath, string xPath)
        {
            var document = new XmlDocument();
            if (loadDocumentFromUrl(ref document, filePath) != Ok)
            {
                return string.Empty;
            }
            return GetNodeChildText(document, xPath, string.Empty);
        }

        public static string GetNodeAttribute(XmlNode xmlNodeObj, string attributeName, string sDefault)
        {
            XmlAttribute attribute = xmlNodeObj == null || xmlNodeObj.Attributes == null ? null : xmlNodeObj.Attributes[attributeName];
            return attribute == null ? sDefault : attribute.Value;
        }

        public static bool SetNodeAttribute(XmlNode xmlNodeObj, string attributeName, string value)
        {
            var element = xmlNodeObj as XmlElement;
            if (element == null)
            {
                return false;
            }
            element.SetAttribute(attributeName, value);
            return true;
        }

        public static string GetNodeChildText(XmlNode xmlNodeObj, string xPath, string sDefault)
        {
            XmlNode node = xmlNodeObj == null ? null : xmlNodeObj.SelectSingleNode(xPath);
            return node == null ? sDefault : node.InnerText;
        }

        public static string GetNodeChildTextXML(XmlNode xmlNodeObj, string xPath, string sDefault)
        {
            XmlNode node = xmlNodeObj == null ? null : xmlNodeObj.SelectSingleNode(xPath);
            return node == null ? sDefault : node.InnerXml;
        }

        /// <summary>
        /// Sets the text of the first node at xPath; a missing node on a plain path ("A/B") is
        /// created. -1 when there is no node and it cannot be created.
        /// </summary>
        public static int SetNodeChildText(XmlNode xmlNodeObj, string xPath, string sValue)
        {
            XmlNode node = GetOrCreateChild(xmlNodeObj, xPath);
            if (node == null)
            {
                return Failed;
            }
            node.InnerText = sValue ?? string.Empty;
            return Ok;
        }

        /// <summary>
        /// Sets the inner XML of the first node at xPath, creating it as SetNodeChildText does.
        /// </summary>
        public static void SetNodeChildXML(XmlNode xmlNodeObj, string xPath, string xml)
        {
            XmlNode node = GetOrCreateChild(xmlNodeObj, xPath);
            if (node != null)
            {
                node.InnerXml = xml ?? string.Empty;
            }
        }

        public static XmlNodeList GetChildElement(XmlElement xmlNodeObj, string xPath)
        {
            return xmlNodeObj.SelectNodes(xPath);
        }

        public static void RemoveChildren(XmlNode xmlNodeObj)
        {
            while (xmlNodeObj.HasChildNodes)
            {
                xmlNodeObj.RemoveChild(xmlNodeObj.FirstChild);
            }
        }

        private static XmlNode GetOrCreateChild(XmlNode xmlNodeObj, string xPath)
        {
            if (xmlNodeObj == null)
            {
                return null;
            }
            XmlNode node = xmlNodeObj.SelectSingleNode(xPath);
            if (node != null)
            {
                return node;
            }
            string[] names = xPath.Split('/');
            if (names.Any(name => name.Length == 0 || name.IndexOfAny(new[] { '[', '@', '*', '.', ':', '(' }) >= 0))
            {
                return null;
            }
            XmlDocument document = xmlNodeObj as XmlDocument ?? xmlNodeObj.OwnerDocument;
            node = xmlNodeObj;
            foreach (string name in names)
            {
                node = node.SelectSingleNode(name) ?? node.AppendChild(document.CreateElement(name));
            }
            return node;
        }
    }
}
