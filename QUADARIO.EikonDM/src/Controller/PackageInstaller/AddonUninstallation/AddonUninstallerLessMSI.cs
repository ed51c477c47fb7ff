/*
 * Same add-on uninstallation flow, with the MSI flag turned off.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation
{
    class AddonUninstallerLessMSI : AddonUninstaller
    {
        protected override bool UseMsi()
        {
            return false;
        }
    }
}
