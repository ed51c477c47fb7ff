/*
 * Static XML and path helpers that read values from files on disk and turn failures into an empty
 * or default string instead of throwing. GetValue looks up a named variable in a settings file and
 * leaves the attribute read to GetNodeAttribute, while ReadFromXML takes any XPath and returns
 * node text. The private constructor keeps the class from being instantiated.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Xml;

namespace QUADARIO.EikonDM.Utils
{
    internal class EikonDMUtilities
    {
        private EikonDMUtilities()
        {

        }

        /// <summary>
        /// Returns the inner text of the first node matching xPath, or "" if the file is missing,
        /// cannot be loaded, the expression is invalid or nothing matches.
        /// </summary>
        public static string ReadFromXML(string fileName, string xPath)
        {
            string xPathValue = "";
            if (System.IO.File.Exists(fileName))
            {
                System.Xml.XmlDocument xmlfile = new System.Xml.XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                xmlfile.XmlResolver = null;
                try
                {
                    xmlfile.Load(fileName);
                    try
                    {
                        XmlNode node = xmlfile.SelectSingleNode(xPath);
                        if (node != null)
                        {
                            xPathValue = node.InnerText;
                        }
                    }
                    catch (XPathException )
                    {

                    }
                    
                }
                catch (Exception )
                {
                    
                }
            }
            return xPathValue;
        }

        /// <summary>
        /// Here xPath is used as a plain attribute name. sDefault is returned when the node is
        /// null, has no attributes, lacks that attribute or holds only whitespace in it, so Value="
        /// " yields sDefault.
        /// </summary>
        public static string GetNodeAttribute(XmlNode xmlNodeObj, string xPath, string sDefault)
        {
            string sAttr = sDefault;
            try
            {
                if (xmlNodeObj != null && xmlNodeObj.Attributes != null && xmlNodeObj.Attributes[xPath] != null && !string.IsNullOrWhiteSpace(xmlNodeObj.Attributes[xPath].InnerText))
                {
                    sAttr = xmlNodeObj.Attributes[xPath].InnerText;
                }
            }
            catch(Exception )
            {
            }
            return sAttr;
        }

        /// <summary>
        /// Trimming trailing backslashes first makes "C:\a\b\" give "C:\a" instead of "C:\a\b".
        /// When GetParent returns null, as for a root, or the path is invalid, the exception is
        /// caught and "" is returned.
        /// </summary>
        public static string GetParentFolder(string path)
        {
            try
            {
                //Trim any trailing slashes
                path = path.TrimEnd('\\');

                //Get the Parent Folder
                System.IO.DirectoryInfo parentFolder = System.IO.Directory.GetParent(path);

                return parentFolder.FullName;
            }
            catch (Exception )
            {
                return "";
            }
        }

        public static string GetValue(string path, string variable)
        {
            if (System.IO.File.Exists(path))
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(path))
                    {
                        xmlDoc.LoadXml(reader.ReadToEnd());
                        reader.Dispose();
                    }

                    // translate folds only A to Z, so together with the lowered input the Name
                    // match ignores case for ASCII letters only.
                    string caseFunc = "translate(@Name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')";
                    string lowered = variable.ToLowerInvariant();
                    // A name containing an apostrophe is wrapped in double quotes instead; a name
                    // holding both quote kinds yields an invalid expression, which is caught and
                    // gives an empty string.
                    string literal = lowered.Contains("'") ? "\"" + lowered + "\"" : "'" + lowered + "'";
                    // Matches Variable children of any Root element, so for "Theme" a node with
                    // Name="THEME" matches and its Value attribute is returned, or "" if it has
                    // none.
                    string xPath = "//Root/Variable[" + caseFunc + "=" + literal + "]";

                    XmlNode node = xmlDoc.SelectSingleNode(xPath);
                    return GetNodeAttribute(node, "Value", "");
                }
                catch (Exception )
                {

                }
            }
            return string.Empty;
        }
    }
}
