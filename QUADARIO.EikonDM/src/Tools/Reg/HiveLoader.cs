/*
 * Resolves textual registry paths to a root RegistryKey, and loads or unloads hive files through
 * native registry calls after enabling the restore and backup privileges on the process token.
 * GetRootKey normalizes a path and strips its root prefix. LoadUserHive and UnloadUserHive both
 * use it to build the full key name that is logged and recorded. The token is adjusted at most
 * once per instance and the outcome is cached. While VirtualRegistry is activated, loaded and
 * unload-requested hives are collected in a list, UnloadUserHive only records them, and
 * UnloadUserHives later replays that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.PInvokes;
using System.Text;

namespace QUADARIO.EikonDM.Tools.Reg
{
    internal class HiveLoader : IHiveLoader
    {
        /// <summary>
        /// Native API wrapper obtained from ObjectProvider; every privilege and hive call goes
        /// through it.
        /// </summary>
        private readonly INativeMethods _nativemeths;
        /// <summary>
        /// 64-bit view base keys, each opened on first request by its getter and then reused;
        /// requests for the default view use the static Registry roots instead.
        /// </summary>
        private RegistryKey _currentuser64;
        private RegistryKey _localmachine64;
        private RegistryKey _classroot64;
        private RegistryKey _users64;

        /// <summary>
        /// Set at the start of the first ElevateAccessToken call, so a failed attempt is never
        /// retried; _istokenelevated holds the result of that single attempt.
        /// </summary>
        private bool _iselevatetried;
        private bool _istokenelevated;
        
        /// <summary>
        /// Full key names such as "HKEY_USERS\TempHive", recorded while VirtualRegistry is
        /// activated, kept free of case-insensitive duplicates and replayed by UnloadUserHives.
        /// </summary>
        private readonly List<string> _hivekeytounload;

        internal HiveLoader()
        {
            _nativemeths = ObjectProvider.GetInstance<INativeMethods>();
            _hivekeytounload = new List<string>();
        }

        /// <summary>
        /// Turns '/' into '\', collapses repeated separators and drops trailing ones, then matches
        /// a short or long root prefix case-insensitively; on a match key becomes the remaining
        /// subpath and rootkey the root in the requested view. Example: "HKLM/Software//Foo/"
        /// becomes "HKLM\Software\Foo", so key is "Software\Foo" and rootkey is LocalMachine. Blank
        /// or unknown paths return false with rootkey null and key unchanged.
        /// </summary>
        public bool GetRootKey(ref string key, out RegistryKey rootkey, bool is64View = false)
        {
            rootkey = null;

            if(string.IsNullOrWhiteSpace(key)) return false;
            string formattedkey = key.Replace('/', '\\');
            formattedkey = FormatKeyPath(formattedkey);

            // Each prefix includes the trailing separator, so a bare root such as "HKCU" or
            // "HKCU\" (trimmed to "HKCU") matches none and falls through to the unsupported
            // branch.
            if (formattedkey.StartsWith(@"HKCU\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKCU\".Length);
                rootkey = GetCurrentUserKey(is64View);
            }
            else if (formattedkey.StartsWith(@"HKEY_CURRENT_USER\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKEY_CURRENT_USER\".Length);
                rootkey = GetCurrentUserKey(is64View);
            }
            else if (formattedkey.StartsWith(@"HKLM\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKLM\".Length);
                rootkey = GetLocalMachineKey(is64View);
            }
            else if (formattedkey.StartsWith(@"HKEY_LOCAL_MACHINE\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKEY_LOCAL_MACHINE\".Length);
                rootkey = GetLocalMachineKey(is64View);
            }
            else if (formattedkey.StartsWith(@"HKCR\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKCR\".Length);
                rootkey = GetClassesRootKey(is64View);
            }
            else if (formattedkey.StartsWith(@"HKEY_CLASSES_ROOT\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKEY_CLASSES_ROOT\".Length);
                rootkey = GetClassesRootKey(is64View);
            }
            else if (formattedkey.StartsWith(@"HKU\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKU\".Length);
                rootkey = GetUsersKey(is64View);
            }
            else if (formattedkey.StartsWith(@"HKEY_USERS\", StringComparison.OrdinalIgnoreCase))
            {
                key = formattedkey.Substring(@"HKEY_USERS\".Length);
                rootkey = GetUsersKey(is64View);
            }
            else
            {
                Logger.Instance.Warning("{0} -> Cannot support this registry key : {1}", global::System.Reflection.MethodBase.GetCurrentMethod().Name, key);
                return false;
            }
            return true;
        }

        /// <summary>
        /// With is64View the cached Registry64 base key is returned; otherwise the static root,
        /// which uses the default view. The three getters below follow the same pattern.
        /// </summary>
        public RegistryKey GetCurrentUserKey(bool is64View = false)
        {
            if (is64View)
            {
                return _currentuser64 ?? (_currentuser64 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64));
            }
            return Registry.CurrentUser;
        }

        public RegistryKey GetLocalMachineKey(bool is64View = false)
        {
            if(is64View)
            {
                return _localmachine64 ?? (_localmachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64));
            }
            return Registry.LocalMachine;
        }

        public RegistryKey GetClassesRootKey(bool is64View = false)
        {
            if (is64View)
            {
                return _classroot64 ?? (_classroot64 = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64));
            }
            return Registry.ClassesRoot;
        }

        public RegistryKey GetUsersKey(bool is64View = false)
        {
            if (is64View)
            {
                return _users64 ?? (_users64 = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64));
            }
            return Registry.Users;
        }

        /// <summary>
        /// Strips quotes, enables privileges, then loads filepath as a hive under the subkey that
        /// follows the root. Returns false on blank input, failed elevation, a nonzero native
        /// result or any exception.
        /// </summary>
        public virtual bool LoadUserHive(string key, string filepath)
        {
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(filepath)) return false;

            // Quotes are stripped: the values are paths and keys, not command line arguments
            key = key.Replace("\"", string.Empty);
            filepath = filepath.Replace("\"", string.Empty);

            if(!ElevateAccessToken()) return false;
            string formattedkey = key;
            try
            {
                // A path naming wow6432node, in any case, resolves its root in the 64-bit view.
                bool is64view = key.ToLower().Contains("wow6432node");

                RegistryKey baseKey = null;
                // An unsupported root leaves baseKey null; the resulting exception is caught below
                // and the method returns false.
                GetRootKey(ref key, out baseKey, is64view);
                // Uses the long root name, e.g. "HKEY_USERS\TempHive"; this is the form that gets
                // logged and recorded.
                formattedkey = baseKey.Name + @"\" + key;
                
                // The root handle for the native call is chosen by name: HKEY_LOCAL_MACHINE gets
                // 0x80000002, every other root 0x80000003.
                uint basicKeyValue = 0x80000003;
                if (baseKey.Name.Equals("HKEY_LOCAL_MACHINE", StringComparison.OrdinalIgnoreCase))
                {
                    basicKeyValue = 0x80000002;
                }

                // Zero means success; any other value is logged as the error code.
                int lresult = _nativemeths.RegLoadKey(basicKeyValue, key, filepath);
                if (lresult != 0)
                {
                    Logger.Instance.Warning("Load Hive Failed: '{0}', LastError={1}", formattedkey, lresult);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("Load Hive Error: '{0}', {1}", formattedkey, ex.Message);
                return false;
            }

            // Loaded hives are recorded only while the virtual registry is active, so
            // UnloadUserHives can release them later.
            if(VirtualRegistry.IsActivated)
            {
                if(!_hivekeytounload.Any(existkey => existkey.Equals(formattedkey, StringComparison.OrdinalIgnoreCase)))
                {
                    _hivekeytounload.Add(formattedkey);
                }
            }

            Logger.Instance.Trace("Load Hive Success: '{0}'", formattedkey);
            return true;
        }

        /// <summary>
        /// While VirtualRegistry is activated nothing is unloaded: the full key name is recorded
        /// and true is returned. Otherwise privileges are enabled and the hive is unloaded natively
        /// with the same root-handle choice as LoadUserHive.
        /// </summary>
        public virtual bool UnloadUserHive(string key)
        {
            if(string.IsNullOrWhiteSpace(key)) return false;

            string formattedkey = key;
            if(VirtualRegistry.IsActivated)
            {
                RegistryKey baseKey = null;
                GetRootKey(ref key, out baseKey, false);
                // Storing the long-prefix name lets UnloadUserHives pass it back through
                // GetRootKey, which accepts the HKEY_ form.
                formattedkey = baseKey.Name + @"\" + key;
                if(!_hivekeytounload.Any(existkey => existkey.Equals(formattedkey, StringComparison.OrdinalIgnoreCase)))
                {
                    _hivekeytounload.Add(formattedkey);
                }
                Logger.Instance.Trace("Unload Hive Delay Success: '{0}', {1}", formattedkey, "The key should be unload after optimize context has been flush.");
                return true;
            }

            if (!ElevateAccessToken()) return false;
            try
            {
                bool is64view = key.ToLower().Contains("wow6432node");

                RegistryKey baseKey = null;
                GetRootKey(ref key, out baseKey, is64view);
                formattedkey = baseKey.Name + @"\" + key;
                
                uint basicKeyValue = 0x80000003;
                if (baseKey.Name.Equals("HKEY_LOCAL_MACHINE", StringComparison.OrdinalIgnoreCase))
                {
                    basicKeyValue = 0x80000002;
                }

                // As with loading, any nonzero result is a failure and is logged as the error
                // code.
                int lresult = _nativemeths.RegUnLoadKey(basicKeyValue, key);
                if (lresult != 0)
                {
                    Logger.Instance.Warning("Unload Hive Failed: '{0}', LastError={1}", formattedkey, lresult);
                    return false;
                }

                Logger.Instance.Trace("Unload Hive Success: '{0}'", formattedkey);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("Unload Hive Error: '{0}', {1}", formattedkey, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Replays every recorded key through UnloadUserHive. Because &amp;&amp; short-circuits,
        /// the first false stops the remaining keys from being attempted and false is returned; an
        /// empty list returns true. Keys are only truly unloaded if VirtualRegistry is no longer
        /// activated when this runs, since otherwise each call just records the key again. The list
        /// is not cleared here.
        /// </summary>
        public bool UnloadUserHives()
        {
            return _hivekeytounload.Aggregate(true, (current, hivekey) => current && UnloadUserHive(hivekey));
        }

        /// <summary>
        /// Remove \ containing empty folder name
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        private string FormatKeyPath(string original)
        {
            // lastsingle marks the first backslash of the current run and lastdouble the last one.
            // When a non-separator character ends a run longer than one, the extra backslashes are
            // removed and i is moved back by the removed count so scanning resumes at the same
            // character. Example: "A\\\B" keeps only the final backslash, giving "A\B".
            StringBuilder formattedKey = new StringBuilder(original);
            int i = 0;
            int lastsingle = -1;
            int lastdouble = -1;
            while(i < formattedKey.Length)
            {
                if(formattedKey[i] == '\\')
                {
                    if(lastsingle == -1)
                    {
                        lastsingle = i;
                    }
                    else
                    {
                        lastdouble = i;
                    }
                }
                else
                {
                    if(lastsingle != -1)
                    {
                        if(lastdouble != -1)
                        {
                            int removelen = lastdouble - lastsingle;
                            formattedKey.Remove(lastsingle, removelen);
                            i -= removelen;
                            lastdouble = -1;
                        }
                        lastsingle = -1;
                    }
                }
                ++i;
            }
            // A run still open at the end is trailing, so all of it is removed: "A\\" becomes "A".
            // A leading backslash before a name is kept.
            if(lastsingle != -1)
            {
                formattedKey.Remove(lastsingle, formattedKey.Length - lastsingle);
            }
            return formattedKey.ToString();
        }

        /// <summary>
        /// Opens the process token and enables SeRestorePrivilege, then SeBackupPrivilege, each
        /// through its own AdjustTokenPrivileges call; both must succeed for true. The outcome of
        /// the first call on this instance, success or failure, is returned by every later call.
        /// </summary>
        private bool ElevateAccessToken()
        {
            if(_iselevatetried) return _istokenelevated;

            try
            {
                _iselevatetried = true;
                IntPtr currentProcHandle;

                var currentProc = _nativemeths.GetCurrentProcess();
                if (!_nativemeths.OpenProcessToken(currentProc, 
                    0x0008u | 0x0020u, 
                    out currentProcHandle))
                {
                    Logger.Instance.Warning("UpgradePrivilege Failed - OpenProcessToken set last error as {0}.", _nativemeths.GetLastError());
                    return _istokenelevated;
                }

                NativeMethods.LUID restorePrivilege;
                if(!_nativemeths.LookupPrivilegeValue(null, "SeRestorePrivilege", out restorePrivilege))
                {
                    Logger.Instance.Warning("UpgradePrivilege Failed - LookupPrivilegeValue for SE_RESTORE_NAME set last error as {0}.", _nativemeths.GetLastError());
                    return _istokenelevated;
                }

                NativeMethods.LUID backupPrivilege;
                if(!_nativemeths.LookupPrivilegeValue(null, "SeBackupPrivilege", out backupPrivilege))
                {
                    Logger.Instance.Warning("UpgradePrivilege Failed - LookupPrivilegeValue for SE_BACKUP_NAME set last error as {0}.", _nativemeths.GetLastError());
                    return _istokenelevated;
                }

                // Each privilege gets its own single-entry TOKEN_PRIVILEGES, so PrivilegeCount is
                // 1 and the struct holds one LUID_AND_ATTRIBUTES.
                NativeMethods.TOKEN_PRIVILEGES tp1 = new NativeMethods.TOKEN_PRIVILEGES
                {
                    PrivilegeCount = 1,
                    Privileges = new NativeMethods.LUID_AND_ATTRIBUTES()
                    {
                        Luid = restorePrivilege,
                        Attributes = 2
                    }
                };
                NativeMethods.TOKEN_PRIVILEGES tp2 = new NativeMethods.TOKEN_PRIVILEGES
                {
                    PrivilegeCount = 1,
                    Privileges = new NativeMethods.LUID_AND_ATTRIBUTES()
                    {
                        Luid = backupPrivilege,
                        Attributes = 2
                    }
                };

                NativeMethods.TOKEN_PRIVILEGES tpx1 = new NativeMethods.TOKEN_PRIVILEGES();
                uint requiredsize;

                // A false return is logged with the last error and the size reported back, and the
                // backup privilege is then not attempted.
                if(!_nativemeths.AdjustTokenPrivileges(currentProcHandle, false, ref tp1,
                                       1024, ref tpx1, out requiredsize))
                {
                    Logger.Instance.Warning("UpgradePrivilege Failed - AdjustTokenPrivileges for SE_RESTORE_NAME set last error as {0}. required size is {1}.", _nativemeths.GetLastError(), requiredsize);
                    return _istokenelevated;
                }
                NativeMethods.TOKEN_PRIVILEGES tpx2 = new NativeMethods.TOKEN_PRIVILEGES();

                if(!_nativemeths.AdjustTokenPrivileges(currentProcHandle, false, ref tp2,
                                       1024, ref tpx2, out requiredsize))
                {
                    Logger.Instance.Warning("UpgradePrivilege Failed - AdjustTokenPrivileges for SE_BACKUP_NAME set last error as {0}. required size is {1}.", _nativemeths.GetLastError(), requiredsize);
                    return _istokenelevated;
                }

                // The only place a successful elevation is recorded.
                _istokenelevated = true;
                return _istokenelevated;
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("UpgradePrivilege Failed - {0}", ex.Message);
                return _istokenelevated;
            }
        }
    }
}
