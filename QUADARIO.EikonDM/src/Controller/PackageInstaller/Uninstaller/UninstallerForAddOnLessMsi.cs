using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    /// <summary>
    /// Variant for add-ons installed without an installer package.
    /// </summary>
    internal class UninstallerForAddOnLessMsi : UninstallerForAddOn
    {
        /// <summary>
        /// Replaces the package uninstall with direct removal of shortcuts and control-panel
        /// entries. The rest of the sequence is the same as the base class.
        /// </summary>
        protected override void UninstallMsi()
        {
            ////Without msi we have to uninstall the shortcuts and control panel manually as Windows uninstaller won't do it for us
            using (new BlocLog("UninstallerForAddOnLessMsi.UninstallMsi"))
            {
                this.UninstallShortcutAndControlPanel();
            }
        }
    }
}
