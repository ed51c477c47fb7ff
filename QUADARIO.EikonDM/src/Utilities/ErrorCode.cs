namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Return codes of the commands and configuration steps; 0 is success.
    /// </summary>
    public static class ErrorCode
    {
        public const int NoError = 0;
        public const int Success = 0;
        public const int NO_REASON = 0;
        public const int Error = 1;
        public const int GeneralError = 1;
        public const int DeploymentIsRunning = 2;
        public const int DeploymentRunning = 2;
        public const int NotEnoughPrivillages = 3;
        public const int DownloadFailed = 4;
        public const int ErrorWhileReRun = 5;
        public const int OperationCancelled = 6;
        public const int ProcessRunning = 7;
        public const int SuccessfulReRun = 8;
        public const int FailedToStartUpdateService = 9;
        public const int CIP_BAD_INSTALL_NOT_SET = 10;

        /// <summary>
        /// Keeps the first error: globalErrorCode takes errorCode only while it is still NoError.
        /// </summary>
        public static void AddErrorCode(ref int globalErrorCode, int errorCode)
        {
            if (globalErrorCode == NoError)
            {
                globalErrorCode = errorCode;
            }
        }
    }
}
