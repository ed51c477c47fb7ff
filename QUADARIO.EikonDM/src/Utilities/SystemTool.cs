/*
 * Interop layouts for kernel process and security calls: process information, security attributes,
 * impersonation levels and token types. Sequential layout keeps the fields in declared order so
 * they line up with their native counterparts.
 */
using System;
using System.Windows;
using QUADARIO.EikonDM.Tools.System;
using System.Runtime.InteropServices;

namespace QUADARIO.EikonDM.Utilities
{
    #region kernel APIs
    [StructLayout(LayoutKind.Sequential)]
    internal struct PROCESS_INFORMATION
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public UInt32 dwProcessId;
        public UInt32 dwThreadId;
    }


    [StructLayout(LayoutKind.Sequential)]
    internal struct SECURITY_ATTRIBUTES
    {
        /// <summary>
        /// Win32 expects nLength to hold the size of this structure in bytes.
        /// </summary>
        public UInt32 nLength;
        public IntPtr lpSecurityDescriptor;
        public bool bInheritHandle;
    }

    internal enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous = 0,
        SecurityIdentification = 1,
        SecurityImpersonation = 2,
        SecurityDelegation = 3,
    }

    internal enum TOKEN_TYPE
    {
        TokenPrimary = 1,
        TokenImpersonation = 2
    }
    #endregion
}
