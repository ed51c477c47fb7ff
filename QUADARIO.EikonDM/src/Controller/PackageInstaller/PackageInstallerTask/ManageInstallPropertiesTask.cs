/*
 * Run prepares core properties before add-on properties. An exception from the core step means the
 * add-on step never runs; otherwise Run always returns SUCCESS.
 */
using System.Windows;
using QUADARIO.EikonDM.Common;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    partial class ManageInstallPropertiesTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageInstallPropertiesTask.Run"))
            {
                ManageInstallPropertiesCore();
                ManageInstallPropertiesAddOns();

                return (int)InstallTaskErrorCode.SUCCESS;
            }
        }
    }
}
