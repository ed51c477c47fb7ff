using System.Xml;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Tools.Extension
{
    /// <summary>
    /// The XmlUtilities helpers as extension methods on the nodes and documents they work on.
    /// </summary>
    public static class XmlExtension
    {
        public static int SetNodeChildText(this XmlNode node, string xPath, string text)
        {
            return XmlUtilities.SetNodeChildText(node, xPath, text);
        }

        public static string GetNodeChildText(this XmlNode node, string xPath, string defaultValue)
        {
            return XmlUtilities.GetNodeChildText(node, xPath, defaultValue);
        }

        public static int saveDocument(this XmlDocument document, string fileName)
        {
            return XmlUtilities.saveDocument(document, fileName, false);
        }
    }
}
