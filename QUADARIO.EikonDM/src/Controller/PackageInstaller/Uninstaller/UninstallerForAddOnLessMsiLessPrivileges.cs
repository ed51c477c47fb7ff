namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// If user changes the privileges after installing as admin, this uninstaller will come in play. 
    /// Specifically, DM will browse to HKCU PerUser is installed - at that time it detects that the user is running with low privileges.
    /// To avoid the issue of failed uninstall, DM will not uninstall registry keys.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Because the this class is instantiated international using reflection.")]
    internal class UninstallerForAddOnLessMsiLessPrivileges : UninstallerForAddOnLessMsi
    {
        /// <summary>
        /// Deliberately does nothing: per-machine keys cannot be removed with low privileges. Doing
        /// nothing keeps the uninstall from failing here.
        /// </summary>
        protected override void UninstallRegistryKeys()
        {
            ////We cannot uninstall registry keys for PerMachine with low privileges
            ////Do nothing here because it could be taken care by the upgrader afterwards
        }

        /// <summary>
        /// Reports success without doing anything, so the shared shortcut removal can carry on
        /// without failing.
        /// </summary>
        protected override bool UninstallControlPanel()
        {
            ////We don't need to remove selected Control Panel as no control panel has been registered with EikonDM
            ////UninstallShortcutAndControlPanel is removing the shortcut that can always been removed

            return true;
        }
    }
}
