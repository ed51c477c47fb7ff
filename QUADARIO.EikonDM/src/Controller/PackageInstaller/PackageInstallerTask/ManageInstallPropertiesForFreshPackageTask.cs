/*
 * Prepares installation properties for a fresh install, using the cores and add-ons that
 * extraction recorded in EikInfos. A failure in either step throws PreprationFailedException and
 * stops the task.
 */
using System.Linq;
using System.Windows;
using QUADARIO.EikonDM.Common;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class ManageInstallPropertiesForFreshPackageTask : ManageInstallPropertiesTask
    {
        protected override void ManageInstallPropertiesCore()
        {
            using (new BlocLog("ManageInstallPropertiesForFreshPackageTask.ManageInstallPropertiesCore"))
            {
                var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var coreList = installInfo.EikInfos.GetCoreList();

                // Exactly one core is required. With &&, the preparation call is skipped when the
                // count is 0 or 2, and the result is false.
                var isSucceed = coreList.Count == 1 &&
                                ObjectProvider.GetInstance<IControlPanelManagerEx>().PrepareCorePropertiesForFresh(installInfo.Path.SetupFolder);

                if (isSucceed == false)
                {
                    throw new EikonDMException.PreprationFailedException("Failed to prepare product installation properties.");
                }
            }
        }

        protected override void ManageInstallPropertiesAddOns()
        {
            using (new BlocLog("ManageInstallPropertiesForFreshPackageTask.ManageInstallPropertiesAddOns"))
            {
                var pkgInstallInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var addOnList = pkgInstallInfo.EikInfos.GetAddonList("");

                // All stops at the first add-on whose preparation returns false, leaving later
                // add-ons unprepared. It yields true for an empty list, so having no add-ons is
                // not a failure.
                var isSucceed = addOnList.All(eikAddOn =>
                                                ObjectProvider.GetInstance<IControlPanelManagerEx>()
                                                    .PrepareAddOnPropertiesForFresh(pkgInstallInfo.Path.SetupFolder,
                                                        eikAddOn.InstallWorkflow.StringId));

                if (isSucceed == false)
                {
                    throw new EikonDMException.PreprationFailedException("Failed to prepare add-on installation properties.");
                }
            }
        }
    }
}
