/*
 * Converts between LINQ to XML XDocument and DOM XmlDocument in both directions by streaming one
 * document's content through an XmlReader into the other.
 */
using System.Xml.Linq;
using System.Xml;

namespace QUADARIO.SystemTest.Utils
{
    public static class DocumentExtensions
    {
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // Skips nodes before the root element, such as comments or processing
                // instructions, so the result starts at the root.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }

        }
    }
}
