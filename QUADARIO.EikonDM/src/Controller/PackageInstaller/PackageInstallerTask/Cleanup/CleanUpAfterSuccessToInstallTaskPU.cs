/*
 * Per-user variant of the post-install cleanup. Run repeats the base sequence in the same order
 * but leaves out RemovePerUserEikonDataFolder, so the per-user data folders under LOCALAPPDATA
 * stay in place. Like the base, it returns 0 unless a service throws.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup
{
    internal class CleanUpAfterSuccessToInstallTaskPU : CleanUpAfterSuccessToInstallTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("CleanUpAfterSuccessToInstallTaskPU.Run"))
            {
                RemoveVirtualStore();
                RemoveToInstallFolder();
                RemovePendingElements();
                RemoveTempFolder();

                IEikonDMProcess process = ObjectProvider.GetInstance<IEikonDMProcess>();
                process.RemoveUnusedFolders();

                RemoveEikonSetup();
                process.CleanupDeltaRegFiles();

                return 0;
            }
        }
    }
}
