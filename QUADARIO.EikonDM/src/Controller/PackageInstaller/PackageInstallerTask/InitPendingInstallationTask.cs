/*
 * Rebuilds the installation state for a pending installation from a workflow file named by a
 * parameter. That file is either PendingUpdates.xml or a workflow whose first task is a
 * SwitchTask. Both formats yield a target version, an install method and a '|'-separated component
 * list of "Product" and add-on StringIds, which BuildEikInfoList turns into entries read from
 * registration data under the setup folder. If those entries contain a core package they become
 * the list as they are; otherwise entries for the installed product and its untouched add-ons are
 * placed ahead of them. A missing file or invalid pending data ends in a
 * PendingInstallationException with -320 or -330.
 */
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class InitPendingInstallationTask : PackageInstallerTask
    {
        /// <summary>
        /// Holds the three values that both pending file formats provide, so Run can handle them
        /// the same way.
        /// </summary>
        private class PendingInfo
        {
            public string TargetVersion;
            public string InstallMethod;
            public string ComponentList;
        }

        internal override int Run()
        {
            IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            var pendingInstallWorkflowPath = InstallWorkflow.GetPathFromParameter();

            var file = ObjectProvider.GetInstance<IFile>();
            if (!file.Exists(pendingInstallWorkflowPath))
            {
                // A missing pending file stops the task with -320 and marks the upgrade as blocked
                // by PendingXmlIsMissing.
                throw new PendingInstallationException(-320, pendingInstallWorkflowPath + "is missing.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.PendingXmlIsMissing,

                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Invalid DirectWorkflow)",
                };
            }

            // The file name picks the parser: a path ending in PendingUpdates.xml is read as one
            // Install element, and any other path is read as a workflow with a leading SwitchTask.
            var pendingInfo = pendingInstallWorkflowPath.EndsWith("PendingUpdates.xml") ?
                InitFromOnePendingElement(pendingInstallWorkflowPath) : InitFromThreePendingElement(pendingInstallWorkflowPath);

            installationInfo.TargetVersion = pendingInfo.TargetVersion;
            installationInfo.InstallMethod = pendingInfo.InstallMethod;
            // The Excel target always comes from the currently installed product, not from the
            // pending file.
            installationInfo.ExcelTarget = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct().EikonXml.ExcelTarget;
            var infoFromComponentList = BuildEikInfoList(pendingInfo.ComponentList);
            // When a core entry is among the pending components, the pending list alone describes
            // the installation.
            if (infoFromComponentList.GetCoreList().Any())
            {
                installationInfo.EikInfos = infoFromComponentList;
                return 0;
            }

            var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Data.Product.Product4X;
            if (currentProduct == null)
            {
                // Without a Product4X current product, there is nothing to merge the pending
                // add-ons into.
                throw new NoProductInstalledException();
            }

            // Keeps each installed add-on whose StringID prefix matches no pending entry's prefix
            // and joins their StringIds after "Product". "Product" seeds the Aggregate, so it
            // always comes first. Example: installed add-ons with prefixes P1 and P2 and a pending
            // entry with prefix P1 give "Product|" followed by the P2 add-on's StringId.
            var addonIdListForCurrentProduct = currentProduct.AddOnComponents
                .Select(addonOn => new { addonOn, prefix = new StringID(addonOn.StringId).Prefix })
                .Where(a => infoFromComponentList.All(item => new StringID(item.InstallWorkflow.StringId).Prefix != a.prefix))
                .Select(a => a.addonOn).Aggregate("Product", (current, addonOn) => current + "|" + addonOn.StringId);

            var eikInfoList = BuildEikInfoList(addonIdListForCurrentProduct);

            // Add-ons uninstallation
            foreach (EikInformation item in eikInfoList)
            {
                // These entries describe components already in place, so file copying is switched
                // off for them.
                item.IsCopyFilesRequired = false;
            }

            // Pending entries go after the installed product and the kept add-ons.
            eikInfoList.AddRange(infoFromComponentList);

            installationInfo.EikInfos = eikInfoList;

            return 0;
        }

        /// <summary>
        /// Maps each token of the component list to one entry, in order. The "Product" token reads
        /// the product registration file, and any other token reads the Registration folder under
        /// SetupFolder/&lt;token&gt;. Example: "Product|X" gives a product entry and an add-on
        /// entry read from the X folder.
        /// </summary>
        private EikInfoList BuildEikInfoList(string componentListStr)
        {
            using (var log = new BlocLog("InitPendingInstallationTask.BuildEikInfoList"))
            {
                var componentList = componentListStr.Split(new char[] { '|' });

                if (componentList.Length <= 0)
                {
                    throw new PendingInstallationException(-330, "Component List are invalid.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)",
                        CollectDataBlockedByState = UpgradeBlockedByState.PendingXmlIsMissing,
                    };
                }

                var installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var productPath = installationInfo.Path;

                var eikInfoList = new EikInfoList();

                var excelTarget =
                    ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct().EikonXml.ExcelTarget;

                var pathUtility = ObjectProvider.GetInstance<IPath>();

                foreach (var id in componentList)
                {
                    var isProduct = id == "Product";

                    var registrationDataToInitialize = isProduct
                        ? Data.EikonDMProductInfomation.InitializeFromRegFilePath(productPath.EikonRegistrationFile, "")
                        : Data.EikonDMProductInfomation.InitializeFromRegFilePath(string.Empty,
                            pathUtility.Combine(productPath.SetupFolder, id, "Registration"));

                    // Every entry is typed Full with an empty task list and the installed
                    // product's Excel target; its version and name come from the registration
                    // data.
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
                    if (isProduct)
                    {
                        // The product entry gets ProductId "1", while add-on entries get
                        // EikonVersion "4.0.0" and the StringID from their registration data.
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

        private PendingInfo InitFromThreePendingElement(string pendingInstallWorkflowPath)
        {
            using (var log = new BlocLog("InitPendingInstallationTask.InitFromThreePendingElement"))
            {
                PendingInfo result = new PendingInfo();
                var pendingInstallWorkflow = InstallWorkflow.Get(pendingInstallWorkflowPath);
                // PackageVersion is used when set, and RollbackVersion only when PackageVersion is
                // null.
                result.TargetVersion = pendingInstallWorkflow.PackageVersion ?? pendingInstallWorkflow.RollbackVersion;
                result.InstallMethod = pendingInstallWorkflow.InstallMethod;
                // The component list lives in the first task, so an empty task list or a first
                // task that is not a SwitchTask is rejected with -330.
                if ((pendingInstallWorkflow.Tasks.Count <= 0) || !(pendingInstallWorkflow.Tasks[0] is SwitchTask))
                {
                    throw new PendingInstallationException(-330, "PendingInstallWorkflow.xml is invalid.")
                    {
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Invalid DirectWorkflow)",
                        CollectDataBlockedByState = UpgradeBlockedByState.PendingXmlIsMissing,
                    };
                }

                result.ComponentList = (pendingInstallWorkflow.Tasks[0] as SwitchTask).ComponentList;

                return result;
            }
        }

        private PendingInfo InitFromOnePendingElement(string pendingUpdatesPath)
        {
            using (var log = new BlocLog("InitPendingInstallationTask.InitFromOnePendingElement"))
            {
                // The new exception needs to be created because if we pass the original exeption to the PendingInstallationException,
                // the IndexOutOfRangeException will be thrown out instead of PendingInstallationException
                var newLiteException = new PendingInstallationException(-330, "PendingUpdates.xml is invalid.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.PendingXmlIsMissing,
                };

                // A failed load and any exception while reading Install or its Switch element both
                // end as the same prebuilt -330 exception. The exception thrown inside the try is
                // caught and rethrown unchanged.
                try
                {
                    var result = new PendingInfo();

                    var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                    PendingUpdateXml pendingUpdateData;
                    if (!xmlSerializer.TryLoad(pendingUpdatesPath, out pendingUpdateData))
                    {
                        throw newLiteException;
                    }

                    // As in the workflow format, RollbackVersion is the fallback when
                    // PackageVersion is null.
                    result.TargetVersion = pendingUpdateData.Install.PackageVersion ?? pendingUpdateData.Install.RollbackVersion;
                    result.InstallMethod = pendingUpdateData.Install.InstallMethod;
                    result.ComponentList = pendingUpdateData.Install.Switch.ComponentList;

                    return result;
                }
                catch (System.Exception)
                {
                    throw newLiteException;
                }
            }
        }
    }
}
