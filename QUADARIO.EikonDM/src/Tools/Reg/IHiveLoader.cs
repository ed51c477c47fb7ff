/*
 * Opens registry root keys in the 32-bit or 64-bit view and loads or unloads user hives under a
 * key name.
 */
using Microsoft.Win32;

namespace QUADARIO.EikonDM.Tools.Reg
{
    public interface IHiveLoader
    {
        RegistryKey GetCurrentUserKey(bool is64View = false);       
        RegistryKey GetLocalMachineKey(bool is64View = false);          
        RegistryKey GetClassesRootKey(bool is64View = false);
        RegistryKey GetUsersKey(bool is64View = false);
        /// <summary>
        /// key is passed by ref, so the caller's string may be changed by the call.
        /// </summary>
        bool GetRootKey(ref string key, out RegistryKey rootkey, bool is64View = false);
        bool LoadUserHive(string key, string filepath);
        bool UnloadUserHive(string key);
        bool UnloadUserHives();
    }
}
