namespace QUADARIO.EikonDM.Tools.Extension
{
    public static class ConstManager
    {
        /// <summary>
        /// Value name read under the Office add-in's InprocServer32 key: its default value, the
        /// add-in server path.
        /// </summary>
        public const string GlobalStoreOfficeAddInText = "";
    }

    public static class Enums
    {
        /// <summary>
        /// DACS_PERMISSIONMODE values; the proxy mode is the lowest and the default.
        /// </summary>
        public enum DacsPermissionMode
        {
            UseDacsPermissionServiceViaPermissionProxy = 0,
            UseDacsPermissionServiceViaNetwork = 1,
            UseDacsDaemon = 2
        }
    }

    /// <summary>
    /// Exit codes of a rerun of EikonDM (elevated or as another process).
    /// </summary>
    public enum ExitCodeEnum
    {
        Success = 0,
        RerunStarted = 1,
        FailedInRerun = -801,
        FailedToElevate = -954
    }

    /// <summary>
    /// Numeric PowerLink log levels.
    /// </summary>
    public enum PlinkLogSeverity : short
    {
        Error = 1,
        Warning = 2,
        Info = 3,
        Debug = 4,
        Verbose = 5
    }

    /// <summary>
    /// Results of loading and saving a configuration file (the RFA file returns -2 for both
    /// failures).
    /// </summary>
    public enum RETVAL
    {
        OK = 0,
        FILE_NOT_LOADED = -2,
        FILE_NOT_SAVED = -2
    }

    /// <summary>
    /// One statistic written to OpsConsole.
    /// </summary>
    public class Stat
    {
        public string StatName { get; set; }
        public string StatVal { get; set; }
    }
}
