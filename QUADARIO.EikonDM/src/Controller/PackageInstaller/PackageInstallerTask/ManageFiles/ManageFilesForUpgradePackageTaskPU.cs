namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles
{
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Factory;

    /// <summary>
    /// Manage Files For Upgrade Package For Current User
    /// </summary>
    internal class ManageFilesForUpgradePackageTaskPU : ManageFilesForUpgradePackageTask
    {
        /// <summary>
        /// Override method to specify update service's value
        /// </summary>
        /// <returns>boolean value</returns>
        protected override string GetUpdateServiceValue()
        {
            // The base class uses this string as the update service value; per-user upgrades
            // always supply "false", whatever the base would give.
            return "false";
        }
    }
}
