// Stand-in for the platform's configuration provider: properties are nodes of one XML file,
// a name such as "DWA.Version" or "{User}DWA/Version" is the path DWA/Version; a "{source}" prefix
// records the source attribute. Changes stay in memory until FlushSource writes the file.
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace KobraProviderManager
{
    public class KobraConfigurationStore : IKobraPropertyProvider, IKobraXmlProvider, IKobraPropertyVersionProvider, KobraConfigProvider.ISourceHolder
    {
        /// <summary>The file behind the store: Kobra\Configuration.xml under the local application data folder.</summary>
        public static string Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Kobra", "Configuration.xml");

        private static readonly object Sync = new object();
        private static XmlDocument _document;
        private static string _loadedPath;

        private static XmlDocument Document
        {
            get
            {
                if (_document == null || _loadedPath != Path)
                {
                    _document = new XmlDocument();
                    if (File.Exists(Path))
                    {
                        _document.Load(Path);
                    }
                    else
                    {
                        _document.AppendChild(_document.CreateElement("Configuration"));
                    }
                    _loadedPath = Path;
                }
                return _document;
            }
        }

        private static string[] SplitName(string name, out string source)
        {
            source = null;
            if (name.StartsWith("{") && name.Contains("}"))
            {
                source = name.Substring(1, name.IndexOf('}') - 1);
                name = name.Substring(name.IndexOf('}') + 1);
            }
            return name.Split(new[] { '.', '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static XmlElement Find(string name, bool create, out string source)
        {
            XmlElement node = Document.DocumentElement;
            foreach (string part in SplitName(name, out source))
            {
                XmlElement child = node.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => string.Equals(e.Name, part, StringComparison.OrdinalIgnoreCase));
                if (child == null)
                {
                    if (!create)
                    {
                        return null;
                    }
                    child = (XmlElement)node.AppendChild(Document.CreateElement(XmlConvert.EncodeLocalName(part)));
                }
                node = child;
            }
            return node;
        }

        public string GetPropertyValue(string name)
        {
            lock (Sync)
            {
                string source;
                XmlElement node = Find(name, false, out source);
                return node == null ? string.Empty : node.InnerText;
            }
        }

        public void SetPropertyValue(string name, string value)
        {
            lock (Sync)
            {
                string source;
                XmlElement node = Find(name, true, out source);
                node.InnerText = value ?? string.Empty;
                if (!string.IsNullOrEmpty(source))
                {
                    node.SetAttribute("source", source);
                }
            }
        }

        public string GetXml(string name)
        {
            lock (Sync)
            {
                string source;
                XmlElement node = Find(name, false, out source);
                return node == null ? string.Empty : node.OuterXml;
            }
        }

        /// <summary>The value, with %VARIABLES% expanded when expand is true.</summary>
        public string GetPropertyVersionValue(bool expand, string name)
        {
            string value = GetPropertyValue(name);
            return expand ? Environment.ExpandEnvironmentVariables(value) : value;
        }

        /// <summary>Writes the store file (all sources share the one file).</summary>
        public void FlushSource(string source)
        {
            lock (Sync)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                Document.Save(Path);
            }
        }
    }
}

namespace KobraConfigProvider
{
    public interface ISourceHolder
    {
        void FlushSource(string source);
    }
}
