/*
 * Registry read, write and delete helpers, plus access to system and user environment variables.
 * Every registry method takes an optional isRegView64 flag, false by default, that selects the
 * 64-bit registry view.
 */
using System.Windows;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security;
using System.Security.AccessControl;


namespace QUADARIO.EikonDM.Utilities
{        
    public interface IRegUtilities
    {
        bool RemoveRegistry(string registry, bool forceDeleteSubKeybool, bool isRegView64 = false);
        bool RemoveRegistryValue(string registryKey, string name, bool isRegView64 = false);
        bool RegistryExist(string registryKey, bool isRegView64 = false);
        bool WriteRegistry(string registryKey, string name, string value, RegistryValueKind valueKind, bool isRegView64 = false);
        bool WriteRegistrySubKey(string registryKey, bool isRegView64 = false);
        /// <summary>
        /// The value read is written into ref value, and the bool reports success.
        /// </summary>
        bool ReadRegistryValue(string keyName, string valueName, ref string value, bool isRegView64 = false);

        bool SetSystemEnvironmentVariable(string name, string value);

        bool SetUserEnvironmentVariable(string name, string value);

        /// <summary>
        /// The variable's value comes back through ref value.
        /// </summary>
        bool GetSystemEnvironmentVariable(string name, ref string value);
    }
}
