/*
 * Static entry points for logging: each call fetches the ILogger registered with ObjectProvider
 * and forwards the format string and arguments to the matching method, returning its result.
 */
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Log
{
    class LogManager
    {
        internal static ILogger GetLogger(string name = "")
        {
            return ObjectProvider.GetInstance<ILogger>();
        }

        internal static bool Error(string format, params object[] args)
        {
            return GetLogger().Error(format, args);
        }

        internal static bool Warning(string format, params object[] args)
        {
            return GetLogger().Warning(format, args);
        }

        internal static bool Information(string format, params object[] args)
        {
            return GetLogger().Information(format, args);
        }

        internal static bool Trace(string format, params object[] args)
        {
            return GetLogger().Trace(format, args);
        }

        /// <summary>
        /// Debug messages go to the logger's ScriptTrace method, not to a method named Debug.
        /// </summary>
        internal static bool Debug(string format, params object[] args)
        {
            return GetLogger().ScriptTrace(format, args);
        }
    }
}
