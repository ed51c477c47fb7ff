/*
 * Wraps XmlSerializer behind TryLoad and Save so that callers branch on a bool. Loading from a
 * path opens an XmlTextReader with DTDs prohibited and no resolver, then hands it to the reader
 * overload. Saving creates the target folder, drops the default xmlns declarations, and by default
 * writes indented UTF-8 with no byte-order mark.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Data.Product
{
    /// <summary>
    /// Reads and writes the product's xml files (EikonRoot.xml, Eikon.xml, UpdatesHistory.xml...)
    /// with XmlSerializer. Failures are reported by the bool result, never thrown.
    /// </summary>
    internal class EikonDmSerializer : IXmlSerializer
    {
        public bool TryLoad<T>(string filepath, out T objectXml) where T : class
        {
            // The out value is null on every failure path, so a false result always comes with
            // null.
            objectXml = null;
            try
            {
                // A missing file returns false without an exception being thrown.
                if (!File.Exists(filepath))
                {
                    return false;
                }
                // With DTDs prohibited, a document containing a DOCTYPE makes the reader throw,
                // and that is caught as false. With no resolver, no external resource is fetched.
                using (var textReader = new XmlTextReader(filepath) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
                {
                    return TryLoad(textReader, out objectXml);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool TryLoad<T>(XmlTextReader textReader, out T objectXml) where T : class
        {
            objectXml = null;
            try
            {
                // Malformed xml makes Deserialize throw, which is caught as false. The as cast
                // gives null, and so false, if the result is not a T.
                objectXml = new XmlSerializer(typeof(T)).Deserialize(textReader) as T;
                return objectXml != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Save<T>(string filepath, T xmlObject) where T : class
        {
            // UTF8Encoding(false) writes no byte-order mark at the start of the file.
            return Save(filepath, xmlObject, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) });
        }

        public bool Save<T>(string filepath, T xmlObject, XmlWriterSettings xmlSettings) where T : class
        {
            try
            {
                // For a bare file name the folder is empty, so no directory is created and the
                // file is written relative to the current directory.
                string folder = Path.GetDirectoryName(filepath);
                if (!string.IsNullOrEmpty(folder))
                {
                    // CreateDirectory creates any missing parent folders and does nothing if the
                    // folder already exists.
                    Directory.CreateDirectory(folder);
                }
                var namespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // its xsi and xsd declarations to the root element.
                namespaces.Add(string.Empty, string.Empty);
                using (var writer = XmlWriter.Create(filepath, xmlSettings))
                {
                    // The writer is disposed before true is returned, so the file is complete when
                    // the caller reads it.
                    new XmlSerializer(typeof(T)).Serialize(writer, xmlObject, namespaces);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
