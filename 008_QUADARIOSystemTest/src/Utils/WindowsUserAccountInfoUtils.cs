using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Facts about the Windows account the system test runs under.
    /// </summary>
    public static class WindowsUserAccountInfoUtils
    {
        private const string AdministratorsSid = "S-1-5-32-544";

        /// <summary>
        /// True when the process token holds the Administrators role, i.e. the process runs elevated.
        /// </summary>
        public static bool HasAdminRights()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// True for an administrator account even when not elevated: user account control then
        /// keeps the Administrators group in the token for deny only.
        /// </summary>
        public static bool HasVistaAdminRights()
        {
            return HasAdminRights() || WindowsIdentity.GetCurrent().Claims.Any(claim => claim.Type == ClaimTypes.DenyOnlySid && claim.Value == AdministratorsSid);
        }

        /// <summary>
        /// The account as DOMAIN\user.
        /// </summary>
        public static string GetLogonName()
        {
            return WindowsIdentity.GetCurrent().Name;
        }
    }
}
