/*
 * InstallationException carrying a message and an ErrorCode that can be read but only set by its
 * constructor.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class UpgradeException : InstallationException
    {
        public int ErrorCode { get; private set; }
        public UpgradeException(int errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
        }
    }
}
