/*
 * Removes per-user leftovers once installation has finished, first the virtualized copies that
 * Windows keeps under the user's VirtualStore, then the per-user data folder under %LOCALAPPDATA%.
 * Each helper resolves its own IDirectory, IParameters and IPath services from ObjectProvider. The
 * two helpers share no state beyond the expanded %LOCALAPPDATA% path.
 */
using System.Windows;
using QUADARIO.EikonDM.Common;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class CleanUpAfterSuccessToInstallTask : PackageInstallerTask
    {
        /// <summary>
        /// Always returns SUCCESS; a failure inside either helper can only reach the caller as an
        /// exception.
        /// </summary>
        internal override int Run()
        {
            using (new BlocLog("CleanUpAfterSuccessToInstallTask.Run"))
            {
                RemoveVirtualStore();
                RemovePerUserEikonDataFolder();

                return (int)InstallTaskErrorCode.SUCCESS;
            }
        }

        private void RemovePerUserEikonDataFolder()
        {
            using (new BlocLog("CleanUpAfterSuccessToInstallTask.RemovePerUserEikonDataFolder"))
            {
                var dir = ObjectProvider.GetInstance<IDirectory>();
                var param = ObjectProvider.GetInstance<IParameters>();
                var path = ObjectProvider.GetInstance<IPath>();

                var LocalApplicationDataPath = param.ExpandValue("%LOCALAPPDATA%");

                // The inner data folder is removed first so that its parent can be empty when the
                // next line checks it; swapping the two calls would leave the parent in place.
                dir.DeleteIfEmpty(path.Combine(LocalApplicationDataPath, "Minerex Calleria", "Eikon Data"));
                dir.DeleteIfEmpty(path.Combine(LocalApplicationDataPath, "Minerex Calleria"));
            }
        }

        protected void RemoveVirtualStore()
        {
            using (new BlocLog("CleanUpAfterSuccessToInstallTask.RemovePerUserEikonDataFolder"))
            {
                var dir = ObjectProvider.GetInstance<IDirectory>();
                var param = ObjectProvider.GetInstance<IParameters>();
                var path = ObjectProvider.GetInstance<IPath>();

                var LocalApplicationDataPath = param.ExpandValue("%LOCALAPPDATA%");

                var virtualstorePathDataOld = path.Combine(LocalApplicationDataPath, "VirtualStore", "ProgramData", "Minerex Calleria");
                var virtualstorePathX86Old = path.Combine(LocalApplicationDataPath, "VirtualStore", "Program Files (x86)", "Minerex Calleria");
                var virtualstorePathNew = path.Combine(LocalApplicationDataPath, "VirtualStore", "Program Files", "Minerex Calleria");

                // The true argument asks for recursive deletion, so each VirtualStore tree is
                // removed with all of its contents, not only when it is empty.
                dir.Delete(virtualstorePathDataOld, true);
                dir.Delete(virtualstorePathX86Old, true);
                dir.Delete(virtualstorePathNew, true);
            }
        }
    }
}
