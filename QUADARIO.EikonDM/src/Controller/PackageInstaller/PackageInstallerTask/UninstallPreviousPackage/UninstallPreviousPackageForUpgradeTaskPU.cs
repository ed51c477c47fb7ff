/*
 * Picks the uninstaller for a component being replaced during an upgrade, keyed on its StringId
 * prefix and on whether the currently installed product uses MSI. Only for the EIKON product does
 * the target install's own UseMsi flag also matter, choosing between a plain MSI uninstaller and
 * one for moving from MSI to a non-MSI install.
 */
using QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage
{
    internal class UninstallPreviousPackageForUpgradeTaskPU : UninstallPreviousPackageForUpgradeTask
    {
        internal override Uninstaller.Uninstaller GetUninstaller(InstallComponent component, bool isCurrentUseMsi)
        {
            if (component.StringId.StartsWith("EIKON"))
            {
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                bool upgradeToMsi = packageInstallationInfo.UseMsi;
                // current eikon is less msi
                if (!isCurrentUseMsi)
                {
                    return new UninstallerForProductPULessMsi() { Component = component };
                }
                // current eikon is msi
                else
                {
                    // EIKON cases: a current non-MSI install gives UninstallerForProductPULessMsi
                    // whatever the target is; current MSI with an MSI target gives
                    // UninstallerForProductPU; current MSI with a non-MSI target gives
                    // UninstallerForProductMsiToLessMsiPU.
                    if (upgradeToMsi)
                    {
                        return new UninstallerForProductPU() { Component = component };
                    }
                    else
                    {
                        return new UninstallerForProductMsiToLessMsiPU() { Component = component };
                    }
                }
            }
            else if (component.StringId.StartsWith("INSL"))
            {
                if (!isCurrentUseMsi)
                {
                    return new UninstallerForINSLAddOnPULessMsi() { Component = component };
                }
                return new UninstallerForINSLAddOnPU() { Component = component };
            }
            else
            {
                if (!isCurrentUseMsi)
                {
                    return new UninstallerForAddOnLessMsi() { Component = component };
                }
                return new UninstallerForAddOn() { Component = component };
            }
        }
    }
}
