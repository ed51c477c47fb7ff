/*
 * Removes an installed product's registration during an upgrade: the registry keys from the setup
 * folder's Registration .reg files, the public API and, for older target versions, the eBoost
 * registry entries. RunForUpgrade drives UninstallRegistryKeys, which runs these removal steps in
 * a fixed order. Shortcut and control-panel removal are provided as overrides for the base
 * Uninstaller. Each failing step throws an InstallationException, so the remaining steps are
 * skipped, and most failures carry an UpgradeBlockedByState so the run can still be reported.
 * Per-machine behaviour comes from three virtual hooks that per-user subclasses override.
 */
using System.Linq;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.PublicAPI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
   internal class UninstallerForProduct : Uninstaller
   {
      #region Internal Methods

      /// <summary>
      /// Performs only the registry removal and returns 0 whenever it returns, because failures
      /// arrive as exceptions rather than as a result code.
      /// </summary>
      internal override int RunForUpgrade()
      {
         using (new BlocLog("UninstallerForProduct.RunForUpgrade"))
         {
            UninstallRegistryKeys();

            return 0;
         }
      }

      #endregion

      #region Protected Methods

      /// <summary>
      /// Order matters: the Office add-in keys are logged before anything is removed, so their
      /// earlier state is captured. Because each step can throw, a failed product-key removal
      /// leaves the public API and the Office keys in place.
      /// </summary>
      protected override void UninstallRegistryKeys()
      {
         using (new BlocLog("UninstallerForProduct.RemoveRegistryKeys"))
         {
            ObjectProvider.GetInstance<ILogger>().Trace("Collect Eikon Office Add-In registry keys before installation");
            ObjectProvider.GetInstance<IEikonDMProcess>().WriteOfficeAddInRegistryKeysToLogFile();

            RemoveProductRegistryKeys();

            RemovePublicAPI();

            RemoveOfficeRegistryKeys();

            // eBoost registry removal happens only when CompareVersion places the target version
            // before 4.0.41000. Its scope comes from IsPerMachine, which returns true here and
            // false in the per-user subclass.
            IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            string targetVersion = packageInstallationInfo.TargetVersion;
            if (ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.System.ISystemTool>().CompareVersion(targetVersion, "4.0.41000") < 0)
                ObjectProvider.GetInstance<IEikonDMProcess>().RemoveEBoostRegistry(IsPerMachine());
         }
      }

      protected virtual bool IsPerMachine()
      {
         return true;
      }

      /// <summary>
      /// The product is passed with an as-cast, so a product that is not a Product4X reaches the
      /// installer as null. When the installer reports the API as unsupported, the step is skipped
      /// silently; any non-zero result from Uninstall throws.
      /// </summary>
      protected void RemovePublicAPI()
      {
         using (new BlocLog("UninstallerForProduct.RemovePublicAPI"))
         {
            PublicAPIInstaller publicAPIInstaller = new PublicAPIInstaller(Component.Product as Product4X);
            if (!publicAPIInstaller.IsSupported)
               return;
            int result = publicAPIInstaller.Uninstall();
            if (result != 0)
            {
               throw new InstallationException("Failed to remove public API.");
            }
         }
      }

      protected void RemoveOfficeRegistryKeys()
      {
         using (new BlocLog("UninstallerForProduct.RemoveOfficeRegistryKeys"))
         {
            IFile file = ObjectProvider.GetInstance<IFile>();
            IPath pathHelper = ObjectProvider.GetInstance<IPath>();

            //If the active setup delta file is available then it has been handled by target uninstaller
            if (IsTargetDeltaRegAvailable("Registration_Active_Setup_Delta.reg"))
               return;

            string regActiveSetupFolderPath = pathHelper.Combine(Component.Product.ProductInfo.Paths.SetupFolder, "Registration");
            // Takes the first file in SetupFolder\Registration that matches *ActiveSetup*.reg.
            // When several files match, the one used depends on the order that SearchFileByPattern
            // returns.
            string regActiveSetupFilePath = file.SearchFileByPattern(regActiveSetupFolderPath, "*ActiveSetup*.reg", false).FirstOrDefault();

            var eikonDMRegFile = GetEikonDMRegFile(regActiveSetupFilePath);

            // If the product is installed ForAllUsers, we need to remove the HKLM registry keys for all users
            eikonDMRegFile.ForAllUsers = IsOfficeRegistryForAllUsers();
            // Only a Bitness of exactly "x64" selects the 64-bit view; any other value, for
            // example "X64" or null, gives false.
            eikonDMRegFile.Is64View = Component.Bitness == "x64";
            OnBeforeUninstallRegistryKeys(new BeforeUninstallRegistryKeysEventArgs(eikonDMRegFile));

            int uninstallRegistryKeysResult = eikonDMRegFile.Uninstall(null);
            if (uninstallRegistryKeysResult != 0)
            {
               // if the upgrade is blocked at this step, we still collect the data and send the result to the server
               throw new InstallationException("Failed to remove product registration file: " + eikonDMRegFile.RegFilePath)
               {
                  CollectDataBlockedByState = Model.UpgradeBlockedByState.FailedToInstallRegistryKey
               };
            }
         }
      }

      protected void RemoveProductRegistryKeys()
      {
         using (new BlocLog("UninstallerForProduct.RemoveProductRegistryKeys"))
         {
            IFile file = ObjectProvider.GetInstance<IFile>();
            IPath pathHelper = ObjectProvider.GetInstance<IPath>();

            //If the delta file is available then it has been handled by target uninstaller
            if (IsTargetDeltaRegAvailable("Registration_Delta.reg"))
               return;
         
            string regFolderPath = pathHelper.Combine(Component.Product.ProductInfo.Paths.SetupFolder, "Registration");
            // Unlike the Active Setup removal, the pattern comes from GetRegistryPattern, so
            // per-machine uninstallers pick *PerMachine*.reg and per-user ones pick *PerUser*.reg
            // from the same Registration folder.
            string regFilePath = file.SearchFileByPattern(regFolderPath, GetRegistryPattern(), false).FirstOrDefault();

            var eikonDMRegFile = GetEikonDMRegFile(regFilePath);
            
            // If the product is installed ForAllUsers, we need to remove the HKLM registry keys for all users
            eikonDMRegFile.ForAllUsers = IsOfficeRegistryForAllUsers();
            // The product registration file is uninstalled in the default view whatever the
            // component's bitness.
            eikonDMRegFile.Is64View = false;
            OnBeforeUninstallRegistryKeys(new BeforeUninstallRegistryKeysEventArgs(eikonDMRegFile));

            int uninstallRegistryKeysResult = eikonDMRegFile.Uninstall(null);
            if (uninstallRegistryKeysResult != 0)
            {
               // if the upgrade is blocked at this step, we still collect the data and send the result to the server
               throw new InstallationException("Failed to remove product registration file: " + eikonDMRegFile.RegFilePath)
               {
                  CollectDataBlockedByState = Model.UpgradeBlockedByState.FailedToInstallRegistryKey
               };
            }
         }
      }

      /// <summary>
      /// This hook feeds ForAllUsers for both reg-file removals; per-user subclasses return false.
      /// </summary>
      protected virtual bool IsOfficeRegistryForAllUsers()
      {
         return true;
      }

      protected virtual string GetRegistryPattern()
      {
         return "*PerMachine*.reg";
      }

      /// <summary>
      /// Works from the product returned by IProductManager.GetCurrentProduct and its
      /// SetupCacheFolder rather than from Component. A false result from the shortcut manager
      /// becomes an InstallationException blocked in the run step.
      /// </summary>
      protected virtual void RemoveProductShortcuts()
      {
         using (new BlocLog("UninstallerForProduct.RemoveProductShortcuts"))
         {
            IShortcutManagerEx shortcutManagerEx = ObjectProvider.GetInstance<IShortcutManagerEx>();
            Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();

            OnBeforeUninstallShortcuts(new BeforeUninstallShortcutsEventArgs(new ShortcutInfo { SetupFolder = currentProduct.EikonXml.SetupCacheFolder }));

            bool removeStartMenuShortcutsResult = shortcutManagerEx.RemoveCurrentlyInstalledShortcutsCore(currentProduct.EikonXml.SetupCacheFolder);
            if (!removeStartMenuShortcutsResult)
            {
               throw new InstallationException("Failed to remove product shortcuts.")
               {
                  CollectDataBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep
               };
            }
         }
      }

      protected override bool UninstallShortcuts()
      {
         using (new BlocLog("UninstallerForProduct.UninstallShortcuts"))
         {
            RemoveProductShortcuts();

            return true;
         }
      }

      protected override bool UninstallControlPanel()
      {
         using (new BlocLog("UninstallerForProduct.UninstallControlPanel"))
         {
            IControlPanelManagerEx controlPanelManagerEx = ObjectProvider.GetInstance<IControlPanelManagerEx>();

            // Machine scope is an exact, case-sensitive match of InstallType against "MACHINE", so
            // "Machine" counts as per-user. The same test is used for the event and for the
            // manager call, so both see the same value.
            OnBeforeUninstallControlPanel(new BeforeUninstallControlPanelEventArgs(new ControlPanelInfo {
               InstallFolder = Component.Product.ProductInfo.Paths.InstallFolder,
               SetupFolder = Component.Product.ProductInfo.Paths.SetupFolder,
               StringId = Component.StringId,
               IsPerMachine = Component.Product.ProductInfo.InstallType == "MACHINE"
            }));

            return controlPanelManagerEx.UninstallCoreProperties(Component.Product.ProductInfo.Paths.InstallFolder, Component.Product.ProductInfo.Paths.SetupFolder, Component.Product.ProductInfo.InstallType == "MACHINE");
         }
      }

      /// <summary>
      /// Points at the Registration folder of the package being installed
      /// (IPackageInstallationInfo). The removal methods above read the currently installed
      /// product's setup folder instead.
      /// </summary>
      protected override string GetTargetRegistrationFolder()
      {
         using (new BlocLog("UninstallerForProduct.GetTargetRegistrationFolder"))
         {
            IPath pathHelper = ObjectProvider.GetInstance<IPath>();
            IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            return pathHelper.Combine(packageInstallationInfo.Path.SetupFolder, "Registration");
         }
      }

      #endregion

   }
}
