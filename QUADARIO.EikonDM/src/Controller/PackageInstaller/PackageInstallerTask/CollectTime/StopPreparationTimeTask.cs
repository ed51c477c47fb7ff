/*
 * Stops the "EKNUPGPRT" timer started by StartPreparationTimeTask and records step "EKNUPGPRST" as
 * OK. CopyConfigurationFilesForUpgradeTask gives that same step an error status when a copy fails.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime
{
    internal class StopPreparationTimeTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("StopPreparationTimeTask.Run"))
            {
                ICollectOpsConsoleDataInstallInfo info = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                info.StopCollectTimeForProcess("EKNUPGPRT");
                info.SetStepStatus("EKNUPGPRST", "OK");
                return 0;
            }
        }
    }
}
