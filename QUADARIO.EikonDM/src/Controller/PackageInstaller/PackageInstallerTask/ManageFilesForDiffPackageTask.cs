using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    ///     This class manages to prepare files for diff installation (Eikon.xml and Eikon\Setup\*)
    /// </summary>
    internal class ManageFilesForDiffPackageTask : ManageFilesForFreshPackageTask
    {
        #region Protected Methods

        /// <summary>
        ///     The class executes the implementation logic for Core.
        /// </summary>
        protected override void ManageFileForCore()
        {
            // do nothing since it does not work with the core package.
        }

        #endregion
    }
}
