using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.OpsConsole.Interface;
using QUADARIO.SystemTest.Utils;
using Xunit;

namespace EikonDM.Tests.InfoNetwork
{
    public class NetworkTests
    {
        private const string Assembly = "QUADARIO.SystemTest.InfoNetwork";
        private const string RstPluginWrapper = "QUADARIO.SystemTest.InfoNetwork.Util.RstPluginCLRWrapper";
        private const string TimeSeriesCaller = "QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries.TimeSeriesCaller";

        /// <summary>The group as Engine.LoadTestGroup creates it: type by name, built on a list.</summary>
        internal static List<Test> CreateGroup(string typeName)
        {
            var list = new DisplayableList();
            Activator.CreateInstance(Type.GetType(typeName + ", " + Assembly, true), list);
            return list.OfType<Test>().ToList();
        }

        private static Test Find(List<Test> tests, string name)
        {
            return tests.Single(t => t.TestName == name);
        }

        /// <summary>The static helpers as Engine and OpsConsoleEngine call them: public static methods found by name.</summary>
        private static object CallHelper(string typeName, string method, params object[] args)
        {
            return Type.GetType(typeName + ", " + Assembly, true).GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
        }

        private static Tuple<int, string> Reply(int status, string body)
        {
            return Tuple.Create(status, body);
        }

        [Fact]
        public void ServicesAndNetworkToolsAskTheConfiguredPlatform()
        {
            using (var server = new LocalServer((request, body) =>
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/views.cp./timing.html": return Reply(200, "timing");
                    case "/gateway": return Reply(200, body.Contains("WhoAmI_Request_1") ? "<WhoAmI_Response_1>user1</WhoAmI_Response_1>" : "<Fault/>");
                    case "/ras":
                        Thread.Sleep(30);
                        var size = Regex.Match(body, @"<size>(\d+)</size>");
                        return Reply(200, size.Success ? new string('D', int.Parse(size.Groups[1].Value)) : "<UploadNoiseStringResponse/>");
                    default: return Reply(404, "");
                }
            }))
            {
                var host = new TestHost(server.Url);
                host.Settings["RDE_SSO_BASE_URL"] = server.Url + "gateway";
                host.Settings["COMMON.WEBSERVICES.URL.RSTSERVER.RAS"] = "cpurl://ras";
                var tests = CreateGroup("QUADARIO.SystemTest.Tests.Network.Network");
                host.Settings["DEX2/REQUESTURL"] = "cpurl://dex2";
                foreach (var name in new[] { "VIEWSERVUP", "GATEWAYUP", "BWIDTHDOWN", "BWIDTHUP", "AVGLATENCY", "DEX2RETRIE" })
                {
                    Find(tests, name).Run();
                }

                Assert.Equal(TestStatus.Pass, Find(tests, "VIEWSERVUP").Status);
                Assert.Equal(TestStatus.Pass, Find(tests, "GATEWAYUP").Status);
                Assert.Equal("100000", Find(tests, "BWIDTHDOWN").GetVariable("downloadSizeByte"));
                Assert.NotEqual("WARNING", Find(tests, "BWIDTHUP").RawValue);
                Assert.EndsWith(" ms", Find(tests, "AVGLATENCY").RawValue);
                // The data request needs the sign-on cookie WinINet holds; there is none here.
                Assert.Equal("Cookie is null", Find(tests, "DEX2RETRIE").GetVariable("ErrorCause"));
            }
        }

        [Fact]
        public void NewsAndStreamingGoThroughTheRealTimePlugIn()
        {
            using (var server = new LocalServer((request, body) =>
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/news/NEWS.HL": return Reply(200, "headline");
                    case "/dacsservice": return Reply(200, "IDN_RDF");
                    case "/permissions": return Reply(body.Contains("user=dacs1") && body.Contains("service=IDN_RDF") ? 200 : 403, "");
                    default: return request.Url.AbsolutePath.StartsWith("/streaming/") ? Reply(200, "refresh") : Reply(504, "NFCP_UBMS");
                }
            }))
            {
                var host = new TestHost(server.Url);
                host.Settings["KOBRA/OBJECTS/NEWS/REALTIMENEWSRIC"] = "NEWS.HL";
                host.Settings["DPRM/CAN_UPLOAD_ENTITLEMENTS"] = "true";
                host.Settings["RDE_REALTIME_DACSUSERNAME"] = "dacs1";
                Environment.SetEnvironmentVariable("RDE_P2PS_LIST", "127.0.0.1:" + server.Port);
                var tests = CreateGroup("QUADARIO.SystemTest.Tests.Network.Network");
                var news = (ITestCase)Find(tests, "NEWSSERVUP");
                var streaming = (ITestCase)Find(tests, "STRMSERVUP");
                var permissions = (ITestCase)Find(tests, "IDNPERMUP");
                try
                {
                    CallHelper(RstPluginWrapper, "InitRealTime");
                    CallHelper(RstPluginWrapper, "InitPermissionUploader");
                    news.Execute(true);
                    streaming.Execute(true);
                    permissions.Execute(true);
                    Assert.Contains("true", news.JsonResult);
                    Assert.Contains("true", streaming.JsonResult);
                    Assert.Contains("true", permissions.JsonResult);

                    // A headline the platform does not stream fails.
                    host.Settings["KOBRA/OBJECTS/NEWS/REALTIMENEWSRIC"] = "NEWS.OFF";
                    news.Execute(true);
                    Assert.Contains("false", news.JsonResult);
                }
                finally
                {
                    CallHelper(RstPluginWrapper, "DoDispose");
                    Environment.SetEnvironmentVariable("RDE_P2PS_LIST", null);
                }
            }
        }

        [Fact]
        public void TimeSeriesRequestsGoThroughTheTimeSeriesInterface()
        {
            using (var server = new LocalServer((request, body) => Reply(request.Url.AbsolutePath.StartsWith("/ts/IDN/") ? 200 : 404, "")))
            using (WakeDispatcher())
            {
                var host = new TestHost(server.Url);
                TestHost.SetTimeSeriesServer(server.Url + "ts");
                var tests = CreateGroup("QUADARIO.SystemTest.Tests.Network.Network");
                var snapshot = (ITestCase)Find(tests, "TSSNAPAVL");
                var streaming = (ITestCase)Find(tests, "TSSTRMAVL");
                try
                {
                    Assert.True((bool)CallHelper(TimeSeriesCaller, "Initialize", Kobra.GetKobraConfigXMLValue("TIMESERIES/TSI")));
                    snapshot.Execute(true);
                    streaming.Execute(true);
                }
                finally
                {
                    CallHelper(TimeSeriesCaller, "DisposeInstace");
                }
                Assert.Contains("true", snapshot.JsonResult);
                Assert.Contains("true", streaming.JsonResult);
            }
        }

        [Fact]
        public void NotConnectedChecksReportTheHostsTheProxyCannotReach()
        {
            var asked = new List<string>();
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            new Thread(() => RefuseTunnels(proxy, asked)) { IsBackground = true }.Start();
            try
            {
                var host = new TestHost(null) { ProxyServerUrl = "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port };
                var tests = CreateGroup("QUADARIO.SystemTest.Tests.Network.NetworkNotConnected");
                Assert.Equal(new[] { "TSCONINT", "TSCONPRIV" }, tests.Select(t => t.TestName));
                tests[0].Run();

                Assert.Equal("True", tests[0].RawValue);
                Assert.Equal(TestStatus.Fail, tests[0].Status);
                Assert.Contains("CONNECT apac1-timeseries.platform.vendor-public.example:443 HTTP/1.1", asked);
            }
            finally
            {
                proxy.Stop();
            }
        }

        /// <summary>A proxy on 127.0.0.1 that answers every tunnel request with 502.</summary>
        private static void RefuseTunnels(TcpListener proxy, List<string> asked)
        {
            try
            {
                while (true)
                {
                    using (var client = proxy.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream);
                        lock (asked) asked.Add(reader.ReadLine());
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        var reply = Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// WPF ends a DispatcherFrame when Continue turns false; Mono's frame only notices on its next
        /// dispatched operation. Empty operations posted to this thread's dispatcher let the wait in
        /// TimeSeriesCaller end as it does under WPF.
        /// </summary>
        private static IDisposable WakeDispatcher()
        {
            var type = Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", true);
            var dispatcher = type.GetProperty("CurrentDispatcher").GetValue(null);
            var priority = Enum.Parse(type.Assembly.GetType("System.Windows.Threading.DispatcherPriority"), "Normal");
            var callback = Delegate.CreateDelegate(type.Assembly.GetType("System.Windows.Threading.DispatcherOperationCallback"),
                typeof(NetworkTests).GetMethod("Nothing", BindingFlags.NonPublic | BindingFlags.Static));
            var beginInvoke = type.GetMethod("BeginInvoke", new[] { priority.GetType(), typeof(Delegate), typeof(object) });
            return new Timer(_ => beginInvoke.Invoke(dispatcher, new[] { priority, callback, null }), null, 50, 50);
        }

        private static object Nothing(object argument)
        {
            return null;
        }
    }
}
