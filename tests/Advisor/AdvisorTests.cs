/*
 * xUnit tests for the advisor checks. Each test writes its own configuration and loads the tests
 * through the real configuration reader. It then runs them against real machine state (the
 * certificate store, the registry or a local HTTP server) and asserts on status and raw value.
 * Whatever a test changes is restored in a finally block, and the URL tests are built directly
 * instead of being loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Microsoft.Win32;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.Advisor.Tests;
using QUADARIO.SystemTest.Advisor.Utils;
using Xunit;
using AdvisorGroup = QUADARIO.SystemTest.Advisor.Group;

namespace EikonDM.Tests.Advisor
{
    /// <summary>
    /// The Advisor and Network groups' constructors first call the native EikonAdvisorPlugin.dll
    /// (not on this machine), then load what these tests load: ConfigurationReader.LoadTests on the
    /// file the ConfigurationLoader reads, keeping the tests of their group id.
    /// </summary>
    public class AdvisorTests
    {
        private const string AdvisorGroupId = "#group.advisor";
        private const string NetworkGroupId = "#group.network.advisor";
        private const string TestKey = @"Software\EikonDMAdvisorTests\Check";

        // Puts the configuration beside the loaded assembly (a shadow copy under the test runner),
        // where ConfigurationLoader reads it, and loads the tests of one group.
        private static List<Test> Load(string services, string groupId)
        {
            string path = Path.Combine(Tools.GetLocalFolder(), "AdvisorConfiguration.xml");
            // The shipped configuration comes from the test output folder, which can differ from
            // the shadow-copy folder the reader uses. It is written back in finally so later tests
            // see it unchanged.
            string shipped = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdvisorConfiguration.xml"));
            // A null services string loads the shipped configuration as is; otherwise the given
            // elements are wrapped in one Services element named "S".
            File.WriteAllText(path, services == null ? shipped : "<Configuration><Services name=\"S\">" + services + "</Services></Configuration>");
            try
            {
                var list = new DisplayableList();
                ConfigurationReader.LoadTests(new ConfigurationLoader(), list, new HostConfiguration { TestSuite = SystemTestSuite.All });
                // Advisor groups are flattened to their subgroups and then to their tests, and
                // only tests whose GroupId equals the requested id are kept.
                return list.OfType<AdvisorGroup>().SelectMany(g => g.GroupList).SelectMany(g => g.TestList)
                    .Where(t => t.GroupId == groupId).ToList();
            }
            finally
            {
                File.WriteAllText(path, shipped);
            }
        }

        [Fact]
        public void CertificateTestsLookInTheUserStores()
        {
            var certificate = new X509Certificate2(Convert.FromBase64String("MIIBlzCCAUGgAwIBAgIUDrrFZcd8UcY/DdHccXwRv5/FVFwwDQYJKoZIhvcNAQELBQAwHzEdMBsGA1UEAwwURWlrb25ETSBBZHZpc29yIFRlc3QwIBcNMjYxMjE0MDAxMjUzWhgPMjEyNjExMjAwMDEyNTNaMB8xHTAbBgNVBAMMFEVpa29uRE0gQWR2aXNvciBUZXN0MFwwDQYJKoZIhvcNAQEBBQADSwAwSAJBALkQpknbgZPJBSllDaKzfYGZ5IOxA9q16ICPDZ/yzGQ4MkzJ0qZ7FiYBsHA/eoTUzv0jWxKipxjIxw1ijtr+FlcCAwEAAaNTMFEwHQYDVR0OBBYEFA+tcZT92TdIkj9bY4BpWClJi2iHMB8GA1UdIwQYMBaAFA+tcZT92TdIkj9bY4BpWClJi2iHMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADQQCep1ShPRhgOo/uonZcrz8a5N7glKCpxzwK00gFt2Wz4YU8cXjewwgj7Wn34+UYNMTo6MBslOfWpATNQBn0urav"));
            // The certificate goes into the current user's personal store only for this test and
            // is removed in finally.
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            try
            {
                // Both entries expect the root store. The assertion wants one found as
                // "Up-to-date" and the other "Not found", in configuration order.
                var tests = Load("<CertificateTest>"
                    + "<certificate name=\"EikonDM Advisor Test\" groupId=\"#group.advisor\" expectedstore=\"root\" description=\"d\" />"
                    + "<certificate name=\"EikonDM Absent\" groupId=\"#group.advisor\" expectedstore=\"root\" description=\"Install it.\" />"
                    + "</CertificateTest>", AdvisorGroupId);
                tests.ForEach(t => t.Run());
                Assert.Equal(new[] { "Up-to-date", "Not found" }, tests.Select(t => t.RawValue));
            }
            finally
            {
                store.Remove(certificate);
                store.Close();
            }
        }

        [Fact]
        public void ShippedRegistryCheckPassesWithoutProxy()
        {
            const string connections = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections";
            using (var key = Registry.LocalMachine.CreateSubKey(connections))
            {
                key.SetValue("DefaultConnectionSettings", new byte[] { 70, 0, 0, 0, 2, 0, 0, 0, 1, 0, 0, 0 }, RegistryValueKind.Binary);
                try
                {
                    // Single fails the test if the shipped configuration has no registry test in
                    // the advisor group, or more than one.
                    var test = Load(null, AdvisorGroupId).OfType<RegistryTest>().Single();
                    test.Run();
                    Assert.Equal(TestStatus.Success, test.Status);
                }
                finally
                {
                    key.DeleteValue("DefaultConnectionSettings");
                }
            }
        }

        [Fact]
        public void RegistryMismatchIsFixedInTheUserKey()
        {
            // The key gets a DWORD of 2 while the configuration below expects 5, so the check must
            // fail and offer a fix.
            Registry.CurrentUser.CreateSubKey(TestKey).SetValue("Level", 2, RegistryValueKind.DWord);
            try
            {
                var test = (RegistryTest)Load("<RegistryTest><Registry name=\"Level\" path=\"" + TestKey + "\" type=\"REG_DWORD\" value=\"5\""
                    + " groupId=\"#group.advisor\" /></RegistryTest>", AdvisorGroupId).Single();
                test.Run();
                Assert.Equal(TestStatus.Fail, test.Status);
                Assert.True(test.IsFixable);

                // A true result is not enough: reading the key back must give the 5 from the
                // configuration.
                Assert.True(test.FixIt());
                Assert.Equal(5, Registry.CurrentUser.OpenSubKey(TestKey).GetValue("Level"));
            }
            finally
            {
                // Removing the parent tree also removes the Check subkey created above.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\EikonDMAdvisorTests");
            }
        }

        [Fact]
        public void AnEntryWithoutGroupIdIsSkipped()
        {
            // Only the entry carrying a groupId may come back; the one without it must not reach
            // the result at all.
            var tests = Load("<RegistryTest><Registry name=\"Level\" path=\"" + TestKey + "\" />"
                + "<Registry name=\"Mode\" path=\"" + TestKey + "\" groupId=\"#group.advisor\" /></RegistryTest>", AdvisorGroupId);
            Assert.Equal(new[] { "Mode" }, tests.OfType<RegistryTest>().Select(t => t.Name));
        }

        private static Test Url(string url, string allowedErrorCodes)
        {
            // Builds one URL test directly from a UrlInfo, using the .NET request API, the network
            // group id and an optional comma-separated list of error codes the assertions treat as
            // a pass.
            var test = new UrlTest();
            test.Init(new UrlInfo { Name = url, Url = url, Api = API.DotNet, AllowedErrorCodes = allowedErrorCodes, GroupId = NetworkGroupId, Enabled = true });
            return test;
        }

        [Fact]
        public void UrlTestsPassOnSuccessOrAllowedErrorCodes()
        {
            // Port 0 lets the system pick a free port. The port is read and released so that
            // HttpListener can claim it for the prefix.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(prefix);
                server.Start();
                // Answers the three requests the tests make, then ends before the listener closes.
                var serving = new Thread(() =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        var context = server.GetContext();
                        // Only /ok answers 200 and every other path gets 404. Closing each
                        // response without keep-alive gives one request per connection.
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/ok" ? 200 : 404;
                        context.Response.KeepAlive = false;
                        context.Response.Close();
                    }
                }) { IsBackground = true };
                serving.Start();

                // Engine's HostConfiguration reads the run's data center from SystemTestProxy, which
                // does not load under Mono: the URL tests are made as TestFactory makes them.
                var tests = new[] { Url(prefix + "ok", null), Url(prefix + "gone", "403, 404"), Url(prefix + "gone", null) }.ToList();
                tests.ForEach(t => t.Run());
                // The ten-second join lets the server thread finish before the listener is
                // disposed, without hanging if fewer than three requests arrive.
                serving.Join(10000);
                Assert.Equal(new[] { TestStatus.Pass, TestStatus.Pass, TestStatus.Fail }, tests.Select(t => t.Status).ToArray());
                Assert.Equal("404", tests[2].RawValue);
            }
        }
    }
}
