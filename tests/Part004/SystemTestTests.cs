using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Utils;
using QUADARIO.SystemTest.Watchdog;
using Xunit;

namespace EikonDM.Tests.Part004
{
    public class SystemTestTests
    {
        public SystemTestTests()
        {
        }

        /// <summary>
        /// SystemTestProxy.Run in silent mode, as EikonDM starts it, in a domain with an entry
        /// assembly.
        /// </summary>
        public class SilentRun : MarshalByRefObject
        {
            public SilentRun()
            {
            }

            public string[] Run()
            {
                using (var host = new TestHost("_silentMode=1", "_saveSystemTestFiles=1", "_sender=MANUAL_START", "_sso=0"))
                {
                    host.Settings["USERDETAILS/UUID"] = "U42";
                    host.Settings["RDE_PRODUCT_MSIPRODUCTVERSION"] = "9.0.0.0";
                    string reported = null;
                    SystemTestProxy.Instance.TestCompleteEvent += (s, e) => reported = e.LatestTestResultFilepath;
                    SystemTestProxy.Instance.Run(SystemTestMode.Silent, SystemTestSuite.Default);

                    string latest = Path.Combine(host.LogPath, "Eikon_U42_LatestSystemTestResults.xml");
                    var root = XDocument.Load(latest).Root;
                    return new[] { latest, reported, root.Name.LocalName, root.Elements().Single(e => e.Name.LocalName == "runningMode").Value,
                        File.Exists(Path.Combine(host.LogPath, "TestResults.xml")).ToString() };
                }
            }
        }

        [Fact]
        public void SilentRunWritesTheResultDocuments()
        {
            string[] run = ExeDomain.Create<SilentRun>().Run();

            Assert.Equal(run[0], run[1]);
            Assert.Equal("rstResult", run[2]);
            Assert.Equal("auto", run[3]);
            Assert.Equal("True", run[4]);
        }

        // A run that ended with one test written to its watchdog file, watched by WatchdogEngine
        // that submits to a result server answering with the given status and text. Returns the
        // refID raised, the body and cookie the server got, and whether the file is left.
        private static string[] Watch(HttpStatusCode status, string answer)
        {
            using (var host = new TestHost())
            using (var server = new HttpListener())
            {
                int port = FreePort();
                server.Prefixes.Add("http://127.0.0.1:" + port + "/trr/");
                server.Start();
                var test = new SystemTestProcessInfomation();
                string file = TestResultWatchDog.Instance.CreateTestResultWatchdogFile();
                TestResultWatchDog.Instance.CreateWatchDogFile(new DisplayableList { test }, true);
                TestResultWatchDog.Instance.WriteOneTestCase(test);
                TestResultWatchDog.Instance.WriteOneTestCase(test);

                var received = Task.Run(() =>
                {
                    var context = server.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string cookie = context.Request.Cookies["iPlanetDirectoryPro"].Value;
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                    context.Response.StatusCode = (int)status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return new[] { body, cookie };
                });
                int endedPid;
                using (var ended = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false }))
                {
                    ended.WaitForExit();
                    endedPid = ended.Id;
                }
                string refId = null;
                var engine = new WatchdogEngine(endedPid, file, "http://127.0.0.1:" + port + "/trr/", "cookie-1", false);
                engine.WatchCompleteEvent += (s, e) => refId = e.TestID;
                engine.Run();
                return new[] { refId, received.Result[0], received.Result[1], File.Exists(file).ToString() };
            }
        }

        [Fact]
        public void WatchdogSubmitsTheResultsTheRunLeftBehind()
        {
            string[] watch = Watch(HttpStatusCode.OK, "<result><refID>R-7</refID></result>");

            Assert.Equal("R-7", watch[0]);
            var submitted = XDocument.Parse(watch[1]);
            Assert.Equal("rstResult", submitted.Root.Name.LocalName);
            Assert.Single(submitted.Descendants(), e => e.Name.LocalName == "testCase");
            Assert.Equal("cookie-1", watch[2]);
            Assert.Equal("False", watch[3]);
        }

        [Fact]
        public void WatchdogKeepsTheFileWhenTheServerRefusesIt()
        {
            string[] watch = Watch(HttpStatusCode.InternalServerError, "busy");

            Assert.Equal(string.Empty, watch[0]);
            Assert.Equal("True", watch[3]);
        }

        [Fact]
        public void ReportIsTheHtmlOfTheResults()
        {
            using (var host = new TestHost())
            {
                var list = new DisplayableList();
                new GeneralGroup("#group.information.rde", list) { Title = "Product" };
                var test = new SystemTestProcessInfomation();
                list.Add(test);
                string report = Path.Combine(host.LogPath, "TestResult.html");

                Assert.True(XMLTools.TransformTestResultToReport(new TestResultDocument(list).Xml, report));

                string html = File.ReadAllText(report);
                Assert.Contains("<h2>Product</h2>", html);
                Assert.Contains("<td>pass</td>", html);
                Assert.Contains("<td>" + test.Title + "</td>", html);
            }
        }

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
