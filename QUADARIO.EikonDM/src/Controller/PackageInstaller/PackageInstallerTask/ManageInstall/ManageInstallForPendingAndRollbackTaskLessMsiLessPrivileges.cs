/*
 * Picks the runner for each package when the installation uses neither MSI nor elevated rights,
 * while keeping the pending-and-rollback loop it inherits. Products get the product runner,
 * identifiers beginning "INSL" get the INSL runner, and everything else gets the generic add-on
 * runner.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;

    /// <summary>
    /// Manage Install package for PendingAndRollback in case the Installation is less msi and for current user
    /// </summary>
    internal class ManageInstallForPendingAndRollbackTaskLessMsiLessPrivileges : ManageInstallForPendingAndRollbackTaskLessMsi
    {
        /// <summary>
        /// Get EikRunner for task
        /// </summary>
        /// <param name="eikInfo">Eik Information</param>
        /// <returns>EikRunner</returns>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            using (new BlocLog("ManageInstallForPendingAndRollbackTaskLessMsiLessPrivileges.GetEikRunner"))
            {
                // PackageType is checked first with an ordinal, case-sensitive comparison, so
                // StringId is not read for products.
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProductLessMsiLessPrivileges()
                    {
                        Information = eikInfo
                    };
                }

                // No "DFO" branch exists here, so a DFO add-on falls through to the generic runner
                // below.
                if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                {
                    return new EikRunnerForINSLAddonLessMsiLessPrivileges()
                    {
                        Information = eikInfo
                    };
                }

                return new EikRunnerForAddOnLessMsiLessPrivileges
                {
                    Information = eikInfo
                };
            }
        }
    }
}
