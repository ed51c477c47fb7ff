/*
 * Checks that an add-on can be uninstalled and records which one. It first requires a current
 * Product4X with at least one add-on. It then resolves the target from the _stringId parameter or,
 * failing that, from ADDONID, which may be a bare prefix that is expanded to the full StringId of
 * an installed add-on. The matched component is stored as TargetUninstallAddon for
 * UninstallTargetAddonTask to use.
 */
using System;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class ValidateAddonUninstallationConditionTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ValidateAddonUninstallationConditionTask.Run"))
            {
                // The order decides which exception is raised: no product or no add-ons is
                // reported before a missing or unknown target id.
                ValidateCurrentAddOnInstallation();
                ValidateInputStringID();
                return 0;
            }
        }

        /// <summary>
        /// Validates whether there is any addon installed.
        /// </summary>
        protected virtual void ValidateCurrentAddOnInstallation()
        {
            using (new BlocLog("ValidateAddonUninstallationConditionTask.ValidateCurrentAddOnInstallation"))
            {
                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                if (product == null)
                {
                    throw new NoProductInstalledException();
                }
                if (product.AddOnComponents == null || !product.AddOnComponents.Any())
                {
                    throw new NoAddonsInstalledException();
                }
            }
        }

        /// <summary>
        /// Validates whether the input string ID is consistent with one addon installed in the machine.
        /// </summary>
        protected virtual void ValidateInputStringID()
        {
            using (new BlocLog("ValidateAddonUninstallationConditionTask.ValidateInputStringID"))
            {
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                string stringID = parameters.GetValue("_stringId");

                // ADDONID is read only when _stringId is null or empty; a non-empty _stringId is
                // looked up as given, with no prefix expansion.
                if (string.IsNullOrEmpty(stringID))
                {
                    // when no string id is given, fall back to the 'ADDONID' parameter
                    stringID = parameters.GetValue("ADDONID");

                    // A whitespace-only ADDONID skips resolution and also passes the empty check
                    // below, so it reaches the lookup as is and fails unless an add-on has exactly
                    // that StringId.
                    if (!string.IsNullOrWhiteSpace(stringID))
                    {
                        stringID = GetRealStringID(stringID);
                    }

                    if (string.IsNullOrEmpty(stringID))
                    {
                        throw new NoTargetAddonProvidedException();
                    }
                }

                InstallComponent addon = GetAddonComponentByStringID(stringID);
                if (addon == null)
                {
                    throw new NoTargetAddonProvidedException();
                }

                IPackageInstallationInfo info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                info.TargetUninstallAddon = addon;
            }
        }

        protected InstallComponent GetAddonComponentByStringID(string stringID)
        {
            Product4X product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product == null)
            {
                return null;
            }

            if (product.AddOnComponents == null || !product.AddOnComponents.Any())
            {
                return null;
            }

            // An exact, case-sensitive match; if several add-ons share a StringId, the first one
            // wins.
            InstallComponent addon = product.AddOnComponents.FirstOrDefault(item => item.StringId == stringID);

            return addon;
        }

        protected virtual string GetRealStringID(string addonId)
        {
            using (new BlocLog(string.Format("ValidateAddonUninstallationConditionTask.GetRealStringID({0})", addonId)))
            {
                Product4X currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                if (currentProduct == null || currentProduct.AddOnComponents == null || !currentProduct.AddOnComponents.Any())
                {
                    return addonId;
                }
                var stringID = new StringID(addonId);
                // An id whose parsed Prefix and Version are both non-blank is taken as a full
                // StringId and returned unchanged.
                if (!string.IsNullOrWhiteSpace(stringID.Prefix) && !string.IsNullOrWhiteSpace(stringID.Version))
                {
                    return addonId;
                }
                // Otherwise the whole input is compared with each installed add-on's parsed
                // Prefix; the first match's full StringId is returned, and with no match the input
                // comes back unchanged and later fails the lookup unless it equals a StringId.
                var component = currentProduct.AddOnComponents.FirstOrDefault((item) =>
                {
                    var separatedId = new StringID(item.StringId).Prefix;
                    return separatedId == addonId;
                });
                return component == null ? addonId : component.StringId;
            }
        }

    }
}
