/*
 * Upgrade install task that overrides only the EikRunner choice, picking the reduced-privilege
 * runner type that matches each entry.
 */
using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
using QUADARIO.EikonDM.Log;


namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    internal class ManageInstallUpgradePackageTaskLessMsiLessPrivileges : ManageInstallUpgradePackageTaskLessMsi
    {
        internal override EikRunner.EikRunner GetEikRunner(EikInformation eikInfo)
        {
            using (new BlocLog("ManageInstallFreshPackageTaskLessMsi.GetEikRunner"))
            {
                // An exact, case-sensitive match on "Product" selects the product runner. Every
                // other type is treated as an add-on, and an add-on whose StringId starts with
                // "INSL" gets its own runner.
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProductLessMsiLessPrivileges { Information = eikInfo };
                }
                else
                {
                    if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                    {
                        return new EikRunnerForINSLAddonLessMsiLessPrivileges { Information = eikInfo };
                    }
                    else
                    {
                        return new EikRunnerForAddOnLessMsiLessPrivileges { Information = eikInfo };
                    }
                }
            }
        }
    }
}
