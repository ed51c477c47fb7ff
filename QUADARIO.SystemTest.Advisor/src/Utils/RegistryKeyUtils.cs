using System.Security.Permissions;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Advisor.Utils
{
    /// <summary>
    /// Registry Key utility functions.
    /// </summary>
    class RegistryKeyUtils
    {
        /// <summary>
        /// Gets the actual key value in a string format
        /// </summary>
        /// <param name="hive">RegistryHive (LocalMachine,CurrentUser, etc.)</param>
        /// <param name="keyPath">Registry key path (without hive)</param>
        /// <param name="keyName">the actual key to find.</param>
        /// <param name="viewType">(32 or 64 bit)</param>
        /// <returns>Key value.</returns>
        public static object GetRegistryValue(RegistryHive hive, string keyPath, string keyName, RegistryView viewType)
        {
            //make the registry view to the expected view (check MSDN for RegistryHive)
            var registryKey = RegistryKey.OpenBaseKey(hive, viewType);
            //open the actual key that we are looking for        
            registryKey = registryKey.OpenSubKey(keyPath);
            // OpenSubKey gives null when the path does not exist, and then the method returns
            // null.
            if (registryKey != null)
            {
                // GetValue gives null when the named value is missing, so a missing value and a
                // missing key look the same to the caller.
                return registryKey.GetValue(keyName);
            }
            return null;
        }

        /// <summary>
        /// Sets the registry value, creating the key if it does not exist.
        /// </summary>
        /// <param name="hive">RegistryHive (LocalMachine,CurrentUser, etc.)</param>
        /// <param name="keyPath">Registry key path (without hive)</param>
        /// <param name="keyName">the actual key to find.</param>
        /// <param name="viewType">(32 or 64 bit)</param>
        /// <param name="value">value.</param>        
        /// <param name="kind">value kind.</param>
        [PrincipalPermission(SecurityAction.Assert, Role = @"BUILTIN\Administrators")]        
        public static void SetRegistryValue(RegistryHive hive, string keyPath, string keyName, RegistryView viewType, object value, RegistryValueKind kind)
        {
            // The view chooses between the 32-bit and 64-bit registry on a 64-bit system; on a
            // 32-bit system only the 32-bit view exists.
            var registryKey = RegistryKey.OpenBaseKey(hive, viewType);
            //open the actual key that we want to change
            registryKey = registryKey.CreateSubKey(keyPath);
            // CreateSubKey opens the key for writing, creating any missing parts of the path along
            // the way.
            if (registryKey != null)
            {
                registryKey.SetValue(keyName, value, kind);
            }
        }
    }
}
