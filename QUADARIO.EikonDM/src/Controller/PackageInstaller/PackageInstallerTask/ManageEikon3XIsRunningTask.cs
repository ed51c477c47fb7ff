/*
 * Installer task whose Run does no work and always returns 0.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class ManageEikon3XIsRunningTask : PackageInstallerTask
    {
        internal override int Run()
        {
            return 0;
        }
    }
}
