namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    ///     This class manages to prepare files for upgrade installation (Eikon.xml and Eikon\Setup\*)
    /// </summary>
    internal partial class ManageFilesForUpgradePackageTask : ManageFilesForFreshPackageTask
    {
        /// <summary>
        ///     The class executes the implementation logic for Core.
        /// </summary>
        protected override void ManageFileForCore()
        {
            base.ManageFileForCore();
            // The transform step runs after the base has moved the core files and written
            // Eikon.xml.
            this.ManageTranform();
            this.Copy2013RuntimeLibToRootFolder();
        }

        /// <summary>
        ///     The class executes the implementation logic for Add-Ons.
        /// </summary>
        protected override void ManageFileForAddons()
        {
            base.ManageFileForAddons();
            // This runs the transform again after the add-ons, so the result also covers add-on
            // files.
            this.ManageTranform();
        }

        /// <summary>
        ///     Step for the 2013 runtime library; it performs no work.
        /// </summary>
        private void Copy2013RuntimeLibToRootFolder()
        {
        }
    }
}
