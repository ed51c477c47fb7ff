using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.CommandJobs2
{
    /// <summary>
    /// A job started without _rerun=1, run as from 001's build output: in a domain based there that
    /// runs no exe, the running program is that folder's QUADARIO.EikonDM.dll.
    /// </summary>
    public class RerunJobTests
    {
        [Fact]
        public void UninstallAddon_WithoutRerun_CopiesTheShippedListToTempAndStartsTheCopy()
        {
            string testAssembly = new Uri(typeof(RerunJobTests).Assembly.CodeBase).LocalPath, testFolder = Path.GetDirectoryName(testAssembly);
            string exeFolder = Path.GetFullPath(Path.Combine(testFolder, "..", "..", "..", "001_QUADARIO", "bin", Path.GetFileName(testFolder)));
            string temp = Path.Combine(Path.GetTempPath(), "rerun-" + Path.GetRandomFileName());
            string oldTemp = Environment.GetEnvironmentVariable("TEMP");
            Directory.CreateDirectory(temp);
            var domain = AppDomain.CreateDomain("Rerun", null, new AppDomainSetup { ApplicationBase = exeFolder });
            try
            {
                Environment.SetEnvironmentVariable("TEMP", temp);
                var runner = (Runner)domain.CreateInstanceFromAndUnwrap(testAssembly, typeof(Runner).FullName);
                Assert.Equal(1, runner.Run());

                string copy = Directory.GetDirectories(temp, "EikonDM_*")[0];
                var list = new XmlDocument();
                list.Load(Path.Combine(exeFolder, "NeededFilesForEikonDM.xml"));
                foreach (XmlNode file in list.SelectNodes("/files/file"))
                    Assert.True(File.Exists(Path.Combine(copy, file.InnerText)), file.InnerText);
                Assert.True(File.Exists(Path.Combine(copy, Path.GetFileName(exeFolder), "EikonDM.exe")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TEMP", oldTemp);
                AppDomain.Unload(domain);
                Directory.Delete(temp, true);
            }
        }

        public class Runner : MarshalByRefObject
        {
            /// <summary>The job on a per-user product; waits (with a limit) for the started copy to end.</summary>
            public int Run()
            {
                Console.SetOut(TextWriter.Null);
                using (new ProductTree("X", "4.0.40000", "", "_execute=UNINSTALLADDON", "_silentMode=1", "_stringId=X"))
                {
                    int result = CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);
                    try { Process.GetProcessById(int.Parse(Parameters.Instance.GetValue("_rerunPID"))).WaitForExit(30000); }
                    catch (ArgumentException) { }
                    return result;
                }
            }
        }
    }
}
