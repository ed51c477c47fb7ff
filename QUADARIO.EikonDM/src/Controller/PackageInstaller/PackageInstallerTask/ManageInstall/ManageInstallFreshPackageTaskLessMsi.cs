/*
 * Picks the runner for each package when installing without MSI, and overrides only that choice.
 * The workflow processing, progress updates and Office add-in registry logging all come unchanged
 * from ManageInstallFreshPackageTask. Its DoInstallPackage calls GetEikRunner for every package
 * before DirectWorkflow.xml is processed. ManageInstallForPendingAndRollbackTaskLessMsi derives
 * from this class and calls the same selection from its direct loop.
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
    internal class ManageInstallFreshPackageTaskLessMsi : ManageInstallFreshPackageTask
    {
        /// <summary>
        /// Get EikRunner for task
        /// </summary>
        /// <param name="eikInfo">Eik Information</param>
        /// <returns>EikRunner</returns>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            // Same order as the base class, but every branch returns the variant that installs
            // without MSI.
            using (new BlocLog("ManageInstallFreshPackageTaskLessMsi.GetEikRunner"))
            {
                // The product test comes first, so StringId is never read for a product package;
                // any other package needs a non-null StringId, or the StartsWith calls below
                // throw.
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProductLessMsi()
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("DFO"))
                {
                    // The prefix test is case-sensitive, so "DFO1" takes this branch while "dfo1"
                    // falls through to the generic runner.
                    return new EikRunnerForDFOAddonLessMsi()
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                {
                    // No StringId can start with both "DFO" and "INSL", so the order of these two
                    // checks does not change which runner is chosen.
                    return new EikRunnerForINSLAddonLessMsi()
                    {
                        Information = eikInfo
                    };
                }

                // This is the fallback for any non-product package whose StringId matches neither
                // prefix, for example "ABC1".
                return new EikRunnerForAddOnLessMsi()
                {
                    Information = eikInfo
                };
            }
        }
    }
}
