/*
 * Process and system helpers: detecting and killing processes, machine and OS checks, version
 * comparison, starting processes, service checks and window styling.
 */
using System;
using System.Management;
using System.Security.Principal;
using System.Windows;
using System.Security.AccessControl;
using System.DirectoryServices.AccountManagement;

using Microsoft.Win32;

namespace QUADARIO.EikonDM.Utilities
{
    public interface ISystemUtilities
    {
        void Sleeps(int milliseconds);

        /// <summary>
        /// Process names that match are handed back through ref listOfProcess, and ingoreProcesses
        /// is optional.
        /// </summary>
        int CheckForProcess(bool includeExternalProcess, bool includeEikonDM, ref string listOfProcess, string ingoreProcesses = "");
        int KillEikonProcesses();
        int KillEikonProcessesAndExternal();
        int KillOneProcess(String processName);
        string GetComputerName();
        bool IsRunningVista();
        bool IsCitrix();
        bool SetFileAttributeForEveryone(String fileName);
        void Reboot();
        int CheckForProcessEikon3x(bool includeExternalProcess, bool includeEikonDM, ref string listOfProcess);
        /// <summary>
        /// Compares two version strings and returns an int that gives their order.
        /// </summary>
        int CompareVersion(string Version1, string Version2);
        void StartProcess(string fileName, string arguments);
        int ForceKillDependentProcesses();
        int AppyRTPatch32(string OldDirectory, string RTFilePath);
        String AutoSelect3264Package();
        int KillDacsProcess();
        /// <summary>
        /// Takes a window handle and applies the tool window style to it.
        /// </summary>
        void SetToolWindowStyle(IntPtr windowHandle);
        bool IsServiceEnable(string servicename);
        string GetFileVersion();
    }
}
