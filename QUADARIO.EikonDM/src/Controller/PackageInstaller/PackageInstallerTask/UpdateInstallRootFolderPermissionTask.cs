/*
 * Grants ReadAndExecute on the install root folder, using SearchOption.TopDirectoryOnly, to
 * "authenticateduser". It also grants the same rights to the account in the
 * "_updateServiceAccount" parameter when that value is not null or empty. The task always returns
 * 0.
 */
using System.IO;
using System.Security.AccessControl;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Configuration;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class UpdateInstallRootFolderPermissionTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("UpdateInstallRootFolderPermissionTask.Run"))
            {
                // Reads the provider instance directly rather than through GetInstallationInfo, so
                // the packageInstallInfo field is not used here.
                var installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var systemtool = ObjectProvider.GetInstance<ISystemTool>();
                var installRootFolder = installationInfo.Path.InstallRootFolder;
                
                var searchOption = SearchOption.TopDirectoryOnly;
                var rightsToAdd = FileSystemRights.ReadAndExecute;

                // The same folder, search option and rights are passed for both accounts.
                systemtool.UpdateDirectoryForAccount(installRootFolder, "authenticateduser", searchOption, rightsToAdd);
                var account = ObjectProvider.GetInstance<IParameters>().GetValue("_updateServiceAccount");
                if (!string.IsNullOrEmpty(account))
                {
                    systemtool.UpdateDirectoryForAccount(installRootFolder, account, searchOption, rightsToAdd);
                }

                return 0;
            }
        }
    }
}
