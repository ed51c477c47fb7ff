/*
 * Opens this machine's local security policy in the constructor and keeps the handle until
 * Dispose. AddPrivileges translates an account name to its binary SID and grants one named right
 * through that handle. Every nonzero status from the security API is turned into a Win32Exception,
 * so failures surface as exceptions and not as return codes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace QUADARIO.EikonDM.PInvokes
{
    /// <summary>
    /// The local security policy of this machine (LSA), open from construction to Dispose.
    /// </summary>
    internal class LsaWrapper : ILsa
    {
        /// <summary>
        /// The two access rights are ORed together when the policy is opened; granting rights needs
        /// the account-creation right because the account may have no policy entry yet.
        /// </summary>
        private const uint POLICY_CREATE_ACCOUNT = 0x00000010;
        private const uint POLICY_LOOKUP_NAMES = 0x00000800;

        private IntPtr _policy;

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaOpenPolicy(LSA_UNICODE_STRING[] systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        public LsaWrapper()
        {
            // Only Length is set; the API requires it to equal the structure's marshalled size,
            // and all other fields stay zero.
            var attributes = new LSA_OBJECT_ATTRIBUTES { Length = Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES)) };
            // A null system name opens the local machine's policy; if opening fails, Check throws,
            // so the object is never built with a zero handle.
            Check(LsaOpenPolicy(null, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out _policy));
        }

        /// <summary>
        /// Grants the account the right, e.g. "SeServiceLogonRight".
        /// </summary>
        public void AddPrivileges(string account, string privilege)
        {
            // Translate throws when the name cannot be mapped to a SID, before any policy call is
            // made.
            var sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
            var bytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(bytes, 0);
            // Lengths are in bytes without the terminator; for "SeServiceLogonRight" (19
            // characters) Length is 38 and MaximumLength is 40.
            var right = new LSA_UNICODE_STRING
            {
                Buffer = privilege,
                Length = (ushort)(privilege.Length * UnicodeEncodingSize),
                MaximumLength = (ushort)((privilege.Length + 1) * UnicodeEncodingSize)
            };
            Check(LsaAddAccountRights(_policy, bytes, new[] { right }, 1));
        }

        public void Dispose()
        {
            // The zero check and the reset below make Dispose safe to call twice without closing
            // the handle again.
            if (_policy != IntPtr.Zero)
            {
                LsaClose(_policy);
                _policy = IntPtr.Zero;
            }
        }

        private const int UnicodeEncodingSize = 2;

        private static void Check(uint status)
        {
            if (status != 0)
            {
                // The status is an NTSTATUS, so it is first converted to the matching Win32 error
                // code that Win32Exception expects.
                throw new Win32Exception(LsaNtStatusToWinError(status));
            }
        }
    }
}
