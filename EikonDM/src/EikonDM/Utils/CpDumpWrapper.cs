using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Writes a mini dump of the process when an exception is not handled, between Init and Term:
    /// %TEMP%\&lt;exe name&gt;_&lt;process id&gt;.dmp, with the command line in a .txt beside it.
    /// </summary>
    public static class CpDumpWrapper
    {
        private const int MiniDumpNormal = 0;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, IntPtr hFile, int dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        private static string _dumpFile;
        private static string _commandLine;

        public static void Init(string exePath, string commandLine)
        {
            _dumpFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(exePath) + "_" + Process.GetCurrentProcess().Id + ".dmp");
            _commandLine = commandLine;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        public static void Term()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                File.WriteAllText(Path.ChangeExtension(_dumpFile, ".txt"), _commandLine + Environment.NewLine + e.ExceptionObject);
                using (var process = Process.GetCurrentProcess())
                using (var file = new FileStream(_dumpFile, FileMode.Create, FileAccess.Write))
                {
                    MiniDumpWriteDump(process.Handle, process.Id, file.SafeFileHandle.DangerousGetHandle(), MiniDumpNormal, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception)
            {
                // the process is ending: nothing more can be done
            }
        }
    }
}
