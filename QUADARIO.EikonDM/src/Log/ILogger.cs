/*
 * Logging contract with one call per severity, each taking a format string and arguments and
 * returning a bool, plus typed entries, file naming, start and end calls, and a level raised and
 * lowered in pairs.
 */
namespace QUADARIO.EikonDM.Log
{
    public interface ILogger
    {
        bool Information(string format, params object[] args);
        bool Error(string format, params object[] args);
        bool Trace(string format, params object[] args);
        bool Warning(string format, params object[] args);
        bool ScriptTrace(string format, params object[] args);
        bool LogWithType(Severity sev, string type, string text);
        string GetDefaultFilename();
        string LogFileName { get; }
        long IncImbLevel(string stackEntry);
        long DecImbLevel();
        void start();
        void end();
        /// <summary>
        /// Takes a Severity and answers yes or no, so a caller can ask before formatting a message.
        /// </summary>
        bool CanLogCont(Severity sevFuncTrace);
        bool Logf(Severity sev, string type, string format, params object[] arg);
    }
}
