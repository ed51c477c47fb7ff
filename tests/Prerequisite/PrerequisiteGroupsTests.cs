/*
 * Runs prerequisite checks against registry values the tests write first. A check is either
 * constructed alone and run, or loaded as part of a group. A group is loaded by constructing its
 * type with a DisplayableList, which the constructor fills, and one check is then picked out by
 * class name. The Eikon4Ready cases depend on order: the individual checks run first, and the
 * group's summary check is judged on the statuses they left. The auto-fix case runs in a separate
 * application domain from ExeDomain and returns plain strings from there.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.Tests.Prerequisites;
using EikonDM.Tests.SystemTestEngine;
using Xunit;

namespace EikonDM.Tests.Prerequisite
{
    /// <summary>
    /// The prerequisite checks on registry values the test writes; the groups are loaded as Engine
    /// loads them, by type name from QUADARIO.SystemTest.Prerequisite with Engine's arguments.
    /// </summary>
    public class PrerequisiteGroupsTests
    {
        private const string Privacy = @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Privacy";
        private const string InternetSettings = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        /// <summary>
        /// The created group object is discarded; only the list its constructor filled is returned.
        /// Extra arguments follow the list, for example the AutoFixProvider of the auto-fix group.
        /// </summary>
        private static DisplayableList LoadGroup(string typeName, params object[] arguments)
        {
            var list = new DisplayableList();
            // Assembly-qualified, so the type loads from the prerequisite assembly; a missing type
            // throws.
            var type = Type.GetType(typeName + ", QUADARIO.SystemTest.Prerequisite", true);
            Activator.CreateInstance(type, new object[] { list }.Concat(arguments).ToArray());
            return list;
        }

        private static Test RunNew<T>() where T : Test, new()
        {
            var test = new T();
            test.Run();
            return test;
        }

        private static Test Run(DisplayableList list, string typeName)
        {
            // First throws when no item has that class name, which fails the test.
            var test = list.OfType<Test>().First(item => item.GetType().Name == typeName);
            test.Run();
            return test;
        }

        /// <summary>
        /// Registry.SetValue creates missing keys. These three values are the baseline every test
        /// starts from: ClearBrowsingHistoryOnExit 1, ProxyHttp1.1 1, and a browser version string.
        /// </summary>
        private static void WriteBrowserSettings()
        {
            Registry.SetValue(Privacy, "ClearBrowsingHistoryOnExit", 1);
            Registry.SetValue(InternetSettings, "ProxyHttp1.1", 1);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer", "svcVersion", "11.0.9600.19180");
        }

        /// <summary>
        /// The Prerequisites group itself reads SystemTestProxy, whose WPF window fields Mono
        /// cannot load, so its checks are made here as the group makes them.
        /// </summary>
        [Fact]
        public void PrerequisiteChecks_JudgeTheRegistryValues_AndFailTheHarmfulOne()
        {
            WriteBrowserSettings();
            var cache = Path.Combine(Path.GetTempPath(), "inetcache");
            Directory.CreateDirectory(cache);
            // Points the cache shell folder at a directory that exists, so IETempFolder finds a
            // real folder.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders", "Cache", cache);

            Assert.Equal(TestStatus.Pass, RunNew<BrowserVersion>().Status);
            Assert.Equal(TestStatus.Pass, RunNew<IETempFolder>().Status);
            Assert.Equal(TestStatus.Pass, RunNew<EnableProxyHTTP11>().Status);
            // With ClearBrowsingHistoryOnExit at 1 from the baseline, this is the one check
            // expected to fail.
            Assert.Equal(TestStatus.Fail, RunNew<DeleteBrowsingHistoryOnExit>().Status);
        }

        [Fact]
        public void Eikon4Ready_TakesTheWorstStatusOfTheRequiredTests()
        {
            WriteBrowserSettings();
            var support = LoadGroup("QUADARIO.SystemTest.Tests.Prerequisites.PrerequisiteSupport");

            // These must run before Eikon4Ready: the Fail from DeleteBrowsingHistoryOnExit has to
            // outweigh the Pass from EnableProxyHTTP11.
            RunNew<DeleteBrowsingHistoryOnExit>();
            RunNew<EnableProxyHTTP11>();

            Assert.Equal(TestStatus.Fail, Run(support, "Eikon4Ready").Status);
        }

        [Fact]
        public void Eikon4Ready_KeepsAWarningThatArrivesFirst()
        {
            WriteBrowserSettings();
            // A value of 1 makes DotNetCacheSSLPages warn; finally removes it so other tests keep
            // the baseline.
            Registry.SetValue(InternetSettings, "DisableCachingOfSSLPages", 1);
            try
            {
                var support = LoadGroup("QUADARIO.SystemTest.Tests.Prerequisites.PrerequisiteSupport");

                Assert.Equal(TestStatus.Warning, RunNew<DotNetCacheSSLPages>().Status);
                RunNew<EnableProxyHTTP11>();

                // The Warning that arrived first is kept even though a Pass came after it.
                Assert.Equal(TestStatus.Warning, Run(support, "Eikon4Ready").Status);
            }
            finally
            {
                // false means no error is raised if the value is already gone.
                Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true).DeleteValue("DisableCachingOfSSLPages", false);
            }
        }

        [Fact]
        public void AutoFixGroup_RepairsTheValueItFoundWrong()
        {
            // Runs in another domain; the result holds the repair's RawValue, its Status and the
            // registry value afterwards.
            string[] repair = ExeDomain.Create<AutoFixRun>().Run("4002");

            // ClearBrowsingHistoryOnExit starts at 1 from the baseline and must read back as "0"
            // after the repair.
            Assert.Equal(new[] { AutoFixStatus.Repaired.ToString(), TestStatus.Pass.ToString(), "0" }, repair);
        }

        /// <summary>
        /// Engine's AutoFixProvider finds this assembly through the entry assembly's folder, so the
        /// group runs in a domain that has one. Mono keeps each domain's registry in memory: the
        /// values are written and read there.
        /// </summary>
        public class AutoFixRun : MarshalByRefObject
        {
            /// <summary>
            /// Writes the baseline inside this domain and loads the auto-fix group with a provider.
            /// It then runs the one case whose TestId matches (Single throws on none or several)
            /// and returns its results as strings.
            /// </summary>
            public string[] Run(string testId)
            {
                WriteBrowserSettings();
                var list = LoadGroup("QUADARIO.SystemTest.Prerequisite.Tests.AutoFix", new AutoFixProvider());
                var repair = list.OfType<AutoFixTestCase>().Single(item => item.TestId == testId);
                repair.Run();
                return new[] { repair.RawValue, repair.Status.ToString(), Registry.GetValue(Privacy, "ClearBrowsingHistoryOnExit", null).ToString() };
            }
        }
    }
}
