/*
 * Process check that creates pending elements with CreatePendingElementsForRollbackTask when
 * processes are running. It keeps the base no-op start hook, so nothing is launched.
 */
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckRunningProcessesForRollbackTask : CheckRunningProcessesTask
    {
        protected override CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            using (new BlocLog("CheckRunningProcessesForRollbackTask.GetCreatePendingElementsTask"))
            {
                return new CreatePendingElementsForRollbackTask();
            }
        }
    }
}
