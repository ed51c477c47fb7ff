/*
 * Decides whether a .NET Framework hotfix is needed and already present, and sets RawValue to a
 * string that equals one of the four result ids registered at construction. GetValue takes the
 * cache root from the Kobra config and falls back to the DM info LOCALCACHEFOLDER property when
 * that read fails or returns empty. Only a network cache path leads on to the framework check,
 * which compares the System.Configuration.dll product version with LowestVersion. At or below that
 * version the registry decides between installed and must-install. Any exception in this phase
 * gives "alert", with the exception text kept in _errorParameter1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware
{
    public class KB2580188Installation : Test
    {
        private const string ClassName = "KB2580188Installation";
        private const string HotFixDownloadLink = "http://support.microsoft.com/en-us/kb/2580188";
        /// <summary>
        /// Key in the 32-bit (Wow6432Node) branch of HKLM; IsKb2580188Installed looks only at its
        /// ReleaseType value.
        /// </summary>
        private const string Kb2580188KeyName = "SOFTWARE\\Wow6432Node\\Microsoft\\Updates\\Microsoft .NET Framework 4 Client Profile\\KB2580188";
        /// <summary>
        /// Windows shell API that reports whether a path string names a network resource, such as a
        /// UNC path; GetValue uses it to decide whether the version check applies at all.
        /// </summary>
        [DllImport("shlwapi.dll")]
        private static extern bool PathIsNetworkPath(string path);
        /// <summary>
        /// Compared with &lt;=, so a product version exactly equal to this still leads to the
        /// registry check.
        /// </summary>
        private static readonly Version LowestVersion = new Version("4.0.30319.498");
        private string _returnRawValue = "pass";

        public KB2580188Installation()
        {
            Init();
        }

        private void Init()
        {
            _title = QUADARIO.SystemTest.Messages.Messages.TESTMSG_DC_TITLE_TEST_144;
            _groupId = "#group.prerequisites.software";
            _testId = "144";
            _helpId = "KB2580188ForEikonOffice";
            _defaultDescription = string.Empty;
            _defaultRecommendation = string.Empty;
            _groupName = "Prerequisites";
            // Each id below is a string that GetValue can store in RawValue; the must-install
            // result appends an HTML link to its recommendation text.
            CreateResultsList();
        }

        private void CreateResultsList()
        {
            AddTestResult(new TestResult("kb2580188_installed", "tr.kb2580188.install.pass", TestStatus.Pass, "KB2580188 is already installed.", QUADARIO.SystemTest.Messages.Messages.TESTMSG_INSTALLED_RECOMMENDATION_TEST_144));
            AddTestResult(new TestResult("condition_not_met", "tr.kb2580188.install.condition.not.met", TestStatus.Pass, "KB2580188 is not required.", QUADARIO.SystemTest.Messages.Messages.TESTMSG_CONDITION_NOT_MET_RECOMMENDATION_TEST_144));
            AddTestResult(new TestResult("cache_path_is_network_drive_and_dot_net_version_lower_than_4.0.30319.498", "tr.kb2580188.install.alert", TestStatus.Alert, "You must install KB2580188 to ensure stable performance of Solneto Eikon – Microsoft Office.", QUADARIO.SystemTest.Messages.Messages.TESTMSG_ALERT_RECOMMENDATION_TEST_144 + CreateHtmlLink(HotFixDownloadLink, "here")));
            AddTestResult(new TestResult("alert", "tr.kb2580188.install.alert", TestStatus.Alert, "System Test cannot complete this test successfully.", string.Empty));
         }

        protected override void GetValue()
        {
            string sourceFilePath = string.Empty;
            try
            {
                // If this throws or comes back empty, the next step falls back to the DM info
                // cache folder.
                sourceFilePath = Kobra.GetKobraConfigPropertyValue("RDE_USER_PATH_CACHEROOT");
            }
            catch (Exception)
            {
                Logger.Error("{0}.GetValue(): Exception occurred while getting \"RDE_USER_PATH_CACHEROOT\"", ClassName);
            }
            if (string.IsNullOrEmpty(sourceFilePath))
            {
                sourceFilePath = SystemTestProxy.Instance.EikonDMInfo.GetProperty("LOCALCACHEFOLDER");
            }
            try
            {
                // A cache path that is not on the network means the hotfix is not required,
                // whatever the framework version is.
                if (PathIsNetworkPath(sourceFilePath))
                {
                    // The assembly that defines int lives in the running runtime's own directory,
                    // so System.Configuration.dll is loaded from the same framework installation.
                    string binaryDirPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(int)).Location) ?? string.Empty;
                    var assemblyConfig = Assembly.LoadFrom(Path.Combine(binaryDirPath, "System.Configuration.dll"));
                    var systemConfigFileInfo = FileVersionInfo.GetVersionInfo(assemblyConfig.Location);
                    // Example: ProductVersion 4.0.30319.1 is at or below LowestVersion and
                    // triggers the registry check, while 4.0.30319.34209 is above it and yields
                    // condition_not_met. A ProductVersion that Version cannot parse throws and
                    // ends in the alert result.
                    var systemConfigFileVersion = new Version(systemConfigFileInfo.ProductVersion);

                    if (systemConfigFileVersion <= LowestVersion)
                    {
                        _returnRawValue = IsKb2580188Installed() ? "kb2580188_installed" : "cache_path_is_network_drive_and_dot_net_version_lower_than_4.0.30319.498";
                    }
                    else
                    {
                        _returnRawValue = "condition_not_met";
                    }
                }
                else
                {
                    _returnRawValue = "condition_not_met";
                }
            }
            catch (Exception ex)
            {
                Logger.Error("{0}.GetValue(): exception = " + ex.ToString(), ClassName);
                _errorParameter1 = ex.ToString();
                _returnRawValue = "alert";
            }
            RawValue = _returnRawValue;
        }

        private static string CreateHtmlLink(string href, string text)
        {
            return string.Format("<a href='{0}'>{1}</a>", href, text);
        }

        private static bool IsKb2580188Installed()
        {
            var installValue = RegistryKeyUtils.GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                                                                Kb2580188KeyName,
                                                                "ReleaseType",
                                                                Microsoft.Win32.RegistryView.Default);

            // Installed means only that ReleaseType came back non-empty; its content is not
            // examined.
            return string.IsNullOrEmpty(installValue) == false;
        }
    }
}
