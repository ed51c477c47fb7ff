/*
 * Per-user uninstaller: these three hooks make UninstallerForProduct remove *PerUser*.reg without
 * the all-users flag and scope eBoost removal per user.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
   class UninstallerForProductPU : UninstallerForProduct
   {
      #region Protected Methods

      protected override bool IsOfficeRegistryForAllUsers()
      {
         return false;
      }

      protected override string GetRegistryPattern()
      {
         return "*PerUser*.reg";
      }

      protected override bool IsPerMachine()
      {
         return false;
      }

      #endregion
   }
}
