/*
 * Loads and saves XML-serialized objects of any reference type, from a file path or an open
 * reader, reporting success as a bool.
 */
using System.Xml;

namespace QUADARIO.EikonDM.Data.Xml
{
    public interface IXmlSerializer
    {
        /// <summary>
        /// Read objectXml only when the call returns true.
        /// </summary>
        bool TryLoad<T>(string filepath, out T objectXml) where T : class;
        bool TryLoad<T>(XmlTextReader textReader, out T objectXml) where T : class;
        bool Save<T>(string filepath, T xmlObject) where T : class;
        bool Save<T>(string filepath, T xmlObject, XmlWriterSettings xmlSettings) where T : class;
    }
}
