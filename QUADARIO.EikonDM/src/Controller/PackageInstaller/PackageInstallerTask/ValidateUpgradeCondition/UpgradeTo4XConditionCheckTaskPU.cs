/*
 * Per-user variant of the upgrade condition check. It replaces the base Run completely, so none of
 * the per-machine checks of UpgradeTo4XConditionCheckTask run here. It blocks only when the
 * current product is a per-machine install: it logs two errors and throws
 * NotMatchInstallationTypeException with data collection marked as not needed. Every other install
 * type passes.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Xml;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition
{
    internal class UpgradeTo4XConditionCheckTaskPU : UpgradeTo4XConditionCheckTask
    {
        internal override int Run()
        {
            using (var blocLog = new BlocLog("UpgradeTo4XConditionCheckTaskPU.Run"))
            {

                Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                // The comparison is exact and case-sensitive, so only the value "MACHINE" blocks
                // the upgrade.
                bool isPerMachine = (currentProduct.ProductInfo.InstallType == "MACHINE");

                if (isPerMachine)
                {
                    var logger = ObjectProvider.GetInstance<ILogger>();
                    var messagesManager = ObjectProvider.GetInstance<IMessagesManager>();

                    logger.Error("Mismatch installation type for upgrading Eikon. You need administrator rights to upgrade per-machine installation.");
                    // The details message is formatted with the installed product's MSI version,
                    // so the logged text names the per-machine version found.
                    logger.Error(messagesManager.GetMessage("CHECK_ALREADY_INSTALLED_FOR_ALL_DETAILS_MSG"
                        , currentProduct.EikonXml.MsiProductVersion));

                    throw new NotMatchInstallationTypeException("Mismatch installation type for upgrading Eikon. You need administrator rights to upgrade per-machine installation.")
                    {
                        CollectDataIsNeeded = false,
                        OpsConsoleStep = "EKNUPGPRST",
                        OpsConsoleStatus = "Error (Insufficient Privileges)"
                    };
                }

                return Passed;
            }
        }
    }

}
