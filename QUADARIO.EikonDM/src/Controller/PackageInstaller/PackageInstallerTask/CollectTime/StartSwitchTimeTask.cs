/*
 * Starts the ops-console timer for process code "EKNUPGSWT". StopSwitchTimeTask stops it under the
 * same code, so this task must run first.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime
{
    internal class StartSwitchTimeTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("StartSwitchTimeTask.Run"))
            {
                ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>().StartCollectTimeForProcess("EKNUPGSWT");
                return 0;
            }
        }
    }
}
