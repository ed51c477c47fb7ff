using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using EikonDM.Tests.Controllers;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Update;
using UpdateServer;
using Xunit;

namespace EikonDM.Tests.CheckUpdate
{
    /// <summary>
    /// CHECKUPDATE on a per-user 4.x product: CommandFactory picks CheckUpdateCommandEx, which asks the update
    /// server named in _registerInformation (a stand-in on 127.0.0.1) and reports on the _pipename pipe.
    /// </summary>
    public class CheckUpdateTests : IDisposable
    {
        private readonly string _serverRoot = Path.Combine(Path.GetTempPath(), "checkupdate-" + Guid.NewGuid().ToString("N"));
        private readonly string _pipe = "checkupdate" + Guid.NewGuid().ToString("N");
        private readonly UpdateServerStandIn _server;
        private readonly List<string> _received = new List<string>();

        public CheckUpdateTests()
        {
            Environment.SetEnvironmentVariable("EIKONDM_UNITTEST_MODE", null);
            Directory.CreateDirectory(Path.Combine(_serverRoot, "files"));
            _server = new UpdateServerStandIn(_serverRoot);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_serverRoot, true);
        }

        /// <summary>
        /// CheckUpdateCommandEx's constructor and the prerequisites check of its DoCheckupdate run the system
        /// test (SystemTestWrapper -> SystemTestEngine -> 004 SystemTestProxy, WPF-typed: cannot load under
        /// Mono). The command is made without its constructor and starts at the step DoCheckupdate takes next,
        /// StartCheckingUpdates; the result is what DoCheckupdate returns.
        /// </summary>
        private int CheckUpdate(string offer, string resume)
        {
            File.WriteAllText(Path.Combine(_serverRoot, "CheckUpdate"), "{\"Packages\":[" + offer + "]}");
            string register = "{\"message\":{\"command\":\"ProductStart\",\"parameter\":{\"cookiename\":\"sess\",\"cookievalue\":\"abc\",\"uuid\":\"uuid-1\",\"updaterserverurl\":\"" + _server.Url + "\",\"enabledownloadresume\":\"" + resume + "\"}}}";
            QUADARIO.EikonDM.Configuration.Parameters.Instance.Build(new[] { "_execute=CHECKUPDATE", "_silentMode=1", "_pipename=" + _pipe, "_registerInformation=" + register });
            // The mappings ShouldBeActivatedForInstallation switches to when it picks the Ex command; it
            // switches on its first evaluation in a process only, and the tests share one process.
            NewEikonDmCode.InitializeNewClassMapping();
            var pipe = new NamedPipeServerStream(_pipe, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
            var reader = Task.Run(() => Listen(pipe));
            var command = (CheckUpdateCommandEx)FormatterServices.GetUninitializedObject(typeof(CheckUpdateCommandEx));
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(CheckUpdateCommandEx).GetField("_checkupdateInformation", flags).SetValue(command, new CheckupdateInformation());
            typeof(CheckUpdateCommandEx).GetMethod("StartCheckingUpdates", flags).Invoke(command, new object[] { UpdatePipeMessageObject.LoadFromString(register) });
            Assert.True(reader.Wait(10000));
            return (int)typeof(CheckUpdateCommandEx).GetField("_currentError", flags).GetValue(command);
        }

        /// <summary>
        /// Collects the messages sent on _pipename up to "CheckUpdateDone", with a next pipe instance always waiting
        /// (the command sends them one right after another).
        /// </summary>
        private void Listen(NamedPipeServerStream server)
        {
            for (string message = null; message != "CheckUpdateDone"; _received.Add(message))
            {
                server.WaitForConnection();
                var next = new NamedPipeServerStream(_pipe, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
                var bytes = new List<byte>();
                for (int b = server.ReadByte(); b > 0; b = server.ReadByte())
                    bytes.Add((byte)b);
                message = Encoding.UTF8.GetString(bytes.ToArray());
                server.Dispose();
                server = next;
            }
            server.Dispose();
        }

        private static ProductTree Tree()
        {
            // A 4.x install as the installer leaves it: Eikon.xml lists the add-ons, Eikon.exe.xml the pending-updates file.
            var tree = new ProductTree("X", "4.0.1", "");
            string eikonXml = Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml");
            File.WriteAllText(eikonXml, File.ReadAllText(eikonXml).Replace("</Desktop>", "</Desktop><Add-ons><Add-on>XL1.0</Add-on></Add-ons>"));
            File.WriteAllText(Path.Combine(tree.InstallRoot, "Eikon.exe.xml"), "<Eikon><PendingUpdatesPath>" + tree.Data("PendingUpdates.xml") + "</PendingUpdatesPath></Eikon>");
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
            return tree;
        }

        [Fact]
        public void CheckUpdate_WhenTheServerOffersTheInstalledVersion_FindsNoUpdate()
        {
            using (var tree = Tree())
            {
                Assert.Equal(0, CheckUpdate("{\"StringID\":\"DESK_4.0.1\",\"PackageType\":\"Core\"},{\"StringID\":\"XL1.0\",\"PackageType\":\"Addon\"}", "false"));

                Assert.Contains("\"Installed\":[\"DESK_4.0.1\",\"XL1.0\"]", _server.Requests[0].Body);
                Assert.Equal(new[] { "/CheckUpdate", "/UpgradeData" }, _server.Requests.ConvertAll(r => r.Path));
                Assert.Contains("\"UpgradeBlockedBy\":" + (int)UpgradeBlockedByState.CheckUpdateNoUpdateProductUpToDate, _server.Requests[1].Body);
                Assert.Contains("CheckUpdate|DownloadInProgress", _received[0]);
                Assert.Equal("CheckUpdateDone", _received[_received.Count - 1]);
                Assert.False(Directory.Exists(tree.Data("ToInstall")));
            }
        }

        [Fact]
        public void CheckUpdate_WhenTheServerOffersANewerCore_DownloadsItAndWritesTheInstallWorkflow()
        {
            File.WriteAllText(Path.Combine(_serverRoot, "files", "eikon_4_0_2_core.eik"), "core package");
            using (var tree = Tree())
            {
                // The program starts "EikonDM.exe _execute=INSTALL _webStartPath=<ToInstall>" next; the test host
                // has no entry assembly to start, so that step ends in -2 (download resume keeps ToInstall).
                Assert.Equal(-2, CheckUpdate("{\"StringID\":\"DESK_4.0.2\",\"PackageType\":\"Core\",\"FileName\":\"eikon_4_0_2_core.eik\",\"Url\":\"" + _server.Url + "files/eikon_4_0_2_core.eik\"},{\"StringID\":\"XL1.0\",\"PackageType\":\"Addon\"}", "true"));

                string package = Path.Combine(tree.Data("ToInstall"), "eikon_4_0_2_core.eik");
                Assert.Equal("core package", File.ReadAllText(package));
                var workflow = new XmlDocument();
                workflow.Load(Path.Combine(tree.Data("ToInstall"), "DirectWorkflow.xml"));
                Assert.Equal(package, workflow.SelectSingleNode("/install/run/@filename").Value);
                Assert.Equal(package, workflow.SelectSingleNode("/install/delete/@filename").Value);
                Assert.Contains(_received, m => m.Contains("CheckUpdate|Installing"));
                Assert.Equal("CheckUpdateDone", _received[_received.Count - 1]);
            }
        }
    }
}
