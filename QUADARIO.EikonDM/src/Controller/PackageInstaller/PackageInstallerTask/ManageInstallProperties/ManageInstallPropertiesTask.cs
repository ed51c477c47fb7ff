namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties
{
    using QUADARIO.EikonDM.Log;

    /// <summary>
    /// Manage Install Properties
    /// </summary>
    internal partial class ManageInstallPropertiesTask : PackageInstallerTask
    {
        /// <summary>
        /// Run the task
        /// </summary>
        /// <returns>valid return code</returns>
        internal override int Run()
        {
            using (new BlocLog("ManageInstallPropertiesTask.Run"))
            {
                // The core properties are handled before the add-on properties; the task always
                // returns 0.
                ManageInstallPropertiesCore();
                ManageInstallPropertiesAddOns();
                return 0;
            }
        }
    }
}
