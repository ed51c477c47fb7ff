/*
 * INSL runner without an MSI that skips the product registration file and applies only active
 * setup, with ForAllUsers false.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.EikonDMProcess;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForINSLAddonLessMsiLessPrivileges : EikRunnerForINSLAddonLessMsi
    {
        internal override void InstallRegistry()
        {
            using (new BlocLog("EikRunnerForINSLAddonLessMsiLessPrivileges.InstallRegistry"))
            {
            }

            // Called outside the empty log block, so active setup is not logged under this
            // method's scope.
            InstallActiveSetup();
        }

        protected override bool IsINSLActiveSetupRegistryForAllUsers()
        {
            return false;
        }
    }
}
