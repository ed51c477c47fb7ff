/*
 * Upgrade form of this fresh-package install task. The installed product must exist, or
 * InstallationException is thrown tagged CannotFindTargetProduct. When the package has exactly one
 * core entry that needs no file copy, every EikInfos entry that needs no file copy is run through
 * the EikRunner from GetEikRunner, in order. The first non-zero result throws, tagged
 * FailedInRunStep. Only when all of them succeed does the base DoInstallPackage run and provide
 * the result.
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
    internal class ManageInstallUpgradePackageTaskPULessMsi : ManageInstallFreshPackageTaskPULessMsi
    {
        protected override int DoInstallPackage()
        {
            using (new BlocLog("ManageInstallUpgradePackageTaskPULessMsi.DoInstallPackage"))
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
                // Example: one core entry with no copy needed and two add-ons needing none either,
                // so three runners run in EikInfos order. Zero or several core entries, or a core
                // needing a copy, skip all runners here.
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
