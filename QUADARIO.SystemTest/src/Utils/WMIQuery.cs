/*
 * Runs a WMI query and reads one property of its first result; the public methods wrap the private
 * reader to give a string or a uint. A failed query is logged as an error and, like an empty
 * result or a null property, reaches the wrappers as null.
 */
using System;
using System.Management;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Reads one property of the first object a WMI query returns.
    /// </summary>
    public static class WMIQuery
    {
        /// <summary>
        /// Returns "" when the query fails or returns nothing.
        /// </summary>
        public static string GetWMIStringValue(string query, string property)
        {
            object value = GetWMIValue(query, property);
            return value == null ? string.Empty : value.ToString();
        }

        public static bool GetWMIUInt32Value(string query, string property, out uint value)
        {
            // Zeroing first leaves the out value defined when false is returned.
            value = 0;
            object result = GetWMIValue(query, property);
            if (result == null)
            {
                return false;
            }
            // This conversion runs outside GetWMIValue's try, so a value that does not convert
            // throws to the caller.
            value = Convert.ToUInt32(result);
            return true;
        }

        private static object GetWMIValue(string query, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementBaseObject item in searcher.Get())
                    {
                        // Returning inside the loop reads only the first object and still disposes
                        // the searcher.
                        return item[property];
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("WMIQuery: [{0}] failed: {1}", query, e.Message);
            }
            return null;
        }
    }
}
