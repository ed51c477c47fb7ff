/*
 * Reinstalls a product and its add-ons from the Product4X passed to the constructor rather than
 * from workflow files. It builds an InstallWorkflow in memory for each component and creates every
 * runner first, then runs them with the core product first. The runner class is chosen from two
 * facts worked out once in Run: whether the install is per-machine, and whether the product's
 * version uses MSI. All runners share the same installation info object.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using System;
    using System.Linq;
    using System.ServiceProcess;
    using System.Collections.Generic;

    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Data.Xml;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.EikonDMProcess;
    using QUADARIO.EikonDM.Model;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using EikonDMException;
    using QUADARIO.EikonDM.Data.Product;
    using QUADARIO.EikonDM.Data.Component;

    /// <summary>
    /// Manage Install For Recovery
    /// </summary>
    internal class ManageInstallForRecoveryTask : PackageInstallerTask
    {
        /// <summary>
        /// Source of versions, names, Excel target and install type for every runner this task
        /// builds; set once in the constructor.
        /// </summary>
        private readonly Product4X product;

        internal ManageInstallForRecoveryTask(Product4X product)
        {
            this.product = product;
        }

        /// <summary>
        /// Run the task
        /// </summary>
        /// <returns>valid return code</returns>
        internal override int Run()
        {
            // Handed to every runner as its PackageInstallInfo.
            var aPackageInstallInfo = GetInstallationInfo();

            // Only the exact, case-sensitive "MACHINE" counts as per-machine; any other value,
            // such as "USER" or "machine", takes the per-user branches.
            bool isPerMachine = product.ProductInfo.InstallType == "MACHINE";
            // Decided from the product version alone and applied to the core and every add-on
            // alike.
            bool isUseMSI = ObjectProvider.GetInstance<IProductManager>().GetUseMsiFromVersion(product.Info.Version);

            // The core runner is placed first so the product is installed before its add-ons.
            List<EikRunner> list = new List<EikRunner>() { GetEikRunnerForCore(product, isPerMachine, isUseMSI, aPackageInstallInfo, product.CoreComponent) };

            var coreComponents = product.AddOnComponents;
            // The name coreComponents actually holds the add-ons. AddRange enumerates the lazy
            // Select at once, so every runner is built before any of them runs.
            list.AddRange(coreComponents.Select(addonComponent => GetEikRunnerForAddon(product, isPerMachine, isUseMSI, aPackageInstallInfo, addonComponent)));

            foreach (var eikRunner in list)
            {
                // Run's return codes are ignored: a failing runner does not stop the rest, and
                // only an exception ends the loop.
                eikRunner.Run();
            }

            // Returns 0 whatever the runners reported.
            return 0;
        }

        private EikRunner GetEikRunnerForCore(Product4X product, bool isPerMachine, bool isUseMSI, IPackageInstallationInfo pkgInstallInfo, InstallComponent installComponent)
        {
            // A synthetic workflow for the core product with a fixed name and ProductId "1".
            // PackageType "Product" matches the string the other tasks' GetEikRunner methods test
            // for.
            InstallWorkflow dataInfo = new InstallWorkflow()
            {
                PackageVersion = installComponent.Version,
                ExcelTarget = product.EikonXml.ExcelTarget,
                PackageType = "Product",
                PackageName = "Solneto Eikon",
                ProductId = "1",
                PackageBinaryType = "Full"
            };

            EikRunnerForProduct runner;
            // Example: install type "USER" with a version that does not use MSI gives
            // EikRunnerForProductPULessMsi, while "MACHINE" with MSI gives EikRunnerForProduct.
            if (!isPerMachine)
            {
                if (!isUseMSI)
                {
                    runner = new EikRunnerForProductPULessMsi();
                }
                else
                {
                    runner = new EikRunnerForProductPU();
                }
            }
            else
            {
                runner = isUseMSI ? new EikRunnerForProduct() : new EikRunnerForProductLessMsi();
            }

            // Unlike the ManageInstall tasks, this path also sets PackageInstallInfo, because
            // these runners are not built from the installation's EikInfos.
            runner.Information = new EikInformation()
            {
                InstallWorkflow = dataInfo,
            };
            runner.PackageInstallInfo = pkgInstallInfo;
            return runner;
        }

        private EikRunner GetEikRunnerForAddon(Product4X product, bool isPerMachine, bool isUseMSI, IPackageInstallationInfo pkgInstallInfo, InstallComponent addonComponent)
        {
            InstallWorkflow dataInfo = new InstallWorkflow()
            {
                PackageVersion = addonComponent.Version,
                ExcelTarget = product.EikonXml.ExcelTarget,
                PackageType = "Add-on",
                PackageName = addonComponent.Name,
                StringId = addonComponent.StringId,
                PackageBinaryType = "Full"
            };

            EikRunner runner;
            // "DFO" is checked before "INSL". DFO runners depend only on MSI use, so a per-user
            // DFO add-on still gets a per-machine-named runner.
            if (addonComponent.StringId.StartsWith("DFO"))
            {
                runner = isUseMSI ? new EikRunnerForDFOAddon() : new EikRunnerForDFOAddonLessMsi();
            }
            else if (addonComponent.StringId.StartsWith("INSL"))
            {
                EikRunnerForINSLAddon insRunner;
                // Only INSL add-ons have per-user variants. Example: a per-machine install without
                // MSI gives EikRunnerForINSLAddonLessMsi.
                if (!isPerMachine)
                {
                    if (!isUseMSI)
                    {
                        insRunner = new EikRunnerForINSLAddonPULessMsi();
                    }
                    else
                    {
                        insRunner = new EikRunnerForINSLAddonPU();
                    }
                }
                else
                {
                    insRunner = isUseMSI ? new EikRunnerForINSLAddon() : new EikRunnerForINSLAddonLessMsi();
                }
                runner = insRunner;
            }
            else
            {
                // Other add-ons ignore the install scope and vary only by MSI use.
                runner = isUseMSI ? new EikRunnerForAddOn() : new EikRunnerForAddOnLessMsi();
            }

            runner.Information = new EikInformation()
            {
                InstallWorkflow = dataInfo,
            };
            runner.PackageInstallInfo = pkgInstallInfo;
            return runner;
        }
    }
}
