/*
 * MSI-less upgrade variant that keeps shortcut removal but drops registry and control-panel
 * removal. The inherited RunForUpgrade still calls UninstallRegistryKeys and
 * UninstallShortcutAndControlPanel, but the first is now empty and UninstallControlPanel reports
 * success without acting. Shortcut removal differs from the base only by the extra false argument
 * to RemoveCurrentlyInstalledShortcutsCore; the event and failure state are the same.
 */
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
   internal class UninstallerForProductUpgradeLessMsiLessPrivileges : UninstallerForProductLessMsi
   {
      #region Protected Methods

      protected override void UninstallRegistryKeys()
      {
         //Do not need to remove registry as they will be replaced when installing eikon
      }

      /// <summary>
      /// Returns true, so callers treat the step as succeeded even though nothing is removed.
      /// </summary>
      protected override bool UninstallControlPanel()
      {
         //Do not need to remove control panel as they will be replaced when installing eikon
         return true;
      }

      protected override void RemoveProductShortcuts()
      {
         // The log block keeps the base method's name, so entries from both methods carry the same
         // label.
         using (new BlocLog("UninstallerForProduct.RemoveProductShortcuts"))
         {
            IShortcutManagerEx shortcutManagerEx = ObjectProvider.GetInstance<IShortcutManagerEx>();
            Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();

            OnBeforeUninstallShortcuts(new BeforeUninstallShortcutsEventArgs(new ShortcutInfo { SetupFolder = currentProduct.EikonXml.SetupCacheFolder }));

            bool removeStartMenuShortcutsResult = shortcutManagerEx.RemoveCurrentlyInstalledShortcutsCore(currentProduct.EikonXml.SetupCacheFolder, false);
            if (!removeStartMenuShortcutsResult)
            {
               throw new InstallationException("Failed to remove product shortcuts.")
               {
                  CollectDataBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep
               };
            }
         }
      }


      #endregion
   }
}
