using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace QUADARIO.SystemTest.Utils
{
    public static class WindowsUserAccountInfoUtils
    {
        /// <summary>
        /// Whether the process runs with administrator rights (elevated under UAC).
        /// </summary>
        public static bool HasAdminRights()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Whether the user is an administrator, elevated or not: under UAC an unelevated token
        /// keeps the Administrators group as deny-only.
        /// </summary>
        public static bool HasVistaAdminRights()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                string administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Value;
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator)
                    || identity.Claims.Any(c => c.Type == ClaimTypes.DenyOnlySid && c.Value == administrators);
            }
        }

        public static string GetLogonName()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return identity.Name;
            }
        }
    }
}
