/*
 * InstallationException pairing a message with an ErrorCode fixed when the exception is built.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class RollbackException : InstallationException
    {
        public int ErrorCode { get; private set; }

        public RollbackException(int errorCode, string errorMessage) : base(errorMessage) 
        {
            this.ErrorCode = errorCode;
        }
    }
}
