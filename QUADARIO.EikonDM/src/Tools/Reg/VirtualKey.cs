/*
 * Stages changes to a registry key and its child keys in memory, and applies them only when Commit
 * is called. A tree of VirtualKey nodes is built through Parent, which links a node into its
 * parent's SubKeys and passes down a pending subtree deletion. Reads go first to a per-key cache
 * of RegistryValue entries. They fall back to the open RegistryKey only while the key has not been
 * deleted in memory. Write and Delete change only the cache and flags, never the registry itself.
 * Commit then creates, updates or deletes keys and values, handling child keys before the parent's
 * own values, and Dispose closes the open keys down the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Tools.Reg
{
    internal class VirtualKey : IDisposable
    {
        /// <summary>
        /// Cache of values read from or staged for this key, matched by name ignoring case; an
        /// entry with IsExists false stands for a value to remove on Commit.
        /// </summary>
        private readonly List<RegistryValue> _values;

        /// <summary>
        /// Set only through Parent, which also keeps the parent's SubKeys list in step.
        /// </summary>
        private VirtualKey _parent;

        /// <summary>
        /// _treedeleted marks a pending recursive delete and is never cleared once set; _needexists
        /// says the key itself must exist after Commit; _isfresh allows uncached values to be read
        /// from the registry; _isflushed lets Commit run only once.
        /// </summary>
        private bool _treedeleted, _needexists, _isfresh, _isflushed;

        internal VirtualKey(string key, RegistryKey root, RegistryKey regkey, bool is64View)
        {
            KeyPath = key;
            RootKey = root;
            Key = regkey;
            Is64View = is64View;
            
            _values = new List<RegistryValue>();
            _parent = null;
            _treedeleted = false;
            // A key opened from the registry starts as existing; a node built with a null key
            // exists only once something is written to it or to a descendant.
            _needexists = Key != null;
            _isfresh = true;
            _isflushed = false;

            SubKeys = new List<VirtualKey>();
        }

        internal string KeyPath { get; private set; }

        internal RegistryKey RootKey { get; private set; }

        internal RegistryKey Key { get; private set; }

        internal bool Is64View { get; private set; }

        /// <summary>
        /// A key not itself required still counts as existing when any descendant does, so writing
        /// into a child keeps every ancestor from being deleted on Commit.
        /// </summary>
        internal bool Exists
        {
            get
            {
                if (!_needexists)
                    return SubKeys == null ? false : SubKeys.Any(proxy => proxy.Exists);

                return true;
            }
        }

        internal VirtualKey Parent
        {
            get { return _parent; }
            set
            {
                // Unlink from the old parent first so the node is never listed in two SubKeys
                // collections.
                if (_parent != null)
                {
                    if (_parent.SubKeys != null)
                        _parent.SubKeys.Remove(this);
                }

                _parent = value;

                if (_parent == null) 
                    return;

                 _parent.SubKeys.Add(this);
                

                // A subtree deletion pending on the new parent is inherited; an existing flag is
                // never cleared here.
                if(!_treedeleted)
                    _treedeleted = _parent._treedeleted;

                if (!_needexists) 
                    return;

                // A key that was required, placed under a deleted tree, is no longer required and
                // stops reading from the registry, so its old values are hidden.
                _needexists = !_treedeleted;

                if (!_needexists)
                    _isfresh = false;
            }
        }

        internal IList<VirtualKey> SubKeys { get; private set; }

        internal bool Read(string valuename, out string value)
        {
            if (!Exists)
            {
                value = null;
                return false;
            }

            var val = _values.FirstOrDefault(item => item.Name.Equals(valuename, StringComparison.OrdinalIgnoreCase));

            // Check for already read value
            if (val != null)
            {
                // A cached entry marked deleted or holding null reports absence without asking the
                // registry.
                if (!val.IsExists || val.Value == null)
                {
                    value = null;
                    return false;
                        
                }
                value = val.Value.ToString();
                return true;
            }

            // Once the key is deleted in memory, an uncached value is treated as gone rather than
            // read from registry contents that Commit will remove.
            if(!_isfresh)
            {
                value = null;
                return false;
            }

            object read;
            RegistryValueKind kind;

            // Read is required
            try
            {
                // Any exception from either call, including one from a null Key, returns false and
                // caches nothing.
                read = Key.GetValue(valuename);
                kind = Key.GetValueKind(valuename);
            }
            catch (Exception e)
            {
                value = null;
                return false;
            }

            // Missing values are not cached, so a later call asks the registry again.
            if (read == null)
            {
                value = null;
                return false;
            }

            val = new RegistryValue {Name = valuename, Value = read, Kind = kind, IsExists = true};
            _values.Add(val);

            // Returns the object's ToString(), so non-string kinds such as DWORD come back as
            // text.
            value = read.ToString();
            return true;
        }

        internal bool ReadMultiString(string valuename, out string[] value)
        {
            if(!Exists)
            {
                value = null;
                return false;
            }

            var val = _values.FirstOrDefault(item => item.Name.Equals(valuename, StringComparison.OrdinalIgnoreCase));
            // Check for already read value
            if (val != null)
            {
                // Unlike Read, a cached entry of any other kind is rejected, including one staged
                // by Write with Kind Unknown.
                if (!val.IsExists || val.Value == null || val.Kind != RegistryValueKind.MultiString)
                {
                    value = null;
                    return false;
                }
                
                value = val.Value as string[];
                return true;
            }

            if (!_isfresh)
            {
                value = null;
                return false;
            }

            object read;
            RegistryValueKind kind;

            // Read is required
            try
            {
                read = Key.GetValue(valuename);
                kind = Key.GetValueKind(valuename);
            }
            catch (Exception e)
            {
                value = null;
                return false;
            }

            if (read == null || kind != RegistryValueKind.MultiString)
            {
                value = null;
                return false;
            }

            val = new RegistryValue {Name = valuename, Value = read, Kind = kind, IsExists = true};
            _values.Add(val);

            value = read as string[];
            return true;
        }

        /// <summary>
        /// Returns false when the key already does not exist, so the recursive walk stops at
        /// branches that are gone.
        /// </summary>
        internal bool Delete(bool deletesubtree = false)
        {
            if (!Exists)
                return false;
            
            if (deletesubtree)
            {
                // Subkeys are deleted recursively and cached values voided, so Exists turns false
                // unless a later write revives part of the tree; Commit then removes the real
                // keys.
                _treedeleted = true;
                // Void all subkeys
                foreach (var subkey in SubKeys)
                    subkey.Delete(_treedeleted);

                // Void all values
                foreach (var value in _values)
                    value.IsExists = false;

                _needexists = false;
                _isfresh = false;
            
                return true;
            }

            // Only when empty
            if (!SubKeys.Any())
            {
                var empty = false;
                try
                {
                    if (!SubKeys.Any(proxy => proxy.Exists))
                        empty = (Key.GetSubKeyNames().Length <= SubKeys.Count);
                }
                catch (Exception e)
                {
                    // A failure, such as a node without an open Key, is logged and leaves the key
                    // in place, returning false.
                    LogManager.Warning("Delete() -> Failed to resolve existance of key '{0}'.", KeyPath);
                }

                if (empty)
                {
                    foreach (var value in _values)
                        value.IsExists = false;

                    _needexists = false;
                    _isfresh = false;

                    return true;
                }                
            }

            return false;
        }

        /// <summary>
        /// Read is called so an uncached value is loaded into _values before it is marked; a value
        /// absent from the registry or already deleted returns false.
        /// </summary>
        internal bool Delete(string valname)
        {
            if (!Exists)
            {
                return false;
            }
            
            string read;

            // Verify Existance
            if (!Read(valname, out read))
            {
                return false;
            }

            var val = _values.FirstOrDefault(item => item.Name.Equals(valname, StringComparison.OrdinalIgnoreCase) && item.IsExists);

            if (val != null)
            {
                val.IsExists = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires the key to exist after Commit even with no values, so it will be created.
        /// </summary>
        internal bool Write()
        {
            _needexists = true;
            return true;
        }

        internal bool Write(string valname, object val)
        {
            var value = _values.FirstOrDefault(item => item.Name.Equals(valname, StringComparison.OrdinalIgnoreCase));
            if (value != null)
            {
                // An existing entry keeps its earlier Kind; only the value and its existence
                // change.
                value.Value = val;
                value.IsExists = true;
            }
            else
            {
                // The kind of a value already in the registry is kept; when the lookup fails, Kind
                // stays Unknown, which lets RegistryKey.SetValue pick the type from the object.
                var kind = RegistryValueKind.Unknown;
                try
                {
                    kind = Key.GetValueKind(valname);
                }
                catch (Exception e)
                {
                }

                value = new RegistryValue {Name = valname, Value = val, Kind = kind, IsExists = true};
                _values.Add(value);
            }

            _needexists = true;
            return true;
        }

        /// <summary>
        /// Same as the two-argument form, but the given kind replaces any cached one.
        /// </summary>
        internal bool Write(string valname, object val, RegistryValueKind kind)
        {
            var value = _values.FirstOrDefault(item => item.Name.Equals(valname, StringComparison.OrdinalIgnoreCase));
            if (value != null)
            {
                value.Value = val;
                value.Kind = kind;
                value.IsExists = true;
            }
            else
            {
                value = new RegistryValue {Name = valname, Value = val, Kind = kind, IsExists = true};
                _values.Add(value);
            }

            _needexists = true;
            return true;
        }

        /// <summary>
        /// Applies the staged state once; failing registry calls are logged as warnings and not
        /// rethrown, except in the value-deletion step at the end.
        /// </summary>
        internal void Commit()
        {
            if (_isflushed)
                return;

            if (!Exists)
            {
                // A pending tree delete removes the key and everything below; otherwise
                // DeleteSubKey is used, which fails and logs a warning if the key still has
                // subkeys.
                if (_treedeleted)
                {
                    try
                    {
                        RootKey.DeleteSubKeyTree(KeyPath, false);
                        LogManager.Information("Commit() -> DeleteSubKeyTree on '{0}\\{1}'.", RootKey.Name, KeyPath);
                    }
                    catch (Exception e)
                    {
                        LogManager.Warning("Commit() -> DeleteSubKeyTree on '{0}\\{1}'. Message='{2}'", RootKey.Name, KeyPath, e.Message);
                    }
                }
                else
                {
                    try
                    {
                        RootKey.DeleteSubKey(KeyPath, false);
                        LogManager.Information("Commit() -> DeleteSubKey on '{0}\\{1}'.", RootKey.Name, KeyPath);
                    }
                    catch (Exception e)
                    {
                        LogManager.Warning("Commit() -> DeleteSubKey on '{0}\\{1}'. Message='{2}'", RootKey.Name, KeyPath, e.Message);
                    }
                }
            }
            else
            {
                // Children are committed before this key's own creation and values.
                if (SubKeys != null && (SubKeys.Count > 0 || _treedeleted))
                {
                    foreach (var subkey in SubKeys)
                    {
                        subkey.Commit();
                    }

                    if (_treedeleted)
                    {
                        try
                        {
                            var names = Key.GetSubKeyNames();

                            // A real subkey survives the tree delete only if some child node lies
                            // under it. Trailing backslashes keep names apart: with KeyPath "A"
                            // and a child "A\B\X", name "B" gives "A\B\", which matches, so it is
                            // kept, while "BC" needs "A\BC\" and is deleted.
                            foreach (var valname in
                                names.Where(valname => !SubKeys.Any(proxy => (proxy.KeyPath + "\\").StartsWith(KeyPath + "\\" + valname + "\\", StringComparison.OrdinalIgnoreCase))))
                            {
                                Key.DeleteSubKeyTree(valname, false);
                                LogManager.Information("Commit() -> DeleteSubKeyTree on '{0}\\{1}\\{2}'.", RootKey.Name, KeyPath, valname);
                            }
                        }
                        catch (Exception e)
                        {
                            LogManager.Warning("Commit() -> Failed to finalize subkey(s) on key '{0}\\{1}'.", RootKey.Name, KeyPath);
                        }
                    }
                }

                // Creates the key, and any missing keys above it in KeyPath, when none was opened
                // at construction.
                if (Key == null)
                {
                    try
                    {
                        Key = RootKey.CreateSubKey(KeyPath);
                        LogManager.Information("Commit() -> CreateSubKey on '{0}\\{1}'.", RootKey.Name, KeyPath);
                    }
                    catch (Exception e)
                    {
                        LogManager.Warning("Commit() -> CreateSubKey on '{0}\\{1}'. Message='{2}'", RootKey.Name, KeyPath, e.Message);
                    }
                }

                if (Key != null && _values != null && _values.Count > 0)
                {
                    // Values marked deleted are skipped here and removed below.
                    foreach (var val in _values.Where(val => val.IsExists))
                    {
                        try
                        {
                            Key.SetValue(val.Name, val.Value, val.Kind);
                            LogManager.Information("Commit() -> SetValue on '{0}\\{1}' with [{2},{3},{4}].", RootKey.Name, KeyPath, val.Name, val.Value, val.Kind);
                        }
                        catch (Exception e)
                        {
                            // Perform check for the "volatile" keyword
                            if (e.Message.IndexOf("volatile", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                // The flag on RegistryImpl is set and the loop carries on with the
                                // next value.
                                RegistryImpl.IsFoundVolatileKey = true;
                            }
                            LogManager.Warning("Commit() -> Failed to finalize values on key '{0}'.", KeyPath);
                        }
                    }

                    // With a tree delete, every registry value not staged as existing is removed;
                    // otherwise only names whose cached entry is marked deleted. These calls are
                    // outside any try, so an exception propagates and _isflushed stays false.
                    var names = Key.GetValueNames();
                    var delval = _treedeleted
                        ? names.Where(valname => !_values.Any(val => val.Name.Equals(valname, StringComparison.OrdinalIgnoreCase) && val.IsExists))
                        : names.Where(valname => _values.Any(val => val.Name.Equals(valname, StringComparison.OrdinalIgnoreCase) && !val.IsExists));

                    foreach (var valname in delval)
                    {
                        Key.DeleteValue(valname, false);
                        LogManager.Information("Commit() -> DeleteValue '{0}' on '{1}\\{2}'.", valname, RootKey.Name, KeyPath);
                    }
                }
            }

            // Later Commit calls return at once; nothing resets this flag.
            _isflushed = true;
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Closes this node's key and disposes all child nodes recursively.
        /// </summary>
        public  void Dispose()
        {
            Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Key and SubKeys are cleared even when disposing is false, so Exists then rests on
        /// _needexists alone.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            // Dispose managed resources.
            if (disposing)
            {
                if (Key != null)
                {
                    Key.Close();
                    Key.Dispose();
                }


                if (SubKeys != null)
                {
                    foreach (var subkey in SubKeys)
                        subkey.Dispose();
                    SubKeys.Clear();
                }
            }

            // Resetting large objects improves memory management,
            // because we might have VirtualKeys which reference other
            // VirtualKeys.
            // By removing those references, those objects are
            // set to be deletable by the GarbageCollector
            Key = null;
            SubKeys = null;

        }

        #endregion

        /// <summary>
        /// One cached or staged value; Kind is passed straight to SetValue on Commit.
        /// </summary>
        internal class RegistryValue
        {
            internal string Name;

            internal object Value;
            internal RegistryValueKind Kind;

            internal bool IsExists;
        }
    }
}
