/*
 * Handles a product installed through an MSI that is upgraded to an MSI-less install.
 * RunForUpgrade first uninstalls the MSI extracted under the setup folder, then runs the inherited
 * registry removal, so an exception from the MSI step prevents the registry step. The PU subclass
 * keeps this flow but searches the per-user registration file and clears ForAllUsers.
 */
using System.Linq;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Configuration;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
   class UninstallerForProductMsiToLessMsi : UninstallerForProduct
   {
      #region Internal Methods

      internal override int RunForUpgrade()
      {
         using (new BlocLog("UninstallerForProductMsiToLessMsi.RunForUpgrade"))
         {
            UninstallMsi();

            UninstallRegistryKeys();

            return 0;
         }
      }

      #endregion

      #region Protected Methods

      protected override void UninstallMsi()
      {
         using (new BlocLog("UninstallerForProductMsiToLessMsi.UninstallMsi"))
         {
            IPath pathHelper = ObjectProvider.GetInstance<IPath>();
            IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
            IMsiTool msiTool = ObjectProvider.GetInstance<IMsiTool>();

            string setupFolder = Component.Product.ProductInfo.Paths.SetupFolder;

            // Look for extracted MSI
            string[] extractedMsi = directory.GetFiles(pathHelper.Combine(setupFolder, "MSI"), "*.msi", System.IO.SearchOption.TopDirectoryOnly);

            // An empty result blocks the upgrade in the run step; the message names the pattern
            // and the component's string id.
            if (extractedMsi.Length <= 0)
            {
               throw new InstallationException(string.Format("Could not find {0} for {1}", "*.msi", Component.StringId))
               {
                  CollectDataBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep
               };
            }

            string msiPath = extractedMsi.FirstOrDefault();
            IParameters parameters = ObjectProvider.GetInstance<IParameters>();
            // The package is opened with the logs path from IParameters and disposed by the using
            // block whether the uninstall succeeds or throws.
            using (IMsiPackage msiPackage = msiTool.GetMsiPackage(msiPath, parameters.GetLogsPath()))
            {
               if (msiPackage == null)
               {
                  throw new InstallationException("Failed to remove msi for " + Component.StringId)
                  {
                     CollectDataBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep
                  };
               }

               if (!string.IsNullOrWhiteSpace(msiPath))
               {
                  OnBeforeUninstallMSI(new BeforeUninstallMSIEventArgs(msiPath));
               }

               // CALLEDBYDM=1 is passed to the uninstall; a false result throws with the same
               // message and state as a package that could not be opened.
               bool uninstallResult = msiPackage.Uninstall("CALLEDBYDM=1");
               if (!uninstallResult)
               {
                  throw new InstallationException("Failed to remove msi for " + Component.StringId)
                  {
                     CollectDataBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep
                  };
               }
            }
         }
      }

      #endregion
   }

   /// <summary>
   /// IsPerMachine is not overridden, so eBoost removal keeps the machine scope while the
   /// registration files switch to per-user.
   /// </summary>
   class UninstallerForProductMsiToLessMsiPU : UninstallerForProductMsiToLessMsi
   {
      #region Protected Methods

      protected override bool IsOfficeRegistryForAllUsers()
      {
         using (new BlocLog("UninstallerForProductMsiToLessMsiPU.IsOfficeRegistryForAllUsers"))
         {
            return false;
         }
      }

      protected override string GetRegistryPattern()
      {
         using (new BlocLog("UninstallerForProductMsiToLessMsiPU.GetRegistryPattern"))
         {
            return "*PerUser*.reg";
         }
      }

      #endregion
   }
}
