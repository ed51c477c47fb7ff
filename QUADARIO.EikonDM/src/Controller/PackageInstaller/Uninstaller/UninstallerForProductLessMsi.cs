/*
 * Product uninstaller that, besides the inherited registry removal, calls
 * UninstallShortcutAndControlPanel to remove shortcuts and the control panel entry. RunForUpgrade
 * removes registry keys first and then calls it, and the UninstallMsi override makes that same
 * call in place of any MSI removal.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
   internal class UninstallerForProductLessMsi : UninstallerForProduct
   {
      #region Internal Methods

      internal override int RunForUpgrade()
      {
         using (new BlocLog("UninstallerForProductLessMsi.RunForUpgrade"))
         {
            UninstallRegistryKeys();

            UninstallShortcutAndControlPanel();

            return 0;
         }
      }

      #endregion

      #region Protected Methods

      protected override void UninstallMsi()
      {
         using (new BlocLog("UninstallerForProductLessMsi.UninstallMsi"))
         {
            UninstallShortcutAndControlPanel();
         }
      }

      #endregion

   }
}
