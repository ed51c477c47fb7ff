/*
 * Per-user fresh install. It keeps the DirectWorkflow processing of ManageInstallFreshPackageTask
 * and changes only which runner each package gets. Products and "INSL" add-ons get per-user
 * runners; all other add-ons get the same EikRunnerForAddOn the per-machine task uses.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using System;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Data.Xml;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;

    /// <summary>
    /// Manage Install Fresh Package
    /// </summary>
    internal class ManageInstallFreshPackageTaskPU : ManageInstallFreshPackageTask
    {
        /// <summary>
        /// Get EikRunner for task
        /// </summary>
        /// <param name="eikInfo">EikInformation</param>
        /// <returns>EikRunner</returns>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            using (new BlocLog("ManageInstallFreshPackageTaskPU.GetEikRunner"))
            {
                // Checked first, so StringId is never read for a product.
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProductPU()
                    {
                        Information = eikInfo
                    };
                }

                // There is no "DFO" test here, so DFO add-ons fall through to EikRunnerForAddOn
                // rather than EikRunnerForDFOAddon.
                if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                {
                    return new EikRunnerForINSLAddonPU()
                    {
                        Information = eikInfo
                    };
                }

                return new EikRunnerForAddOn()
                {
                    Information = eikInfo
                };
            }
        }
    }
}
