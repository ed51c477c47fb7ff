using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Counts the uses of an application and its features: hits are submitted in memory and
    /// saved, added to the counts already kept, in AppHits.xml of the user's Eikon data folder.
    /// </summary>
    public static class AppHitsUtilities
    {
        private static readonly Dictionary<string, int> hits = new Dictionary<string, int>();

        private static string AppHitsFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data", "AppHits.xml");
            }
        }

        /// <summary>
        /// An empty feature counts the application itself.
        /// </summary>
        public static void SubmitAppHits(string appName, string feature)
        {
            string key = appName + "|" + feature;
            int count;
            hits.TryGetValue(key, out count);
            hits[key] = count + 1;
        }

        /// <summary>
        /// Adds the submitted hits to the file and forgets them.
        /// </summary>
        public static void SaveAppHits()
        {
            var document = new XmlDocument();
            if (File.Exists(AppHitsFile))
            {
                document.Load(AppHitsFile);
            }
            else
            {
                document.AppendChild(document.CreateElement("AppHits"));
                Directory.CreateDirectory(Path.GetDirectoryName(AppHitsFile));
            }

            foreach (var hit in hits)
            {
                string[] names = hit.Key.Split('|');
                XmlElement node = null;
                foreach (XmlElement item in document.DocumentElement.SelectNodes("Hit"))
                {
                    if (item.GetAttribute("App") == names[0] && item.GetAttribute("Feature") == names[1])
                    {
                        node = item;
                    }
                }
                if (node == null)
                {
                    node = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement("Hit"));
                    node.SetAttribute("App", names[0]);
                    node.SetAttribute("Feature", names[1]);
                    node.SetAttribute("Count", "0");
                }
                node.SetAttribute("Count", (int.Parse(node.GetAttribute("Count")) + hit.Value).ToString());
                node.SetAttribute("LastDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            }
            document.Save(AppHitsFile);
            hits.Clear();
        }
    }
}
