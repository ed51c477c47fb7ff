/*
 * Holds a path and an argument for a StartProcess message and renders them as XML. GetXml builds
 * the text by concatenation, escaping each value with SecurityElement.Escape so characters such as
 * less-than or ampersand become entities. A null value escapes to null and concatenates as an
 * empty element.
 */
using System;
using System.Security;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    [XmlRoot(ElementName = "StartProcess")]
    [Serializable]
    public class StartProceessMessageXml
    {
        [XmlElement("Path")]
        public string Path { get; set; }

        [XmlElement("Argument")]
        public string Argument { get; set; }

        public static StartProceessMessageXml Create(string path, string argument)
        {
            var messageXml = new StartProceessMessageXml
            {
                Path = path,
                Argument = argument
            };
            return messageXml;
        }

        public string GetXml()
        {
            var ret = "<StartProcess>";
            ret += "<Path>" + SecurityElement.Escape(Path) + "</Path>";
            ret += "<Argument>" + SecurityElement.Escape(Argument) + "</Argument>";
            ret += "</StartProcess>";
            return ret;
        }
    }
}
