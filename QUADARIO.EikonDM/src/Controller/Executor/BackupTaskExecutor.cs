/*
 * Handles the backup node of a workflow by writing a trace message and returning 0, with no other
 * work.
 */
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.Executor
{
    class BackupTaskExecutor : InstallWorkflowTaskExecutor
    {
        public override int Execute()
        {
            LogManager.GetLogger("").Trace("node backup");
            return 0;
        }
    }
}
