/*
 * Stops the "EKNUPGSWT" timer started by StartSwitchTimeTask, records step "EKNUPGSWST" as OK and
 * returns 0.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime
{
    internal class StopSwitchTimeTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("StopSwitchTimeTask.Run"))
            {
                ICollectOpsConsoleDataInstallInfo info = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                info.StopCollectTimeForProcess("EKNUPGSWT");
                info.SetStepStatus("EKNUPGSWST", "OK");
                return 0;
            }
        }
    }
}
