/*
 * Message-only InstallationException subtype; the message is its only data.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class NotEnoughPrivilagesException : InstallationException
    {
        public NotEnoughPrivilagesException(string errorMessage) : base(errorMessage) { }
    }
}
