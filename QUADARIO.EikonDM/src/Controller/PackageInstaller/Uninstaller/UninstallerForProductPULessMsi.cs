/*
 * Per-user, MSI-less variant. RunForUpgrade removes the per-user registry keys, then calls
 * UninstallShortcutAndControlPanel, and UninstallMsi makes only that same call, matching
 * UninstallerForProductLessMsi on the per-user base.
 */
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
   class UninstallerForProductPULessMsi : UninstallerForProductPU
   {
      #region Internal Methods

      internal override int RunForUpgrade()
      {
         using (new BlocLog("UninstallerForProductPULessMsi.RunForUpgrade"))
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
