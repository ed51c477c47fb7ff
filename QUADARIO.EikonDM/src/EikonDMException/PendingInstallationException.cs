/*
 * InstallationException carrying a message and an integer ErrorCode that only the constructor
 * sets.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class PendingInstallationException : InstallationException
    {
        public int ErrorCode { get; private set; }

        public PendingInstallationException(int errorCode, string errorMessage) : base(errorMessage) 
        {
            ErrorCode = errorCode;
        }

    }
}
