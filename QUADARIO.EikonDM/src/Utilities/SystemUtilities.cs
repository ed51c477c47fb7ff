using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using QUADARIO.EikonDM.PInvokes;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Machine, user and process helpers. Process names are compared without ".exe" and without
    /// case.
    /// </summary>
    public static class SystemUtilities
    {
        /// <summary>
        /// The processes of the product itself.
        /// </summary>
        private static readonly string[] EikonProcesses = { "Eikon", "EikonBox", "EikonBoxNet", Data.Constants.Process.TRUserServiceHostV4, Data.Constants.Process.DacsSnkd, Data.Constants.Process.RDMC };

        /// <summary>
        /// The Office programs the product adds itself into.
        /// </summary>
        private static readonly string[] ExternalProcesses = { Data.Constants.Process.Excel, Data.Constants.Process.Word, Data.Constants.Process.PowerPoint };

        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x80;
        private const int WS_EX_APPWINDOW = 0x40000;

        public static void Sleeps(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public static bool IsAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A user who is not running as administrator but whose account is in the Administrators
        /// group, so a rerun through UAC gets the rights.
        /// </summary>
        public static bool CanElevate()
        {
            if (IsAdmin() || !IsRunningVista())
            {
                return false;
            }
            try
            {
                return IsInAdministratorsGroup();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Kept apart from CanElevate so that its account lookup is only loaded where it is reached.
        /// </summary>
        private static bool IsInAdministratorsGroup()
        {
            var administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            using (var context = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine))
            using (var user = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(context, WindowsIdentity.GetCurrent().Name))
            {
                return user != null && user.GetAuthorizationGroups().Any(group => administrators.Equals(group.Sid));
            }
        }

        public static string GetComputerName()
        {
            return Environment.MachineName;
        }

        public static string GetUserName()
        {
            return Environment.UserName;
        }

        public static bool IsRunningVista()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }

        /// <summary>
        /// A session opened through Citrix (ICA protocol).
        /// </summary>
        public static bool IsCitrix()
        {
            string session = Environment.GetEnvironmentVariable("SESSIONNAME") ?? string.Empty;
            return session.StartsWith("ICA", StringComparison.OrdinalIgnoreCase);
        }

        public static int GetCurrentProcessID()
        {
            return Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// The full path of the running program.
        /// </summary>
        public static string GetExecFile()
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? typeof(SystemUtilities).Assembly;
            return entry.Location;
        }

        /// <summary>
        /// The folder of the running program.
        /// </summary>
        public static string GetExecPath()
        {
            return Path.GetDirectoryName(GetExecFile());
        }

        /// <summary>
        /// The file version of this library.
        /// </summary>
        public static string GetFileVersion()
        {
            return FileVersionInfo.GetVersionInfo(typeof(SystemUtilities).Assembly.Location).FileVersion ?? string.Empty;
        }

        /// <summary>
        /// "64" on a 64-bit system, else "32".
        /// </summary>
        public static string AutoSelect3264Package()
        {
            return Environment.Is64BitOperatingSystem ? "64" : "32";
        }

        /// <summary>
        /// Compares dotted versions part by part as numbers ("4.0.9" is below "4.0.10"); a missing
        /// part counts as 0. Below, equal or above 0 as Version1 is lower, equal or higher.
        /// </summary>
        public static int CompareVersion(string Version1, string Version2)
        {
            string[] left = (Version1 ?? string.Empty).Split('.');
            string[] right = (Version2 ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                long a, b;
                long.TryParse(i < left.Length ? left[i] : "0", out a);
                long.TryParse(i < right.Length ? right[i] : "0", out b);
                if (a != b)
                {
                    return a < b ? -1 : 1;
                }
            }
            return 0;
        }

        public static void StartProcess(string fileName, string arguments)
        {
            SecureProcess.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty) { UseShellExecute = false });
        }

        public static bool IsFontAvailable(string fontName)
        {
            return System.Windows.Media.Fonts.SystemFontFamilies.Any(family => string.Equals(family.Source, fontName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gives the window the tool-window style, so it does not show in the taskbar.
        /// </summary>
        public static void SetToolWindowStyle(IntPtr windowHandle)
        {
            long style = NativeMethods.GetWindowLong(windowHandle, GWL_EXSTYLE).ToInt64();
            style = (style | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW;
            NativeMethods.SetWindowLong(windowHandle, GWL_EXSTYLE, new IntPtr(style));
        }

        public static bool SetFileAttributeForEveryone(string fileName)
        {
            try
            {
                var security = File.GetAccessControl(fileName);
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(fileName, security);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gives Everyone full control of the folder and what it holds.
        /// </summary>
        public static void SetDirectoryForEveryone(string directory)
        {
            var security = Directory.GetAccessControl(directory);
            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(directory, security);
        }

        public static void Reboot()
        {
            SecureProcess.Start(new ProcessStartInfo("shutdown.exe", "/r /t 0") { UseShellExecute = false, CreateNoWindow = true });
        }

        public static bool IsServiceEnable(string servicename)
        {
            try
            {
                return IsServiceStartNotDisabled(servicename);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Kept apart from IsServiceEnable so that a runtime without ServiceController.StartType fails
        /// inside its try.
        /// </summary>
        private static bool IsServiceStartNotDisabled(string servicename)
        {
            using (var service = new ServiceController(servicename))
            {
                return service.StartType != ServiceStartMode.Disabled;
            }
        }

        /// <summary>
        /// The applied patch's result; 0 is success.
        /// </summary>
        public static int AppyRTPatch32(string OldDirectory, string RTFilePath)
        {
            return NativeMethods.RtPatchApply32NoCall("\"" + OldDirectory + "\" \"" + RTFilePath + "\"");
        }

        /// <summary>
        /// Running processes of the product (with the Office programs when includeExternalProcess,
        /// with other EikonDM instances when includeEikonDM), less the names in ingoreProcesses
        /// ("a|b"). Their names go to listOfProcess, one a line; the result is their count.
        /// </summary>
        public static int CheckForProcess(bool includeExternalProcess, bool includeEikonDM, ref string listOfProcess, string ingoreProcesses = "")
        {
            List<Process> running = FindProcesses(includeExternalProcess, includeEikonDM, ingoreProcesses);
            listOfProcess = string.Join(Environment.NewLine, running.Select(p => p.ProcessName).Distinct(StringComparer.OrdinalIgnoreCase));
            return running.Count;
        }

        public static int CheckForProcessEikon3x(bool includeExternalProcess, bool includeEikonDM, ref string listOfProcess)
        {
            return CheckForProcess(includeExternalProcess, includeEikonDM, ref listOfProcess);
        }

        /// <summary>
        /// The kill methods return 0 when every process is gone, else the number left.
        /// </summary>
        public static int KillEikonProcesses()
        {
            return Kill(FindProcesses(false, false, string.Empty));
        }

        public static int KillEikonProcessesAndExternal()
        {
            return Kill(FindProcesses(true, false, string.Empty));
        }

        public static int KillOneProcess(string processName)
        {
            return Kill(Process.GetProcessesByName(TrimExe(processName)).ToList());
        }

        public static int KillDacsProcess()
        {
            return KillOneProcess(Data.Constants.Process.DacsSnkd);
        }

        /// <summary>
        /// Kills the processes that depend on the product (the default dependent list).
        /// </summary>
        public static int ForceKillDependentProcesses()
        {
            return Data.Constants.Eikon4X.DefaultEikonDependentProcessList.Split('|').Sum(name => KillOneProcess(name));
        }

        private static string TrimExe(string name)
        {
            return name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
        }

        private static List<Process> FindProcesses(bool includeExternalProcess, bool includeEikonDM, string ignoreProcesses)
        {
            var names = new List<string>(EikonProcesses);
            if (includeExternalProcess)
            {
                names.AddRange(ExternalProcesses);
            }
            if (includeEikonDM)
            {
                names.Add("EikonDM");
            }
            var ignored = (ignoreProcesses ?? string.Empty).Split(new[] { '|', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(name => TrimExe(name.Trim()));
            int self = GetCurrentProcessID();
            return names.Select(TrimExe)
                .Where(name => !ignored.Contains(name, StringComparer.OrdinalIgnoreCase))
                .SelectMany(Process.GetProcessesByName)
                .Where(process => process.Id != self)
                .ToList();
        }

        private static int Kill(List<Process> processes)
        {
            int left = 0;
            foreach (Process process in processes)
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(10000);
                }
                catch (Exception)
                {
                    left++;
                }
            }
            return left;
        }
    }
}
