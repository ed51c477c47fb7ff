/*
 * Exposes the registry and environment helpers of RegUtilities on the shared Utilities object
 * through IRegUtilities. Each member passes its arguments through unchanged, including the
 * isRegView64 default of false and ref values, so interface callers reach the same static code
 * that RegistryManager calls directly.
 */
using Microsoft.Win32;

namespace QUADARIO.EikonDM.Utilities
{
    public partial class Utilities : IRegUtilities
    {
        /// <summary>
        /// The flag goes through as the second argument; RegistryManager passes true for keys a
        /// .reg file deletes and false for keys it has emptied.
        /// </summary>
        public bool RemoveRegistry(string registry, bool forceDeleteSubKeybool, bool isRegView64 = false)
        {
            return RegUtilities.RemoveRegistry(registry, forceDeleteSubKeybool, isRegView64);
        }

        public bool RemoveRegistryValue(string registryKey, string name, bool isRegView64 = false)
        {
            return RegUtilities.RemoveRegistryValue(registryKey, name, isRegView64);
        }

        public bool RegistryExist(string registryKey, bool isRegView64 = false)
        {
            return RegUtilities.RegistryExist(registryKey, isRegView64);
        }

        public bool WriteRegistry(string registryKey, string name, string value, RegistryValueKind valueKind, bool isRegView64 = false)
        {
            return RegUtilities.WriteRegistry(registryKey, name, value, valueKind, isRegView64);
        }

        public bool WriteRegistrySubKey(string registryKey, bool isRegView64 = false)
        {
            return RegUtilities.WriteRegistrySubKey(registryKey, isRegView64);
        }

        /// <summary>
        /// value is passed by ref, so its incoming content reaches the helper and any change the
        /// helper makes reaches the caller.
        /// </summary>
        public bool ReadRegistryValue(string keyName, string valueName, ref string value, bool isRegView64 = false)
        {
            return RegUtilities.ReadRegistryValue(keyName, valueName, ref value, isRegView64);
        }

        public bool SetSystemEnvironmentVariable(string name, string value)
        {
            return RegUtilities.SetSystemEnvironmentVariable(name, value);
        }

        public bool SetUserEnvironmentVariable(string name, string value)
        {
            return RegUtilities.SetUserEnvironmentVariable(name, value);
        }

        public bool GetSystemEnvironmentVariable(string name, ref string value)
        {
            return RegUtilities.GetSystemEnvironmentVariable(name, ref value);
        }
    }
}
