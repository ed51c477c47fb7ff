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

        public CommandJobTests()
        {
            Environment.SetEnvironmentVariable("EIKONDM_UNITTEST_MODE", null);
            NewEikonDmCode.Initialize();
            Console.SetOut(console);
        }

        public void Dispose()
        {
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
            Assert.Equal(0, reader.Result);
            Assert.Equal("ReturnCode : 0", received);
        }
    
        [Fact]
        public void KillProcesses_EndsTheNamedProcessTheTestStarted()
        {
            string name = "edmk" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string exe = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", exe, true);
            var process = System.Diagnostics.Process.Start(exe, "60");
            try
            {
                Assert.Equal(0, Run("_execute=KILLPROCESSES", "_silentMode=1", "_processes=" + name));
                Assert.True(process.WaitForExit(5000));
            }
            finally
            {
                if (!process.HasExited) process.Kill();
                File.Delete(exe);
            }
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
    }
}
