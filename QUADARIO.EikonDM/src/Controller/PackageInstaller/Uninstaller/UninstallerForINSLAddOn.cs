/*
 * Extends the add-on uninstaller for INSL add-ons, whose registry step removes keys from two .reg
 * files in SetupFolder\StringId\Registration: first the file matching GetRegistryPattern, then the
 * first *ActiveSetup*.reg. Each removal is skipped and treated as success when its delta file
 * (Registration_Delta.reg or Registration_Active_Setup_Delta.reg) is reported available, or when
 * the Registration folder is missing. Subclasses change the pattern and
 * IsInsertlinkRegistryForAllUsers to handle per-user installs.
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
    internal class UninstallerForINSLAddOn : UninstallerForAddOn
    {
        protected override void UninstallRegistryKeys()
        {
            using (new BlocLog("UninstallerForINSLAddOn.UninstallRegistryKeys"))
            {
                // RemoveActiveSetupKeys runs only after the first removal succeeds; either failure
                // throws InstallationException tagged FailedToRemoveAddOns.
                var ok = RemoveRegistryKeys();
                if (!ok)
                {
                    throw new InstallationException("Failed to remove product registration file: " + this.Component.StringId) { CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns };
                }

                ok = RemoveActiveSetupKeys();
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

        /// <summary>
        /// The default of true applies the removal for all users; the per-user subclass returns
        /// false.
        /// </summary>
        protected virtual bool IsInsertlinkRegistryForAllUsers()
        {
            return true;
        }

        protected bool RemoveRegistryKeys()
        {
            using (new BlocLog("UninstallerForINSLAddOn.RemoveRegistryKeys"))
            {
                var path = ObjectProvider.GetInstance<IPath>();
                var file = ObjectProvider.GetInstance<IFile>();
                if(IsTargetDeltaRegAvailable("Registration_Delta.reg"))
                {
                    return true;
                }

                var folder = path.Combine(Component.Product.ProductInfo.Paths.SetupFolder, Component.StringId, "Registration");
                var directory = ObjectProvider.GetInstance<IDirectory>();
                // With no Registration folder there is nothing to remove, so true is returned
                // without searching.
                if(!directory.Exists(folder))
                {
                    return true;
                }
                var regFile = file.SearchFileByPattern(folder, GetRegistryPattern(), false).FirstOrDefault();

                return this.RemoveKeys(regFile);
            }
        }

        protected bool RemoveActiveSetupKeys()
        {
            using (new BlocLog("UninstallerForINSLAddOn.RemoveRegistryKeys"))
            {
                var path = ObjectProvider.GetInstance<IPath>();
                var file = ObjectProvider.GetInstance<IFile>();
                if (IsTargetDeltaRegAvailable("Registration_Active_Setup_Delta.reg"))
                {
                    return true;
                }

                var folder = path.Combine(Component.Product.ProductInfo.Paths.SetupFolder, Component.StringId, "Registration");
                var directory = ObjectProvider.GetInstance<IDirectory>();
                if (!directory.Exists(folder))
                {
                    return true;
                }
                // Only the first Active Setup file found is used.
                var regFile = file.SearchFileByPattern(folder, "*ActiveSetup*.reg", false).FirstOrDefault();

                return this.RemoveKeys(regFile);
            }
        }

        private bool RemoveKeys(string regFilePath)
        {
            var rregFile = this.GetEikonDMRegFile(regFilePath);
            // ForAllUsers follows the overridable flag, so the same removal serves both
            // per-machine and per-user installs.
            rregFile.ForAllUsers = this.IsInsertlinkRegistryForAllUsers();

            var productManager = ObjectProvider.GetInstance<IProductManager>();
            var product = productManager.GetCurrentProduct();

            // The 64-bit view is used only when ExcelTarget is exactly x64, and a result of 0
            // below counts as success.
            rregFile.Is64View = product.EikonXml.ExcelTarget == "x64";

            OnBeforeUninstallRegistryKeys(new BeforeUninstallRegistryKeysEventArgs(rregFile));
            int result = rregFile.Uninstall(null);

            return result == 0;
        }

        protected override string GetAddOnStringIdPrefix()
        {
            return "INSL";
        }
    }
}
