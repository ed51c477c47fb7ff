/*
 * Parameterless System.Exception subtype; catching InstallationException does not catch it.
 */
namespace QUADARIO.EikonDM.EikonDMException.Update
{
    class NoUpdateServiceInstalledException : System.Exception
    {
        public NoUpdateServiceInstalledException() { }
    }
}
