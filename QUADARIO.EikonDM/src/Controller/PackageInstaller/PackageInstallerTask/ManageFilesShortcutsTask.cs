namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    #region The using directives that contain some type we use.

    using QUADARIO.EikonDM.Log;

    #endregion

    /// <summary>
    ///     Base class to prepare the shortcuts for the core product and the add-ons
    /// </summary>
    internal partial class ManageFilesShortcutsTask : PackageInstallerTask
    {
        #region Public Methods

        /// <summary>
        ///     Runs the task.
        /// </summary>
        /// <returns>The return code.</returns>
        internal override int Run()
        {
            using (var bloc = new BlocLog("ManageFilesShortcutsTask.Run"))
            {
                // Core shortcuts are prepared before the add-on shortcuts, and an exception from
                // the core step skips the add-ons.
                this.ManageShortcutsCore();
                this.ManageShortcutsAddOns();
                return 0;
            }
        }

        #endregion
    }
}
