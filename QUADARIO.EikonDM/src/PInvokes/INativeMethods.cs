/*
 * Win32 calls behind an interface: process tokens and privileges, registry hive loading, service
 * manager handles and service security, window longs, shutdown, and helpers for patching, 7-Zip
 * extraction and signature checks. Enabling a privilege takes OpenProcessToken on
 * GetCurrentProcess, LookupPrivilegeValue for the LUID, then AdjustTokenPrivileges, before
 * privileged calls such as RegLoadKey. Service work opens handles with OpenSCManager and
 * OpenService and releases each with CloseServiceHandle.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;

namespace QUADARIO.EikonDM.PInvokes
{
    internal interface INativeMethods
    {
        uint GetLastError();
        IntPtr GetCurrentProcess();
        /// <summary>
        /// Under the Win32 contract the return is the length written, or the size needed when
        /// shortPathLength is too small; 0 means failure.
        /// </summary>
        int GetShortPathName(string path, StringBuilder shortPath, int shortPathLength);
        bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);
        bool LookupPrivilegeValue(string lpSystemName, string lpName, out NativeMethods.LUID lpLuid);
        bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref NativeMethods.TOKEN_PRIVILEGES newState, uint bufferLengthInBytes, ref NativeMethods.TOKEN_PRIVILEGES previousState, out uint returnLengthInBytes);
        /// <summary>
        /// Overload for when the previous state is not wanted: pass IntPtr.Zero for both pointers.
        /// </summary>
        bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref NativeMethods.TOKEN_PRIVILEGES newState, uint bufferLengthInBytes, IntPtr previousState, IntPtr returnLengthInBytes);
        int RegLoadKey(uint hKey, string lpSubKey, string lpFile);
        int RegUnLoadKey(uint hKey, string lpSubKey);
        IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess);
        IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);
        bool ChangeServiceConfig(IntPtr hService, uint dwServiceType, uint dwStartType, uint dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, char[] lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);
        bool CloseServiceHandle(IntPtr hSCObject);
        /// <summary>
        /// A first call with bufSize 0 fails and sets bufSizeNeeded, which gives the buffer size
        /// for a second call.
        /// </summary>
        bool QueryServiceObjectSecurity(SafeHandle serviceHandle, SecurityInfos secInfo, byte[] lpSecDesrBuf, uint bufSize, out uint bufSizeNeeded);
        bool SetServiceObjectSecurity(SafeHandle hService, SecurityInfos dwSecurityInformation, byte[] lpSecurityDescriptor);
        int RtPatchApply32NoCall(string cmdLine);
        int ExitWindowsEx(uint uFlags, uint dwReason);
        IntPtr GetWindowLong(IntPtr hWnd, int nIndex);
        bool IsWindow(IntPtr hWnd);
        IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
        int Uncompress7Zip(string targetFolder, string sourceFile);
        bool VerifyEmbeddedSignature(string fileName);
    }
}
