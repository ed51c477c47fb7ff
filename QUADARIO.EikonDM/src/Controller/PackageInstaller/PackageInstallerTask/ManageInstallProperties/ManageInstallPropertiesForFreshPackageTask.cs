/*
 * Prepares control-panel installation properties for a fresh install through the control-panel
 * manager and the new package's setup folder. It does this once for the single core package, then
 * once per add-on. Each preparation is paired with a ControlPanelInfo cleanup entry that carries
 * the install and setup folders and whether the install is per-machine. Failures throw
 * PreprationFailedException instead of returning a code.
 */
using System.Linq;
using System.Collections.Generic;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.EikonDMException;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties
{
    internal class ManageInstallPropertiesForFreshPackageTask : ManageInstallPropertiesTask
    {
        protected override void ManageInstallPropertiesCore()
        {
            using (new BlocLog("ManageInstallPropertiesForFreshPackageTask.ManageInstallPropertiesCore"))
            {
                IPackageInstallationInfo pkgInstallInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                List<EikInformation> coreList = pkgInstallInfo.EikInfos.GetCoreList();

                // Short-circuit: with zero or several core entries the manager is not called, and
                // the step fails with the exception below.
                bool isSucceed = (coreList.Count == 1) && 
                    ObjectProvider.GetInstance<IControlPanelManagerEx>().PrepareCorePropertiesForFresh(pkgInstallInfo.Path.SetupFolder);

                // Queued before the success check, so the entry is registered even when
                // preparation fails or is skipped. IsPerMachine is true only for the exact string
                // "MACHINE"; any other value, including null, gives false.
                ObjectProvider.GetInstance<ICleanupManager>().AddTask(
                    new ControlPanelInfo() 
                    { 
                        InstallFolder = pkgInstallInfo.Path.InstallFolder,
                        SetupFolder = pkgInstallInfo.Path.SetupFolder, 
                        IsPerMachine = pkgInstallInfo.InstallType == "MACHINE" 
                    }
                );

                if (!isSucceed)
                {
                    throw new PreprationFailedException("Failed to prepare product installation properties.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }
            }
        }

        protected override void ManageInstallPropertiesAddOns() 
        {
            using (new BlocLog("ManageInstallPropertiesForFreshPackageTask.ManageInstallPropertiesAddOns"))
            {
                IPackageInstallationInfo pkgInstallInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> addOnList = pkgInstallInfo.EikInfos.GetAddonList();

                // All returns at the first false, so add-ons after a failing one are neither
                // registered nor prepared. With no add-ons, isSucceed is true and nothing is
                // thrown.
                bool isSucceed = addOnList.All(eikAddOn =>
                {
                    // Registered ahead of the prepare call, so a failing add-on still has its
                    // cleanup entry, tagged with its StringId and the same per-machine rule as the
                    // core.
                    ObjectProvider.GetInstance<ICleanupManager>().AddTask(
                        new ControlPanelInfo() 
                        { 
                            InstallFolder = pkgInstallInfo.Path.InstallFolder,
                            SetupFolder = pkgInstallInfo.Path.SetupFolder, 
                            StringId = eikAddOn.InstallWorkflow.StringId, 
                            IsPerMachine = pkgInstallInfo.InstallType == "MACHINE" 
                        }
                    );
                    
                    return ObjectProvider.GetInstance<IControlPanelManagerEx>().PrepareAddOnPropertiesForFresh(pkgInstallInfo.Path.SetupFolder,
                        eikAddOn.InstallWorkflow.StringId);
                });
                
                if (!isSucceed)
                {
                    throw new PreprationFailedException("Failed to prepare add-on installation properties.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }
            }
        }
    }
}
