/*
 * Adapts the fresh-installation extraction hooks to an upgrade, checking incoming packages against
 * the product already installed. A diff product package passes only when its base version equals
 * the installed product's MSI version. A product package is refused when that version is already
 * installed or when add-ons are already in the package list, and add-on-only upgrades are checked
 * against the installed add-ons. Target version and Excel target come from the first core entry of
 * the shared IPackageInstallationInfo list when one exists, otherwise from the installed product.
 * Each hook resolves its services through ObjectProvider and treats error code 0 as success.
 */
using System.Linq;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik
{
    internal class ExtractEikPackagesForUpgradeTask : ExtractEikPackagesForFreshInstallationTask
    {
        /// <summary>
        /// Only diff product packages need a matching base, so any other package type or binary
        /// type passes with 0. Example: base 4.1 against an installed MSI version of 4.1 gives 0,
        /// and against an installed 4.0 it gives -200.
        /// </summary>
        protected override ValidateInstallWorkflowResult CheckDiffPackageInstallation(InstallWorkflow installWorkflow)
        {
            using (var log = new BlocLog("ExtractEikPackagesForUpgradeTask.CheckDiffPackageInstallation"))
            {
                if (installWorkflow.PackageType != "Product" || installWorkflow.PackageBinaryType != "Diff")
                {
                    return new ValidateInstallWorkflowResult() { ErrorCode = 0 };
                }

                // A current product that is null or not a Product4X yields -601 instead of a
                // version comparison.
                var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Data.Product.Product4X;
                if (currentProduct == null)
                {
                    return new ValidateInstallWorkflowResult() { ErrorCode = -601 };
                }

                if (currentProduct.EikonXml.MsiProductVersion == installWorkflow.BaseVersion)
                {
                    return new ValidateInstallWorkflowResult() { ErrorCode = 0 };
                }

                ObjectProvider.GetInstance<ILogger>().Error("No match base version - {0} is expected but {1}", installWorkflow.BaseVersion, currentProduct.EikonXml.MsiProductVersion);

                // BaselineVersion carries the expected base so the caller can report which version
                // the diff needs.
                return new ValidateInstallWorkflowResult() { ErrorCode = -200, BaselineVersion = installWorkflow.BaseVersion };
            }
        }

        /// <summary>
        /// The first core entry decides the Excel target; with no core entry in the list, as in an
        /// add-on-only upgrade, the installed product's Excel target is kept.
        /// </summary>
        protected override string GetExcelTarget()
        {
            using (var log = new BlocLog("ExtractEikPackagesForUpgradeTask.GetExcelTarget"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                EikInfoList eikInfos = installationInfo.EikInfos;
                var core = eikInfos.GetCoreList();

                return core.Count == 0 ?
                    ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct().EikonXml.ExcelTarget
                    : core[0].InstallWorkflow.ExcelTarget;
            }
        }

        /// <summary>
        /// Resolves the version the same way GetExcelTarget resolves the Excel target: the first
        /// core entry's package version, otherwise the installed product's version.
        /// </summary>
        protected override string GetTargetPackageVersion()
        {
            using (var log = new BlocLog("ExtractEikPackagesForUpgradeTask.GetTargetPackageVersion"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                EikInfoList eikInfos = installationInfo.EikInfos;
                var core = eikInfos.GetCoreList();

                return core.Count == 0 ?
                    ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct().Info.Version
                    : core[0].InstallWorkflow.PackageVersion;
            }
        }

        /// <summary>
        /// Checks run in order: the already-installed version, add-ons already in the list, and
        /// then the base class rules.
        /// </summary>
        protected override ValidateInstallWorkflowResult ValidateInstallWorkflowForProduct(InstallWorkflow installWorkflow)
        {
            using (var log = new BlocLog("ExtractEikPackagesForUpgradeTask.ValidateInstallWorkflowForProduct"))
            {
                var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                var currentProductVer = currentProduct.EikonXml.MsiProductVersion;
                // Reinstalling the installed version returns the positive code 500 with a user
                // message, not a negative error code.
                if (currentProductVer == installWorkflow.PackageVersion)
                {
                    return new ValidateInstallWorkflowResult()
                    {
                        ErrorCode = 500,
                        Message = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("Product_IsAlreadyInstall_MSG", currentProductVer)
                    };
                }

                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                EikInfoList eikInfos = installationInfo.EikInfos;

                // Any add-on already in the package list means the product would install after
                // add-ons, which is refused with -330.
                var addOnList = eikInfos.GetAddonList(string.Empty);
                if (addOnList.Count > 0)
                {
                    ObjectProvider.GetInstance<ILogger>().Error("Invalid DirectWorflow.xml : Product installs after add-ons.");
                    return new ValidateInstallWorkflowResult() { ErrorCode = -330 };
                }

                return base.ValidateInstallWorkflowForProduct(installWorkflow);
            }
        }

        protected override ValidateInstallWorkflowResult ValidateInstallWorkflowForAddonNoDash(InstallWorkflow installWorkflow)
        {
            using (var log = new BlocLog("ExtractEikPackagesForUpgradeTask.ValidateInstallWorkflowForAddonNoDash"))
            {
                // The base class rules run first, and a failure from them is returned unchanged.
                var result = base.ValidateInstallWorkflowForAddonNoDash(installWorkflow);
                if (result.ErrorCode != 0)
                {
                    return result;
                }

                // A current product that is null or not a Product4X is logged as a warning and
                // returns -2.
                var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Data.Product.Product4X;
                if (currentProduct == null)
                {
                    ObjectProvider.GetInstance<ILogger>().Warning("Failed to get current product");
                    return new ValidateInstallWorkflowResult() { ErrorCode = -2 };
                }

                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                EikInfoList eikInfos = installationInfo.EikInfos;
                // The checks against installed add-ons apply only when the list has no core entry.
                // A null list, or one with a core package, skips them and returns 0.
                if (eikInfos != null && eikInfos.GetCoreList().Count == 0)
                {
                    // With no add-on collection on the installed product, the add-on-only upgrade
                    // is refused with -2.
                    if (currentProduct.AddOnComponents == null)
                    {
                        return new ValidateInstallWorkflowResult() { ErrorCode = -2 };
                    }

                    var addonOnList = currentProduct.AddOnComponents.ToList<InstallComponent>();
                    // A StringId that is already installed, compared case-insensitively under the
                    // current culture, gives 500 with the package name and version in the message.
                    if (addonOnList.Any(a => a.StringId.Equals(installWorkflow.StringId, System.StringComparison.CurrentCultureIgnoreCase)))
                    {
                        return new ValidateInstallWorkflowResult()
                        {
                            ErrorCode = 500,
                            Message = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("Addon_IsAlreadyInstall_MSG", installWorkflow.PackageName + " " + installWorkflow.PackageVersion)
                        };
                    }

                    var stringId = installWorkflow.StringId;
                    // For MSPRET add-ons, the first installed MSPRET add-on sets the allowed
                    // StringID prefix, and an incoming one with a different prefix fails with
                    // -506. If no MSPRET add-on is installed, there is no restriction.
                    if (!string.IsNullOrEmpty(stringId) && stringId.StartsWith("MSPRET"))
                    {
                        var currentproductAddonList = addonOnList
                                .Where(a => a.StringId.StartsWith("MSPRET")).ToList();
                        var dragComponent = currentproductAddonList.FirstOrDefault();
                        if (currentproductAddonList.Count > 0 && dragComponent != null)
                        {
                            var dragStringId = new StringID(dragComponent.StringId);
                            var currentStringId = new StringID(stringId);
                            if (dragStringId.Prefix != currentStringId.Prefix)
                            {
                                return new ValidateInstallWorkflowResult() { ErrorCode = -506 };
                            }
                        }
                    }
                }

                return new ValidateInstallWorkflowResult() { ErrorCode = 0 };
            }
        }

        /// <summary>
        /// Writes the resolved values into the shared installation info instead of returning them.
        /// With a core entry, that entry's Excel target and package version are used directly.
        /// </summary>
        protected override void SetTargetVersionAndExcelTarget()
        {
            using (var log = new BlocLog("ExtractEikPackagesForUpgradeTask.SetTargetVersionAndExcelTarget"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                EikInfoList eikInfos = installationInfo.EikInfos;
                var core = eikInfos.GetCoreList();

                if (core.Count > 0)
                {
                    installationInfo.ExcelTarget = core[0].InstallWorkflow.ExcelTarget;
                    installationInfo.TargetVersion = core[0].InstallWorkflow.PackageVersion;
                }
                else
                {
                    // A list of exactly one entry for which IsSmallEikonDM is true leaves both
                    // values untouched.
                    if (installationInfo.EikInfos.Count == 1 && installationInfo.EikInfos[0].IsSmallEikonDM())
                    {
                        return;
                    }

                    var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                    installationInfo.ExcelTarget = product.EikonXml.ExcelTarget;
                    installationInfo.TargetVersion = product.Info.Version;

                    // When add-ons are listed on top of the installed product, the target version
                    // is the installed version passed through IncreaseRevisionVersion, not the
                    // installed version itself.
                    var addon = eikInfos.GetAddonList(string.Empty);
                    if (addon.Count > 0)
                    {
                        installationInfo.TargetVersion = ObjectProvider.GetInstance<ISystemTool>().IncreaseRevisionVersion(product.Info.Version);
                    }
                }
            }
        }

        /// <summary>
        /// Upgrades accept a list with no core entry because the other hooks fall back to the
        /// installed product, so this check always passes.
        /// </summary>
        protected override ValidateInstallWorkflowResult CheckCoreListFromEikInfo()
        {
            using (var log = new BlocLog("ExtractEikPackagesForUpgradeTask.CheckCoreListFromEikInfo"))
            {
                return new ValidateInstallWorkflowResult() { ErrorCode = 0 };
            }
        }
    }
}
