/*
 * Message-only InstallationException subtype with no error code or other data.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class RecoveryNeededWhenFailedToUninstallException : InstallationException
    {
        public RecoveryNeededWhenFailedToUninstallException(string errorMessage) : base(errorMessage) { }
    }
}
