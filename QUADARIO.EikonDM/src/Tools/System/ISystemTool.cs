using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;

namespace QUADARIO.EikonDM.Tools.System
{
    #region ISystemTool Interface
    /// <summary>
    /// ISystemTool Interface
    /// </summary>
    public interface ISystemTool
    {
        /// <summary>
        /// Run a new process
        /// </summary>
        /// <param name="filePath">file path of the process</param>
        /// <param name="arguments">argument furnished to the process</param>
        /// <returns>process's return status code</returns>
        int RunNewProcess(string filePath, string arguments);

        /// <summary>
        /// Check a list of running processes return an exit code greater than 0 if any specified process is found
        /// </summary>
        /// <param name="eikonPathList">a list of eikon folder path used to determine whether the process is running inside the specified folder path. e.g. c:\eikon </param>
        /// <param name="includeOffice">True to include office process in the scanning</param>
        /// <returns>returned error code. 0 for nothing is found</returns>
        int CheckRunningProcesses(IEnumerable<string> eikonPathList, bool includeOffice = true);

        /// <summary>
        /// Kill all processes that matches the name given by KDM manual uninstall instruction. e.g. dacs, snkd
        /// </summary>
        void KillDacsSnkdProcess();

        /// <summary>
        /// Kill all processes that matches the name given by KDM manual uninstall instruction. e.g. shellexecservices, OfficeDaemon
        /// </summary>
        void KillEikonOfficeDaemonProcess();

        /// <summary>
        /// Get a list of running process
        /// </summary>
        /// <param name="exceptionList">exception list</param>
        /// <param name="includeExternalProcesses">true to include all external processes</param>
        /// <param name="includeEikonDm">true to include the processes belong to this Eikon installation</param>
        /// <returns>Names of a list of running process</returns>
        string GetRunningProcesses(string exceptionList, bool includeExternalProcesses = true, bool includeEikonDm = true);

        /// <summary>
        /// Start a new process
        /// </summary>
        /// <param name="fileName">full path of the file to start</param>
        /// <param name="arguments">argument to pass</param>
        void StartProcess(string fileName, string arguments);

        /// <summary>
        /// Get the current executable location
        /// </summary>
        /// <returns></returns>
        string GetCurrentExeLocation();

        /// <summary>
        /// Force kill the processes that depend on the given Eikon installations
        /// </summary>
        /// <param name="eikonPathList">List of path for whether the processes are dependent from</param>
        /// <returns>Deprecated. Error code</returns>
        int ForceKillDependentProcesses(IEnumerable<string> eikonPathList);

        /// <summary>
        /// Get the machine name
        /// </summary>
        string GetMachineName();

        /// <summary>
        /// Get short cut folder path
        /// </summary>
        /// <returns></returns>
        string GetStartMenuPath();

        /// <summary>
        /// Get Environment Variable
        /// </summary>
        /// <param name="name">environment variables</param>
        /// <param name="value">returned value</param>
        /// <returns></returns>
        bool GetEnvironmentVariable(string name, out string value);

        /// <summary>
        /// Set user environment variable
        /// </summary>
        /// <param name="name">name of the variable</param>
        /// <param name="value">value of the variable</param>
        /// <returns></returns>
        bool SetUserEnvironmentVariable(string name, string value);

        /// <summary>
        /// Get system environment variable
        /// </summary>
        /// <param name="name">name of the variable</param>
        /// <param name="value">value of the variable</param>
        /// <returns></returns>
        bool GetSystemEnvironmentVariable(string name, out string value);

        /// <summary>
        /// Set system environment variable
        /// </summary>
        /// <param name="name">name of the variable</param>
        /// <param name="value">value of the variable</param>
        /// <returns></returns>
        bool SetSystemEnvironmentVariable(string name, string value);

        /// <summary>
        /// Detect Short path setting
        /// </summary>
        bool IsShortNameEnable { get; }

        /// <summary>
        /// Check whether current process can be elevated
        /// </summary>
        /// <returns></returns>
        bool CanProcessBeElevated();

        /// <summary>
        /// Check whether current user is a member of Administrators group
        /// Check in advanced user settings in OS in Control Panel
        /// </summary>
        /// <returns></returns>
        bool IsUserInAdministratorsGroup();

        /// <summary>
        /// Check if user account control is on
        /// Different implementation between XP and Vista+.
        /// </summary>
        /// <returns></returns>
        bool IsUserAccountControlEnable();

        /// <summary>
        /// Check if current user is administrator
        /// Check whether user is a member of UE group
        /// </summary>
        /// <returns></returns>
        bool IsAdministrator();

        /// <summary>
        /// Checks whether the given SID is belongs to local computer account
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        bool IsAccountSid(string sid);

        /// <summary>
        /// Checks and returns user SIDs from the registry of the OS
        /// </summary>
        /// <returns></returns>
        string[] GetUserSids();

        /// <summary>
        /// Get ProfileImagePath value of the user "Windows Registry Editor Version 5.00\HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList"
        /// </summary>
        /// <param name="usersid">User SID as patch</param>
        /// <returns></returns>
        string GetProfilePath(string usersid);

        /// <summary>
        /// Get the accounts which are belongs to Administrators group
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetAdminList();

        /// <summary>
        /// Check whether account is one of the service accounts
        /// </summary>
        /// <param name="accountName"></param>
        /// <returns></returns>
        bool IsServiceUserAccount(string accountName);

        /// <summary>
        /// Setting a Folder rights with given folder name and account. An account may have limited fsr rights.
        /// e.g "Read and Execute" for a user but "Full control" for set it with "Users" group.
        /// Run these cmd to check the rights :
        //      icacls <folderPath>
        //      cacls <folderPath>
        /// if undefined rights found for a directory/file an access denied error will occur while accessing the file/directory
        /// </summary>
        /// <param name="directory">Folder to set right. Sub folders and files will inherit the rights.</param>
        /// <param name="accountName">account name or a group that can access the directory</param>
        /// <param name="fsr">FileSystem Rights that should be combined with a group</param>
        /// <returns>true if its sucessfull</returns>
        bool SetDirectoryForAccount(string directory, string accountName, global::System.IO.SearchOption searchOption = global::System.IO.SearchOption.TopDirectoryOnly, FileSystemRights fsr = FileSystemRights.FullControl);

        /// <summary>
        /// Updating a Folder rights with given folder name and account. An account may have limited fsr rights.
        /// e.g "Read and Execute" for a user but "Full control" for set it with "Users" group.
        /// Run these cmd to check the rights :
        //      icacls <folderPath>
        //      cacls <folderPath>
        /// if undefined rights found for a directory/file an access denied error will occur while accessing the file/directory
        /// </summary>
        /// <param name="directory">Folder to set right. Sub folders and files will inherit the rights.</param>
        /// <param name="accountName">account name or a group that can access the directory</param>
        /// <param name="fsr">FileSystem Rights that should be combined with a group</param>
        /// <returns>true if its sucessfull</returns>
        bool UpdateDirectoryForAccount(string directory, string accountName, global::System.IO.SearchOption searchOption = global::System.IO.SearchOption.TopDirectoryOnly, FileSystemRights fsr = FileSystemRights.FullControl);

        /// <summary>
        /// Set a single file for give account
        /// </summary>
        /// <param name="filePath">file path to set right</param>
        /// <param name="accountName">account name or a group that can access the file</param>
        /// <returns>true if its successful</returns>
        bool SetFileForAccount(string filePath, string accountName);

        /// <summary>
        /// Check the specified account and its password against the OS
        /// account name can either be in the format e.g. "Machine\User", or "User@Machine."
        /// </summary>
        /// <param name="accountName">an account to check of the format "MACHINE\User", or "User@Machine"</param>
        /// <param name="accountPwd">the password of the given account</param>
        /// <returns>true if the given password is correct, false otherwise</returns>
        bool IsWindowsAccountValid(string accountName, string accountPwd);

        /// <summary>
        /// Translate account to SecurityIdentifier (SID)
        /// </summary>
        /// <param name="accountName">accoutn name or a group</param>
        /// <returns>SecurityIdentifier object (means there is maybe an error) or null (account not found)</returns>
        global::System.Security.Principal.SecurityIdentifier GetSecurityIdentifierFromAccountName(string accountName);

        /// <summary>
        /// Returns the local application data folders that were found; the list may be empty.
        /// </summary>
        List<string> GetLocalAppDataFolders();
        List<string> GetLinkLocation();

        /// <summary>
        /// Removes the given folders from the delete-after-reboot list; returns false if that
        /// fails.
        /// </summary>
        bool CancelToBeDeletedAfterRebootFile(List<string> folderList);

        void Sleep(int milliseconds);

        /// <summary>
        /// Tells whether large address space is supported on this machine.
        /// </summary>
        bool IsSupportLargeAddressSpace();

        /// <summary>
        /// Returns true if msiexec process is running
        /// It can be used while trying to install msi packages.
        /// </summary>
        /// <returns></returns>
        bool IsMsiexecRunning();

        /// <summary>
        /// Check if the machine has installed any antivirus product
        /// </summary>
        /// <returns></returns>
        string GetAntivirusProduct();

        /// <summary>
        /// Returns the regional setting as a string.
        /// </summary>
        string GetRegionalSetting();
        string GetMachineUUID();

        /// <summary>
        /// Detects installed office
        /// </summary>
        /// <returns></returns>
        string GetOfficeBit(bool checkNoOffice = false);

        /// <summary>
        /// Returns an integer code from killing the processes with this name.
        /// </summary>
        int KillProcess(string processName);
        void Reboot();

        /// <summary>
        /// Compare two version and return the result
        /// </summary>
        /// <param name="sVersion1">Version1</param>
        /// <param name="sVersion2">Version2</param>
        /// <returns>
        /// -1 if Version1 is lower than Version2
        /// 1 if Version1 is greater than Version2
        /// 0 if Version1 is same with Version2
        /// </returns>
        int CompareVersion(String sVersion1, String sVersion2);

        /// <summary>
        /// Adds one to the revision part of a version string and returns the new version.
        /// </summary>
        string IncreaseRevisionVersion(string version);
        /// <summary>
        /// Takes a native window handle and gives the window the tool window style.
        /// </summary>
        void SetToolWindowStyle(IntPtr intPtr);
        /// <summary>
        /// True when the process runs in a Citrix session.
        /// </summary>
        bool IsCitrix();
    }
    #endregion
}
