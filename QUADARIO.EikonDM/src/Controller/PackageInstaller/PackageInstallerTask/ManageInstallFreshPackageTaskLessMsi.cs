/*
 * Runs the same fresh installation as its base class, but gives every entry the LessMsi variant of
 * its runner.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using QUADARIO.EikonDM.Log;

    /// <summary>
    ///     This class executes the logic to manament package installation for fresh installation
    /// </summary>
    internal class ManageInstallFreshPackageTaskLessMsi : ManageInstallFreshPackageTask
    {
        /// <summary>
        /// Uses the same order as the base selection: product type first, then the "DFO" and "INSL"
        /// string id prefixes, and otherwise the generic add-on runner. Each branch returns inside
        /// the BlocLog scope, which is disposed on return.
        /// </summary>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            using (var bloc = new BlocLog("ManageInstallFreshPackageTaskLessMsi.GetEikRunner"))
            {
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForFreshProductLessMsi
                    {
                        Information = eikInfo
                    };
                }
                else if(eikInfo.InstallWorkflow.StringId.StartsWith("DFO"))
                {
                    return new EikRunnerForDFOAddonLessMsi
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                {
                    return new EikRunnerForINSLAddonLessMsi
                    {
                        Information = eikInfo
                    };
                }
                else
                {
                    return new EikRunnerForAddOnFreshInstallationLessMsi
                    {
                        Information = eikInfo
                    };
                }
            }
        }
    }
}
