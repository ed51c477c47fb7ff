/*
 * Implements INativeMethods by passing each call straight to NativeMethods with the same arguments
 * and result. Only two members add logic: Uncompress7Zip turns a bool into 0 or 1, and
 * VerifyEmbeddedSignature builds the trust structures in unmanaged memory and frees it afterwards.
 * GetLastError reads the code saved by the runtime after the most recent call declared with
 * SetLastError, so it must be called right after the call being checked.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.PInvokes
{
    /// <summary>
    /// INativeMethods over NativeMethods, so callers can be given another implementation.
    /// </summary>
    internal class NativeMethodsWrapper : INativeMethods
    {
        /// <summary>WINTRUST_ACTION_GENERIC_VERIFY_V2</summary>
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Any other SetLastError call made in between overwrites the saved code, including calls
        /// made through this same wrapper.
        /// </summary>
        public uint GetLastError()
        {
            return (uint)Marshal.GetLastWin32Error();
        }

        /// <summary>
        /// The returned pseudo-handle can be passed to OpenProcessToken and needs no closing.
        /// </summary>
        public IntPtr GetCurrentProcess()
        {
            return NativeMethods.GetCurrentProcess();
        }

        public int GetShortPathName(string path, StringBuilder shortPath, int shortPathLength)
        {
            return NativeMethods.GetShortPathName(path, shortPath, shortPathLength);
        }

        public bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle)
        {
            return NativeMethods.OpenProcessToken(processHandle, desiredAccess, out tokenHandle);
        }

        public bool LookupPrivilegeValue(string lpSystemName, string lpName, out NativeMethods.LUID lpLuid)
        {
            return NativeMethods.LookupPrivilegeValue(lpSystemName, lpName, out lpLuid);
        }

        /// <summary>
        /// Passes through the overload that also fills the previous state and its length.
        /// </summary>
        public bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref NativeMethods.TOKEN_PRIVILEGES newState, uint bufferLengthInBytes, ref NativeMethods.TOKEN_PRIVILEGES previousState, out uint returnLengthInBytes)
        {
            return NativeMethods.AdjustTokenPrivileges(tokenHandle, disableAllPrivileges, ref newState, bufferLengthInBytes, ref previousState, out returnLengthInBytes);
        }

        /// <summary>
        /// Passes through the pointer overload, where IntPtr.Zero skips the previous state.
        /// </summary>
        public bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref NativeMethods.TOKEN_PRIVILEGES newState, uint bufferLengthInBytes, IntPtr previousState, IntPtr returnLengthInBytes)
        {
            return NativeMethods.AdjustTokenPrivileges(tokenHandle, disableAllPrivileges, ref newState, bufferLengthInBytes, previousState, returnLengthInBytes);
        }

        /// <summary>
        /// The int result is a Win32 error code, 0 on success.
        /// </summary>
        public int RegLoadKey(uint hKey, string lpSubKey, string lpFile)
        {
            return NativeMethods.RegLoadKey(hKey, lpSubKey, lpFile);
        }

        public int RegUnLoadKey(uint hKey, string lpSubKey)
        {
            return NativeMethods.RegUnLoadKey(hKey, lpSubKey);
        }

        public IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess)
        {
            return NativeMethods.OpenSCManager(lpMachineName, lpDatabaseName, dwDesiredAccess);
        }

        public IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess)
        {
            return NativeMethods.OpenService(hSCManager, lpServiceName, dwDesiredAccess);
        }

        public bool ChangeServiceConfig(IntPtr hService, uint dwServiceType, uint dwStartType, uint dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, char[] lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName)
        {
            return NativeMethods.ChangeServiceConfig(hService, dwServiceType, dwStartType, dwErrorControl, lpBinaryPathName, lpLoadOrderGroup, lpdwTagId, lpDependencies, lpServiceStartName, lpPassword, lpDisplayName);
        }

        public bool CloseServiceHandle(IntPtr hSCObject)
        {
            return NativeMethods.CloseServiceHandle(hSCObject);
        }

        public bool QueryServiceObjectSecurity(SafeHandle serviceHandle, SecurityInfos secInfo, byte[] lpSecDesrBuf, uint bufSize, out uint bufSizeNeeded)
        {
            return NativeMethods.QueryServiceObjectSecurity(serviceHandle, secInfo, lpSecDesrBuf, bufSize, out bufSizeNeeded);
        }

        public bool SetServiceObjectSecurity(SafeHandle hService, SecurityInfos dwSecurityInformation, byte[] lpSecurityDescriptor)
        {
            return NativeMethods.SetServiceObjectSecurity(hService, dwSecurityInformation, lpSecurityDescriptor);
        }

        /// <summary>
        /// The patch engine's own result code is returned unchanged.
        /// </summary>
        public int RtPatchApply32NoCall(string cmdLine)
        {
            return NativeMethods.RtPatchApply32NoCall(cmdLine);
        }

        public int ExitWindowsEx(uint uFlags, uint dwReason)
        {
            return NativeMethods.ExitWindowsEx(uFlags, dwReason);
        }

        public IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
        {
            return NativeMethods.GetWindowLong(hWnd, nIndex);
        }

        public bool IsWindow(IntPtr hWnd)
        {
            return NativeMethods.IsWindow(hWnd);
        }

        public IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            return NativeMethods.SetWindowLong(hWnd, nIndex, dwNewLong);
        }

        /// <summary>
        /// Extracts the 7-Zip archive (an .eik package) into the folder; 0 is success.
        /// </summary>
        public int Uncompress7Zip(string targetFolder, string sourceFile)
        {
            // The helper takes the source before the target, the reverse of this method's
            // parameters; its false result maps to 1, so any failure reads as 1 with no further
            // detail.
            return FileUtilities.Uncompress7zipArchive(sourceFile, targetFolder, string.Empty, string.Empty) ? 0 : 1;
        }

        /// <summary>
        /// True when the file carries an Authenticode signature that Windows trusts.
        /// </summary>
        public bool VerifyEmbeddedSignature(string fileName)
        {
            // Only the size and path are set; the zero hFile lets the trust check open the file by
            // name.
            var fileInfo = new NativeMethods.WINTRUST_FILE_INFO { cbStruct = (uint)Marshal.SizeOf(typeof(NativeMethods.WINTRUST_FILE_INFO)), pcwszFilePath = fileName };
            // WINTRUST_DATA needs a pointer to the file info, so the structure is copied into
            // unmanaged memory that the finally block always frees.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(fileInfo));
            try
            {
                // false because the block is newly allocated and holds no earlier structure to
                // release.
                Marshal.StructureToPtr(fileInfo, pFile, false);
                // No UI and no revocation check, set in both revocation fields; the Ignore state
                // action leaves no state handle that would need a second close call.
                var data = new NativeMethods.WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(NativeMethods.WINTRUST_DATA)),
                    dwUIChoice = WinTrustDataUIChoice.None,
                    fdwRevocationChecks = WinTrustDataRevocationChecks.None,
                    dwUnionChoice = WinTrustDataChoice.File,
                    pFile = pFile,
                    dwStateAction = WinTrustDataStateAction.Ignore,
                    dwProvFlags = WinTrustDataProvFlags.RevocationCheckNone,
                    dwUIContext = WinTrustDataUIContext.Execute
                };
                // Any result other than Success, such as unsigned or untrusted, gives false.
                return NativeMethods.WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, ref data) == WinVerifyTrustResult.Success;
            }
            finally
            {
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
