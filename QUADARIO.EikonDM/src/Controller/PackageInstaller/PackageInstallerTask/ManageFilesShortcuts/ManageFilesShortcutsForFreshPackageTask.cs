/*
 * Prepares shortcut files for a fresh install through the shortcut manager, using the new
 * package's setup folder: once for the single core package, then once per add-on. Each preparation
 * is paired with a ShortcutInfo entry registered with the cleanup manager. Failure is reported by
 * throwing PreprationFailedException, not by a return value. The upgrade-only add-on hook does
 * nothing for a fresh package.
 */
using System.Linq;
using System.Collections.Generic;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.EikonDMException;


namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts
{
    internal class ManageFilesShortcutsForFreshPackageTask : ManageFilesShortcutsTask
    {
        protected override void ManageShortcutsCore()
        {
            using (new BlocLog("ManageFilesShortcutsForFreshPackageTask.ManageShortcutsCore"))
            {
                IPackageInstallationInfo pkgInstallInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                List<EikInformation> coreList = pkgInstallInfo.EikInfos.GetCoreList();

                // The && short-circuits, so unless the package has exactly one core entry the
                // shortcut manager is never called and isSucceed is false.
                bool isSucceed = (coreList.Count == 1) && 
                    ObjectProvider.GetInstance<IShortcutManagerEx>().PrepareCoreShortcutsForFresh(pkgInstallInfo.Path.SetupFolder);

                // Registered before the success check, so the cleanup entry exists even when core
                // preparation failed or was skipped.
                ObjectProvider.GetInstance<ICleanupManager>().AddTask(
                    new ShortcutInfo() 
                    { 
                        SetupFolder = pkgInstallInfo.Path.SetupFolder
                    }
                );

                if (!isSucceed)
                {
                    throw new PreprationFailedException("Failed to prepare product shortcuts.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }
            }
        }

        protected override void ManageShortcutsAddOns() 
        {
            using (new BlocLog("ManageFilesShortcutsForFreshPackageTask.ManageShortcutsAddOns"))
            {
                IPackageInstallationInfo pkgInstallInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> addOnList = pkgInstallInfo.EikInfos.GetAddonList();

                // All stops at the first add-on whose preparation returns false, so later add-ons
                // get neither a cleanup entry nor preparation. An empty add-on list yields true
                // and nothing is thrown.
                bool isSucceed = addOnList.All(eikAddOn =>
                {
                    // The cleanup entry is added before the prepare call, so the add-on that fails
                    // still has one, tagged with its StringId.
                    ObjectProvider.GetInstance<ICleanupManager>().AddTask(
                        new ShortcutInfo()
                        {
                            SetupFolder = pkgInstallInfo.Path.SetupFolder, 
                            StringId = eikAddOn.InstallWorkflow.StringId
                        }
                    );
                    
                    return ObjectProvider.GetInstance<IShortcutManagerEx>().PrepareAddOnShortcutsForFresh(pkgInstallInfo.Path.SetupFolder,
                        eikAddOn.InstallWorkflow.StringId);
                });
                
                if (!isSucceed)
                {
                    throw new PreprationFailedException("Failed to prepare add-on shortcuts.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }
            }
        }

        protected override void ManageShortcutsForUpgradeAddOnsOnly() {}
    }
}
