/*
 * Inherits the non-MSI add-on uninstallation unchanged, adding no overrides.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation
{
	class AddonUninstallerLessMSILessPrivileges : AddonUninstallerLessMSI
	{
	}
}
