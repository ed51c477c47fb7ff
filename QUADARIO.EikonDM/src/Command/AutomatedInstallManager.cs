namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Return codes of the automated (command-line) jobs.
    /// </summary>
    internal static class AutomatedInstallManager
    {
        public const int SUCC = 0;
        public const int INVALID_PARAMETER = 1;
        public const int APP_NOT_FOUND = 2;
        public const int DOTNET_FAIL = 3;
        public const int APP_ALREADY_RUNNING = 4;
    }
}
