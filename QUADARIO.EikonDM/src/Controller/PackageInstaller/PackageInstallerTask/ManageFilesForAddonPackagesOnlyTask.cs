using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    ///     This class manages to prepare files for new installation (Eikon.xml and Eikon\Setup\*)
    /// </summary>
    internal class ManageFilesForAddonPackagesOnlyTask : ManageFilesForFreshPackageTask
    {
        /// <summary>
        ///     The class executes the implementation logic for Core.
        /// </summary>
        protected override void ManageFileForCore()
        {
            // do nothing since only addon packages exist
        }
    }
}
