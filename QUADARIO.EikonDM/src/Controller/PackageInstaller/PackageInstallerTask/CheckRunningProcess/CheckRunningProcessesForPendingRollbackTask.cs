/*
 * Rollback process check that, when processes are found running, starts the current product with "
 * -skippendingupdate" before the rollback pending elements are created.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckRunningProcessesForPendingRollbackTask : CheckRunningProcessesForRollbackTask
    {
        protected override void StartProductIfRequired()
        {
            using(new BlocLog("CheckRunningProcessesForPendingRollbackTask.StartProductIfRequired"))
            {
                ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }
}
