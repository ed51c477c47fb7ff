/*
 * Static helpers that delete, test, write and read Windows registry keys and values named by a
 * full path with a hive prefix, short or long form (HKCU, HKLM, HKCR, HKU). The Init variants turn
 * that prefix into an open RegistryKey, a hive root, or the full hive name that Registry.SetValue
 * and Registry.GetValue expect. Each public method logs through Logger and turns exceptions into a
 * false or -2 result instead of throwing. Write failures whose message mentions "volatile" set the
 * shared static foundVolatileKey. The environment-variable helpers edit the Environment keys
 * directly when the variable already exists and otherwise pass the call to
 * Environment.SetEnvironmentVariable.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Reflection;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Utilities
{
	internal class RegUtilities
	{
	    /// <summary>
	    /// Set by the three write methods when an exception message contains "volatile", ignoring
	    /// case; it is only ever set to true here, so once set it stays set for the life of the
	    /// process.
	    /// </summary>
	    public static bool foundVolatileKey = false;

		/// <summary>
		/// The private constructor blocks instances; every member of the class is static.
		/// </summary>
		private RegUtilities()
		{
		}

        /// <summary>
        /// Deletes the key named by the full path, and with forceDeleteSubKey also everything below
        /// it. A key that is not there counts as success; only an exception returns false.
        /// </summary>
        public static bool RemoveRegistry(string registryKey, bool forceDeleteSubKey, bool isRegView64 = false)
        {
            RegistryKey key = null;

            try
            {
                // Init strips the hive prefix from registryKey through the ref, so the log lines
                // below show the path without it.
                RegUtilities.Init(ref registryKey, ref key, isRegView64);
                // OpenSubKey returns null for a missing key, and Init also leaves key null for an
                // unsupported prefix, so both cases take this branch.
                if (key == null)
                {
                    Logger.Instance.Information("RemoveRegistry() -> the registry key does not exist : {0}", registryKey);
                }
                else
                {
                    // The tree variant also removes every subkey. The plain variant fails when
                    // subkeys exist, and the catch then returns false.
                    if (forceDeleteSubKey)
                    {
                        key.DeleteSubKeyTree("");
                    }
                    else
                    {
                        key.DeleteSubKey("");
                    }

                    key.Close();
                    Logger.Instance.Information("RemoveRegistry() -> delete key {0}", registryKey);
                }

                // Reached both after a delete and when the key was absent, so callers cannot tell
                // the two apart from the result.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("RemoveRegistry() -> fail, error message {0}", ex.Message);

                if (key != null)
                {
                    key.Close();
                }

                return false;
            }
        }

	    /// <summary>
	    /// Deletes one value from an existing key. A missing key is success, but a missing value is
	    /// not, because DeleteValue is asked to throw in that case.
	    /// </summary>
	    public static bool RemoveRegistryValue(string registryKey, string name, bool isRegView64 = false)
        {
            RegistryKey key = null;

            try
            {
                RegUtilities.Init(ref registryKey, ref key, isRegView64);
                if (key == null)
                {
                    Logger.Instance.Information("RemoveRegistryValue() -> the registry key does not exist : {0}", registryKey); 
                }
                else
                {
                    key.DeleteValue(name, true);
                    key.Close();
                    Logger.Instance.Information("RemoveRegistryValue() -> delete value {0}", name);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("RemoveRegistryValue() -> fail, error message {0}", ex.Message);

                if (key != null)
                {
                    key.Close();
                }

                return false;
            }
        }

		/// <summary>
		/// Reports whether the key can be opened. Init opens it for writing, so a key that exists
		/// but cannot be opened writable throws and also yields false through the catch.
		/// </summary>
		public static bool RegistryExist(string registryKey, bool isRegView64 = false)
		{
			RegistryKey key = null;

			try
			{
                RegUtilities.Init(ref registryKey, ref key, isRegView64);
				if (key == null)
				{
					Logger.Instance.Information("RegistryExist() -> the registry key does not exist : {0}", registryKey);
					return false;
				}

				key.Close();

				Logger.Instance.Information("RegistryExist() -> the registry key exist : {0}", registryKey);

				return true;
			}
			catch (Exception ex)
			{
                Logger.Instance.Warning("RegistryExist() -> fail, error message {0}", ex.Message);

				if (key != null)
				{
					key.Close();
				}

				return false;
			}
		}

        /// <summary>
        /// Writes a value and returns true on success. The two views work differently: the 64-bit
        /// branch opens an existing key through Init, while the default branch uses
        /// Registry.SetValue with the full hive name.
        /// </summary>
        public static bool WriteRegistry(string registryKey, string name, string value, RegistryValueKind valueKind, bool isRegView64 = false)
        {
            RegistryKey key = null;

            try
            {
                // In the 64-bit branch the key must already exist. Otherwise Init leaves key null,
                // the SetValue call throws, and the method returns false.
                if (isRegView64)
                {
                    RegUtilities.Init(ref registryKey, ref key, isRegView64);
                    key.SetValue(name, value, valueKind);
                }
                else
                {
                    // Expands the short prefix, e.g. "HKLM\Software\X" becomes
                    // "HKEY_LOCAL_MACHINE\Software\X". Registry.SetValue creates the key when it
                    // is missing and rejects an unknown root with an exception.
                    RegUtilities.Init(ref registryKey);
                    Registry.SetValue(registryKey, name, value, valueKind);
                }

                Logger.Instance.Information("{0} -> {1} ({2},{3})", MethodInfo.GetCurrentMethod().Name, registryKey, name, value);

				if (key != null)
				{
					key.Close();
				}

                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("{0} -> fail, error message {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);

                if (key != null)
                {
                    key.Close();
                }

                // The message text is the only sign used for this case, so foundVolatileKey
                // depends on the wording of the exception message.
                if (ex.Message.IndexOf("volatile", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foundVolatileKey = true;
                }

                return false;
            }
        }

        /**
            @param keyName
            @param valueName
            @param kind                        - String, ExpandString, Binary, DWord, MultiString, QWord, and Unknown
            @param value
            @param isRegView64                 - true  => write in the 64-bit registry view
                                               - false => Write normally
            @results   0 = write succesful
                      -2 = write fail
         */
        public static int WriteRegistry(string keyName, string valueName, object value, RegistryValueKind kind, bool isRegView64 = false)
        {
            try
            {
                // "@" and "" both name the key's default (unnamed) value, which the registry API
                // addresses with an empty string. Returns 0 on success and -2 on any exception.
                if ((String.Compare(valueName, "@") == 0) || (String.Compare(valueName, "") == 0))
                {
                    valueName = string.Empty;
                }

                // Same split as the string overload: the 64-bit view needs an existing key, while
                // Registry.SetValue creates it when it is missing.
                if (isRegView64)
                {
                    RegistryKey key = null;

                    RegUtilities.Init(ref keyName, ref key, isRegView64);
                    key.SetValue(valueName, value, kind);

                    if (key != null)
                    {
                        key.Close();
                    }
                }
                else
                {
                    RegUtilities.Init(ref keyName);
                    Registry.SetValue(keyName, valueName, value, kind);
                }

                Logger.Instance.Information("{0} -> {1} ({2},{3})", MethodInfo.GetCurrentMethod().Name, keyName, valueName, value);
                
                return 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("{0} -> fail, error message {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);

                if (ex.Message.IndexOf("volatile", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foundVolatileKey = true;
                }

                return -2;
            }
        }

        /// <summary>
        /// Creates the key path, including missing intermediate keys, and succeeds when the key
        /// already exists, because CreateSubKey opens an existing key instead of failing.
        /// </summary>
        public static bool WriteRegistrySubKey(string registryKey, bool isRegView64 = false)
        {
            RegistryKey key = null;

            try
            {
                // InitForSubKey yields the hive root and leaves the rest of the path in
                // registryKey; "HKLM\Software\A\B" gives LocalMachine and "Software\A\B".
                RegUtilities.InitForSubKey(ref registryKey, ref key, isRegView64);
                key.CreateSubKey(registryKey);

                Logger.Instance.Information("{0} -> {1}", MethodInfo.GetCurrentMethod().Name, registryKey);

                if (key != null)
                {
                    key.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("{0} -> fail: {1}, error message {2}", MethodInfo.GetCurrentMethod().Name, registryKey, ex.Message);

                if (key != null)
                {
                    key.Close();
                }

                if (ex.Message.IndexOf("volatile", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foundVolatileKey = true;
                }

                return false;
            }
        }

		public static int ReadRegistry(string registry, ref string name)
		{
			return 0;
		}

        /// <summary>
        /// Reads one value as a string. Returns true on success; on failure value is overwritten
        /// with the exception message, so callers must check the result before using value.
        /// </summary>
        public static bool ReadRegistryValue(string keyName, string valueName, ref string value, bool isRegView64 = false)
        {
            bool ret = false;

            try
            {
                if (isRegView64)
                {
                    RegistryKey key = null;

                    RegUtilities.Init(ref keyName, ref key, isRegView64);
                    // GetValue returns null for a missing value, so ToString throws and the method
                    // reports failure.
                    value = key.GetValue(valueName).ToString();
                }
                else
                {
                    RegUtilities.Init(ref keyName);
                    // The incoming value is passed as the default, so a missing value leaves it as
                    // it was. If the key itself is missing, GetValue returns null and
                    // Convert.ToString turns that into an empty string.
                    object obj = Registry.GetValue(keyName, valueName, value);
                    value = Convert.ToString(obj);
                }

                Logger.Instance.Trace("{0} -> {1} => Name:'{2}'[value:{3}])", MethodInfo.GetCurrentMethod().Name, keyName, valueName, value);

                ret = true;                
            }
            catch (Exception ex)
            {
                value = ex.Message;

                Logger.Instance.Warning("{0} -> fail, error message {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);
            }

            return ret;
        }

		/// <summary> Init registry key </summary>
		/// <param name="registryKey"></param>
		/// <param name="key"></param>
		/// <param name="isRegView64"></param>
		private static void Init(ref string registryKey, ref RegistryKey key, bool isRegView64 = false)
		{
			// Removes the hive prefix, matched case-insensitively, and opens the remaining path
			// writable under that hive, in the 64-bit view when asked. For example
			// "HKEY_CURRENT_USER\Software\Foo" opens CurrentUser's "Software\Foo". For a missing
			// key, key ends up null.
			if (registryKey.StartsWith(@"HKCU\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hkcu\", "");
				registryKey = registryKey.Replace(@"HKCU\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    // The base key is reopened on the remaining path; the result replaces key, so
                    // callers only ever close the subkey.
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.CurrentUser.OpenSubKey(registryKey, true);
                }
            }
			else if (registryKey.StartsWith(@"HKEY_CURRENT_USER\", StringComparison.OrdinalIgnoreCase))
			{
                registryKey = registryKey.Replace(@"hkey_current_user\", "");
				registryKey = registryKey.Replace(@"HKEY_CURRENT_USER\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.CurrentUser.OpenSubKey(registryKey, true);
                }
            }
			else if (registryKey.StartsWith(@"HKLM\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hklm\", "");
				registryKey = registryKey.Replace(@"HKLM\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.LocalMachine.OpenSubKey(registryKey, true);
                }
            }
			else if (registryKey.StartsWith(@"HKEY_LOCAL_MACHINE\", StringComparison.OrdinalIgnoreCase))
			{
                registryKey = registryKey.Replace(@"hkey_local_machine\", "");
				registryKey = registryKey.Replace(@"HKEY_LOCAL_MACHINE\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.LocalMachine.OpenSubKey(registryKey, true);
                }
            }
			else if (registryKey.StartsWith(@"HKCR\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hkcr\", "");
				registryKey = registryKey.Replace(@"HKCR\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.ClassesRoot.OpenSubKey(registryKey, true);
                }
            }
			else if (registryKey.StartsWith(@"HKEY_CLASSES_ROOT\", StringComparison.OrdinalIgnoreCase))
			{
                registryKey = registryKey.Replace(@"hkey_classes_root\", "");
				registryKey = registryKey.Replace(@"HKEY_CLASSES_ROOT\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.ClassesRoot.OpenSubKey(registryKey, true);
                }
            }
			else if (registryKey.StartsWith(@"HKU\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hku\", "");
				registryKey = registryKey.Replace(@"HKU\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64);
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.Users.OpenSubKey(registryKey, true);
                }
            }
            else if (registryKey.StartsWith(@"HKEY_USERS\", StringComparison.OrdinalIgnoreCase))
			{
                registryKey = registryKey.Replace(@"hkey_users\", "");
				registryKey = registryKey.Replace(@"HKEY_USERS\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64);
                    key = key.OpenSubKey(registryKey, true);
                }
                else
                {
                    key = Registry.Users.OpenSubKey(registryKey, true);
                }
            }
			else
			{
				// For an unknown prefix, key is not assigned and stays as the caller passed it
				// (null at every call site), so callers treat it like a missing key.
				Logger.Instance.Warning("{0} -> Cannot support this registry key : {1}", MethodInfo.GetCurrentMethod().Name, registryKey);
			}
		}

		/// <summary>
		/// Rewrites a short or lower-case hive prefix into the upper-case full hive name that
		/// Registry.SetValue and Registry.GetValue need; e.g. "hkcu\Software\Foo" becomes
		/// "HKEY_CURRENT_USER\Software\Foo".
		/// </summary>
		private static void Init(ref string registryKey)
		{
			if (registryKey.StartsWith(@"HKCU\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hkcu\", @"HKEY_CURRENT_USER\");
				registryKey = registryKey.Replace(@"HKCU\", @"HKEY_CURRENT_USER\");
			}
			else if (registryKey.StartsWith(@"HKEY_CURRENT_USER\", StringComparison.OrdinalIgnoreCase))
			{
				// A full name is already accepted here in any case, and the lower-case form is
				// turned into the upper-case spelling.
				registryKey = registryKey.Replace(@"hkey_current_user\", @"HKEY_CURRENT_USER\");
			}
			else if (registryKey.StartsWith(@"HKLM\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hklm\", @"HKEY_LOCAL_MACHINE\");
				registryKey = registryKey.Replace(@"HKLM\", @"HKEY_LOCAL_MACHINE\");
			}
			else if (registryKey.StartsWith(@"HKEY_LOCAL_MACHINE\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hkey_local_machine\", @"HKEY_LOCAL_MACHINE\");
			}
			else if (registryKey.StartsWith(@"HKCR\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hkcr\", @"HKEY_CLASSES_ROOT\");
				registryKey = registryKey.Replace(@"HKCR\", @"HKEY_CLASSES_ROOT\");
			}
			else if (registryKey.StartsWith(@"HKEY_CLASSES_ROOT\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hkey_classes_root\", @"HKEY_CLASSES_ROOT\");
			}
			else if (registryKey.StartsWith(@"HKU\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hku\", @"HKEY_USERS\");
				registryKey = registryKey.Replace(@"HKU\", @"HKEY_USERS\");
			}
			else if (registryKey.StartsWith(@"HKEY_USERS\", StringComparison.OrdinalIgnoreCase))
			{
				registryKey = registryKey.Replace(@"hkey_users\", @"HKEY_USERS\");
			}
			else
			{
				// An unknown prefix leaves the string unchanged, and the Registry call that
				// follows then throws on it.
				Logger.Instance.Warning("{0} -> Cannot support this registry key : {1}", MethodInfo.GetCurrentMethod().Name, registryKey);
			}
		}

        /// <summary>
        /// Like Init, but key is set to the hive root itself rather than to the subkey, and the
        /// path without its prefix is left for CreateSubKey to build.
        /// </summary>
        private static void InitForSubKey(ref string registryKey, ref RegistryKey key, bool isRegView64 = false)
        {
            if (registryKey.StartsWith(@"HKCU\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hkcu\", "");
                registryKey = registryKey.Replace(@"HKCU\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                }
                else
                {
                    // In the default view the static hive field is used directly, so no subkey has
                    // to exist yet.
                    key = Registry.CurrentUser;
                }
            }
            else if (registryKey.StartsWith(@"HKEY_CURRENT_USER\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hkey_current_user\", "");
                registryKey = registryKey.Replace(@"HKEY_CURRENT_USER\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                }
                else
                {
                    key = Registry.CurrentUser;
                }
            }
            else if (registryKey.StartsWith(@"HKLM\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hklm\", "");
                registryKey = registryKey.Replace(@"HKLM\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    key = Registry.LocalMachine;
                }
            }
            else if (registryKey.StartsWith(@"HKEY_LOCAL_MACHINE\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hkey_local_machine\", "");
                registryKey = registryKey.Replace(@"HKEY_LOCAL_MACHINE\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    key = Registry.LocalMachine;
                }
            }
            else if (registryKey.StartsWith(@"HKCR\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hkcr\", "");
                registryKey = registryKey.Replace(@"HKCR\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
                }
                else
                {
                    key = Registry.ClassesRoot;
                }
            }
            else if (registryKey.StartsWith(@"HKEY_CLASSES_ROOT\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hkey_classes_root\", "");
                registryKey = registryKey.Replace(@"HKEY_CLASSES_ROOT\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
                }
                else
                {
                    key = Registry.ClassesRoot;
                }
            }
            else if (registryKey.StartsWith(@"HKU\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hku\", "");
                registryKey = registryKey.Replace(@"HKU\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64);
                }
                else
                {
                    key = Registry.Users;
                }
            }
            else if (registryKey.StartsWith(@"HKEY_USERS\", StringComparison.OrdinalIgnoreCase))
            {
                registryKey = registryKey.Replace(@"hkey_users\", "");
                registryKey = registryKey.Replace(@"HKEY_USERS\", "");

                if (isRegView64)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64);
                }
                else
                {
                    key = Registry.Users;
                }
            }
            else
            {
                Logger.Instance.Warning("{0} -> Cannot support this registry key : {1}", MethodInfo.GetCurrentMethod().Name, registryKey);
            }
        }

        /// <summary>
        /// Sets an environment variable at system level. Write in registry.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetSystemEnvironmentVariable(string name, string value)
        {
            // Machine environment variables live in this key under HKLM; a null value deletes the
            // variable.
            string subKey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment\";
            RegistryKey registryKey = null;

            try
            {
                registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                // Opened writable; if the key cannot be opened, the null result makes
                // GetValueNames throw and the method returns false.
                registryKey = registryKey.OpenSubKey(subKey, true);
                string[] names = registryKey.GetValueNames();
                // The name is matched ignoring case, as environment variable names are.
                if (Array.Exists(names, element => String.Compare(element, name, true) == 0))
                {
                    if (value != null)
                    {
                        // Keeps the existing value kind, so an expandable string stays expandable
                        // instead of becoming a plain string.
                        RegistryValueKind kind = registryKey.GetValueKind(name);
                        registryKey.SetValue(name, value, kind);
                    }
                    else
                    {
                        registryKey.DeleteValue(name, true);
                    }
                }
                else
                {
                    // A new variable goes through the framework instead, which writes the same key
                    // and broadcasts the change; a null value deletes it there as well.
                    Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.Machine);
                }

                registryKey.Close();

            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("{0} -> fail, error message {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);

                if (registryKey != null)
                {
                    registryKey.Close();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets an environment variable at system level. Read in registry.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool GetSystemEnvironmentVariable(string name, ref string value)
        {
            // Reads the machine-level variable from the same key the setter writes. If the name is
            // absent, value is left untouched and the method still returns true.
            string subKey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment\";
            RegistryKey registryKey = null;

            try
            {
                registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                registryKey = registryKey.OpenSubKey(subKey, true);
                string[] names = registryKey.GetValueNames();
                if (Array.Exists(names, element => String.Compare(element, name, true) == 0))
                {
                    // DoNotExpandEnvironmentNames returns the stored text as written, with %NAME%
                    // references left unexpanded.
                    object oVal = registryKey.GetValue(name, "", RegistryValueOptions.DoNotExpandEnvironmentNames);
                    value = oVal.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("{0} -> fail, error message {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);

                if (registryKey != null)
                {
                    registryKey.Close();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets an environment variable at user level. Write in registry also.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetUserEnvironmentVariable(string name, string value)
        {
            // The user-level counterpart of SetSystemEnvironmentVariable, working on
            // HKCU\Environment with the same rules for existing, new and null values.
            string subKey = @"Environment\";
            RegistryKey registryKey = null;

            try
            {
                registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
                registryKey = registryKey.OpenSubKey(subKey, true);
                string[] names = registryKey.GetValueNames();
                // Existing names are updated in place with their current value kind kept; missing
                // ones go through Environment.SetEnvironmentVariable with the User target.
                if (Array.Exists(names, element => String.Compare(element, name, true) == 0))
                {
                    if (value != null)
                    {
                        RegistryValueKind kind = registryKey.GetValueKind(name);
                        registryKey.SetValue(name, value, kind);
                    }
                    else
                    {
                        registryKey.DeleteValue(name, true);
                    }
                }
                else
                {
                    Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.User);
                }

                registryKey.Close();
            }
            catch (Exception ex)
            {
                Logger.Instance.Warning("{0} -> fail, error message {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);

                if (registryKey != null)
                {
                    registryKey.Close();
                }

                return false;
            }

            return true;
        }

    }
}
