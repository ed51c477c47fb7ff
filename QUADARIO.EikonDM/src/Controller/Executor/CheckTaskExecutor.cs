using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.Executor
{
    class CheckTaskExecutor : InstallWorkflowTaskExecutor
    {
        /// <summary>
        /// Only logs the node. The check file is not read here and 0 is always returned.
        /// </summary>
        public override int Execute()
        {
            //This nodes defines the location of the prerequisites check file, as
            //required by the HTTP mode and the shared drive mode.
            LogManager.GetLogger("").Trace("node check: this nodes defines the location of the prerequisites check file, as required by the HTTP mode and the shared drive mode.");
            return 0;
        }
    }
}
