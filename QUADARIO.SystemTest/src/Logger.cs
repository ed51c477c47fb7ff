using QUADARIO.SystemTest.External;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Values start at 1 so that no log type maps to the default zero.
    /// </summary>
    internal enum LogType
    {
        ERROR = 1,
        WARNING,
        INFO,
        TRACE,
        ENTER,
        LEAVE
    }

    public class Logger
    {
        #region getters
        /// <summary>
        /// The logger is read from the proxy on every call, so a logger assigned later is picked up
        /// without restarting.
        /// </summary>
        private static ILogger GetILogger()
        {
            // do not check here for null. WHat if user wants to define later his own logger
            return SystemTestProxy.Instance.Logger;
           
        }
        #endregion

        #region public logger stuff
        /// <summary>
        /// Write an error message to the application log
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Error(string format, params object[] args)
        {
            Log(LogType.ERROR, format, args);
        }

        /// <summary>
        /// Write a warning message to the application log
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Warning(string format, params object[] args)
        {
            Log(LogType.WARNING, format, args);
        }

        /// <summary>
        /// Write an informational message to the application log
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Information(string format, params object[] args)
        {
            Log(LogType.INFO, format, args);
        }

        /// <summary>
        /// Write a diagnostic trace message to the application log
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void Trace(string format, params object[] args)
        {
            Log(LogType.TRACE, format, args);
        }

        /// <summary>
        /// Trace the entry to a given context (typically a function or method call).  Pair with Leave().
        /// </summary>
        /// <param name="stackEntry">Name of the context being entered (Should be a function/method/vi name)</param>
        public static void Enter(string stackEntry)
        {
            // Enter and Leave go through Log with no args, so args is an empty array here.
            Log(LogType.ENTER, stackEntry);
        }

        /// <summary>
        /// Trace the exit from a previously entered context (typically a function or method call).  Pair with Enter().
        /// </summary>
        /// <param name="stackEntry">The exit code, null if not applicable</param>
        public static void Leave(string stackEntry = null)
        {
            Log(LogType.LEAVE, stackEntry);
        }
        #endregion

        #region private logger stuff
        /// <summary>
        /// Main Log method.  Use the public methods of this class for tracing instead of calling this directly.
        /// Calls can be scattered throughout the code.  
        /// </summary>
        /// <param name="type">Log level for this message.  Possible values are:
        /// - LogType.ENTER
        /// - LogType.LEAVE
        /// - LogType.ERROR
        /// - LogType.WARNING
        /// - LogType.INFO
        /// - LogType.TRACE</param>
        /// <param name="format">Formattable string/message</param>
        /// <param name="args">Arguments for the format</param>
        private static void Log(LogType type, string format, params object[] args)
        {
            ILogger logger = GetILogger();
            // With no host logger set, all messages are dropped silently rather than throwing.
            if (logger == null) return;
            switch (type)
            {
                case LogType.ERROR:
                    logger.Error(format, args);
                    break;
                case LogType.WARNING:
                    logger.Warning(format, args);
                    break;
                case LogType.INFO:
                    logger.Information(format, args);
                    break;
                case LogType.TRACE:
                    logger.Trace(format, args);
                    break;
                case LogType.ENTER:
                    // For ENTER the context name travels in the format argument; any args are
                    // ignored.
                    logger.Enter(format);
                    break;
                case LogType.LEAVE:
                    // The host interface takes no argument on Leave, so the exit code passed to
                    // Leave() is not forwarded.
                    logger.Leave();
                    break;
            }
        }
        #endregion
    }
}
