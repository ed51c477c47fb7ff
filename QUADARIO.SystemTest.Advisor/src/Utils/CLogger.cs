using QUADARIO.SystemTest.Advisor.Messages;

namespace QUADARIO.SystemTest.Advisor.Utils
{
    /// <summary>
    /// Implements Handler logging functionality.
    /// </summary>
    public class CLogger
    {        
        #region Enumerators
        /// <summary>
        /// All has no case in LogMessage, so messages logged at that level are dropped.
        /// </summary>
        public enum LogLevel
        {
            Information,
            Warning,
            Error,
            All
        }
        #endregion

        #region Methods
        /// <summary>
        /// return the only instance of CLogger.
        /// </summary>
        public static CLogger Instance
        {
            get
            {
                // Lazily created and not locked, so two threads calling first at the same time can
                // each build an instance; only the last one stays stored.
                return _logger ?? (_logger = new CLogger());
            }
        }

        /// <summary>
        /// Cannot create a new instance.
        /// </summary>
        private CLogger()
        {
        }

        /// <summary>
        /// Logging interface
        /// </summary>
        /// <param name="message">Message to Log.</param>
        /// <param name="level">Importance.</param>
        public void LogMessage(string message, LogLevel level = LogLevel.Information)
        {            
            // Each level goes through its own format string from the Messages resources, with the
            // message as the only argument.
            switch (level)
            {
                case LogLevel.Information:
                    Logger.Information(Messages.Messages.Logger_Info_0, message);
                    break;
                case LogLevel.Warning:
                    Logger.Warning(Messages.Messages.Logger_Warning_0, message);
                    break;
                case LogLevel.Error:
                    Logger.Error(Messages.Messages.Logger_Error_0, message);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Data members
        /// <summary>
        /// instance of Clogger
        /// </summary>
        private static CLogger _logger;
        #endregion
    }
}
