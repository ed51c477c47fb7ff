/*
 * Adds fresh-install rules to the per-package validation that ExtractEikPackagesTask.Run calls
 * after extracting each eik. The checks compare the package against the entries already recorded
 * in installInfo.EikInfos, which Run fills in workflow order. A product listed earlier therefore
 * makes later add-ons valid and a second product invalid. The return code steers Run: SUCCESS
 * records the package, SMALLEIKONDM_WILL_BE_INSTALLED records it and stops,
 * PRODUCT_UPGRADE_NOT_NEEDED skips it, and DIRECT_WORKFLOW_INVALID ends the loop.
 */
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class ExtractEikPackagesForFreshInstallationTask : ExtractEikPackagesTask
    {
        protected override int ValidateInstallWorkflow(Data.Xml.InstallWorkflow installWorkflow)
        {
            using (new BlocLog("ExtractEikPackagesForFreshInstallationTask.ValidateInstallWorkflow"))
            {
                // The base result is checked first, so any non-success code from
                // ExtractEikPackagesTask wins over the checks below.
                var baseValidationResult = base.ValidateInstallWorkflow(installWorkflow);

                if (baseValidationResult != (int)InstallTaskErrorCode.SUCCESS)
                {
                    return baseValidationResult;
                }

                var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var logger = ObjectProvider.GetInstance<Log.ILogger>();
                var eikInfos = installInfo.EikInfos;

                // A small package that arrives while nothing is recorded yet is taken as the only
                // core, so the remaining checks are skipped.
                if (IsOnlySmallEikonDM(installWorkflow) && eikInfos.Count == 0) // first time
                {
                    logger.Information("Stop validating the eik files since customized Core package is in the package.");
                    return (int)InstallTaskErrorCode.SMALLEIKONDM_WILL_BE_INSTALLED;
                }

                // ADD-ON should not be installed alone
                if (installWorkflow.PackageType == "Addon")
                {
                    if (string.IsNullOrWhiteSpace(installWorkflow.EikonVersion) || string.IsNullOrWhiteSpace(installWorkflow.PackageVersion))
                    {
                        logger.Error("Invalid DirectWorflow.xml : Required information is not set in the addon package.");
                        return (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID;
                    }

                    // An add-on is accepted only when a core is already recorded, and only the
                    // first core in that list is compared below.
                    var coreList = eikInfos.GetCoreList();

                    if (coreList.Count == 0)
                    {
                        logger.Error("Invalid DirectWorflow.xml : Addon is going to be installed without any products.");
                        return (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID;
                    }

                    // System.Version compares component by component. For example, required 2.5
                    // against core 2.10.1 passes because 10 > 5. A string that is not a valid
                    // version makes the constructor throw.
                    System.Version reqiredProductVersion = new System.Version(installWorkflow.EikonVersion);
                    System.Version productVersion = new System.Version(coreList[0].InstallWorkflow.PackageVersion);

                    if (productVersion < reqiredProductVersion)
                    {
                        logger.Error("Invalid DirectWorflow.xml : The required product version for Addon is not found.");
                        return (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID;
                    }
                    // For add-ons whose StringId starts with MSPRET, one already recorded is
                    // enough, so a second one is skipped rather than rejected.
                    if (installWorkflow.StringId.StartsWith("MSPRET"))
                    {
                        var addonList = eikInfos.GetAddonList("MSPRET");

                        if (addonList.Count != 0)
                        {
                            return (int)InstallTaskErrorCode.PRODUCT_UPGRADE_NOT_NEEDED;
                        }
                    }

                    // An ExcelTarget of ANY fits any core; any other value must equal the first
                    // core's value exactly, as a case-sensitive string.
                    if (!(installWorkflow.ExcelTarget == "ANY" || installWorkflow.ExcelTarget == coreList[0].InstallWorkflow.ExcelTarget))
                    {
                        logger.Error(string.Format("Invalid DirectWorflow.xml: {0} does not match with Microsoft Office.", installWorkflow.PackageName));
                        return (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID;
                    }
                }

                // PRODUCT should not be installed more than once.
                if (installWorkflow.PackageType == "Product")
                {
                    // A product is valid only when no core is recorded yet, which keeps one
                    // product per fresh install.
                    var coreList = eikInfos.GetCoreList();

                    if (coreList.Count != 0)
                    {
                        logger.Error("Invalid DirectWorflow.xml : More than one product is going to be installed.");
                        return (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID;
                    }

                    // Products with PackageBinaryType Diff are rejected here, since this
                    // validation serves fresh installation only.
                    if (installWorkflow.PackageBinaryType == "Diff")
                    {
                        logger.Error("Invalid DirectWorflow.xml : Cannnot install the delta package for the fresh installation.");
                        return (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID;
                    }
                }

                logger.Information("The validation passed for " + installWorkflow.PackageName);

                return (int)InstallTaskErrorCode.SUCCESS;
            }
        }

        /// <summary>
        /// Wraps the workflow in a throwaway EikInformation only to reuse its IsSmallEikonDM test;
        /// nothing is added to EikInfos here.
        /// </summary>
        private static bool IsOnlySmallEikonDM(Data.Xml.InstallWorkflow installWorkflow)
        {
            EikInformation eikInfo = new EikInformation { InstallWorkflow = installWorkflow };

            return eikInfo.IsSmallEikonDM();
        }
    }
}
