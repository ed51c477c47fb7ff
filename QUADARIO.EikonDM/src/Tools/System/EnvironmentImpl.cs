/*
 * Wraps System.Environment and the registry keys that hold environment variables behind
 * IEnvironment. Getters swallow exceptions and return an empty string. The registry-based setters
 * only change a variable that already exists, keeping its stored value kind. Command-line
 * arguments are parsed once into a name/value cache that GetArgument and GetArguments share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace QUADARIO.EikonDM.Tools.System
{
    /// <summary>
    /// Manipulating environment, registry
    /// </summary>
    internal class EnvironmentImpl : IEnvironment
    {
        /// <summary>
        /// Null until the first GetArgument call builds it; afterwards it is reused for the life of
        /// the instance.
        /// </summary>
        private Dictionary<string, string> _arguments = null;

        /// <summary>
        /// Any exception becomes an empty string, so a failed read looks like an empty value, while
        /// a missing variable still yields null from Environment.
        /// </summary>
        public string GetEnvironmentVariable(string name)
        {
            try
            {
                return Environment.GetEnvironmentVariable(name);
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        public string GetMachineEnvironmentVariable(string name)
        {
            try
            {
                return Environment.GetEnvironmentVariable(name, EnvironmentVariableTarget.Machine);
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        public string GetEnvironmentVariable(string name, EnvironmentVariableTarget target)
        {
            try
            {
                return Environment.GetEnvironmentVariable(name, target);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public void SetUserEnvironmentVariable(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.User);
        }

        /// <summary>
        /// Only updates a value that already exists under HKCU\Environment, matched
        /// case-insensitively; otherwise returns false and writes nothing. A null value deletes the
        /// variable. Any other value is written with the existing kind, so an ExpandString entry
        /// stays ExpandString.
        /// </summary>
        public bool SetUserEnvironmentVariableWithRegistry(string name, string value)
        {
            using(RegistryKey baseregkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
            using(RegistryKey targetkey = baseregkey.OpenSubKey("Environment", true))
            {
                var namesCollection = targetkey.GetValueNames();
                if(!namesCollection.Any( valname => 0 == string.Compare(valname, name, StringComparison.OrdinalIgnoreCase) ))
                {
                    return false;
                }

                if(value == null)
                {
                    targetkey.DeleteValue(name, throwOnMissingValue: true);
                }
                else
                {
                    RegistryValueKind kind = targetkey.GetValueKind(name);
                    targetkey.SetValue(name, value, kind);
                }

                return true;
            }
        }

        /// <summary>
        /// Reads the machine-wide variable raw: DoNotExpandEnvironmentNames keeps references like
        /// %SystemRoot% unexpanded. Returns false if the key cannot be opened. A name that is not
        /// present returns true with value null, so true alone does not mean the variable was
        /// found.
        /// </summary>
        public bool GetSystemEnvironmentVariableWithRegistry(string name, out string value)
        {
            value = null;
            using (RegistryKey baseregkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            using(RegistryKey targetkey = baseregkey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment\", false))
            {
                if(targetkey == null) return false;

                var namesCollection = targetkey.GetValueNames();
                if(!namesCollection.Any( valname => 0 == string.Compare(valname, name, StringComparison.OrdinalIgnoreCase) ))
                {
                    return true;
                }

                object retval = targetkey.GetValue(name, string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
                if(retval == null) return false;

                value = retval.ToString();
            }
            return true;
        }

        public void SetSystemEnvironmentVariable(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.Machine);
        }

        /// <summary>
        /// Same update rules as the user variant, applied to the machine Environment key opened for
        /// writing.
        /// </summary>
        public bool SetSystemEnvironmentVariableWithRegistry(string name, string value)
        {
            using(RegistryKey baseregkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            using(RegistryKey targetkey = baseregkey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment\", true))
            {
                var namesCollection = targetkey.GetValueNames();
                if(!namesCollection.Any( valname => 0 == string.Compare(valname, name, StringComparison.OrdinalIgnoreCase) ))
                {
                    return false;
                }

                if(value == null)
                {
                    targetkey.DeleteValue(name, throwOnMissingValue: true);
                }
                else
                {
                    RegistryValueKind kind = targetkey.GetValueKind(name);
                    targetkey.SetValue(name, value, kind);
                }

                return true;
            }
        }

        public string GetCommonStartMenu()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);
        }

        public string GetStartMenu()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
        }

        public string MachineName
        {
            get { return Environment.MachineName; }
        }

        public string GetFolderPath(Environment.SpecialFolder specialFolder)
        {
            return Environment.GetFolderPath(specialFolder);
        }

        public bool Is64BitOperatingSystem 
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        public string GetCurrentUserName()
        {
            return Environment.UserName;
        }

        public string CommandLine
        {
            get { return Environment.CommandLine; }
        }

        public bool UserInteractive
        {
            get { return Environment.UserInteractive; }
        }

        /// <summary>
        /// On the first call, parses Environment.GetCommandLineArgs(), whose first element is the
        /// program path; that element is parsed the same way as the others. Lookup uses the
        /// dictionary's default case-sensitive comparer, and an unknown name returns an empty
        /// string.
        /// </summary>
        public string GetArgument(string name)
        {
            if (_arguments == null)
            {
                _arguments = new Dictionary<string, string>();
                
                foreach (var commandlinearg in Environment.GetCommandLineArgs())
                {
                    try
                    {
                        string entry_name;
                        string entry_value;
                        // Forms "a=b" and "a:b" are accepted; '=' wins when both appear. The value
                        // is all after the first separator, so "x=1=2" gives value "1=2".
                        if (commandlinearg.Contains('='))
                        {
                            var splititems = commandlinearg.Split(new[] { '=' }, 2);
                            entry_name = splititems[0]; entry_value = splititems[1];
                        }
                        else if (commandlinearg.Contains(':'))
                        {
                            var splititems = commandlinearg.Split(new[] { ':' }, 2);
                            entry_name = splititems[0]; entry_value = splititems[1];
                        }
                        else
                        {
                            // A bare flag is stored with an empty value, so GetArgument returns
                            // the same empty string for it as for an absent name; GetArguments can
                            // tell the two apart.
                            entry_name = commandlinearg; entry_value = string.Empty;
                        }

                        // Add throws on a repeated name, and the catch below swallows the
                        // exception, so the first occurrence wins.
                        if (!string.IsNullOrEmpty(entry_name)) _arguments.Add(entry_name, entry_value);
                    }
                    catch (Exception)
                    { }
                }
            }

            if(!_arguments.ContainsKey(name))
            {
                return string.Empty;
            }

            return _arguments[name];
        }

        public IDictionary<string, string> GetArguments()
        {
            // Passing string.Empty only forces the cache to be built; the lookup result is
            // discarded.
            if (_arguments == null) GetArgument(string.Empty);
            // A copy is returned so callers cannot change the shared cache.
            var snapshotlist = new Dictionary<string, string>(_arguments);
            return snapshotlist;
        }
    }
}
