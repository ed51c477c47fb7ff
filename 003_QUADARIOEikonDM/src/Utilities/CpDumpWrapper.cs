using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// The crash-dump hook: between Init and Term an unhandled exception leaves, in the temp
    /// folder, a minidump of the process and a text file with the exception and the command line
    /// (name_yyyyMMddHHmmss.dmp / .txt).
    /// </summary>
    public static class CpDumpWrapper
    {
        private const int MiniDumpWithDataSegs = 0x1;

        private static string _dumpName;
        private static string _commandLine;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, SafeFileHandle hFile, int dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        public static void Init(string exePath, string commandLine)
        {
            _dumpName = Path.GetFileNameWithoutExtension(exePath);
            _commandLine = commandLine;
            AppDomain.CurrentDomain.UnhandledException += WriteDump;
        }

        public static void Term()
        {
            AppDomain.CurrentDomain.UnhandledException -= WriteDump;
        }

        private static void WriteDump(object sender, UnhandledExceptionEventArgs e)
        {
            string basePath = Path.Combine(Path.GetTempPath(), _dumpName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            try
            {
                File.WriteAllText(basePath + ".txt", _commandLine + Environment.NewLine + e.ExceptionObject);
                using (var process = Process.GetCurrentProcess())
                using (var file = File.Create(basePath + ".dmp"))
                {
                    MiniDumpWriteDump(process.Handle, process.Id, file.SafeFileHandle, MiniDumpWithDataSegs, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch (Exception)
            {
                // nothing more can be done while the process goes down
            }
        }
    }
}
