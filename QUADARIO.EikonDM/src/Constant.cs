/*
 * Holds compile-time constants for the legacy commands. Several are aliases of Data.Constants
 * values, so both names compile to the same literal, and those values must also be constants for
 * this to build. The nested partial EikonDM class adds a second Constant class, reached as
 * EikonDM.Constant.
 */
namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Constants of the legacy rollback and uninstall commands (Eikon 3.x and early 4.x layout).
    /// </summary>
    public static class Constant
    {
        public const string TRFolder = "Minerex Calleria";
        public const string BackSlash = "\\";
        public const string CommonTRDXMLName = Data.Constants.Filename.Trd8Xml;
        public const string CommonTRDBackupFileName = "TRD_8.xml.bk";
        /// <summary>
        /// The wildcard matches backup names such as the one above, TRD_8.xml.bk, for any version
        /// in place of the asterisk.
        /// </summary>
        public const string CommonTRDBackupFilePattern = "TRD_*.xml.bk";
        public const string PreEikon4RdmcPath = @"program\rdmc.exe";
        public const string ConnectDatabaseFolder = @"FLEXnet\Connect\Database";
        public const string Registration = @"\Registration";
        public const string BackupConfigurationXml = "BackupConfiguration.xml";
        /// <summary>
        /// This is the prefix for named pipes on the local machine; a pipe name is appended to it.
        /// </summary>
        public const string PipeName = @"\\.\pipe\";
        public const string UpdateScheduler = "EikonUpdateScheduler";
        public const string ReadyToSwitch = "ReadyToSwitch";
        /// <summary>
        /// This is a one-character string holding U+0000, not a null reference.
        /// </summary>
        public const string Null = "\0";

        /// <summary>
        /// Results of the rollback; the negative ones pick the closing screen of the rollback window.
        /// </summary>
        public enum ErrorCode
        {
            ALL_OK = 0,
            ERROR_IN_COMMAND_LINE = -2,
            ANOTHER_INSTANCE_RUNNING = -10,
            /// <summary>
            /// USER_NOT_ADMIN and UNINSTALL_NOT_ADMIN share -501, and ERROR_WHILE_RERUN and
            /// RUN_WITH_ERROR share -801, so the same numbers mean the same failure in both sets.
            /// </summary>
            USER_NOT_ADMIN = -501,
            ERROR_WHILE_RERUN = -801,
            CANT_ROLLBACK_WITH_ERROR = -950,
            CANT_ROLLBACK_WITH_NO_BACKUP = -951,
            /// <summary>
            /// REBOOT_NEEDED is the only positive result. 3010 matches the Windows code for success
            /// with a restart required.
            /// </summary>
            REBOOT_NEEDED = 3010
        }

        public static class Command
        {
            public const string Keep_backup = Data.Constants.ParamName._keepBackup;
            public const string Key_KillDependentProcesses = Data.Constants.ParamName._killDependentProcesses;
            public const string Key_PipeName = Data.Constants.ParamName._pipename;
            public const string Silent_Mode = Data.Constants.ParamName._silentMode;
            public const string calledByCheckUpdateKey = Data.Constants.ParamName._calledByCheckUpdate;
            // The product version whose shortcuts ManageShortcut maps to.
            public const string FLAG_BUILD_PF = "4";
            public const string FLAG_RELEASE_PF = "3";
        }

        public static class Components
        {
            public const string PRODUCT = "PRODUCT";
        }

        public static class PatternConstant
        {
            /// <summary>
            /// A wildcard for file searches that matches every file with the .msi extension.
            /// </summary>
            public const string strMsi3XSearch = "*.msi";
        }

        /// <summary>
        /// MSI properties read from the 3.x packages.
        /// </summary>
        public static class TypeConstant
        {
            public const string PatchVersion = "PatchVersion";
            public const string StringID = Data.Constants.MsiProperties.EikonStringID;
            public const string ProductName = "ProductName";
            public const string ProductVersion = "ProductVersion";
        }

        public static class UIAction
        {
            public const string HIDE_DETAILS = "HIDE_DETAILS";
            public const string HIDE_PROGRESSBAR = "HIDE_PROGRESSBAR";
            public const string SHOW_PROGRESSBAR = "SHOW_PROGRESSBAR";
            public const string CLOSE = "CLOSE";
            public const string PROCESS_RUNNING = "PROCESS_RUNNING";
            public const string HIDE_PROCESS_RUNNING = "HIDE_PROCESS_RUNNING";
        }

        public static class UIPage
        {
            public const string PROCESS_CHECK = "PROCESS_CHECK";
        }
    }

    internal partial class EikonDM
    {
        /// <summary>
        /// Constants the uninstall command reads as EikonDM.Constant.
        /// </summary>
        internal static class Constant
        {
            /// <summary>
            /// Results of the uninstallation, as the uninstallation window reads them.
            /// </summary>
            public static class ConstProcessError
            {
                /// <summary>
                /// EXIT_RERUN is the only positive value in this set; all the failures are
                /// negative.
                /// </summary>
                public const int EXIT_RERUN = 1;
                public const int UNINSTALL_NOT_ADMIN = -501;
                public const int UNINSTALL_ABORTED = -701;
                public const int RUN_WITH_ERROR = -801;
            }
        }
    }
}
