/*
 * Upgrade form of the fresh-package install for this task family. It fails with
 * InstallationException when no current product is found. When exactly one core entry exists and
 * it needs no file copy, it runs the EikRunner chosen by GetEikRunner for every EikInfos entry
 * that needs no file copy, in enumeration order. The first non-zero result throws, tagged
 * FailedInRunStep. Only after all of that does the base DoInstallPackage run and supply the return
 * value.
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
    internal class ManageInstallUpgradePackageTaskLessMsi : ManageInstallFreshPackageTaskLessMsi
    {
        protected override int DoInstallPackage()
        {
            using (new BlocLog("ManageInstallUpgradePackageTaskLessMsi.DoInstallPackage"))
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
                // Example: a core entry with no copy needed plus add-ons A (copy needed) and B (no
                // copy). Runners run for the core and B, and A is skipped here. With a core that
                // needs a copy, or a core count other than 1, the loop is skipped entirely.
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
