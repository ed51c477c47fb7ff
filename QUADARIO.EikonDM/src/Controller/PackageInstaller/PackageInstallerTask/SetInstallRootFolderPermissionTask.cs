/*
 * Grants read-and-execute on the install root folder, top level only, to authenticated users. It
 * grants the same right to the update service account when the "_updateServiceAccount" parameter
 * holds a value. The results of both grants are ignored, so the task always returns 0.
 */
using System.IO;
using System.Security.AccessControl;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class SetInstallRootFolderPermissionTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("SetInstallRootFolderPermissionTask.Run"))
            {
                var info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var system = ObjectProvider.GetInstance<ISystemTool>();

                var root = info.Path.InstallRootFolder;
                var option = SearchOption.TopDirectoryOnly;
                var rights = FileSystemRights.ReadAndExecute;

                system.SetDirectoryForAccount(root, "authenticateduser", option, rights);

                var updateServiceAccount = ObjectProvider.GetInstance<IParameters>().GetValue("_updateServiceAccount");
                // A null or empty account parameter skips the second grant.
                if (!string.IsNullOrEmpty(updateServiceAccount))
                {
                    system.SetDirectoryForAccount(root, updateServiceAccount, option, rights);
                }

                return 0;
            }
        }
    }
}
