/*
 * Checks that UNINSTALLADDON, started without _rerun=1, copies the program into a temp folder,
 * launches the copy and returns 1. The test copies the built EikonDM bin tree into a fresh temp
 * folder and creates an AppDomain rooted at the copied exe folder. It runs Runner inside that
 * domain, so the command sees the copy as the running program. TEMP points at the same temp folder
 * during the run, so the command's copy lands in an EikonDM_* folder there. That folder is then
 * checked against every file in the shipped NeededFilesForEikonDM.xml. TEMP, the domain and the
 * folder are restored or removed in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using EikonDM.Tests.SystemTestEngine;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.CommandJobs
{
    /// <summary>
    /// A job started without _rerun=1, run as from a copy of 001's build output (its exe folder and
    /// Config): in a domain whose entry assembly is saved in the copied exe folder, that folder is
    /// the running program's.
    /// </summary>
    public class RerunJobTests
    {
        [Fact]
        public void UninstallAddon_WithoutRerun_CopiesTheShippedListToTempAndStartsTheCopy()
        {
            string testFolder = Path.GetDirectoryName(new Uri(typeof(RerunJobTests).Assembly.CodeBase).LocalPath);
            // Goes three folders up from the test assembly's folder, then into EikonDM\bin.
            string built = Path.GetFullPath(Path.Combine(testFolder, "..", "..", "..", "EikonDM", "bin"));
            string temp = Path.Combine(Path.GetTempPath(), "rerun-" + Path.GetRandomFileName());
            // exeFolder reuses the last segment of the test folder's path; if that segment is
            // Debug, exeFolder is program\Debug, matching the layout under bin.
            string program = Path.Combine(temp, "program"), exeFolder = Path.Combine(program, Path.GetFileName(testFolder));
            string oldTemp = Environment.GetEnvironmentVariable("TEMP");
            foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
            {
                // The path relative to bin, including its leading separator, is appended to
                // program, so bin\Debug\EikonDM.exe becomes program\Debug\EikonDM.exe.
                string target = program + file.Substring(built.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var domain = ExeDomain.New(exeFolder, "RerunHost");
            try
            {
                Environment.SetEnvironmentVariable("TEMP", temp);
                var runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                // 1 is the result the job returns when it hands its work to the started copy
                // instead of doing it.
                Assert.Equal(1, runner.Run());

                // Only the first EikonDM_* folder is checked; the random temp folder holds only
                // what this run made.
                string copy = Directory.GetDirectories(temp, "EikonDM_*")[0];
                var list = new XmlDocument();
                list.Load(Path.Combine(exeFolder, "NeededFilesForEikonDM.xml"));
                foreach (XmlNode file in list.SelectNodes("/files/file"))
                    Assert.True(File.Exists(Path.Combine(copy, file.InnerText)), file.InnerText);
                // The copy keeps the exe folder's name, so the program sits at the same relative
                // place as in the build output.
                Assert.True(File.Exists(Path.Combine(copy, Path.GetFileName(exeFolder), "EikonDM.exe")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TEMP", oldTemp);
                AppDomain.Unload(domain);
                Directory.Delete(temp, true);
            }
        }

        /// <summary>
        /// Deriving from MarshalByRefObject makes the call from the test's domain cross into
        /// RerunHost and run there.
        /// </summary>
        public class Runner : MarshalByRefObject
        {
            /// <summary>The job on a per-user product; waits (with a limit) for the started copy to end.</summary>
            public int Run()
            {
                // Console output is silenced only inside RerunHost; nothing resets it, because the
                // domain is unloaded after the test.
                Console.SetOut(TextWriter.Null);
                using (new ProductTree("X", "4.0.40000", "", "_execute=UNINSTALLADDON", "_silentMode=1", "_stringId=X"))
                {
                    int result = CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);
                    // When _rerunPID holds a number after the command, the runner waits up to 30
                    // seconds for that process, so the copy ends before the test deletes the temp
                    // folder.
                    if (int.TryParse(Parameters.Instance.GetValue("_rerunPID"), out int pid))
                    {
                        // GetProcessById throws ArgumentException when no process has that id,
                        // which is treated as already ended.
                        try { Process.GetProcessById(pid).WaitForExit(30000); }
                        catch (ArgumentException) { }
                    }
                    return result;
                }
            }
        }
    }
}
