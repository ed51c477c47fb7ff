namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// The status of a step that succeeded, as the update check compares it.
    /// </summary>
    internal static class ErrorHandling
    {
        public const int SUCCEEDED = QUADARIO.EikonDM.Utilities.ErrorCode.Success;
    }
}
