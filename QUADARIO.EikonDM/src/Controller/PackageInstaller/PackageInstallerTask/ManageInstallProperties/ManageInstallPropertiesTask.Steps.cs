namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties
{
    /// <summary>
    /// The two steps Run calls; each installer's task gives them.
    /// </summary>
    internal abstract partial class ManageInstallPropertiesTask
    {
        protected abstract void ManageInstallPropertiesCore();

        protected abstract void ManageInstallPropertiesAddOns();
    }
}
