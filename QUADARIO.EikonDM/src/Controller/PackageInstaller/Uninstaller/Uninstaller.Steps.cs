namespace QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller
{
    /// <summary>
    /// The removal steps Run and UninstallShortcutAndControlPanel call; each package's uninstaller
    /// gives them. Removing an installer database is done only by those that have one.
    /// </summary>
    abstract partial class Uninstaller
    {
        protected virtual void UninstallMsi()
        {
        }

        protected abstract void UninstallRegistryKeys();

        protected abstract bool UninstallShortcuts();

        protected abstract bool UninstallControlPanel();

        protected abstract string GetTargetRegistrationFolder();
    }
}
