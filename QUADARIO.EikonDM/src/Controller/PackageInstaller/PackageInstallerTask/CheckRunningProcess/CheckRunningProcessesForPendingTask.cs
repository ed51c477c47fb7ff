/*
 * Process check that, when processes are running, starts the current product with "
 * -skippendingupdate" only if CheckSwitchNotDependOfficeParam returns false. The default pending
 * elements task is kept.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckRunningProcessesForPendingTask : CheckRunningProcessesTask
    {
        protected override void StartProductIfRequired()
        {
            using(new BlocLog("CheckRunningProcessesForPendingTask.StartProductIfRequired"))
            {
                // When the switch check returns true, the product is not started and the base flow
                // goes straight on to create the pending elements.
                if(!ObjectProvider.GetInstance<IEikonDMProcess>().CheckSwitchNotDependOfficeParam())
                {
                    ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
                }
            }
        }
    }
}
