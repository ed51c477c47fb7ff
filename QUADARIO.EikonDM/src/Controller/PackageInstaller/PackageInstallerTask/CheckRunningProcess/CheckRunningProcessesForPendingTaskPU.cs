/*
 * Process check using the PU pending elements. Unlike the non-PU variant, it starts the current
 * product with " -skippendingupdate" without checking any switch.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    class CheckRunningProcessesForPendingTaskPU : CheckRunningProcessesTaskPU
    {
        protected override void StartProductIfRequired()
        {
            using (new BlocLog("CheckRunningProcessesForPendingTaskPU.StartProductIfRequired"))
            {
                ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }
}
