/*
 * Reads the Windows registry without throwing. Each helper opens the hive root in the chosen 32-
 * or 64-bit view and then opens the subkey read-only. A missing key, a missing value or any
 * exception becomes an empty result, and an exception also writes a trace message.
 */
using System;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Utils
{
    public static class RegistryKeyUtils
    {
        /// <summary>
        /// The value as text, or null when the key or the value is missing.
        /// </summary>
        public static string GetRegistryValue(RegistryHive hive, string keyPath, string valueName, RegistryView view = RegistryView.Default)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(keyPath))
                {
                    // A missing key and a missing value both end as null here, so callers cannot
                    // tell them apart.
                    object value = key == null ? null : key.GetValue(valueName);
                    // Every value kind goes through ToString, so a REG_DWORD holding 5 comes back
                    // as "5".
                    return value == null ? null : value.ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Trace("RegistryKeyUtils.GetRegistryValue(): {0}\\{1} [{2}]: {3}", hive, keyPath, valueName, e.Message);
                return null;
            }
        }

        /// <summary>
        /// An empty array when the key is missing.
        /// </summary>
        public static string[] GetSubKeysNames(RegistryHive hive, string keyPath, RegistryView view)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(keyPath))
                {
                    // Only the names of the immediate subkeys are returned, with no recursion.
                    return key == null ? new string[0] : key.GetSubKeyNames();
                }
            }
            catch (Exception e)
            {
                Logger.Trace("RegistryKeyUtils.GetSubKeysNames(): {0}\\{1}: {2}", hive, keyPath, e.Message);
                return new string[0];
            }
        }
    }
}
