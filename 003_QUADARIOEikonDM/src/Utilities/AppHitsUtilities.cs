using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Counts how often the applications and their features are used. SubmitAppHits counts in
    /// memory; SaveAppHits adds the counts to AppHits.xml in the user's Eikon Data folder
    /// (&lt;Hit App="" Feature="" Count="" LastUsed=""/&gt;) and starts counting again.
    /// </summary>
    public static class AppHitsUtilities
    {
        private static readonly Dictionary<Tuple<string, string>, int> Hits = new Dictionary<Tuple<string, string>, int>();

        public static string AppHitsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Minerex Calleria\Eikon Data", "AppHits.xml");

        public static void SubmitAppHits(string application, string feature)
        {
            lock (Hits)
            {
                var key = Tuple.Create(application ?? string.Empty, feature ?? string.Empty);
                int count;
                Hits.TryGetValue(key, out count);
                Hits[key] = count + 1;
            }
        }

        public static void SaveAppHits()
        {
            lock (Hits)
            {
                XDocument document = File.Exists(AppHitsFile) ? XDocument.Load(AppHitsFile) : new XDocument(new XElement("AppHits"));
                string now = DateTime.UtcNow.ToString("o");
                foreach (var hit in Hits)
                {
                    XElement element = document.Root.Elements("Hit").FirstOrDefault(e => (string)e.Attribute("App") == hit.Key.Item1 && (string)e.Attribute("Feature") == hit.Key.Item2);
                    if (element == null)
                    {
                        element = new XElement("Hit", new XAttribute("App", hit.Key.Item1), new XAttribute("Feature", hit.Key.Item2), new XAttribute("Count", 0));
                        document.Root.Add(element);
                    }
                    element.SetAttributeValue("Count", (int)element.Attribute("Count") + hit.Value);
                    element.SetAttributeValue("LastUsed", now);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(AppHitsFile));
                document.Save(AppHitsFile);
                Hits.Clear();
            }
        }
    }
}
