/*
 * Picks per-user runners that install without MSI. Its GetEikRunner replaces the one in
 * ManageInstallFreshPackageTaskLessMsi entirely, so only Run and DoInstallPackage are inherited,
 * from ManageInstallFreshPackageTask. ManageInstallForPendingAndRollbackTaskPULessMsi derives from
 * this class and runs these runners in order, stopping at the first failure.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using System;

    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Data.Xml;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.EikonDMProcess;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    
    /// <summary>
    /// Manage Install Fresh Package
    /// </summary>
    internal class ManageInstallFreshPackageTaskPULessMsi : ManageInstallFreshPackageTaskLessMsi
    {
        /// <summary>
        /// Get EikRunner for task
        /// </summary>
        /// <param name="eikInfo">Eik Information</param>
        /// <returns>EikRunner</returns>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            // There is no "DFO" branch, so DFO add-ons get the generic without-MSI add-on runner.
            using (new BlocLog("ManageInstallFreshPackageTaskPULessMsi.GetEikRunner"))
            {
                // StringId is read only after the product test fails.
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProductPULessMsi()
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                {
                    return new EikRunnerForINSLAddonPULessMsi()
                    {
                        Information = eikInfo
                    };
                }

                // The fallback is the without-MSI add-on runner, not a per-user one, and also
                // takes DFO add-ons; a StringId of "DFO1" lands here.
                return new EikRunnerForAddOnLessMsi()
                {
                    Information = eikInfo
                };
            }
        }
    }
}
