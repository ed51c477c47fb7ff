/*
 * Same per-user add-on uninstaller, except that UseMsi returns false instead of true.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation
{
    internal class AddonUninstallerPULessMSI : AddonUninstallerPU
    {
        protected override bool UseMsi()
        {
            return false;
        }
    }
}
