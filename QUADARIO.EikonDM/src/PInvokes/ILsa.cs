/*
 * Declares a disposable contract that grants a privilege to an account, and two LSA structures
 * laid out for native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace QUADARIO.EikonDM.PInvokes
{
    internal interface ILsa : IDisposable
    {
        void AddPrivileges(string account, string privilege);
    }

    internal struct LSA_OBJECT_ATTRIBUTES
    {
        internal int Length;
        internal IntPtr RootDirectory;
        internal IntPtr ObjectName;
        internal int Attributes;
        internal IntPtr SecurityDescriptor;
        internal IntPtr SecurityQualityOfService;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LSA_UNICODE_STRING
    {
        /// <summary>
        /// Length and MaximumLength count bytes, not characters: a 5-character string has Length
        /// 10.
        /// </summary>
        internal ushort Length;
        internal ushort MaximumLength;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Buffer;
    }
}
