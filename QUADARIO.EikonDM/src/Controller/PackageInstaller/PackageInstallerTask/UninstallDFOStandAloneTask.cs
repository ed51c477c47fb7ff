/*
 * Removes standalone DFO installs before a DFO add-on is installed, and does nothing when the
 * package installation info lists no DFO add-on. Installed products found under a fixed set of MSI
 * upgrade codes are uninstalled one by one, and a failure there is only logged. Then the DFO
 * registration is removed with the add-on's own uninstall .reg file and a user environment
 * variable is cleared. A missing .reg file or a failed registry removal throws an
 * InstallationException, while failing to clear the variable only warns.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class UninstallDFOStandAloneTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("UninstallDFOStandAloneTask.Run"))
            {
                IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                List<EikInformation> eikInfoList = packageInstallationInfo.EikInfos.GetAddonList("DFO");
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                // An empty DFO add-on list means there is nothing to clean up, so the task
                // succeeds without touching MSI, registry or environment.
                if (eikInfoList.Count == 0)
                {
                    logger.Information("There is no DFO package to be installed.");
                    return 0;
                }

                logger.Trace("Checking previous standalone packages.");
                string[] upgradeIds = new string[] {
                    "{D6868904-31B3-4BF4-B18C-CD160CED9D8F}",
                    "{2F46EB53-274D-4865-9348-2CB8E4A439F0}",
                    "{5CFA1974-605B-4639-A04A-56FBD298D8F2}",
                    "{1FBCA380-0BDE-4431-A0A9-2094D5BB812A}",
                    "{0D1D94CF-0555-4261-A47B-82932C293686}",
                    "{BD9575FD-D58C-48C2-8255-F64C062F15B1}"
                };

                IMsiTool msiTool = ObjectProvider.GetInstance<IMsiTool>();
                foreach (string upgradeId in upgradeIds)
                {
                    IList<string> productIds;
                    // A false return means no product was found for this upgrade code, and the
                    // loop moves on to the next code.
                    if (!msiTool.GetProductIdsByUpgradeId(upgradeId, out productIds))
                    {
                        logger.Trace("There is no previous product installed (check with upgrade code {0})", upgradeId);
                        continue;
                    }

                    foreach (string id in productIds)
                    {
                        // The using block disposes each package handle, including on the continue
                        // paths below.
                        using (IMsiPackage msi = msiTool.GetMsiPackage(id))
                        {
                            if (msi == null)
                            {
                                continue;
                            }

                            if (!msi.IsInstalled())
                            {
                                continue;
                            }

                            // A failed uninstall is logged as a warning and does not stop the
                            // task, so later products and the registry step still run.
                            if (! msi.Uninstall(string.Empty))
                            {
                                logger.Warning("Uninstall previous {0} failed.", id);
                                continue;
                            }

                            logger.Trace("{0} is successfully uninstalled.", id);
                        }
                    }
                }

                UninstallDFORegistry();
                RemoveDFOEnvVariable();
                logger.Information("The UninstallDFOStandAlone process has been completed.");
            }
            return 0;
        }

        private void RemoveDFOEnvVariable()
        {
            ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();
            // Passes null as the value; a false result is only logged, so the task still returns
            // 0.
            if (!systemTool.SetUserEnvironmentVariable("ENV_DFOADDIN_SETUP_PATH", null))
            {
                ObjectProvider.GetInstance<ILogger>().Warning("Cannot delete environment variable for DFO AddOn");
            }
        }

        private void UninstallDFORegistry()
        {
            IPackageInstallationInfo packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            IPath ipath = ObjectProvider.GetInstance<IPath>();
            List<EikInformation> eikInfoList = packageInstallationInfo.EikInfos.GetAddonList("DFO");
            // Checked again here so that the eikInfoList[0] accesses below always have an entry,
            // even when this method is called on its own.
            if (eikInfoList.Count == 0)
            {
                return;
            }

            // Builds SetupFolder\<first DFO add-on
            // StringId>\Registration\Uninstall_DatastreamForOffice_Registration_full.reg; only the
            // first DFO entry is used.
            string dfoRegFile = ipath.Combine(packageInstallationInfo.Path.SetupFolder,
                eikInfoList[0].InstallWorkflow.StringId,
                "Registration",
                "Uninstall_DatastreamForOffice_Registration_full.reg");
            IFile file = ObjectProvider.GetInstance<IFile>();
            if (!file.Exists(dfoRegFile))
            {
                throw new InstallationException("A registration file can not be found : " + dfoRegFile)
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns,
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Others)"
                };
            }

            // Registry work targets the current user, not all users, and the 64-bit view is chosen
            // only when the first entry's ExcelTarget is exactly "x64".
            EikonDMRegFile regFile = new EikonDMRegFile(dfoRegFile)
            {
                ForAllUsers = false,
                Is64View = (eikInfoList[0].InstallWorkflow.ExcelTarget == "x64")
            };
            // Any non-zero return from Uninstall is treated as failure.
            int retval = regFile.Uninstall(null);
            if (retval != 0)
            {
                throw new InstallationException("Failed to uninstall DFO stand alone registry key: " + regFile.RegFilePath)
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedToRemoveAddOns,
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Others)"
                };
            }
        }
    }
}
