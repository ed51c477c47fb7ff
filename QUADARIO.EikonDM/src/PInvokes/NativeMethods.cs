/*
 * Declares the Windows entry points the program calls through P/Invoke, with the flag enum and the
 * structures they take. The entry points cover file moves, short paths, process-token privileges,
 * registry hive loading, service control and security, window long values, shutdown, Authenticode
 * checking and a binary patch engine. Declarations marked SetLastError let the caller read the
 * failing call's error code through Marshal.GetLastWin32Error afterwards. Handles returned here
 * are raw IntPtr values, so the caller must close each one with its matching API.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;

namespace QUADARIO.EikonDM.PInvokes
{
    /// <summary>
    /// The Windows entry points the program calls, with the structures they take.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Flags allows ORing both values, e.g. 0x1 | 0x4 = 0x5 replaces the target at the next
        /// reboot.
        /// </summary>
        [Flags]
        internal enum MoveFileFlags
        {
            ReplaceExisting = 0x1,
            DelayUntilReboot = 0x4
        }

        /// <summary>
        /// A 64-bit locally unique id split into two halves, laid out as in the native header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        /// <summary>
        /// Attributes carries the enable or disable bits for the privilege named by Luid.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct LUID_AND_ATTRIBUTES
        {
            public LUID Luid;
            public uint Attributes;
        }

        /// <summary>
        /// Holds one privilege, which is how the program adjusts them: one call each.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct TOKEN_PRIVILEGES
        {
            /// <summary>
            /// Only one LUID_AND_ATTRIBUTES slot exists inline, so PrivilegeCount must stay 1 or
            /// the API would read past the structure.
            /// </summary>
            public uint PrivilegeCount;
            public LUID_AND_ATTRIBUTES Privileges;
        }

        /// <summary>
        /// cbStruct must hold this structure's marshalled size; CharSet.Unicode marshals the path
        /// as a wide string, and a zero hFile makes the check open the file by its path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Field order and widths follow the native layout exactly; pFile is an IntPtr because the
        /// native field is a pointer selected by dwUnionChoice.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public WinTrustDataUIChoice dwUIChoice;
            public WinTrustDataRevocationChecks fdwRevocationChecks;
            public WinTrustDataChoice dwUnionChoice;
            public IntPtr pFile;
            public WinTrustDataStateAction dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public WinTrustDataProvFlags dwProvFlags;
            public WinTrustDataUIContext dwUIContext;
        }

        /// <summary>
        /// Returns false on failure, with the code readable afterwards since SetLastError is set.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// Returns the characters copied, or the buffer size needed when shortPath is too small, or
        /// 0 on failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int GetShortPathName(string path, StringBuilder shortPath, int shortPathLength);

        /// <summary>
        /// Returns a pseudo-handle for the current process, which does not need closing.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, out LUID lpLuid);

        /// <summary>
        /// This overload also receives the previous privilege state.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, uint bufferLengthInBytes, ref TOKEN_PRIVILEGES previousState, out uint returnLengthInBytes);

        /// <summary>
        /// This overload takes pointers, so callers can pass IntPtr.Zero to skip the previous
        /// state.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, uint bufferLengthInBytes, IntPtr previousState, IntPtr returnLengthInBytes);

        /// <summary>
        /// hKey is a predefined root key value; the int result is a Win32 error code, with 0
        /// meaning success, not a bool.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int RegLoadKey(uint hKey, string lpSubKey, string lpFile);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int RegUnLoadKey(uint hKey, string lpSubKey);

        /// <summary>
        /// Returns IntPtr.Zero on failure; handles from this and OpenService must be released with
        /// CloseServiceHandle.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

        /// <summary>
        /// Null strings and the no-change value for the numeric fields leave those settings as they
        /// are; dependencies are a char array because the native list is a double-null-terminated
        /// string.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool ChangeServiceConfig(IntPtr hService, uint dwServiceType, uint dwStartType, uint dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, char[] lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// These two take SafeHandle, unlike the other service calls; a query with too small a
        /// buffer fails and reports the size needed in bufSizeNeeded.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool QueryServiceObjectSecurity(SafeHandle serviceHandle, SecurityInfos secInfo, byte[] lpSecDesrBuf, uint bufSize, out uint bufSizeNeeded);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool SetServiceObjectSecurity(SafeHandle hService, SecurityInfos dwSecurityInformation, byte[] lpSecurityDescriptor);

        /// <summary>
        /// The binary patch engine (patchw32.dll): applies the patch file named in cmdLine to a
        /// folder; 0 is success.
        /// </summary>
        [DllImport("patchw32.dll", CharSet = CharSet.Ansi, EntryPoint = "RTPatchApply32NoCall")]
        internal static extern int RtPatchApply32NoCall(string cmdLine);

        /// <summary>
        /// Declared with an int result: nonzero is success.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int ExitWindowsEx(uint uFlags, uint dwReason);

        /// <summary>
        /// Both window calls bind to the pointer-sized exports, so the values are IntPtr wide.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        internal static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        internal static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        internal static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// LPStruct marshals the Guid by reference as the native API expects; the result is
        /// compared against the WinVerifyTrustResult values.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        internal static extern WinVerifyTrustResult WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);
    }
}
