using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Security.AccessControl;
using Microsoft.Win32;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Tools.Reg
{
    /// <summary>
    /// A registry context whose changes are kept in VirtualKeys and written by Flush. While one is
    /// open (from creation to Dispose) RegistryImpl sends every call to it. Keys that are written
    /// are created at once; their values and the deletions wait for Flush.
    /// </summary>
    internal class VirtualRegistry : IVirtualRegistry
    {
        private readonly IHiveLoader _hiveLoader;
        private readonly Dictionary<string, VirtualKey> _keys = new Dictionary<string, VirtualKey>(StringComparer.OrdinalIgnoreCase);

        public VirtualRegistry()
        {
            _hiveLoader = ObjectProvider.GetInstance<IHiveLoader>();
            Instance = this;
        }

        public static VirtualRegistry Instance { get; private set; }

        public static bool IsActivated
        {
            get { return Instance != null; }
        }

        /// <summary>
        /// The cached key, opened from the registry on first use (and created there when create
        /// is set); null when it neither exists nor is created.
        /// </summary>
        private VirtualKey GetKey(string key, bool is64View, bool create, RegistrySecurity security = null)
        {
            RegistryKey root;
            string path = key;
            if (!_hiveLoader.GetRootKey(ref path, out root, is64View) || root == null)
            {
                return null;
            }
            path = path.Trim('\\');
            string id = root.Name + (is64View ? "|64|" : "|32|") + path;
            VirtualKey virtualKey;
            if (_keys.TryGetValue(id, out virtualKey) && (virtualKey.Key != null || !create))
            {
                return virtualKey;
            }
            RegistryKey registryKey = root.OpenSubKey(path, true);
            if (registryKey == null && create)
            {
                registryKey = security == null ? root.CreateSubKey(path) : root.CreateSubKey(path, RegistryKeyPermissionCheck.Default, security);
            }
            var parent = virtualKey == null ? null : virtualKey.Parent;
            virtualKey = new VirtualKey(path, root, registryKey, is64View);
            int slash = path.LastIndexOf('\\');
            virtualKey.Parent = parent ?? (slash > 0 ? GetKey(key.Substring(0, key.TrimEnd('\\').LastIndexOf('\\')), is64View, false) : null);
            _keys[id] = virtualKey;
            return virtualKey;
        }

        public string[] GetSubKeyNames(string key, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, false);
            if (virtualKey == null || !virtualKey.Exists)
            {
                return null;
            }
            var cached = virtualKey.SubKeys.ToDictionary(sub => sub.KeyPath.Substring(sub.KeyPath.LastIndexOf('\\') + 1), sub => sub.Exists, StringComparer.OrdinalIgnoreCase);
            IEnumerable<string> names = virtualKey.Key == null ? new string[0] : virtualKey.Key.GetSubKeyNames();
            return names.Where(name => !cached.ContainsKey(name)).Concat(cached.Where(sub => sub.Value).Select(sub => sub.Key)).ToArray();
        }

        public string[] GetValuesNames(string key, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, false);
            if (virtualKey == null || !virtualKey.Exists || virtualKey.Key == null)
            {
                return null;
            }
            string value;
            return virtualKey.Key.GetValueNames().Where(name => virtualKey.Read(name, out value)).ToArray();
        }

        public bool ReadValue(string key, string valuename, out string value, bool is64View = false, bool openSubKeyWritable = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, false);
            value = null;
            return virtualKey != null && virtualKey.Read(valuename, out value);
        }

        public bool ReadMultiStringValue(string key, string valuename, out string[] value, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, false);
            value = null;
            return virtualKey != null && virtualKey.ReadMultiString(valuename, out value);
        }

        public bool ExistKey(string key, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, false);
            return virtualKey != null && virtualKey.Exists;
        }

        public bool WriteKey(string key, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, true);
            return virtualKey != null && virtualKey.Write();
        }

        public bool WriteKey(string key, RegistrySecurity rSecurity, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, true, rSecurity);
            return virtualKey != null && virtualKey.Write();
        }

        public bool WriteValue(string key, string valuename, object value, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, true);
            return virtualKey != null && virtualKey.Write(valuename, value);
        }

        public bool WriteValue(string key, string valuename, object value, RegistryValueKind kind, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, true);
            return virtualKey != null && virtualKey.Write(valuename, value, kind);
        }

        public bool RemoveKey(string key, bool deletesubtree, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, false);
            return virtualKey != null && virtualKey.Delete(deletesubtree);
        }

        public bool RemoveValue(string key, string valuename, bool is64View = false)
        {
            VirtualKey virtualKey = GetKey(key, is64View, false);
            return virtualKey != null && virtualKey.Delete(valuename);
        }

        /// <summary>
        /// Writes every change to the registry (each top key commits its subkeys) and starts again
        /// from the registry.
        /// </summary>
        public void Flush()
        {
            foreach (VirtualKey virtualKey in _keys.Values.Where(k => k.Parent == null).ToList())
            {
                virtualKey.Commit();
            }
            DisposeKeys();
        }

        /// <summary>
        /// Ends the context; changes not flushed are dropped.
        /// </summary>
        public void Dispose()
        {
            DisposeKeys();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void DisposeKeys()
        {
            foreach (VirtualKey virtualKey in _keys.Values)
            {
                virtualKey.Dispose();
            }
            _keys.Clear();
        }
    }
}
