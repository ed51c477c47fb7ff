/*
 * Registry reads and writes addressed by key path strings, each with an is64View flag that
 * defaults to false; most calls report success as a bool.
 */
using System.Security.AccessControl;

namespace QUADARIO.EikonDM.Tools.Reg
{
    public interface IRegistry
    {
        string[] GetSubKeyNames(string key, bool is64View = false);    
        string[] GetValuesNames(string key, bool is64View = false);
        /// <summary>
        /// Read value only when the call returns true.
        /// </summary>
        bool ReadValue(string key, string valuename, out string value, bool is64View = false, bool openSubKeyWritable = false);
        bool ReadMultiStringValue(string key, string valuename, out string[] value, bool is64View = false);
        bool ExistKey(string key, bool is64View = false);
        bool WriteKey(string key, bool is64View = false);
        bool WriteKey(string key, RegistrySecurity rSecurity, bool is64View = false);
        bool WriteValue(string key, string valuename, object value, bool is64View = false);
        /// <summary>
        /// Overload that names the RegistryValueKind; the other overload takes no kind.
        /// </summary>
        bool WriteValue(string key, string valuename, object value, Microsoft.Win32.RegistryValueKind kind, bool is64View = false);
        bool RemoveKey(string key, bool destroy, bool is64View = false);
        bool RemoveValue(string key, string valuename, bool is64View = false);
    }
}
