/*
 * InstallationException subtype whose parameterless constructor passes an empty string as its
 * message.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class NoProductInstalledException : InstallationException
    {
        public NoProductInstalledException() :base("") { }
        public NoProductInstalledException(string errorMessage) : base (errorMessage) { }
    }
}
