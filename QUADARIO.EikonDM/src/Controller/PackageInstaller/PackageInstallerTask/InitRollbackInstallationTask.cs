/*
 * Prepares a rollback by describing the backup product as the installation target. Run requires a
 * Product4X backup, shows the progress bar, and takes the target version and Excel target from the
 * backup. The install method is "Automatic Update" when the _calledByCheckUpdate parameter is "1",
 * and "Rollback" otherwise. The entry list holds "Product" followed by each backup add-on
 * StringId, each read from registration data under the backup's own paths, in the same shape that
 * InitPendingInstallationTask builds.
 */
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class InitRollbackInstallationTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (var log = new BlocLog("InitRollbackInstallationTask.Run"))
            {
                IPackageInstallationInfo installationInfo = GetInstallationInfo();

                // No backup, or a backup that is not a Product4X, stops the rollback with -951 and
                // the NoBackup_MSG text.
                var backupProduct = ObjectProvider.GetInstance<IProductManager>().GetBackupProduct() as Data.Product.Product4X;
                if (backupProduct == null)
                {
                    throw new RollbackException(-951, ObjectProvider.GetInstance<IMessagesManager>().GetMessage("NoBackup_MSG"))
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)",
                    };
                }

                ObjectProvider.GetInstance<IUIObject>().SetData("SHOW_PROGRESSBAR", string.Empty);

                // The version recorded for the backup becomes the version being installed.
                installationInfo.TargetVersion = backupProduct.ProductInfo.Version;

                var parameters = ObjectProvider.GetInstance<IParameters>();
                installationInfo.InstallMethod = parameters.GetValue("_calledByCheckUpdate") == "1" ? "Automatic Update" : "Rollback";

                installationInfo.ExcelTarget = backupProduct.EikonXml.ExcelTarget;

                // The list is built after the target values are set, and it replaces any entries
                // already in the installation info.
                installationInfo.EikInfos = BuildEikInfoListFromProduct(backupProduct);

                return 0;
            }
        }

        /// <summary>
        /// Entries follow the order of componentList, so the product entry is always first and the
        /// add-ons keep the backup product's order.
        /// </summary>
        private EikInfoList BuildEikInfoListFromProduct(Data.Product.Product backupProduct)
        {
            using (var log = new BlocLog("InitRollbackInstallationTask.BuildEikInfoListFromProduct"))
            {
                var eikInfoList = new EikInfoList();

                var backupProductPath = backupProduct.ProductInfo.Paths as EikonPath4X;
                // Registration paths are only resolved through EikonPath4X, so any other path type
                // fails with -3.
                if (backupProductPath == null)
                {
                    throw new RollbackException(-3, "The backup product is invalid.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)",
                    };
                }

                var excelTarget = backupProduct.EikonXml.ExcelTarget;

                var pathUtility = ObjectProvider.GetInstance<IPath>();

                var componentList = new List<string> { "Product" };
                componentList.AddRange(backupProduct.AddOnComponents.Select(addon => addon.StringId).ToList());

                foreach (var id in componentList)
                {
                    var isProduct = id == "Product";

                    // The product reads its registration file, and an add-on reads the
                    // Registration folder under the backup's SetupFolder/<StringId>.
                    var registrationDataToInitialize = isProduct
                        ? Data.EikonDMProductInfomation.InitializeFromRegFilePath(backupProductPath.EikonRegistrationFile, "")
                        : Data.EikonDMProductInfomation.InitializeFromRegFilePath(string.Empty,
                            pathUtility.Combine(backupProductPath.SetupFolder, id, "Registration"));

                    var eikInfo = new EikInformation()
                    {
                        InstallWorkflow = new InstallWorkflow()
                        {
                            PackageVersion = registrationDataToInitialize.ProductVersion,
                            PackageType = isProduct ? "Product" : "Addon",
                            PackageBinaryType = "Full",
                            ExcelTarget = excelTarget,
                            PackageName = registrationDataToInitialize.ProductName,
                            Tasks = new List<InstallWorkflowTask>(),
                        }
                    };
                    // The product entry gets ProductId "1", while add-on entries get EikonVersion
                    // "4.0.0" and the StringID found in their registration data.
                    if (isProduct)
                    {
                        eikInfo.InstallWorkflow.ProductId = "1";
                    }
                    else
                    {
                        eikInfo.InstallWorkflow.EikonVersion = "4.0.0";
                        eikInfo.InstallWorkflow.StringId = registrationDataToInitialize.StringID;
                    }

                    eikInfoList.Add(eikInfo);
                }

                return eikInfoList;
            }
        }
    }
}
