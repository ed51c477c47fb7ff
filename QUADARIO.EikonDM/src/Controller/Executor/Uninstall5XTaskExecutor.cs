/*
 * Logs a trace line and reports success without changing any files.
 */
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.Executor
{
    internal class Uninstall5XTaskExecutor : InstallWorkflowTaskExecutor
    {
        public override int Execute()
        {
            LogManager.GetLogger(string.Empty).Trace("node uninstall5X", new object[0]);
            return 0;
        }
    }
}
