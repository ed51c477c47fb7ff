/*
 * Adapts the system test's logger interface onto the EikonDM LogManager, passing each format
 * string and its arguments on unchanged. Enter and Leave raise and lower the shared logger's
 * nesting level, so every Enter must be matched by one Leave or later lines stay indented too far.
 */
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.SystemTest
{
    /// <summary>
    /// Writes the system test's log lines into the EikonDM log; Enter and Leave nest them.
    /// </summary>
    internal class LoggerForSystemTest : QUADARIO.SystemTest.External.ILogger
    {
        public void Error(string format, params object[] args)
        {
            LogManager.Error(format, args);
        }

        public void Warning(string format, params object[] args)
        {
            LogManager.Warning(format, args);
        }

        public void Information(string format, params object[] args)
        {
            LogManager.Information(format, args);
        }

        public void Trace(string format, params object[] args)
        {
            LogManager.Trace(format, args);
        }

        public void Enter(string stackEntry)
        {
            // Each Enter raises the level of the shared logger by one; the stack entry text goes
            // along with it.
            LogManager.GetLogger().IncImbLevel(stackEntry);
        }

        public void Leave()
        {
            LogManager.GetLogger().DecImbLevel();
        }
    }
}
