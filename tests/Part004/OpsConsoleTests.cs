using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QUADARIO.SystemTest;
using Xunit;

namespace EikonDM.Tests.Part004
{
    public class OpsConsoleTests
    {
        /// <summary>
        /// SystemTestProxy.Run in silent mode with _opsconsole=1 and the request in _input, as
        /// EikonDM starts it, in a domain with an entry assembly.
        /// </summary>
        public class Collection : MarshalByRefObject
        {
            public Collection()
            {
            }

            public string[] Run()
            {
                string input = Path.Combine(Path.GetTempPath(), "p004-ops-" + Guid.NewGuid().ToString("N") + ".json");
                using (var host = new TestHost("_silentMode=1", "_sender=MANUAL_START", "_opsconsole=1", "_input=" + input))
                {
                    host.Settings["USERDETAILS/ACCOUNTNAME"] = "Account 1";
                    host.Settings["USERDETAILS/USERID"] = "user-1";
                    File.WriteAllText(input, "{\"path\":\"" + host.LogPath.Replace("\\", "\\\\") + "\",\"test\":[\"EKNUSERID\",\"ACCNAME\"]," +
                        "\"testWithParams\":[{\"name\":\"CPUUSAGE\",\"params\":[" + Process.GetCurrentProcess().Id + "]}]}");

                    SystemTestProxy.Instance.Run(SystemTestMode.Silent);

                    string[] results = Directory.GetFiles(host.LogPath, "techsupport_*.ops");
                    return new[] { File.Exists(input).ToString(), results.Length.ToString() }.Concat(File.ReadAllLines(results.Single())).ToArray();
                }
            }
        }

        [Fact]
        public void CollectionWritesOneJsonLinePerStatistic()
        {
            string[] run = ExeDomain.Create<Collection>().Run();

            Assert.Equal("False", run[0]);
            Assert.Equal("1", run[1]);
            Assert.Equal("{\"Name\":\"ACCNAME\",\"value\":\"Account 1\"}", run[2]);
            Assert.StartsWith("{\"Name\":\"CPU" + Process.GetCurrentProcess().Id + "\",\"value\":", run[3]);
            Assert.Equal("{\"Name\":\"EKNUSERID\",\"value\":\"user-1\"}", run[4]);
            Assert.Equal(5, run.Length);
        }
    }
}
