/*
 * Grants authenticated users full control over the data root folder and all its subfolders. The
 * task does nothing and returns 0 when the package holds exactly one entry that is a small
 * package, or when the process is not running as administrator. It throws a
 * PreprationFailedException only when setting the permission fails.
 */
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class SetEikonDataFolderPermissionTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("SetEikonDataFolderPermissionTask.Run"))
            {
                var installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                // Both conditions must hold: a single small entry. Two entries, even if both are
                // small, still go on to the permission step.
                if ((1 == installationInfo.EikInfos.Count) && installationInfo.EikInfos[0].IsSmallEikonDM())
                {
                    return 0;
                }

                var systemTool = ObjectProvider.GetInstance<ISystemTool>();

                // Without administrator rights the step is skipped silently rather than treated as
                // an error.
                if (!systemTool.IsAdministrator())
                {
                    return 0;
                }

                var info = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var directory = info.Path.EikonDataRootFolder;

                // AllDirectories applies the grant to the whole tree below the data root folder,
                // not only its top level.
                if (!systemTool.SetDirectoryForAccount(directory, "authenticateduser", SearchOption.AllDirectories, FileSystemRights.FullControl))
                {
                    throw new PreprationFailedException(string.Format("Failed to set permission for the Eikon Data folder."))
                          {
                              OpsConsoleStep = OpsConsoleProcessStepConstant.EKNUPGPRST,
                              OpsConsoleStatus = "Error (Others)"
                          };
                }

                return 0;
            }
        }
    }
}
