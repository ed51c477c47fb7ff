/*
 * Thin registry-key contract that opens base keys by hive and view and subkeys by name, both
 * returning this interface, and reads values as object.
 */
using System;
using Microsoft.Win32;

namespace QUADARIO.EikonDM.Tools.Reg
{
    interface IRegistryKey
    {
        IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view);
        IRegistryKey OpenSubKey(string name, bool writable);
        Object GetValue(string name);
    }  
}
