/*
 * Turns a full key name into a registry hive, opened in the requested 32/64-bit view, plus the
 * sub-key path below it. It then reads the value, or creates the key and writes the value. Each
 * call opens and disposes its own base key and sub-key, so no handle outlives a call.
 */
using System;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// Reads and writes values under full key names as a .reg file writes them
    /// ("HKEY_CURRENT_USER\Software\...") in the given registry view.
    /// </summary>
    public class RegistryResource : IRegisty
    {
        /// <summary>
        /// Text before the first backslash picks the hive; long and short root names are accepted
        /// in any case. The rest becomes the sub-key, so "HKCU\Software\X" gives CurrentUser and
        /// "Software\X", and a bare root gives an empty sub-key. An unknown root throws
        /// ArgumentException, which GetValue lets through and SetValue turns into false.
        /// </summary>
        private static RegistryKey OpenBaseKey(string keyName, RegistryView registryView, out string subKey)
        {
            var separator = keyName.IndexOf('\\');
            var root = separator < 0 ? keyName : keyName.Substring(0, separator);
            subKey = separator < 0 ? string.Empty : keyName.Substring(separator + 1);
            RegistryHive hive;
            switch (root.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": case "HKLM": hive = RegistryHive.LocalMachine; break;
                case "HKEY_CURRENT_USER": case "HKCU": hive = RegistryHive.CurrentUser; break;
                case "HKEY_CLASSES_ROOT": case "HKCR": hive = RegistryHive.ClassesRoot; break;
                case "HKEY_USERS": case "HKU": hive = RegistryHive.Users; break;
                default: throw new ArgumentException("Unknown registry root: " + root);
            }
            return RegistryKey.OpenBaseKey(hive, registryView);
        }

        public object GetValue(string keyName, string valueName, object defaultValue, RegistryView registryView = RegistryView.Default)
        {
            string subKey;
            using (var baseKey = OpenBaseKey(keyName, registryView, out subKey))
            using (var key = baseKey.OpenSubKey(subKey))
            {
                // A missing key and a missing value in an existing key both give defaultValue.
                return key == null ? defaultValue : key.GetValue(valueName, defaultValue);
            }
        }

        /// <summary>
        /// Creates the key when missing; false when the write fails.
        /// </summary>
        public bool SetValue(string keyName, string valueName, object value, RegistryView registryView = RegistryView.Default)
        {
            try
            {
                string subKey;
                using (var baseKey = OpenBaseKey(keyName, registryView, out subKey))
                using (var key = baseKey.CreateSubKey(subKey))
                {
                    // CreateSubKey opens an existing key or creates the whole path.
                    // RegistryKey.SetValue infers the value kind from the object's type, for
                    // example DWord for an int.
                    key.SetValue(valueName, value);
                }
                return true;
            }
            catch (Exception e)
            {
                // Every failure, including an unknown root or denied access, is logged and
                // reported as false rather than thrown.
                Logger.Error("RegistryResource.SetValue(): " + e.Message);
                return false;
            }
        }
    }
}
