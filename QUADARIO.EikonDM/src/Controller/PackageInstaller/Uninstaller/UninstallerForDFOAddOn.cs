/*
 * Extends the add-on uninstaller for DFO add-ons, whose registry step removes the keys listed in
 * two .reg files under SetupFolder\StringId\Registration. The first is the file matching
 * GetRegistryPattern and the second is the fixed
 * Uninstall_DatastreamForOffice_Registration_full.reg. Each file is wrapped by GetEikonDMRegFile,
 * set to apply for all users and to the 64-bit view when Excel targets x64, then uninstalled. A
 * nonzero result throws InstallationException tagged FailedToRemoveAddOns.
 */
using System.Linq;

using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    internal class UninstallerForDFOAddOn : UninstallerForAddOn
    {
        protected override void UninstallRegistryKeys()
        {
            using (new BlocLog("UninstallerForDFOAddOn.UninstallRegistryKeys"))
            {
                // The second file is tried only after the first succeeds, because a failure throws
                // first.
                var ok = RemoveRegistryKeys();
                if (!ok)
                {
                    throw new InstallationException("Failed to remove product registration file: " + this.Component.StringId) { CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns };
                }

                ok = RemoveCreatedOnTheFlyRegistryKeys();
                if (!ok)
                {
                    throw new InstallationException("Failed to remove product registration file: " + this.Component.StringId) { CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns };
                }
            }
        }

        protected virtual string GetRegistryPattern()
        {
            return "*PerMachine*.reg";
        }

        protected bool RemoveRegistryKeys()
        {
            using (new BlocLog("UninstallerForDFOAddOn.RemoveRegistryKeys"))
            {
                var path = ObjectProvider.GetInstance<IPath>();
                var file = ObjectProvider.GetInstance<IFile>();
                // When a target Registration_Delta.reg is reported available, the pattern-matched
                // keys are skipped and counted as removed, but the on-the-fly keys are still
                // processed.
                if (IsTargetDeltaRegAvailable("Registration_Delta.reg"))
                {
                    return true;
                }
                var folder = path.Combine(Component.Product.ProductInfo.Paths.SetupFolder, Component.StringId, "Registration");
                // Only the first match is used; the default pattern is *PerMachine*.reg.
                var regFile = file.SearchFileByPattern(folder, GetRegistryPattern(), false).FirstOrDefault();

                return this.RemoveKeys(regFile);
            }
        }

        protected bool RemoveCreatedOnTheFlyRegistryKeys()
        {
            using (new BlocLog("UninstallerForDFOAddOn.RemoveCreatedOnTheFlyRegistryKeys"))
            {
                var path = ObjectProvider.GetInstance<IPath>();
                var file = path.Combine(Component.Product.ProductInfo.Paths.SetupFolder, Component.StringId, "Registration", "Uninstall_DatastreamForOffice_Registration_full.reg");

                return this.RemoveKeys(file);
            }
        }

        private bool RemoveKeys(string filePath)
        {
            var rregFile = this.GetEikonDMRegFile(filePath);
            rregFile.ForAllUsers = true;

            var productManager = ObjectProvider.GetInstance<IProductManager>();
            var product = productManager.GetCurrentProduct();
            // Only an ExcelTarget of exactly x64 selects the 64-bit view; any other value does
            // not.
            rregFile.Is64View = product.EikonXml.ExcelTarget == "x64";
            
            OnBeforeUninstallRegistryKeys(new BeforeUninstallRegistryKeysEventArgs(rregFile));

            // Zero from Uninstall counts as success, and any other code makes the caller throw.
            int result = rregFile.Uninstall(null);
            return result == 0;
        }

        protected override string GetAddOnStringIdPrefix()
        {
            return "DFO";
        }
    }
}
