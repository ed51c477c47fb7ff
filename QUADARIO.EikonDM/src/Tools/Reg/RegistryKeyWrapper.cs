/*
 * Wraps a registry key behind IRegistryKey so that failures become return values instead of
 * exceptions. The public constructor gives an empty wrapper meant for OpenBaseKey; each opened key
 * is wrapped by the private constructor, and deeper keys are reached by chaining OpenSubKey.
 */
using System;
using Microsoft.Win32;

namespace QUADARIO.EikonDM.Tools.Reg
{
    class RegistryKeyWrapper : IRegistryKey
    {
        private readonly RegistryKey _registryKey;

        public RegistryKeyWrapper()
        {
            _registryKey = null;
        }

        private RegistryKeyWrapper(RegistryKey registryKey)
        {
            _registryKey = registryKey;
        }

        public IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view)
        {
            try
            {
                return new RegistryKeyWrapper(RegistryKey.OpenBaseKey(hKey, view));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public IRegistryKey OpenSubKey(string name, bool writable)
        {
            // An empty wrapper cannot open sub keys, so callers get null just as for an absent
            // key.
            if (_registryKey == null)
                return null;

            try
            {
                RegistryKey subKey = _registryKey.OpenSubKey(name, writable);
                return subKey == null ? null : new RegistryKeyWrapper(subKey);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object GetValue(string name)
        {
            // An empty wrapper or a read error yields an empty string, while an absent value name
            // passes through RegistryKey.GetValue, which returns null.
            if (_registryKey == null)
                return string.Empty;

            try
            {
                return _registryKey.GetValue(name);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
