/*
 * Picks a reduced-privilege, non-MSI uninstaller for a component by its StringId prefix: EIKON for
 * the product, INSL for that add-on kind, and a general add-on uninstaller for the rest. Unlike
 * the other GetUninstaller overrides here, it ignores isCurrentUseMsi.
 */
using QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage
{
    internal class UninstallPreviousPackageForUpgradeTaskLessPrivileges : UninstallPreviousPackageForUpgradeTask
    {
        internal override Uninstaller.Uninstaller GetUninstaller(InstallComponent component, bool isCurrentUseMsi)
        {
            using (new BlocLog("UninstallPreviousPackageForUpgradeTaskLessPrivilege.GetUninstaller"))
            {
                // StartsWith is case-sensitive here, so a lower-case "eikon..." id falls through
                // to the general add-on branch.
                if (component.StringId.StartsWith("EIKON"))
                {
                    return new UninstallerForProductUpgradeLessMsiLessPrivileges() { Component = component };
                }
                else if (component.StringId.StartsWith("INSL"))
                {
                    return new UninstallerForINSLAddOnLessMsiLessPrivileges() { Component = component };
                }
                else
                {
                    return new UninstallerForAddOnLessMsiLessPrivileges() { Component = component };
                }
            }
        }
    }
}
