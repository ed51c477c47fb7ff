/*
 * Rollback process check whose pending elements come from CreatePendingElementsForRollbackTaskPU.
 * It inherits the rollback check's no-op start hook.
 */
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckRunningProcessesForRollbackTaskPU : CheckRunningProcessesForRollbackTask
    {
        protected override CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            using (new BlocLog("CheckRunningProcessesForRollbackTaskPU.GetCreatePendingElementsTask"))
            {
                return new CreatePendingElementsForRollbackTaskPU();
            }
        }
    }
}
