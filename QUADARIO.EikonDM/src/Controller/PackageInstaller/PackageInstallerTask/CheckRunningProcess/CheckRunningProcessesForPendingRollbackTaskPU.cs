/*
 * Rollback process check that uses the PU rollback pending elements. When processes are running it
 * also starts the current product with " -skippendingupdate" first.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckRunningProcessesForPendingRollbackTaskPU : CheckRunningProcessesForRollbackTaskPU
    {
        protected override void StartProductIfRequired()
        {
            using (new BlocLog("CheckRunningProcessesForPendingRollbackTaskPU.StartProductIfRequired"))
            {
                ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }
}
