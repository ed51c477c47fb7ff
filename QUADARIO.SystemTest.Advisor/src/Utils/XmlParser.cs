/*
 * Reads typed values from XML attributes, falling back to a default instead of throwing when an
 * attribute is absent or malformed.
 */
namespace QUADARIO.SystemTest.Advisor.Utils
    {
    using System;
    using System.Xml.Linq;

    public static class XmlParser
        {
        /// <summary>
        /// An absent attribute gives true. A present one gives true only if it lowercases to
        /// "true", so "True" is true while "yes" or " true" is false.
        /// </summary>
        public static bool ParseBoolAttribute(XElement node, string attributeName)
            {
            if (node == null)
                throw new ArgumentNullException("node");
            if (string.IsNullOrEmpty(attributeName))
                throw new ArgumentException("attributeName");

            bool result = true;
            if (node.Attribute(attributeName) != null)
                {
                if (node.Attribute(attributeName).Value.ToLower() == "true")
                    result = true;
                else
                    result = false;
                }
            return result;
            }

        /// <summary>
        /// An absent attribute, non-numeric text or overflow gives 0. For example, "12" gives 12
        /// but "abc" gives 0.
        /// </summary>
        public static int ParseIntAttribute(XElement node, string attributeName)
            {
            if (node == null)
                throw new ArgumentNullException("node");
            if (string.IsNullOrEmpty(attributeName))
                throw new ArgumentException("attributeName");

            int result = 0;
            if (node.Attribute(attributeName) != null)
                {
                int val = 0;
                if (int.TryParse(node.Attribute(attributeName).Value,  out val))
                    {
                    result = val;
                    }
                }
            return result;
            }
        }

    }
