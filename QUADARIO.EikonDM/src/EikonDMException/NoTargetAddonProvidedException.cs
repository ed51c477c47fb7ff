/*
 * Bare System.Exception subtype with no message or data, not an InstallationException.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class NoTargetAddonProvidedException : System.Exception
    {
        public NoTargetAddonProvidedException() { }
    }
}
