/*
 * Forwards static log calls to one ILogger that SetLogger registers and that every caller shares
 * through static state. Each public method tags its message with a LogType and passes it to Log.
 * Log reads the current logger and calls the matching ILogger method, so callers never need a
 * logger reference of their own.
 */
using System;
using QUADARIO.SystemTest.External;

namespace QUADARIO.SystemTest
{
    public class Logger
    {
        /// <summary>
        /// Until SetLogger is called, every log call is silently dropped.
        /// </summary>
        private static ILogger _logger;
        /// <summary>
        /// Replaces any earlier logger for all callers at once, and passing null turns logging off
        /// again.
        /// </summary>
        public static void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        private static ILogger GetILogger()
        {
            return _logger;
        }

        public static void Error(string format, params object[] args)
        {
            Log(LogType.ERROR, format, args);
        }

        public static void Warning(string format, params object[] args)
        {
            Log(LogType.WARNING, format, args);
        }

        public static void Information(string format, params object[] args)
        {
            Log(LogType.INFO, format, args);
        }

        public static void Trace(string format, params object[] args)
        {
            Log(LogType.TRACE, format, args);
        }


        /// <summary>
        /// The stack entry travels through the format parameter of Log, with no format arguments.
        /// </summary>
        public static void Enter(String stackEntry)
        {
            Log(LogType.ENTER, stackEntry);
        }

        /// <summary>
        /// The entry defaults to null because Log discards it for LEAVE anyway.
        /// </summary>
        public static void Leave(String stackEntry = null)
        {
            Log(LogType.LEAVE, stackEntry);
        }

        private static void Log(LogType type, string format, params object[] args)
        {
            // Reading the static once into a local keeps the null check and the call below on the
            // same instance.
            var logger = GetILogger();
            if (logger == null)
                return;

            // Only the six LogType values are handled; any other value falls through the switch
            // and logs nothing.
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
                    // For ENTER the format argument carries the stack entry.
                    logger.Enter(format);
                    break;
                case LogType.LEAVE:
                    // The stack entry passed to Leave is not forwarded; ILogger.Leave takes no
                    // arguments.
                    logger.Leave();
                    break;
            }
        }
    }

    /// <summary>
    /// These values are internal and only select which ILogger method Log calls.
    /// </summary>
    internal enum LogType
    {
        ERROR = 1,
        WARNING =2,
        INFO = 3,
        TRACE = 4,
        ENTER = 5,
        LEAVE = 6
    }
}
