/*
 * Message-carrying InstallationException whose locations string is set after construction and is
 * otherwise null.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class NotMatchInstallationTypeException : InstallationException
    {
        public NotMatchInstallationTypeException(string errorMessage) : base(errorMessage) { }

        public string locations
        {
            get;
            set;
        }
    }
}
