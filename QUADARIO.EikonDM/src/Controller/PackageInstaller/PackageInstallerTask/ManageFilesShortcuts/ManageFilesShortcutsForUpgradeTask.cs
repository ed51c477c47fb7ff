/*
 * Implements the three shortcut hooks of the base task for an upgrade. Each one passes the current
 * product's setup folder and the new install's setup folder to the shortcut manager and throws
 * ErrorOthers when the manager reports failure. Because the base Run calls the add-ons-only hook
 * first, that check runs before the core and add-on shortcuts are prepared.
 */
using System.Collections.Generic;
using System.Linq;

using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts
{
    class ManageFilesShortcutsForUpgradeTask : ManageFilesShortcutsTask
    {
        #region ManageFilesShortcutsTask Members

        protected override void ManageShortcutsCore()
        {
            using (new BlocLog("ManageFilesShortcutsForUpgradeTask.ManageShortcutsCore"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> coreEikInfoList = info.EikInfos.GetCoreList();
                Product product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                // The && means the shortcut manager is not called when the package set does not
                // have exactly one core package, and that case fails like a failed preparation.
                bool ok = coreEikInfoList.Count == 1 && ObjectProvider.GetInstance<IShortcutManagerEx>().PrepareCoreShortcutsForUpgrade(product.Info.Paths.SetupFolder, info.Path.SetupFolder);
                if (!ok)
                {
                    throw new PreprationFailedException("Failed to prepare product shortcuts.") { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorOthers };      
                }
            }
        }

        protected override void ManageShortcutsAddOns()
        {
            using (new BlocLog("ManageFilesShortcutsForUpgradeTask.ManageShortcutsAddOns"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> addOnsEikInfoList = info.EikInfos.GetAddonList("");
                Product product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                // All stops at the first add-on whose preparation returns false, so later add-ons
                // are not prepared. An empty add-on list gives true and does not throw.
                bool ok = addOnsEikInfoList.All(eikAddOn => ObjectProvider.GetInstance<IShortcutManagerEx>().PrepareAddOnShortcutsForUpgrade(product.Info.Paths.SetupFolder, info.Path.SetupFolder, eikAddOn.InstallWorkflow.StringId));
                if (!ok)
                {
                    throw new PreprationFailedException("Failed to prepare add-on shortcuts.") { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorOthers };
                }
            }
        }

        protected override void ManageShortcutsForUpgradeAddOnsOnly()
        {
            using (new BlocLog("ManageFilesShortcutsForUpgradeTask.ManageShortcutsForUpgradeAddOnsOnly"))
            {
                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> coreEikInfoList = info.EikInfos.GetCoreList();
                Product product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                IShortcutManagerEx shortcutManagerEx = ObjectProvider.GetInstance<IShortcutManagerEx>();
                IEnumerable<InstallComponent> currentAddonComponents = product.AddOnComponents;
                // check if the installing version is the same with the installed version
                if (coreEikInfoList.Count > 0 && product.EikonXml.MsiProductVersion == coreEikInfoList[0].InstallWorkflow.EikonVersion)
                {
                   // Receives the add-on components of the currently installed product, not the
                   // add-ons in the new package list.
                   bool ok = shortcutManagerEx.PrepareShortcutsForUpgradeAddOnsOnly(product.Info.Paths.SetupFolder, currentAddonComponents, info.Path.SetupFolder);
                   if (!ok)
                   {
                       throw new PreprationFailedException("Failed to prepare product shortcuts.") { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorOthers };
                   }
                }
            }         
        }
        #endregion
    }
}
