/*
 * InstallationException carrying a message and an ErrorCode that only its constructor assigns.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class RerunException : InstallationException
    {
        public int ErrorCode { get;private set; }

        public RerunException(int errorCode, string errorMessage) : base(errorMessage) 
        {
            ErrorCode = errorCode;
        }
    }
}
