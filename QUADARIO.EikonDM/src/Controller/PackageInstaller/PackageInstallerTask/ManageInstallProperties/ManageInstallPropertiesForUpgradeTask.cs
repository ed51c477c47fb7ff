/*
 * Prepares control-panel installation properties during an upgrade, first for the single core
 * package and then per add-on. Each call gives the control-panel manager both the installed
 * product's setup folder and the new package's setup folder. Unlike the fresh-install path, no
 * cleanup entries are registered here. Any failed preparation throws PreprationFailedException.
 */
using System.Linq;
using System.Collections.Generic;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Tools.IO;


namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties
{
    internal class ManageInstallPropertiesForUpgradeTask : ManageInstallPropertiesTask
    {
        protected override void ManageInstallPropertiesCore()
        {
            using (new BlocLog("ManageInstallPropertiesForUpgradeTask.ManageInstallPropertiesCore"))
            {
                IPackageInstallationInfo pkgInstallInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                List<EikInformation> coreList = pkgInstallInfo.EikInfos.GetCoreList();
                Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();

                // The manager is called, and currentProduct dereferenced, only when there is
                // exactly one core entry. Otherwise isSucceed is false and the exception below is
                // thrown.
                bool isSucceed = (coreList.Count == 1) && 
                    ObjectProvider.GetInstance<IControlPanelManagerEx>().PrepareCorePropertiesForUpgrade(
                        currentProduct.Info.Paths.SetupFolder, pkgInstallInfo.Path.SetupFolder);

                if (!isSucceed)
                {
                    throw new PreprationFailedException("Failed to prepare product installation properties.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }                
            }
        }

        protected override void ManageInstallPropertiesAddOns() 
        {
            using (new BlocLog("ManageInstallPropertiesForUpgradeTask.ManageInstallPropertiesAddOns"))
            {
                IPackageInstallationInfo pkgInstallInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> addOnList = pkgInstallInfo.EikInfos.GetAddonList();

                // Fetched once and shared by every add-on call made inside the lambda.
                Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();

                // All stops at the first add-on that returns false, so later add-ons are not
                // prepared. An empty add-on list counts as success.
                bool isSucceed = addOnList.All(eikAddOn =>
                {
                    // The arguments go in this order: the installed product's setup folder, the
                    // new setup folder, then the add-on's StringId.
                    return ObjectProvider.GetInstance<IControlPanelManagerEx>().PrepareAddOnPropertiesForUpgrade(
                        currentProduct.Info.Paths.SetupFolder, pkgInstallInfo.Path.SetupFolder, eikAddOn.InstallWorkflow.StringId);
                });
                
                if (!isSucceed)
                {
                    throw new PreprationFailedException("Failed to prepare add-on installation properties.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }
            }
        }
    }
}
