/*
 * Starts the product with -skippendingupdate and returns the start result, except under the
 * shim-less switch parameter. In that case nothing is started and 0 is returned.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class StartProductForPendingTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("StartProductForPendingTask.Run"))
            {
                var processer = ObjectProvider.GetInstance<IEikonDMProcess>();
                var isSwitchToExcelShimLessOfficeEkn = processer.CheckSwitchNotDependOfficeParam();

                return isSwitchToExcelShimLessOfficeEkn
                    ? 0
                    : ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }
}
