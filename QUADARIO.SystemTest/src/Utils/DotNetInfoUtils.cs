/*
 * Builds a readable summary of the .NET Framework versions installed on the machine from the NDP
 * registry subtree under HKEY_LOCAL_MACHINE. DotnetVersionList walks the version subkeys and turns
 * each into a short label such as "3.5 SP1" or "4.6.1". It joins the labels with commas and
 * records the last one added, using GetMajorVersion to trim raw version strings to major.minor.
 * Missing or empty registry entries simply leave a version out.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Utils
{
    public class DotNetInfoUtils
    {
        // Registry value path of the .NET framework.
        private const string RegistryKeyPath = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        /// <summary>
        /// Result of DotnetVersionList. Both fields are empty strings when nothing is found.
        /// </summary>
        public struct DotnetVersionInfo
        {
            /// <summary>
            /// Comma-separated labels in the order the subkeys were returned, e.g. "2.0 SP2, 3.5
            /// SP1, 4.8".
            /// </summary>
            public string VersionList;
            /// <summary>
            /// The label added last, which is not necessarily the highest version.
            /// </summary>
            public string LatestVersion;
        };

        /// <summary>
        /// Retrieves details about all installed .NET framework
        /// versions on current machine by reading the registry.
        /// </summary>
        /// <returns>.NET framework version</returns>
        public static DotnetVersionInfo DotnetVersionList()
        {
            DotnetVersionInfo dotnetVerisonInfo;
            dotnetVerisonInfo.VersionList = string.Empty;
            dotnetVerisonInfo.LatestVersion = string.Empty;
            string regKey = RegistryKeyPath;
            string[] csInstalledVersions = RegistryKeyUtils.GetSubKeysNames(RegistryHive.LocalMachine, regKey, RegistryView.Default);
            if (csInstalledVersions == null || csInstalledVersions.Length == 0)
            {
                return dotnetVerisonInfo;
            }
            StringBuilder value;
            //iterate all versions and versionList exclude v4.0
            //because version v4.0 will be deleted after the newer version
            foreach (var cur in csInstalledVersions)
            {
                // Names that do not start with v are skipped as well, so only version subkeys are
                // considered.
                if (string.Compare(cur, "v4.0", StringComparison.InvariantCulture) == 0 || !cur.StartsWith("v"))
                {
                    continue;
                }
                value = new StringBuilder();
                // v4 holds one subkey per profile, such as Client and Full. value is cleared for
                // each profile, so only the last profile's label is kept for v4.
                if (string.Compare(cur, "v4", StringComparison.InvariantCulture) == 0)
                {
                    regKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\" + cur;
                    var versions = RegistryKeyUtils.GetSubKeysNames(RegistryHive.LocalMachine, regKey, RegistryView.Default);
                    if (versions == null || versions.Length == 0)
                    {
                        continue;
                    }
                    foreach (var v in versions)
                    {
                        regKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP" + @"\" + cur + @"\" + v;
                        // Version is trimmed to major.minor first, e.g. 4.0.30319 becomes 4.0, and
                        // this short form drives the comparisons below.
                        var strVersion = GetMajorVersion(RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regKey, "Version", RegistryView.Default));
                        // From 4.5 up to 4.6.x, the Release number of the Full profile refines the
                        // version read from Version; 4.7 and later keep the version read from Version.
                        if (string.Compare(strVersion, "4.5", StringComparison.InvariantCulture) >= 0)
                        {
                            // For example, a Full profile whose Version gives 4.5 enters the
                            // Release mapping, while a Client profile with the same Version keeps
                            // "4.5" unchanged.
                            if (v == "Full" && string.Compare(strVersion, "4.7", StringComparison.InvariantCulture) < 0)
                            {
                                var value4Int = 0;
                                try
                                {
                                    // A missing value converts to 0, and a non-numeric or
                                    // too-large value is caught and set to 0. Since 0 matches no
                                    // threshold, strVersion stays as read from Version.
                                    value4Int = Convert.ToInt32(RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regKey, "Release", RegistryView.Default));
                                }
                                catch (FormatException)
                                {
                                    value4Int = 0;
                                }
                                catch (OverflowException)
                                {
                                    value4Int = 0;
                                }
                                // Thresholds are checked from the highest down, so the first match
                                // wins. For example, Release 394254 is below 394802 but at least
                                // 394254, which yields 4.6.1.
                                if (value4Int > 0 && value4Int >= 394802)
                                    strVersion = "4.6.2";
                                else if (value4Int > 0 && value4Int >= 394254)
                                    strVersion = "4.6.1";
                                else if (value4Int > 0 && value4Int >= 393295)
                                    strVersion = "4.6";
                                else if (value4Int > 0 && value4Int >= 379893)
                                    strVersion = "4.5.2";
                                else if (value4Int > 0 && value4Int >= 378675)
                                    strVersion = "4.5.1";
                                else if (value4Int > 0 && value4Int >= 378389)
                                    strVersion = "4.5";
                            }
                            value.Clear();
                            value.Append(strVersion);
                        }
                        else
                        {
                            // Below 4.5 the profile name is appended. Version 4.0.30319 under
                            // Client becomes "4.0 Client Profile", and under Full it becomes "4.0
                            // Full".
                            if (string.Compare(v, "Client", StringComparison.InvariantCulture) == 0)
                            {
                                strVersion += " " + v + " Profile";
                            }
                            else
                            {
                                strVersion += " " + v;
                            }
                            value.Clear();
                            value.Append(strVersion);
                        }
                    }
                }
                else
                {
                    // Older versions keep their Version and optional SP values directly under the
                    // version key.
                    regKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP" + @"\" + cur;
                    var strVersion = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regKey, "Version", RegistryView.Default);
                    if (!string.IsNullOrEmpty(strVersion))
                    {
                        // For example, Version 3.5.30729.4926 with SP 1 becomes "3.5 SP1". An
                        // empty Version leaves value empty, so the key is not listed.
                        value.Append(GetMajorVersion(strVersion));
                        var sp = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regKey, "SP", RegistryView.Default);
                        if (!string.IsNullOrEmpty(sp))
                        {
                            value.Append(" SP");
                            value.Append(sp);
                        }
                    }
                }
                if (value.Length > 0)
                {
                    if (dotnetVerisonInfo.VersionList.Length > 0)
                    {
                        dotnetVerisonInfo.VersionList += ", ";
                    }
                    dotnetVerisonInfo.VersionList += value;
                    // Overwritten each time a label is added, which leaves the label from the last
                    // listed subkey.
                    dotnetVerisonInfo.LatestVersion = value.ToString();
                }
            }
            return dotnetVerisonInfo;
        }

        /// <summary>
        /// Converts a full .NET version into a conventional major version. 
        /// For example, e.g. full version "2.3.405.78" will be converted into "2.3"
        /// </summary>
        /// <param name="dotNetVersion">Full .NET version</param>
        /// <returns>Converted major version</returns>
        private static string GetMajorVersion(string dotNetVersion)
        {
            // A string the Version constructor cannot parse throws, and that exception is caught
            // neither here nor in DotnetVersionList.
            if (string.IsNullOrEmpty(dotNetVersion))
            {
                return string.Empty;
            }

            var version = new Version(dotNetVersion);
            return version.Major + "." + version.Minor;
        }
    }
}
