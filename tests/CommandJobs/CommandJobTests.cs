using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using Xunit;

namespace EikonDM.Tests.CommandJobs
{
    /// <summary>
    /// The `_execute` jobs as the program runs them: its own registrations (NewEikonDmCode.Initialize),
    /// Parameters.Build of the arguments, then CommandExecutor in silent mode (console UI object).
    /// </summary>
    public class CommandJobTests : IDisposable
    {
        private readonly TextWriter stdout = Console.Out;
        private readonly StringWriter console = new StringWriter();
        private readonly string xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public CommandJobTests()
        {
            Environment.SetEnvironmentVariable("EIKONDM_UNITTEST_MODE", null);
            NewEikonDmCode.Initialize();
            Console.SetOut(console);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
            NewEikonDmCode.Initialize();
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            Console.SetOut(stdout);
            QUADARIO.EikonDM.EikonDM.Instance.IsHelpPage = false;
            QUADARIO.EikonDM.EikonDM.Instance.IsReturnCodePage = false;
        }

        private static int Run(params string[] args)
        {
            Parameters.Instance.Build(args);
            return CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);
        }

        [Fact]
        public void HelpSwitches_RunTheHelpCommand()
        {
            foreach (var helpSwitch in new[] { "/?", "-h", "/help", "/returncodes" })
            {
                QUADARIO.EikonDM.EikonDM.Instance.IsHelpPage = false;
                QUADARIO.EikonDM.EikonDM.Instance.IsReturnCodePage = false;
                Assert.Equal(0, Run("_execute=CONFIG", "_silentMode=1", helpSwitch));
                Assert.Equal("HELP", Parameters.Instance.GetValue("_execute"));
                Assert.Equal(helpSwitch == "/returncodes", Parameters.Instance.GetValue("_returnCodes") == "1");
            }
            Assert.Contains("[1/1] Finished with 0.", console.ToString());
        }

        [Fact]
        public void UnknownExecuteName_RunsNothingAndReturnsZero()
        {
            Assert.Equal(0, Run("_execute=NOSUCHJOB", "_silentMode=1"));
            Assert.Equal(string.Empty, console.ToString());
        }

        [Fact]
        public void CommandTask_SendsTheReturnCodeOnTheDefaultPipe()
        {
            string received = null;
            var reader = Task.Run(() => Pipe.ReadData(@"\\.\pipe\EikonDM", ref received));
            Thread.Sleep(500);

            var task = EikonDMTaskAnalyzer.GetTask("EikonDM.exe _execute=HELP _silentMode=1");
            Assert.Equal(0, task.Run());
            Assert.True(reader.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(0, reader.Result);
            Assert.Equal("ReturnCode : 0", received);
        }
    
        [Fact]
        public void KillProcesses_EndsTheNamedProcessUnderTheInstallFolderOnly()
        {
            string root = Path.Combine(Path.GetTempPath(), "job-" + Path.GetRandomFileName());
            string name = "edmk" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string inside = Path.Combine(root, "Eikon", "4.0.1", "Bin", name);
            string outside = Path.Combine(root, "Other", name);
            WriteProductTree(root, Path.Combine(root, "Eikon", "Eikon.exe"), "4.0.1");
            Directory.CreateDirectory(Path.GetDirectoryName(inside));
            Directory.CreateDirectory(Path.GetDirectoryName(outside));
            File.Copy("/bin/sleep", inside);
            File.Copy("/bin/sleep", outside);
            var underInstall = System.Diagnostics.Process.Start(inside, "60");
            var elsewhere = System.Diagnostics.Process.Start(outside, "60");
            try
            {
                Assert.Equal(0, Run("_execute=KILLPROCESSES", "_silentMode=1", "_processes=" + name));
                Assert.True(underInstall.WaitForExit(5000));
                Assert.False(elsewhere.HasExited);
            }
            finally
            {
                foreach (var process in new[] { underInstall, elsewhere })
                    if (!process.HasExited) process.Kill();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CheckRunningProcesses_WritesTheRunningDependentProcessesToThePendingUpdate()
        {
            string root = Path.Combine(Path.GetTempPath(), "job-" + Path.GetRandomFileName());
            WriteProductTree(root, Path.Combine(root, "Eikon", "Eikon.exe"), "4.0.1");
            string pending = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data", "PendingUpdates.xml");
            Assert.Equal(-2, Run("_execute=CHECKRUNNINGPROCESSES", "_silentMode=1"));
            File.WriteAllText(pending, "<Updates />");
            string rdmc = Path.Combine(root, "RDMC");
            File.Copy("/bin/sleep", rdmc);
            var process = System.Diagnostics.Process.Start(rdmc, "60");
            try
            {
                Assert.Equal(0, Run("_execute=CHECKRUNNINGPROCESSES", "_silentMode=1"));
                var doc = new System.Xml.XmlDocument();
                doc.Load(pending);
                Assert.Contains("RDMC", doc.SelectSingleNode("/Updates/Processes").InnerText);
            }
            finally
            {
                process.Kill();
                Directory.Delete(root, true);
            }
        }

        /// <summary>A per-user product as the program finds it: EikonRoot.xml and Eikon.xml under the local application data folder.</summary>
        private static void WriteProductTree(string root, string eikonExe, string version)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data");
            Directory.CreateDirectory(data);
            string eikonXml = Path.Combine(data, "Eikon.xml");
            File.WriteAllText(eikonXml, "<Product><AppTempFolder>" + Path.Combine(root, "temp") + "</AppTempFolder><LogFolder>" + Path.Combine(root, "log") + "</LogFolder></Product>");
            File.WriteAllText(Path.Combine(data, "EikonRoot.xml"), "<Product><CurrentVersion>" + version + "</CurrentVersion><InstalledVersions>" + version
                + "</InstalledVersions><EikonXMLLocation>" + eikonXml + "</EikonXMLLocation><EikonExeLocation>" + eikonExe + "</EikonExeLocation><InstallType>USER</InstallType></Product>");
            string history = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data");
            Directory.CreateDirectory(history);
            File.WriteAllText(Path.Combine(history, "UpdatesHistory.xml"), "<UpdateHistory />");
            NewEikonDmCode.Initialize();
        }

        [Fact]
        public void CheckRunningProcesses_WithNoProductInstalled_ReturnsMinusTwo()
        {
            Assert.Equal(-2, Run("_execute=CHECKRUNNINGPROCESSES", "_silentMode=1"));
        }

        [Fact]
        public void ConfigAndSaveConfig_WithNoProductInstalled_StopWithTheirErrorCodes()
        {
            Assert.Equal(-2, Run("_execute=CONFIG", "_silentMode=1"));
            Assert.Equal(1, Run("_execute=SAVECONFIG", "_silentMode=1", "_configFileName=" + Path.GetTempPath() + "t11.ini"));
        }

        [Fact]
        public void ConfigAndSaveConfig_OnAnInstalledProduct_WriteTheTracesThePlatformFileAndTheIni()
        {
            string root = Path.Combine(Path.GetTempPath(), "config-" + Path.GetRandomFileName());
            WriteProductTree(root, Path.Combine(root, "Eikon", "Eikon.exe"), "4.0.1");
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data");
            string machine = Path.Combine(data, "4.0.1", "R&D ConfigMachine"), ini = Path.Combine(root, "saved.ini");
            // Eikon.xml names the machine config folder (a name with '&'), as INSTALL writes it; EikonDM reads the product again.
            File.WriteAllText(Path.Combine(data, "Eikon.xml"), File.ReadAllText(Path.Combine(data, "Eikon.xml")).Replace("</Product>", "<ConfigMachineFolder>" + System.Security.SecurityElement.Escape(machine) + "</ConfigMachineFolder></Product>"));
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            bool keyMade = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Minerex Calleria") == null;
            try
            {
                Assert.Equal(0, Run("_execute=CONFIG", "_silentMode=1", "MANAGE_LOGS_LOCALLY=true", "KOBRA_TRACES_LEVEL=3", "_platformConfig=BETA"));
                var doc = new System.Xml.XmlDocument();
                doc.Load(Path.Combine(machine, "Traces.xml"));
                Assert.Equal("3", doc.SelectSingleNode("/*/TraceSourcesList/DefaultFilter/Level").InnerText);
                Assert.Contains("BETA", File.ReadAllText(Path.Combine(machine, "SSOConfig.xml")));

                // SAVECONFIG saves what the product now holds: the values CONFIG was given (true as -1).
                Assert.Equal(0, Run("_execute=SAVECONFIG", "_silentMode=1", "_configFileName=" + ini, "INTRANET_OVERRIDE_FALLBACKFILE=http://intra/fallback.xml?site=R&D"));
                doc.Load(ini);
                Assert.Equal("3", doc.SelectSingleNode("//param[@id='KOBRA_TRACES_LEVEL']/value").InnerText);
                Assert.Equal("-1", doc.SelectSingleNode("//param[@id='MANAGE_LOGS_LOCALLY']/value").InnerText);

                // CONFIG reads the saved file back, a value holding '&' as it was, and the folders the
                // program found keep their '&'. (A test build's version, 0.0.0.0, is below the 8.0 the
                // reader takes, so the file gets a release one.)
                doc.DocumentElement.SetAttribute("version", "8.0");
                doc.Save(ini);
                Assert.Equal(0, Run("_execute=CONFIG", "_silentMode=1", "_configFileName=" + ini));
                Assert.Equal("http://intra/fallback.xml?site=R&D", Parameters.Instance.GetValue("INTRANET_OVERRIDE_FALLBACKFILE"));
                Assert.Equal(machine, Parameters.Instance.GetValue("_configMachinePath"));
            }
            finally
            {
                if (keyMade)
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Minerex Calleria", false);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Config_BackToTheDefaultPlatform_RemovesThePlatformFile()
        {
            string root = Path.Combine(Path.GetTempPath(), "config-" + Path.GetRandomFileName());
            WriteProductTree(root, Path.Combine(root, "Eikon", "Eikon.exe"), "4.0.1");
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data");
            string machine = Path.Combine(data, "4.0.1", "ConfigMachine");
            File.WriteAllText(Path.Combine(data, "Eikon.xml"), File.ReadAllText(Path.Combine(data, "Eikon.xml")).Replace("</Product>", "<ConfigMachineFolder>" + machine + "</ConfigMachineFolder></Product>"));
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            bool keyMade = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Minerex Calleria") == null;
            try
            {
                Assert.Equal(0, Run("_execute=CONFIG", "_silentMode=1", "_platformConfig=BETA"));
                Assert.True(File.Exists(Path.Combine(machine, "SSOConfig.xml")));

                Assert.Equal(0, Run("_execute=CONFIG", "_silentMode=1", "_platformConfig=DEFAULT"));
                Assert.False(File.Exists(Path.Combine(machine, "SSOConfig.xml")));
            }
            finally
            {
                if (keyMade)
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Minerex Calleria", false);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Config_WithTheCustomRplusLogLevel_KeepsTheRplusLoggingValues()
        {
            string root = Path.Combine(Path.GetTempPath(), "config-" + Path.GetRandomFileName());
            WriteProductTree(root, Path.Combine(root, "Eikon", "Eikon.exe"), "4.0.1");
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            bool keyMade = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Minerex Calleria") == null;
            string orderBk = @"Software\Minerex Calleria\Rplus\OrderBk";
            bool rplusMade = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Minerex Calleria\Rplus") == null;
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(orderBk))
                    key.SetValue("EnableLogging", 0x37, Microsoft.Win32.RegistryValueKind.DWord);

                Run("_execute=CONFIG", "_silentMode=1", "RPLUS_LOG_LEVEL=custom");

                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(orderBk))
                    Assert.Equal(0x37, key.GetValue("EnableLogging"));
            }
            finally
            {
                if (keyMade)
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Minerex Calleria", false);
                else if (rplusMade)
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Minerex Calleria\Rplus", false);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Config_WhenTheMachineIniCannotBeRead_LeavesItsSettingsInPlace()
        {
            string root = Path.Combine(Path.GetTempPath(), "config-" + Path.GetRandomFileName());
            WriteProductTree(root, Path.Combine(root, "Eikon", "Eikon.exe"), "4.0.1");
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data");
            string machine = Path.Combine(data, "4.0.1", "ConfigMachine"), ini = Path.Combine(machine, "RDMC.ini");
            File.WriteAllText(Path.Combine(data, "Eikon.xml"), File.ReadAllText(Path.Combine(data, "Eikon.xml")).Replace("</Product>", "<ConfigMachineFolder>" + machine + "</ConfigMachineFolder></Product>"));
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            Directory.CreateDirectory(machine);
            File.WriteAllText(ini, "_logLevel=4" + Environment.NewLine);
            try
            {
                // Another process holds RDMC.ini so that it cannot be read while CONFIG saves the options.
                using (new FileStream(ini, FileMode.Open, FileAccess.Read, FileShare.Write))
                    Run("_execute=CONFIG", "_silentMode=1", "_sso=0");
                Assert.Contains("_logLevel=4", File.ReadAllText(ini));
            }
            finally
            {
                // Parameters keeps a setting's source from one build to the next: _sso gets its default source back.
                Parameters.Instance.SetValue("_sso", Parameters.Instance.GetValue("_sso"), Variable.FROMDEFAULT);
                Directory.Delete(root, true);
            }
        }
    }
}
