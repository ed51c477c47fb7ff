namespace QUADARIO.EikonDM.Tools.Extension
{
    /// <summary>
    /// Codes of the configuration steps; 0 is no error.
    /// </summary>
    public static class ErrorCode
    {
        public const int NONE = 0;

        /// <summary>
        /// Keeps the first error: globalErrorCode takes errorCode only while it is still NONE.
        /// </summary>
        public static void AddErrorCode(ref int globalErrorCode, int errorCode)
        {
            if (globalErrorCode == NONE)
            {
                globalErrorCode = errorCode;
            }
        }
    }
}
