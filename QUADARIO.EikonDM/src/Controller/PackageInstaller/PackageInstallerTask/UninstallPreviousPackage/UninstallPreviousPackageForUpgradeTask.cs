using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Controller.Recovery;
using Minerex.EikonStudio;
using QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage
{
    /// <summary>
    /// Removes the currently installed product before an upgrade: first every add-on component,
    /// then the core component. Each uninstaller is registered with the recovery manager before it
    /// runs, and the recovery task is cleared only after all of them succeed. Any exception in that
    /// sequence is replaced by a RecoveryNeededWhenFailedToUninstallException, so callers see one
    /// failure type whichever component failed. GetUninstaller picks the uninstaller class from the
    /// component's id prefix and from whether the current and the new installs use MSI.
    /// </summary>
    internal class UninstallPreviousPackageForUpgradeTask : PackageInstallerTask
    {
        /// <summary>
        /// Returns 0 only when every uninstaller ran. Otherwise it throws, and the timer and the
        /// recovery clearing are skipped.
        /// </summary>
        internal override int Run()
        {
            using (new BlocLog("UninstallPreviousPackageForUpgradeTask.Run"))
            {
                var collectOpsConsoleDataInstallInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                collectOpsConsoleDataInstallInfo.StartCollectTimeForProcess("EKNDELDIR");

                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var product = productManager.GetCurrentProduct();

                var isCurrentUseMsi = productManager.GetUseMsiFromCurrentProduct();

                var recoveryManager = ObjectProvider.GetInstance<IRecoveryManager>();

                try
                {
                    // Add-ons are removed before the core component, and in the order
                    // AddOnComponents yields them.
                    foreach (var component in product.AddOnComponents)
                    {
                        var uninstabller = GetUninstaller(component, isCurrentUseMsi);
                        // Monitoring starts before RunForUpgrade, so a failure partway through
                        // leaves this uninstaller known to the recovery manager.
                        recoveryManager.Monitor(uninstabller);

                        uninstabller.RunForUpgrade();
                    }

                    var coreUninstaller = GetUninstaller(product.CoreComponent, isCurrentUseMsi);
                    recoveryManager.Monitor(coreUninstaller);

                    coreUninstaller.RunForUpgrade();

                    // Reached only after all uninstallers succeed. On an exception the monitored
                    // tasks stay registered.
                    recoveryManager.ClearTask();

                    collectOpsConsoleDataInstallInfo.StopCollectTimeForProcess("EKNDELDIR");
                }
                catch (System.Exception)
                {
                    throw new RecoveryNeededWhenFailedToUninstallException("Failed to install new version.")
                          {
                              CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns,
                              OpsConsoleStep = OpsConsoleProcessStepConstant.EKNUPGSWST,
                              OpsConsoleStatus = "Error (Remove Current Product Failed)"
                          };
                }

                return 0; 
            }
        }

        /// <summary>
        /// Prefixes are tested in the order EIKON, DFO, INSL, using case-sensitive StartsWith, and
        /// any other id gets the generic add-on uninstaller. Only the EIKON branch also looks at
        /// the new package's UseMsi. Current not MSI gives the LessMsi class; current MSI and new
        /// not MSI gives MsiToLessMsi; both MSI gives UninstallerForProduct. For example, "DFO"
        /// with a current install not using MSI gives UninstallerForDFOAddOnLessMsi.
        /// </summary>
        internal virtual Uninstaller.Uninstaller GetUninstaller(InstallComponent component, bool isCurrentUseMsi)
        {
            if (component.StringId.StartsWith("EIKON"))
            {
                var installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var useMsi = installationInfo.UseMsi;

                // The current install mode is tested first, so a current install without MSI
                // always gets the LessMsi class whatever the new package uses.
                if (!isCurrentUseMsi)
                { return new UninstallerForProductLessMsi{ Component = component }; }

                if (!useMsi)
                { return new UninstallerForProductMsiToLessMsi{ Component = component }; }

                return new UninstallerForProduct{ Component = component };
            }
            if (component.StringId.StartsWith("DFO"))
            {
                if (!isCurrentUseMsi)
                { return new UninstallerForDFOAddOnLessMsi { Component = component }; }

                return new UninstallerForDFOAddOn { Component = component };
            }
            if (component.StringId.StartsWith("INSL"))
            {
                if (!isCurrentUseMsi)
                { return new UninstallerForINSLAddOnLessMsi { Component = component }; }

                return new UninstallerForINSLAddOn { Component = component };
            }
            if (!isCurrentUseMsi)
            { return new UninstallerForAddOnLessMsi { Component = component }; }
            else
            { return new UninstallerForAddOn { Component = component }; }
            
        }
    }
}
