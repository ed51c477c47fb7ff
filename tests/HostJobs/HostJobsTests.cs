/*
 * Drives host jobs end to end on a non-Windows host. Each test prepares files, a process or a
 * pipe, then runs the job. Most jobs run by building the shared Parameters from argument strings
 * and passing the _execute value to CommandExecutor. The update service test instead calls the
 * service's start hook by reflection. Parameters.Instance, CommandExecutor.Instance and the
 * EikonDM instance are process-wide, so a job reads whatever the last Build stored. Tests whose
 * job starts a separate process poll the file system, because that process finishes on its own
 * time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Update;
using Xunit;

namespace EikonDM.Tests.HostJobs
{
    /// <summary>
    /// The rules of the service-side and Windows-bound jobs that run on any host: the update
    /// service's pipe message, and the `_execute` jobs in silent mode (Parameters.Build, then
    /// CommandExecutor) on their non-Windows paths.
    /// </summary>
    public class HostJobsTests : IDisposable
    {
        /// <summary>
        /// Captured when the test is constructed, so Dispose can put back the real console after
        /// the constructor swaps it out.
        /// </summary>
        private readonly TextWriter stdout = Console.Out;

        public HostJobsTests()
        {
            // Passing null removes the variable from the process environment, so no earlier value
            // carries over into these jobs.
            Environment.SetEnvironmentVariable("EIKONDM_UNITTEST_MODE", null);
            NewEikonDmCode.Initialize();
            // Job output goes to a throwaway writer until Dispose restores the console.
            Console.SetOut(new StringWriter());
        }

        public void Dispose()
        {
            Console.SetOut(stdout);
        }

        /// <summary>
        /// Stores the arguments, such as "_execute=UNINSTALL", in the shared Parameters, then runs
        /// the command that _execute names and returns its integer result.
        /// </summary>
        private static int Run(params string[] args)
        {
            Parameters.Instance.Build(args);
            return CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);
        }

        [Fact]
        public void UpdateService_StartsTheProcessThatTheStartProcessMessageOnItsPipeNames()
        {
            // The service control manager calls OnStart; it starts the thread that reads the service pipe.
            var service = UpdateService.Instance;
            // OnStart is non-public on UpdateServiceEx, so it is reached by reflection and given
            // an empty argument array.
            typeof(UpdateServiceEx).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
            string flag = Path.Combine(Path.GetTempPath(), "job-" + Path.GetRandomFileName());
            try
            {
                // Gives the pipe-reading thread time to create the pipe before the message is
                // sent.
                Thread.Sleep(500);
                // The shell command writes "started" into the flag file, so the file's content
                // shows that the process ran.
                string message = new StartProceessMessageXml { Path = "/bin/sh", Argument = "-c \"echo started > " + flag + "\"" }.GetXml();
                string response = null;
                // 0 is SendData's success result; the response text is not checked.
                Assert.Equal(0, Pipe.SendData(@"\\.\pipe\EikonUpdaterService", message, ref response));
                // Polls up to 50 times at 100 ms, about five seconds, until the file exists and is
                // non-empty.
                for (int i = 0; i < 50 && (!File.Exists(flag) || new FileInfo(flag).Length == 0); i++)
                    Thread.Sleep(100);
                Assert.Equal("started", File.ReadAllText(flag).Trim());
            }
            finally
            {
                // Runs even when an assertion fails, so the service thread does not outlive the
                // test.
                typeof(UpdateServiceEx).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
                File.Delete(flag);
            }
        }

        [Fact]
        public void Uninstall_WithNoProductInstalled_EndsWithNotInstalled()
        {
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            // No ProductTree is set up here, so after Rebuild there is no product and UNINSTALL
            // must return EIKONDM_E_NOT_INSTALLED.
            Assert.Equal((int)QUADARIO.EikonDM.Tools.System.EikonDmError.EIKONDM_E_NOT_INSTALLED, Run("_execute=UNINSTALL", "_silentMode=1"));
        }

        [Fact]
        public void RestartProduct_OnTheRerun_StartsTheProductWithItsComponentArgumentAndTheStartupArgument()
        {
            // ProductTree stores the trailing arguments in Parameters; _product=rdmc and
            // _startupArgument=cfg1 select the component and extra argument checked below.
            using (var tree = new EikonDM.Tests.Controllers.ProductTree("X", "4.0.40000", "", "_execute=RESTARTPRODUCT", "_silentMode=1", "_rerun=1", "_product=rdmc", "_startupArgument=cfg1"))
            {
                string eikonExe = Path.Combine(tree.InstallRoot, "Eikon.exe");
                string started = Path.Combine(tree.Root, "started");
                // The product executable is a shell script that writes the arguments it was
                // started with into the started file.
                File.WriteAllText(eikonExe, "#!/bin/sh\necho \"$@\" > " + started + "\n");
                // The script must be executable before the job starts it, and WaitForExit ensures
                // chmod has finished.
                System.Diagnostics.Process.Start("chmod", "+x \"" + eikonExe + "\"").WaitForExit();
                // The expected -config is the Arg of the second component entry, not the first
                // entry's -desk.
                File.WriteAllText(Path.Combine(tree.InstallRoot, "Eikon.exe.xml"),
                    "<Eikon><components><component><Name>Solneto Eikon</Name><Arg>-desk</Arg></component><component><Name>Configuration Manager</Name><Arg>-config</Arg></component></components></Eikon>");

                Assert.Equal(0, CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance));
                for (int i = 0; i < 50 && (!File.Exists(started) || new FileInfo(started).Length == 0); i++)
                    Thread.Sleep(100);
                // The component argument -config comes first, then -a followed by the
                // _startupArgument value cfg1.
                Assert.Equal("-config -a cfg1", File.ReadAllText(started).Trim());
            }
        }

        [Fact]
        public void ProcessViewer_SilentWithKillDependentProcesses_EndsTheProductProcessesWithoutAsking()
        {
            // "eikonbox" is one of the product's dependent processes (Eikon4X.DefaultEikonDependentProcessList).
            string folder = Path.Combine(Path.GetTempPath(), "job-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // A copy of /bin/sleep named eikonbox gives a process whose name is in the
            // dependent-process list.
            File.Copy("/bin/sleep", Path.Combine(folder, "eikonbox"));
            // It sleeps 60 seconds, far longer than the 5-second wait below, so the wait succeeds
            // only if the job ends it.
            var product = System.Diagnostics.Process.Start(Path.Combine(folder, "eikonbox"), "60");
            try
            {
                Assert.Equal(0, Run("_execute=PROCESSVIEWER", "_silentMode=1", "_killDependentProcesses=1"));
                Assert.True(product.WaitForExit(5000));
            }
            finally
            {
                // Cleans up a process the job left running before its folder is deleted.
                if (!product.HasExited) product.Kill();
                Directory.Delete(folder, true);
            }
        }
    }
}
