/*
 * Configures the package installer to complete a pending, already-prepared per-machine
 * installation. GetPathObject reads the prepared target folder name from the current product's
 * EikonRoot.xml and builds the install path with the parent directory of the current install
 * folder. It then stores INSTALLDIR, USERCONFIGFOLDER and, if present, the Citrix mode in the
 * shared parameters for later tasks. GetAllTask supplies the ordered task pipeline, and the
 * remaining overrides fix the install as MACHINE, MSI-based and pending.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.Core;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation
{
    internal class PendingPackageInstaller : PackageInstaller
    {
        protected override EikonPath4X GetPathObject()
        {
            using (var blocLog = new BlocLog("PendingPackageInstaller.GetPathObject"))
            {
                var config = ObjectProvider.GetInstance<IParameters>();
                var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                var productFolderName = GetTargetFolderNameFromPending();
                // The new path is built with the parent directory of the current install folder,
                // together with the prepared folder name, rather than with the current folder
                // itself.
                var parentDirectory = ObjectProvider.GetInstance<IDirectory>().GetParentDirectory(currentProduct.EikonXml.InstallFolder);
                var path = new EikonPath4X(IsPerMachine(), productFolderName, parentDirectory,"","");
                config.SetValue("INSTALLDIR", path.InstallFolder, "n/a");
                // The Citrix mode is copied only when the current product has one, so a null
                // leaves any existing parameter value untouched.
                if (currentProduct.EikonXml.CitrixMode != null)
                {
                    config.SetValue("_setCitrixMode", currentProduct.EikonXml.CitrixMode, "n/a");
                }
                config.SetValue("USERCONFIGFOLDER", path.CacheFolder, "n/a");
                return path;
            }
        }

        protected string GetTargetFolderNameFromPending()
        {
            using (var blocLog = new BlocLog("PendingPackageInstaller.GetTargetFolderNameFromPending"))
            {
                var currentRootFileDirPath = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();

                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                // One exception instance, with code -331, is built first and thrown for both
                // failures: an EikonRoot.xml that cannot be loaded, and one with no prepared
                // version or an empty prepared folder.
                var exception = new PendingInstallationException(-331, "EikonRoot.xml is invalid.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep

                };
                if (!xmlSerializer.TryLoad<EikonRootXml>(currentRootFileDirPath.Info.Paths.EikonRootXmlFile
                        , out EikonRootXml eikonRoot))
                {
                    throw exception;
                }
                if (eikonRoot.PreparedVersion == null || string.IsNullOrEmpty(eikonRoot.PreparedVersion.Folder))
                {
                    throw exception;
                }
                return eikonRoot.PreparedVersion.Folder;
            }
        }

        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (var blocLog = new BlocLog("PendingPackageInstaller.GetAllTask"))
            {
                // A fresh list is built on each call. The start-switch-time and stop-switch-time
                // tasks bracket the switch steps, the product is started near the end, and the
                // cleanup task comes last.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                {
                    new InitPendingInstallationTask(),
                    new PackageInstallerTask.ManageVersionCondition.ManageVersionConditionTask(),
                    new PackageInstallerTask.CollectTime.StartSwitchTimeTask(),
                    new CheckRunningProcessesForPendingTask(),
                    new PackageInstallerTask.ManageRootFiles.ReplaceRootFilesForPendingTask(),
                    new ActivateProductRecoveryTask(),
                    new Activate3XCleanupTask(),
                    new CopyConfigurationFilesForUpgradeTask(),
                    new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesForUpgradeTask(), 
                    new PackageInstallerTask.UninstallPreviousPackage.UninstallPreviousPackageForUpgradeTask(),
                    new PackageInstallerTask.ManageInstall.ManageInstallForPendingAndRollbackTask(),
                    new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesAfterInstallationTask(),
                    new AppendUpdateHistoryInformationTask(),
                    new UpdateUpdateServiceTask(),
                    new UpdateInstallRootFolderPermissionTask(),
                    new ConfigureProductTask(),
                    new PackageInstallerTask.MigrateWindowShortcuts.MigrateWindowShortcutsTask(),
                    new RunSwitchoverToolTask(),
                    new StartProductForPendingTask(),
                    new PackageInstallerTask.CollectTime.StopSwitchTimeTask(),
                    new PackageInstallerTask.Cleanup.CleanUpAfterSuccessToUpgrade4XTask()
                };
            }
        }

        /// <summary>
        /// Logs the install mode and always returns true here. Its result is the per-machine flag
        /// passed to EikonPath4X in GetPathObject.
        /// </summary>
        protected virtual bool IsPerMachine()
        {
            ObjectProvider.GetInstance<ILogger>().Information("PerMachine Installation.");

            return true;
        }

        protected override string InstallType()
        {
            return "MACHINE";
        }

        protected override bool UseMsi()
        {
            return true;
        }

        protected override bool IsPendingInstaller()
        {
            return true;
        }
    }
}
