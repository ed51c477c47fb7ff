using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles
{
    // NOTE We have to add this task because there is a upgrade from 23900 to 29. It is hard to delete the files in the widget during the old versions installation
    // because they are still used by the widget.
    internal class RemoveRootExeFileFor4029AndBelowTask : PackageInstallerTask
    {
        /// <summary>
        /// Acts only when ManageVersionConditionTask set IsRequiredDelete2013Runtime, i.e. target
        /// below 4.0.30000.
        /// </summary>
        internal override int Run()
        {
            using (new BlocLog("RemoveRootExeFileFor4029AndBelowTask.Run"))
            {
                var installationInfo = GetInstallationInfo();
                if (installationInfo.IsRequiredDelete2013Runtime == false)
                {
                    return 0;
                }

                var installRootFolder = installationInfo.Path.InstallRootFolder;
                var path = ObjectProvider.GetInstance<IPath>();
                var file = ObjectProvider.GetInstance<IFile>();
                // Deletes are best-effort; results are ignored and the task always returns 0.
                file.Delete(path.Combine(installRootFolder, "EikonDesktopDataAPI.dll"));
                file.Delete(path.Combine(installRootFolder, "EikonResources.dll"));
                file.Delete(path.Combine(installRootFolder, "msvcp120.dll"));
                file.Delete(path.Combine(installRootFolder, "msvcr120.dll"));
                return 0;
            }
        }
    }
}
