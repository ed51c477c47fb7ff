/*
 * Deletes the file named by a DeleteTask and returns 0. If the assigned Task is not a DeleteTask,
 * it returns -2 without logging. A blank filename, or a file that does not exist, is skipped and
 * still returns 0.
 */
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Controller.Executor
{
    class DeleteTaskExecutor : InstallWorkflowTaskExecutor
    {
        public override int Execute()
        {
            DeleteTask task = Task as DeleteTask;
            if (task == null)
                return -2;

            LogManager.GetLogger("").Trace("node delete");
            IFile file = ObjectProvider.GetInstance<IFile>();

            if (!string.IsNullOrWhiteSpace(task.Filename) &&
                file.Exists(task.Filename))
            {
                file.Delete(task.Filename);
            }
            return 0;
        }
    }
}
