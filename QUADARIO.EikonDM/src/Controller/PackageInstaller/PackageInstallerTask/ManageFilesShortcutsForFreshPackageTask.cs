/*
 * Builds the shortcuts for a fresh installation. The core step asks the shortcut manager to
 * prepare core shortcuts from the setup folder, and the add-on step does the same for each add-on
 * by its string id. Each step throws PreprationFailedException when preparation reports false, so
 * a core failure keeps the add-on step from running.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    #region The using directives that contain some type we use.

    using System.Linq;
    using QUADARIO.EikonDM.EikonDMException;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;

    #endregion

    /// <summary>
    ///     Class to copy short cut for core product folder
    /// </summary>
    internal class ManageFilesShortcutsForFreshPackageTask : ManageFilesShortcutsTask
    {
        #region Protected Methods

        /// <summary>
        ///     Prepare the Eikon core shortcut for product installation
        /// </summary>
        protected override void ManageShortcutsCore()
        {
            using (
                var bloc =
                    new BlocLog("ManageFilesShortcutsForFreshPackageTask.ManageShortcutsCore"))
            {
                var packagInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var coreEikInfos = packagInstallationInfo.EikInfos.GetCoreList();

                // The flag starts false, so any core count other than one, including zero, leads
                // to the exception below without the shortcut manager being called.
                var isCoreShortcutsForFreshPrepared = false;

                if (coreEikInfos.Count == 1)
                {
                    isCoreShortcutsForFreshPrepared =
                        ObjectProvider.GetInstance<IShortcutManagerEx>()
                            .PrepareCoreShortcutsForFresh(packagInstallationInfo.Path.SetupFolder);
                }

                if (!isCoreShortcutsForFreshPrepared)
                {
                    throw new PreprationFailedException("Failed to prepare product shortcuts.");
                }
            }
        }

        /// <summary>
        ///     Prepare the Eikon shortcut for add-ons installation
        /// </summary>                
        protected override void ManageShortcutsAddOns()
        {
            using (
                var bloc =
                    new BlocLog("ManageFilesShortcutsForFreshPackageTask.ManageShortcutsAddOns"))
            {
                var packagInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var addonEikInfos = packagInstallationInfo.EikInfos.GetAddonList();

                // All stops at the first add-on whose preparation returns false, which leaves
                // later add-ons without shortcuts. With no add-ons it yields true, and nothing is
                // thrown.
                var isAddOnShortcutsForFreshPrepared = addonEikInfos.All(
                    eikAddOn =>
                        ObjectProvider.GetInstance<IShortcutManagerEx>()
                            .PrepareAddOnShortcutsForFresh(packagInstallationInfo.Path.SetupFolder,
                                eikAddOn.InstallWorkflow.StringId));

                if (!isAddOnShortcutsForFreshPrepared)
                {
                    throw new PreprationFailedException("Failed to prepare add-on shortcuts.");
                }
            }
        }

        #endregion
    }
}
