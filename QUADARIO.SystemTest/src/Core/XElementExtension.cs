using System.Xml.Linq;

namespace QUADARIO.SystemTest.Core
{
    /// <summary>
    /// The recursion visits every element once, so the cost grows with tree size.
    /// </summary>
    internal static class XElementExtension
	{
        /// <summary>
        /// Add the specified xmlns to descendant elements that don't have any namespaces.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="xmlns"></param>
        public static void SetDefaultXmlNamespace(this XElement element, XNamespace xmlns)
        {
            if (element.Name.NamespaceName == string.Empty)
            {
                element.Name = xmlns + element.Name.LocalName;
            }

            foreach (var e in element.Elements())
            {
                SetDefaultXmlNamespace(e, xmlns);
            }
        }
    }
}
