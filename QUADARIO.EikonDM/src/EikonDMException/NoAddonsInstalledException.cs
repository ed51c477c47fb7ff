/*
 * Bare System.Exception subtype, outside the InstallationException hierarchy, carrying no data.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class NoAddonsInstalledException : System.Exception
    {
        public NoAddonsInstalledException() { }
    }
}
