/*
 * Runs the fresh installation with the PU runners for the product and for "INSL" add-ons.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    
    /// <summary>
    ///     This class executes the logic to manament package installation for modl installation
    /// </summary>
    internal class ManageInstallFreshPackageTaskPU : ManageInstallFreshPackageTask
    {
        /// <summary>
        /// There is no "DFO" branch, so an add-on whose string id starts with "DFO" falls to the
        /// last branch. For example, string id DFO1 gets EikRunnerForAddOnFreshInstallation.
        /// </summary>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            if (eikInfo.InstallWorkflow.PackageType == "Product")
            {
                return new EikRunnerForFreshProductPU
                {
                    Information = eikInfo
                };
            }
            else if(eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
            {
                return new EikRunnerForINSLAddonPU
                {
                    Information = eikInfo
                };
            }
            else
            {
                return new EikRunnerForAddOnFreshInstallation
                {
                    Information = eikInfo
                };
            }
        }
    }
}
