namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles
{
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using QUADARIO.EikonDM.Factory;

    /// <summary>
    /// Manage Files For Upgrade Package For Current User
    /// </summary>
    internal class ManageFilesForUpgradePackageTaskLessPrivileges : ManageFilesForUpgradePackageTask
    {
    }
}
