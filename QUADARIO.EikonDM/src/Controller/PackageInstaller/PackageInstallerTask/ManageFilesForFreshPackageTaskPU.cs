namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    ///     This class manages to prepare files for new installation (Eikon.xml and Eikon\Setup\*) for replace upgrade
    /// </summary>
    internal class ManageFilesForFreshPackageTaskPU : ManageFilesForFreshPackageTask
    {
        /// <summary>
        ///     The class executes the logic to set the directory permission.
        /// </summary>
        protected override void SetPermissionForEikonDataFolder()
        {
            // In PU installation, we don't want EAP to have the ability to update product. Therefore, we don't set the authenticated user permission to Eikon folder. 
            // Also, we don't need update EikonDataFolder Permission .
        }

        /// <summary>
        ///     Gets the update service value for Replace Upgrade.
        /// </summary>
        /// <returns>The update service status.</returns>
        protected override string GetUpdateServiceValue()
        {
            // Change update service feature to false when Replace Upgrade.
            return "false";
        }
    }
}
