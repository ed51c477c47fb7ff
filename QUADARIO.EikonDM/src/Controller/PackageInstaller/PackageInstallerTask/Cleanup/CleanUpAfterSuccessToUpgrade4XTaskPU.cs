/*
 * Per-user upgrade cleanup: runs the per-user cleanup, which keeps the per-user data folders, then
 * removes the 3X installation and returns 0.
 */
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup
{
    internal class CleanUpAfterSuccessToUpgrade4XTaskPU : CleanUpAfterSuccessToInstallTaskPU
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToUpgrade4XTaskPU.Run"))
            {
                base.Run();
                RemoveEikon3X();
                return 0;
            }
        }
    }
}
