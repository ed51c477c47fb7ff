/*
 * Upgrade form of this fresh-package install task. It throws InstallationException when no current
 * product is found, then may run the package's entries through their EikRunners before delegating
 * to the base DoInstallPackage. The runners run only when there is exactly one core entry and it
 * needs no file copy. In that case each EikInfos entry that needs no file copy is run in order,
 * and the first non-zero result throws, so the base step is never reached.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    internal class ManageInstallUpgradePackageTaskPU : ManageInstallFreshPackageTaskPU
    {
        protected override int DoInstallPackage()
        {
            using (new BlocLog("ManageInstallUpgradePackageTaskPU.DoInstallPackage"))
            {
                //check the proudct is installed
                Data.Product.Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                if (currentProduct == null)
                {
                    throw new InstallationException("No current product installed.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.CannotFindTargetProduct,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Others)"
                    }; 
                }


                IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                System.Collections.Generic.List<EikInformation> coreList = packageInstallationInfo.EikInfos.GetCoreList();
                // Example: a core entry and one add-on, neither needing a copy, so both runners
                // run. If only the add-on needed a copy, just the core runner would run. A core
                // that needs a copy skips the loop and goes straight to the base method.
                if (coreList.Count == 1 && !coreList[0].IsCopyFilesRequired)
                {
                    foreach (EikInformation eikInfo in packageInstallationInfo.EikInfos)        
                    {
                        if (!eikInfo.IsCopyFilesRequired)
                        {
                            int upgradePreResult = GetEikRunner(eikInfo).Run();
                            if (upgradePreResult != 0)
                            {
                                throw new InstallationException("Failed to upgrade package : " + eikInfo.InstallWorkflow.PackageName)
                                {
                                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep
                                };
                            }
                        }
                    }
                }

                return base.DoInstallPackage();
            }
        }
    }
}
