/*
 * Upgrade form of the fresh-package install. It first requires an installed current product. When
 * the package has exactly one core entry that needs no file copy, it runs the EikRunner from
 * GetEikRunner for each EikInfos entry that also needs no file copy, in order. Only then does it
 * call the base DoInstallPackage. A missing product or any non-zero runner result throws
 * InstallationException, so the base step is reached only after every such run returned 0.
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
    internal class ManageInstallUpgradePackageTask : ManageInstallFreshPackageTask
    {
        protected override int DoInstallPackage()
        {
            using (new BlocLog("ManageInstallUpgradePackageTask.DoInstallPackage"))
            {
                //check the proudct is installed
                Data.Product.Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                if (currentProduct == null)
                {
                    throw new InstallationException("No current product installed.")
                    {
                        CollectDataIsNeeded = true, CollectDataBlockedByState = UpgradeBlockedByState.CannotFindTargetProduct,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Others)"
                    }; 
                }


                IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                System.Collections.Generic.List<EikInformation> coreList = packageInstallationInfo.EikInfos.GetCoreList();
                // Example: a core entry needing no copy plus two add-ons, one of which needs a
                // copy. Runners run for the core and the other add-on; the copy-needing add-on is
                // skipped here. If the core needs a copy, or there are zero or several core
                // entries, no runner runs and control goes straight to the base method.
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
