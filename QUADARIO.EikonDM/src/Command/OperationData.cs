namespace QUADARIO.EikonDM.Commands
{
    /// <summary>
    /// Names of the data a command sets on the add-on uninstall window.
    /// </summary>
    internal static class OperationData
    {
        public const string HIDE_DETAILS = "HIDE_DETAILS";
        public const string SHOW_DETAILS = "SHOW_DETAILS";
        public const string HIDE_PROGRESSBAR = "HIDE_PROGRESSBAR";
        public const string SHOW_PROGRESSBAR = "SHOW_PROGRESSBAR";
        public const string CLOSE = "CLOSE";
        public const string PROCESS_RUNNING = "PROCESS_RUNNING";
        public const string HIDE_PROCESS_RUNNING = "HIDE_PROCESS_RUNNING";
        public const string ADDON_PRODUCTNAME = "ADDON_PRODUCTNAME";
        public const string ADDON_PRODUCTVERSION = "ADDON_PRODUCTVERSION";
    }
}
