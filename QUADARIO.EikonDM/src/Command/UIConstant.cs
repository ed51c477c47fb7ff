namespace QUADARIO.EikonDM.Config.eikon4_common
{
    /// <summary>
    /// Names of the data and steps a command passes to the uninstall window.
    /// </summary>
    internal static class UIConstant
    {
        public const string HIDE_DETAILS = "HIDE_DETAILS";
        public const string SHOW_DETAILS = "SHOW_DETAILS";
        public const string HIDE_PROGRESSBAR = "HIDE_PROGRESSBAR";
        public const string SHOW_PROGRESSBAR = "SHOW_PROGRESSBAR";
        public const string CLOSE = "CLOSE";
        public const string EIKON_INFO = "EIKON_INFO";
        public const string CONFIRM_UNINSTALL = "CONFIRM_UNINSTALL";
        public const string PROCESS_RUNNING = "PROCESS_RUNNING";
        public const string PROCESS_CHECK = "PROCESS_CHECK";
        public const string HIDE_PROCESS_RUNNING = "HIDE_PROCESS_RUNNING";
    }
}
