/*
 * Adapts the updater library's logging interface to the application's own logger. Each of the four
 * level methods passes its format string and arguments unchanged to the matching method on
 * EikonDM.Instance.Logger.
 */
using QUADARIO.EikonUpdater.Interface;

namespace QUADARIO.EikonDM.Configuration 
{
    internal class UpdaterLogger : IUpdaterLogger
    {
        public void Error(string format, params object[] args)
        {
            EikonDM.Instance.Logger.Error(format,args);
        }

        public void Warning(string format, params object[] args)
        {
            EikonDM.Instance.Logger.Warning(format, args);
        }

        public void Information(string format, params object[] args)
        {
            EikonDM.Instance.Logger.Information(format, args);
        }

        public void Trace(string format, params object[] args)
        {
            EikonDM.Instance.Logger.Trace(format, args);
        }
    }
}
