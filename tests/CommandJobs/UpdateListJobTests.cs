using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using UpdateServer;
using Xunit;

namespace EikonDM.Tests.CommandJobs
{
    /// <summary>
    /// The add-on list job as the program runs them (silent mode through CommandExecutor), asking the
    /// update server named in _registerInformation (a stand-in on 127.0.0.1) and answering on the pipe.
    /// </summary>
    public class UpdateListJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "addonslist-" + Guid.NewGuid().ToString("N"));
        private readonly UpdateServerStandIn _server;
        private readonly string _pipe = "addonslist" + Guid.NewGuid().ToString("N");
        private string _received;

        public UpdateListJobTests()
        {
            Environment.SetEnvironmentVariable("EIKONDM_UNITTEST_MODE", null);
            NewEikonDmCode.Initialize();
            Directory.CreateDirectory(_root);
            _server = new UpdateServerStandIn(_root);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_root, true);
            NewEikonDmCode.Initialize();
        }

        private int Run(string execute, string registerInformation)
        {
            var reader = Task.Run(() => Pipe.ReadData(@"\\.\pipe\" + _pipe, ref _received));
            Thread.Sleep(500);
            Parameters.Instance.Build(new[] { "_execute=" + execute, "_silentMode=1", "_pipename=" + _pipe, "_registerInformation=" + registerInformation });
            int result = CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);
            Assert.True(reader.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(0, reader.Result);
            return result;
        }

        private string Parameter()
        {
            return "{\"cookiename\":\"sess\",\"cookievalue\":\"abc\",\"uuid\":\"uuid-1\",\"updaterserverurl\":\"" + _server.Url + "\"}";
        }

        [Fact]
        public void ListUpdate_WritesTheServersAddOnsToAddOnsListJson()
        {
            File.WriteAllText(Path.Combine(_root, "ManualUpdateList"), "{\"Packages\":[{\"StringID\":\"XL1.0\",\"PackageType\":\"Addon\",\"PackageName\":\"Excel\"}]}");

            // With no product, an administrator's run is per-machine, and no update service holds the
            // privilege to install add-ons: the list is still written, but the job reports the failure.
            int expected = QUADARIO.EikonDM.Utilities.SystemUtilities.IsAdmin() ? AutomatedInstallManager.DOTNET_FAIL : AutomatedInstallManager.SUCC;
            Assert.Equal(expected, Run("LISTUPDATE", Parameter()));

            string list = Path.Combine(Path.GetTempPath(), "addOnsList.json");
            Assert.Equal(list, _received);
            Assert.Contains("\"XL1.0\"", File.ReadAllText(list));
            Assert.Equal("/ManualUpdateList", _server.Requests[0].Path);
            Assert.Equal("sess=abc", _server.Requests[0].Cookie);
        }
    }
}
