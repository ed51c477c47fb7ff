using System;
using System.Xml.Serialization;

namespace QUADARIO.EikonDM.Data.Xml
{
    /// <summary>
    /// TRD_Location.xml and EikonRootXMLLocation.xml: the path of another xml file.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Root")]
    public class LocationXml
    {
        [XmlElement("Location")]
        public string Location { get; set; }
    }
}
