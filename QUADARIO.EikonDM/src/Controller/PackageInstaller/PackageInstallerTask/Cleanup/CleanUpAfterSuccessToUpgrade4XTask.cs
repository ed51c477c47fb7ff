/*
 * Upgrade cleanup: runs the full base install cleanup, ignores its return value, then removes the
 * 3X installation and returns 0.
 */
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup
{
    internal class CleanUpAfterSuccessToUpgrade4XTask : CleanUpAfterSuccessToInstallTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToUpgrade4X.Run"))
            {
                base.Run();
                RemoveEikon3X();
                return 0;
            }
        }
    }
}
