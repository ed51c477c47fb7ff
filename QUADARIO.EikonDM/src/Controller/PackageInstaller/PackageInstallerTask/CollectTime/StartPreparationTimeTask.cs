/*
 * Starts the ops-console timer for process code "EKNUPGPRT". StopPreparationTimeTask stops it
 * under the same code, so this task must run first.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime
{
    internal class StartPreparationTimeTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("StartPreparationTimeTask.Run"))
            {
                ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>().StartCollectTimeForProcess("EKNUPGPRT");
                return 0;
            }
        }
    }
}
