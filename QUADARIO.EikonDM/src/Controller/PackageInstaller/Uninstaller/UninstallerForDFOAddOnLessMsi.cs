using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    /// <summary>
    /// Variant for add-ons without an installer package: shortcuts and control-panel entries are
    /// removed directly.
    /// </summary>
    internal class UninstallerForDFOAddOnLessMsi : UninstallerForDFOAddOn
    {
        protected override void UninstallMsi()
        {
            ////Without msi we have to uninstall the shortcuts and control panel manually as Windows uninstaller won't do it for us
            using (new BlocLog("UninstallerForDFOAddOnLessMsi.UninstallMsi"))
            {
               this.UninstallShortcutAndControlPanel();
            }
        }
    }
}
