/*
 * Checks that a package can be installed without elevated rights. First, its add-ons must match
 * those of the installed 4X product by count and by prefix. Then registry keys are compared for
 * the product and for each add-on, and any comparison that would need UpdateAll throws
 * NotEnoughPrivilagesException. Every accepted comparison is folded into the shared install info's
 * UpdateRegistryValue, so later steps see UpdateOnlyHKCU if any comparison or the prior value
 * asked for it. The progress level raised at the start is lowered again only after all checks
 * pass.
 */
using System;
using System.Linq;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class ValidateToBeInstalledPackageForLessPrivilege : PackageInstallerTask
    {
        internal override int Run()
        {
            using (var blocLog = new BlocLog("ValidateToBeInstalledPackageForLessPrivilege.Run"))
            {
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var logger = ObjectProvider.GetInstance<ILogger>();
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messageManager = ObjectProvider.GetInstance<IMessagesManager>();

                uiObject.SetProgressText(messageManager.GetMessage("VERIFY_PRIVILEGE_MSG"), true);
                uiObject.IncreaseProgressLevel();

                // The add-on checks run before any registry comparison, so a mismatched add-on set
                // fails before registry work starts.
                VerifyToBeInstalledAddOn();

                // Compares the package at the installation path against the current product; the
                // loop below repeats this for each add-on, passing that add-on's string id.
                var updateRegistryValue = productManager.CompareRegistryKeysWithCurrentProduct(packageInstallationInfo.Path, "");
                logger.Trace("Verifying product's registry files...");
                VerifyUpdateRegistryValue(updateRegistryValue);

                var installInfo = productManager.GetInstallInfo();
                // For example, a prior NoUpdate combined with a product result of UpdateOnlyHKCU
                // gives UpdateOnlyHKCU, and a later add-on result of NoUpdate keeps it, because
                // UpdateOnlyHKCU wins whenever either operand has it.
                installInfo.UpdateRegistryValue = GetTargetUpdateRegistryValue(installInfo.UpdateRegistryValue, updateRegistryValue);

                var eikInfos = packageInstallationInfo.EikInfos.GetAddonList("");
                foreach (var eikInfo in eikInfos)
                {
                    var addOnStringId = eikInfo.InstallWorkflow.StringId;
                    logger.Trace($"Verifying addon's registry files ({addOnStringId})...");
                    var addOnUpdateRegistryValue = productManager.CompareRegistryKeysWithCurrentProduct(packageInstallationInfo.Path, addOnStringId);
                    VerifyUpdateRegistryValue(addOnUpdateRegistryValue);

                    installInfo.UpdateRegistryValue = GetTargetUpdateRegistryValue(installInfo.UpdateRegistryValue, addOnUpdateRegistryValue);
                }
                uiObject.DecreaseProgressLevel();
                // ReSharper disable once RedundantJumpStatement
                return Passed;
            }
        }

        /// <summary>
        /// Requires the installed product to be a Product4X; anything else, including null, throws
        /// NoProductInstalledException. Passing needs equal add-on counts and a prefix match for
        /// every package add-on. The count check is the only step that reports step EKNUPGSWST
        /// instead of EKNUPGPRST.
        /// </summary>
        private void VerifyToBeInstalledAddOn()
        {
            using (var blocLog = new BlocLog("ValidateToBeInstalledPackageForLessPrivilege.VerifyToBeInstalledAddOn"))
            {

                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var currentProduct = productManager.GetCurrentProduct() as Product4X;
                if (currentProduct == null)
                {
                    throw new NoProductInstalledException()
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                
                // get all current addon to verify folder names
                var currentAddOnComponents = currentProduct.AddOnComponents.ToList();

                var productAddOns = packageInstallationInfo.EikInfos.GetAddonList("");

                // 1. Compare both numbers of add-ons

                if (currentAddOnComponents.Count != productAddOns.Count)
                {
                    var exception = new NotEnoughPrivilagesException($"Not enough provileges for updating addons : The number of current installed addons [{currentAddOnComponents.Count}], The number of to be installed addons [{productAddOns.Count}].")
                    {
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Insufficient Privileges)"
                    };
                    throw exception;
                }

                // 2. Compare add-on "prefix" to verify add-ons

                foreach (var productAddOn in productAddOns)
                {
                    
                    // Matching uses StartsWith on the prefix, not equality. Two package add-ons
                    // with the same prefix can therefore both be satisfied by one installed
                    // add-on, as long as the counts agree.
                    var prefix = new StringID(productAddOn.InstallWorkflow.StringId).Prefix;

                    if (!currentAddOnComponents.Any(addOn => addOn.StringId.StartsWith(prefix)))
                    {
                        throw new NotEnoughPrivilagesException($"Not enough provileges for updating addons : {prefix} cannot be found.")
                        {
                            OpsConsoleStep = "EKNUPGPRST",
                            OpsConsoleStatus = "Error (Insufficient Privileges)"
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Returns UpdateOnlyHKCU if either argument is UpdateOnlyHKCU and NoUpdate in every other
        /// case. An UpdateAll in currentValue therefore becomes NoUpdate here. valueFromTarget is
        /// never UpdateAll at the call sites, because VerifyUpdateRegistryValue has already thrown
        /// for it.
        /// </summary>
        private UpdateRegistryValue GetTargetUpdateRegistryValue(UpdateRegistryValue currentValue, UpdateRegistryValue valueFromTarget)
        {
            if (currentValue == UpdateRegistryValue.UpdateOnlyHKCU || valueFromTarget == UpdateRegistryValue.UpdateOnlyHKCU)
            {
                return UpdateRegistryValue.UpdateOnlyHKCU;
            }
            return UpdateRegistryValue.NoUpdate;
        }

        /// <summary>
        /// Logs the value, then throws for UpdateAll only. UpdateOnlyHKCU and NoUpdate pass, and a
        /// value outside the three cases also passes, without any log line.
        /// </summary>
        private void VerifyUpdateRegistryValue(UpdateRegistryValue updateRegistryValue)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            switch (updateRegistryValue)
            {
                case UpdateRegistryValue.UpdateAll:
                    logger.Trace("UpdateRegistryValue = UpdateAll");
                    break;
                case UpdateRegistryValue.UpdateOnlyHKCU:
                    logger.Trace("UpdateRegistryValue = UpdateOnlyHKCU");
                    break;
                case UpdateRegistryValue.NoUpdate:
                    logger.Trace("UpdateRegistryValue = NoUpdate");
                    break;
            }

            if (updateRegistryValue == UpdateRegistryValue.UpdateAll)
            {
                throw new NotEnoughPrivilagesException("Not enough provileges for updating product.")
                {
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Insufficient Privileges)"
                };
            }
        }
    }
}
