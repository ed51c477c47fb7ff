namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Status codes of the install and update jobs.
    /// </summary>
    internal enum InstallUpdateStatus
    {
        NO_ERROR = 0,
        DM_ERR_INSTALL = -2,
        DM_ERR_NOT_ADMIN = -501
    }

    /// <summary>
    /// Exit codes of the commands.
    /// </summary>
    internal static class exitCode
    {
        public const int ROK = 0;
    }
}
