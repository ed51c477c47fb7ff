/*
 * Registry reads and writes behind IRegistry, each returning null or false on failure instead of
 * throwing. Every public method first checks the static VirtualRegistry.IsActivated flag and
 * forwards the call to VirtualRegistry.Instance when it is set. Otherwise it asks the hive loader
 * to resolve a root key, which takes the path by ref so it can rewrite it, and then works on the
 * rewritten path relative to that root. Write failures whose message mentions "volatile" set a
 * process-wide static flag that all instances share.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.System;
using System.Diagnostics.CodeAnalysis;
using System.Security.AccessControl;

namespace QUADARIO.EikonDM.Tools.Reg
{
    [ExcludeFromCodeCoverage]
    internal class RegistryImpl : IRegistry
    {
        /// <summary>
        /// Process-wide flag, set when a write failure message mentions "volatile"; it is never
        /// reset here.
        /// </summary>
        internal static bool IsFoundVolatileKey = false;

        /// <summary>
        /// Supplies root-key resolution for every method that is not redirected to the virtual
        /// registry.
        /// </summary>
        private readonly IHiveLoader _hiveloader;
        
        internal RegistryImpl()
        {
            // The loader is resolved once, at construction, and this instance keeps it; a later
            // change in what the provider returns does not reach it.
            _hiveloader = ObjectProvider.GetInstance<IHiveLoader>();
        }

        /// <summary>
        /// Every public method sends the call to VirtualRegistry when it is active; otherwise it
        /// returns null or false on any failure instead of throwing.
        /// </summary>
        public string[] GetSubKeyNames(string key, bool is64View = false)
        {
            // The flag is read on every call, so turning it on or off redirects later calls on an
            // existing instance.
            if(VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.GetSubKeyNames(key, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                // After this call, key holds whatever path the loader left in it, and that path is
                // what OpenSubKey receives.
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                // A null here means the root could not be resolved, which differs from an existing
                // key with no subkeys, where an empty array is returned.
                if (rootKey == null) return null;

                // Only the opened subkey is disposed; rootKey is never disposed in this method.
                using (RegistryKey subkey = rootKey.OpenSubKey(key))
                {
                    if (subkey == null) return null;

                    return subkey.GetSubKeyNames();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string[] GetValuesNames(string key, bool is64View = false)
        {
            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.GetValuesNames(key, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if(rootKey == null) return null;

                // Same flow as GetSubKeyNames, returning value names instead of subkey names.
                using(RegistryKey subkey = rootKey.OpenSubKey(key))
                {
                    if(subkey == null) return null;

                    return subkey.GetValueNames();
                }
            }
            catch(Exception) { return null; }
        }

        /// <summary>
        /// openSubKeyWritable is not passed on when the virtual registry handles the call.
        /// </summary>
        public bool ReadValue(string key, string valuename, out string value, bool is64View = false, bool openSubKeyWritable = false)
        {
            value = null;

            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.ReadValue(key, valuename, out value, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if(rootKey == null) return false;

                using(RegistryKey subkey = rootKey.OpenSubKey(key, openSubKeyWritable))
                {
                    if(subkey == null) return false;

                    // A missing value name gives null, which becomes false rather than an
                    // exception.
                    var o = subkey.GetValue(valuename);
                    if(o == null) return false;

                    // Non-string data is converted to text, so a DWord holding 42 yields "42".
                    value = o.ToString();
                    return true;
                }
            }
            catch(Exception) { return false; }
        }

        public bool ReadMultiStringValue(string key, string valuename, out string[] value, bool is64View = false)
        {
            value = null;

            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.ReadMultiStringValue(key, valuename, out value, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                // The key is opened read-only, since this method only reads.
                using (RegistryKey subkey = rootKey.OpenSubKey(key))
                {
                    // A missing subkey gives a null reference here, and the catch turns that into
                    // false.
                    if (subkey.GetValueKind(valuename) != RegistryValueKind.MultiString)
                        return false;

                    value = subkey.GetValue(valuename) as string[];
                    if(value != null) return true;
                }
            }
            catch (Exception) { return false; }

            // Reached only when the MultiString check passed but the cast produced null.
            return false;
        }

        /// <summary>
        /// Any failure, including denied access, reports false exactly like a missing key.
        /// </summary>
        public bool ExistKey(string key, bool is64View = false)
        {
            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.ExistKey(key, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                using (RegistryKey subkey = rootKey.OpenSubKey(key))
                {
                    return subkey != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool WriteKey(string key, bool is64View = false)
        {
            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.WriteKey(key, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                // CreateSubKey opens the key if it already exists, so an existing key also returns
                // true.
                using (rootKey.CreateSubKey(key))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool WriteKey(string key, RegistrySecurity rSecurity, bool is64View = false)
        {
            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.WriteKey(key, rSecurity, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                // RegistryKeyPermissionCheck.Default takes the permission check mode from the
                // parent key.
                using (rootKey.CreateSubKey(key, RegistryKeyPermissionCheck.Default, rSecurity))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A trimmed string with no quotes of the form "dword:N" is stored as a DWord, with N in
        /// hexadecimal as in a reg file, for example "dword:0000002a" becomes 42. A number that
        /// cannot be parsed leaves the original string with Unknown kind.
        /// </summary>
        public bool WriteValue(string key, string valuename, object value, bool is64View = false)
        {
            string strValue = value as string;
            RegistryValueKind kind = RegistryValueKind.Unknown;
            object formatvalue = value;
            if (strValue != null)
            {
                strValue = strValue.Trim();
                // A string containing any double quote skips dword detection and is written as
                // text, so "\"dword:1\"" is stored as a string.
                if (!strValue.Any(c => c == '"'))
                {
                    try
                    {
                        // The prefix test is case-sensitive, so "DWORD:1" stays a plain string.
                        if (strValue.StartsWith("dword:"))
                        {
                            // Only the text between the first and a second colon is parsed.
                            // Base-16 parsing also accepts the full 32-bit range, so
                            // "dword:ffffffff" becomes -1 and "dword:ff" becomes 255.
                            formatvalue = Convert.ToInt32(strValue.Split(':')[1], 16);
                            kind = RegistryValueKind.DWord;
                        }
                    }
                    catch (Exception) {}
                }
            }

            // Parsing happens before the virtual check, so both paths receive the converted
            // integer and its DWord kind.
            if (VirtualRegistry.IsActivated)
            {
                // An Unknown kind selects the virtual overload that takes no kind, leaving the
                // kind to be worked out there.
                if (kind != RegistryValueKind.Unknown)
                {
                    return VirtualRegistry.Instance.WriteValue(key, valuename, formatvalue, kind, is64View);
                }
                else
                {
                    return VirtualRegistry.Instance.WriteValue(key, valuename, formatvalue, is64View);
                }
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                // With kind Unknown, SetValue picks the registry type from the runtime type of the
                // value, for example String for a string and DWord for an int.
                using (var subKey = rootKey.OpenSubKey(key, true))
                {
                    // A missing subkey gives null and throws, and the catch returns false; this
                    // overload never creates the key.
                    subKey.SetValue(valuename, formatvalue, kind);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Volatile keys are detected only by the exception message text, which is
                // language-dependent.
                if (ex.Message.IndexOf("volatile", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    IsFoundVolatileKey = true;
                }
                return false;
            }
        }

        public bool WriteValue(string key, string valuename, object value, RegistryValueKind kind, bool is64View = false)
        {
            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.WriteValue(key, valuename, value, kind, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                // Unlike the other WriteValue overload, this one falls back to creating the key
                // when it cannot be opened writable.
                using(var subKey = rootKey.OpenSubKey(key, true))
                {
                    if(subKey == null)
                    {
                        // The missing key is created under the root key of the requested view.
                        using (var createdKey = rootKey.CreateSubKey(key))
                        {
                            // CreateSubKey also creates any missing parent keys of the path.
                            createdKey.SetValue(valuename, value, kind);
                        }
                        return true;
                    }
                    subKey.SetValue(valuename, value, kind);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Uses the same message-text check as the other overload, so either overload can
                // set the shared flag.
                if (ex.Message.IndexOf("volatile", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    IsFoundVolatileKey = true;
                }
                return false;
            }
        }

        public bool RemoveKey(string key, bool deletesubtree, bool is64View = false)
        {
            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.RemoveKey(key, deletesubtree, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                // DeleteSubKey without the subtree option throws when the key still has child
                // keys, and the catch turns that into false.
                if(deletesubtree)
                {
                    // With throwOnMissingSubKey set to false, a missing key still counts as
                    // success.
                    rootKey.DeleteSubKeyTree(key, false);
                }
                else
                {
                    // A missing key is not an error here either, because throwOnMissingSubKey is
                    // false.
                    rootKey.DeleteSubKey(key, false);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool RemoveValue(string key, string valuename, bool is64View = false)
        {
            if (VirtualRegistry.IsActivated)
            {
                return VirtualRegistry.Instance.RemoveValue(key, valuename, is64View);
            }

            try
            {
                RegistryKey rootKey = null;
                _hiveloader.GetRootKey(ref key, out rootKey, is64View);
                if (rootKey == null) return false;

                // The key must be opened writable, or DeleteValue would throw and the method would
                // return false.
                using (var subKey = rootKey.OpenSubKey(key, true))
                {
                    // throwOnMissingValue is true, so a missing value or key returns false.
                    subKey.DeleteValue(valuename, true);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
