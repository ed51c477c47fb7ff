/*
 * Applies and removes registry content described by .reg files, found either in a folder or given
 * as one file. Each public method picks a file set (core, one add-on by name prefix, or public
 * API) through CoreFiles, AddOnFiles and Files. It then passes that set to Install or Uninstall,
 * which parse each file with RegistryTool and write or delete through RegUtilities. The choice
 * between PerMachine and PerUser files is read from IEikonDM.PerMachine on every call, and
 * SetRegFilePath can retarget later calls. The Office cleanup methods work separately: they walk a
 * registry tree and delete values whose data mentions a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Applies and removes the product's registration, the .reg files of a setup "Registration"
    /// folder (or one .reg file): the core's *Registration_PerMachine* or *Registration_PerUser*
    /// files (as the product is installed) with its *ActiveSetup* file, the add-ons'
    /// DatastreamForOffice_Registration_* and Insertlink_Registration_* files, and *PublicAPI*.
    /// Writes go through RegUtilities (which notes volatile keys). Uninstalling removes the values
    /// a file writes, then its keys left empty. Results are ReturnCode values.
    /// </summary>
    public class RegistryManager
    {
        /// <summary>
        /// These name fragments both select add-on files and, through IsAddOnFile, keep those files
        /// out of the core set.
        /// </summary>
        private const string DfoFiles = "DatastreamForOffice_Registration_";
        private const string InsertlinkFiles = "Insertlink_Registration_";
        private const string PublicApiFiles = "PublicAPI";
        /// <summary>
        /// Prefix of a file that UninstallDFORegistry applies after removing the add-on's
        /// registration.
        /// </summary>
        private const string UninstallPrefix = "Uninstall_";

        private readonly IEikonDM _eikonDM;
        /// <summary>
        /// When false, _regFilePath names one file, and every pattern selects that file alone.
        /// </summary>
        private readonly bool _registrationFolder;
        private string _regFilePath;

        /// <summary>
        /// A null SetupCacheFolder becomes an empty string, so the path falls back to a relative
        /// "Registration" folder.
        /// </summary>
        public RegistryManager(IEikonDM eikonDM) : this(eikonDM, Path.Combine(eikonDM.SetupCacheFolder ?? string.Empty, "Registration"), true)
        {
        }

        /// <param name="registrationFolder">regFilePath is a folder of .reg files rather than one file.</param>
        public RegistryManager(IEikonDM eikonDM, string regFilePath, bool registrationFolder)
        {
            _eikonDM = eikonDM;
            _regFilePath = regFilePath;
            _registrationFolder = registrationFolder;
        }

        public void SetRegFilePath(string regFilePath)
        {
            _regFilePath = regFilePath;
        }

        public int InstallRegistry()
        {
            return Install(CoreFiles());
        }

        public int UninstallRegistry()
        {
            return Uninstall(CoreFiles());
        }

        public int InstallDFORegistry()
        {
            return Install(AddOnFiles(DfoFiles));
        }

        /// <summary>
        /// Removes the add-on's registration, then applies its Uninstall_ file if it has one.
        /// </summary>
        public int UninstallDFORegistry()
        {
            // Removal runs first; its result decides whether the cleanup file is applied.
            int result = Uninstall(AddOnFiles(DfoFiles));
            List<string> cleanup = Files(UninstallPrefix + DfoFiles + "*.reg");
            // The cleanup file is installed only when removal succeeded and such a file exists. A
            // failed removal returns its own code, and a folder without a cleanup file returns the
            // removal result.
            return cleanup.Count == 0 || result != (int)ReturnCode.SUCCESS ? result : Install(cleanup);
        }

        public int InstallInsertlinkRegistry()
        {
            return Install(AddOnFiles(InsertlinkFiles));
        }

        public int UninstallInsertLinkRegistry()
        {
            return Uninstall(AddOnFiles(InsertlinkFiles));
        }

        public int InstallPublicAPIReg()
        {
            // PublicAPI may appear anywhere in the name, and the same files are used for
            // per-machine and per-user installs.
            return Install(Files("*" + PublicApiFiles + "*.reg"));
        }

        public int RemovePublicAPIReg()
        {
            return Uninstall(Files("*" + PublicApiFiles + "*.reg"));
        }

        /// <summary>
        /// Removes the current user's Office registrations whose data points into the folder.
        /// </summary>
        public void RemoveRegKeysFromOfficeAppsCurrentUser(string folder)
        {
            // The key is opened writable. A missing key yields null, which RemoveValuesPointingTo
            // ignores.
            using (RegistryKey office = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office", true))
            {
                RemoveValuesPointingTo(office, folder);
            }
        }

        /// <summary>
        /// The same for the user of the SID (whose hive must be loaded under HKEY_USERS).
        /// </summary>
        public void RemoveRegKeysFromOfficeApps(string folder, string userSid)
        {
            // When the SID's hive is not loaded, OpenSubKey gives null and nothing is removed.
            using (RegistryKey office = Registry.Users.OpenSubKey(userSid + @"\Software\Microsoft\Office", true))
            {
                RemoveValuesPointingTo(office, folder);
            }
        }

        private List<string> CoreFiles()
        {
            // Example for a per-user install: Core_Registration_PerUser.reg matches this pattern.
            // DatastreamForOffice_Registration_PerUser.reg matches it too, but the Where below
            // drops it as an add-on file.
            string registration = _eikonDM.PerMachine ? "*Registration_PerMachine*.reg" : "*Registration_PerUser*.reg";
            // Distinct keeps a file that matches both patterns from being applied twice.
            // Registration files come first, then ActiveSetup files, each sorted by name.
            return Files(registration).Concat(Files("*ActiveSetup*.reg"))
                .Where(file => !IsAddOnFile(Path.GetFileName(file)))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private List<string> AddOnFiles(string prefix)
        {
            // Example: DfoFiles on a per-machine install gives the pattern
            // DatastreamForOffice_Registration_PerMachine*.reg.
            return Files(prefix + (_eikonDM.PerMachine ? "PerMachine" : "PerUser") + "*.reg");
        }

        private static bool IsAddOnFile(string name)
        {
            // The prefixes are tested at the start of the name and PublicAPI anywhere in it, all
            // ignoring case.
            return name.StartsWith(DfoFiles, StringComparison.OrdinalIgnoreCase) || name.StartsWith(InsertlinkFiles, StringComparison.OrdinalIgnoreCase)
                || name.StartsWith(UninstallPrefix, StringComparison.OrdinalIgnoreCase) || name.IndexOf(PublicApiFiles, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private List<string> Files(string pattern)
        {
            // Single-file mode ignores the pattern: every file set is that one file when it
            // exists, and empty otherwise.
            if (!_registrationFolder)
            {
                return File.Exists(_regFilePath) ? new List<string> { _regFilePath } : new List<string>();
            }
            // The search is not recursive. Sorting ignores case, so files are applied in a fixed
            // name order.
            return FileUtilities.SearchFileByPattern(_regFilePath, pattern, false).OrderBy(file => file, StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static KeyEntry[] Parse(string file)
        {
            KeyEntry[] entries;
            // Any parse failure becomes null, which Install and Uninstall treat as ERROR_FAIL for
            // the whole call.
            return new RegistryTool().ParseRegFile(file, out entries) ? entries : null;
        }

        /// <summary>
        /// SUCCESSFUL when every file was applied, PARTIAL_SUCCESSFUL when some keys or values
        /// could not be written, ERROR_FAIL when there is no file or one cannot be read.
        /// </summary>
        private int Install(List<string> files)
        {
            // An empty set counts as failure here, while Uninstall with no files returns SUCCESS.
            if (files.Count == 0)
            {
                return (int)ReturnCode.ERROR_FAIL;
            }
            // complete is and-ed with every write, so one failure makes the result partial while
            // the remaining writes still run.
            bool complete = true;
            foreach (string file in files)
            {
                KeyEntry[] entries = Parse(file);
                if (entries == null)
                {
                    // Returns at once; keys from files handled earlier stay written.
                    return (int)ReturnCode.ERROR_FAIL;
                }
                foreach (KeyEntry entry in entries)
                {
                    // A key the .reg file marks deleted is removed together with its subkeys, and
                    // its values are not processed.
                    if (entry.MarkAsDeleted)
                    {
                        complete &= RegUtilities.RemoveRegistry(entry.FullPath, true);
                        continue;
                    }
                    // The key is created before its values are written.
                    complete &= RegUtilities.WriteRegistrySubKey(entry.FullPath);
                    foreach (KeyEntry.ValueEntry value in entry.Values)
                    {
                        complete &= value.MarkAsDeleted
                            ? RegUtilities.RemoveRegistryValue(entry.FullPath, value.Name)
                            : RegUtilities.WriteRegistry(entry.FullPath, value.Name, value.Object, value.Kind) == 0;
                    }
                }
            }
            return complete ? (int)ReturnCode.SUCCESSFUL : (int)ReturnCode.PARTIAL_SUCCESSFUL;
        }

        private int Uninstall(List<string> files)
        {
            // Stays true when there are no files, so an empty set gives SUCCESS.
            bool complete = true;
            foreach (string file in files)
            {
                KeyEntry[] entries = Parse(file);
                if (entries == null)
                {
                    return (int)ReturnCode.ERROR_FAIL;
                }
                // Only keys the file adds are undone, and the longest paths go first so children
                // are emptied and removed before their parents are checked. Example: A\B\C is
                // handled before A\B, so A\B can become empty and be removed too.
                foreach (KeyEntry entry in entries.Where(e => !e.MarkAsDeleted).OrderByDescending(e => e.FullPath.Length))
                {
                    // Values that the file deletes are skipped; only the values it writes are
                    // removed.
                    foreach (KeyEntry.ValueEntry value in entry.Values.Where(v => !v.MarkAsDeleted))
                    {
                        complete &= RegUtilities.RemoveRegistryValue(entry.FullPath, value.Name);
                    }
                    // The key is deleted only when nothing remains in it, so values or subkeys
                    // from elsewhere keep it in place.
                    if (IsEmptyKey(entry.FullPath))
                    {
                        // Removal without subkeys, matching the emptiness check just made.
                        complete &= RegUtilities.RemoveRegistry(entry.FullPath, false);
                    }
                }
            }
            return complete ? (int)ReturnCode.SUCCESS : (int)ReturnCode.ERROR_FAIL;
        }

        private static bool IsEmptyKey(string fullPath)
        {
            // Splits "HIVE\rest". A path with no backslash, or with an unknown hive, is never
            // reported as empty, so such keys are left alone.
            int slash = fullPath.IndexOf('\\');
            RegistryKey hive = GetHive(slash < 0 ? fullPath : fullPath.Substring(0, slash));
            // Opened read-only. The hive objects come from the static Registry fields and are not
            // disposed here.
            using (RegistryKey key = hive == null || slash < 0 ? null : hive.OpenSubKey(fullPath.Substring(slash + 1)))
            {
                // Empty means no subkeys, no named values, and no default value set. A set default
                // shows up in GetValueNames as an empty name, which All skips, so the GetValue
                // check is needed as well.
                return key != null && key.SubKeyCount == 0 && key.GetValueNames().All(string.IsNullOrEmpty) && key.GetValue(string.Empty) == null;
            }
        }

        private static RegistryKey GetHive(string name)
        {
            // Full and short hive names are accepted in any case; any other hive gives null.
            switch (name.ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER": case "HKCU": return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE": case "HKLM": return Registry.LocalMachine;
                case "HKEY_CLASSES_ROOT": case "HKCR": return Registry.ClassesRoot;
                case "HKEY_USERS": case "HKU": return Registry.Users;
                default: return null;
            }
        }

        private static void RemoveValuesPointingTo(RegistryKey key, string folder)
        {
            // An empty folder would match every value, since IndexOf of an empty string is 0, so
            // it stops here as it does for a missing key.
            if (key == null || string.IsNullOrEmpty(folder))
            {
                return;
            }
            foreach (string name in key.GetValueNames())
            {
                // Data is read without expanding environment names, so %VAR% text is compared as
                // written. Non-string data goes through Convert.ToString, which for a multi-string
                // value gives its type name.
                string data = Convert.ToString(key.GetValue(name, string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames));
                if (data.IndexOf(folder, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The match is a case-insensitive substring test. Passing false means a value
                    // that is already gone raises no error.
                    key.DeleteValue(name, false);
                }
            }
            // The recursion covers the whole tree under the starting key; only values are deleted
            // and every key remains.
            foreach (string name in key.GetSubKeyNames())
            {
                // Each subkey is opened writable and disposed after its subtree is done. A subkey
                // that cannot be opened comes back null and is skipped by the guard.
                using (RegistryKey sub = key.OpenSubKey(name, true))
                {
                    RemoveValuesPointingTo(sub, folder);
                }
            }
        }
    }
}
