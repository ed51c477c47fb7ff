/*
 * Per-user INSL runner: it uses the per-user product registration file and installs active setup
 * with ForAllUsers false.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForINSLAddonPU : EikRunnerForINSLAddon
    {
        protected override string GetINSLRegFileName()
        {
            return "Insertlink_Registration_PerUser_full.reg";
        }

        protected override bool IsINSLActiveSetupRegistryForAllUsers()
        {
            return false;
        }
    }
}
