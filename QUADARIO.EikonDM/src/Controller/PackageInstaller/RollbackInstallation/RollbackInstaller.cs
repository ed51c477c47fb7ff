/*
 * Builds the rollback installers, which restore the backed-up product rather than a pending one.
 * GetPathObject removes the current pending element and reads the backup product from
 * IProductManager. From it, it derives the install name, parent folder and temp folder, and writes
 * INSTALLDIR and, when present, the Citrix mode into the shared IParameters. GetAllTask returns an
 * eighteen-step list that, unlike the pending-rollback lists, starts by validating the
 * administrator group and running RerunTask, and adds a public API installation built from the
 * same backup product. RollbackInstallerLessMsi reuses all of this, swaps in the LessMsi variants
 * of the rerun, install and shortcut steps, and reports that MSI is not used.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CollectTime;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.RemovePendingElements;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Rerun;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateRollbackCondition;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation
{
    /// <summary>
    /// rollback package installer
    /// </summary>
    internal class RollbackInstaller : PackageInstaller
    {
        /// <summary>
        /// gets the installation parameters for the new install
        /// </summary>
        /// <returns>install parameters</returns>
        protected override Data.EikonPath4X GetPathObject()
        {
            // This task runs directly, outside the task list, so the current pending element is
            // removed before the backup product is read.
            RemoveCurrentPendingElementTask oRemoveCurrentPendingElementTask = new RemoveCurrentPendingElementTask();
            oRemoveCurrentPendingElementTask.Run();

            // The parameters object is fetched from ObjectProvider, so the values set below go
            // into whatever instance the provider hands out.
            Configuration.IParameters oParameters = ObjectProvider.GetInstance<Configuration.IParameters>();

            // The install name and folders all come from the backup product, so the path describes
            // where the backed-up version was installed.
            Data.Product.Product oProduct = ObjectProvider.GetInstance<IProductManager>().GetBackupProduct();

            string sInstallName = oProduct.ProductInfo.Paths.InstallName;
            // The folder passed on is the parent of the backup's InstallFolder, not the install
            // folder itself.
            string sFolder = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IDirectory>().GetParentDirectory(
                    oProduct.EikonXml.InstallFolder);

            // Retrieves the previous temp folder for the restoration
            Data.EikonPath4X oPath =
                new Data.EikonPath4X(this.IsPerMachine(), sInstallName, sFolder, oProduct.EikonXml.AppTempFolder, string.Empty);

            // INSTALLDIR takes the folder computed by the path object rather than the raw backup
            // folder, with "n/a" as the third argument.
            oParameters.SetValue("INSTALLDIR", oPath.InstallFolder, "n/a");
            // Citrix mode is written only when the backup recorded one; when it is null, any
            // existing _setCitrixMode value is left as it was.
            if (oProduct.EikonXml.CitrixMode != null)
            {
                oParameters.SetValue("_setCitrixMode", oProduct.EikonXml.CitrixMode, "n/a");
            }

            // The parameter writes are side effects; the caller receives only the path object.
            return oPath;
        }

        /// <summary>
        /// gets all task
        /// </summary>
        /// <returns>task list</returns>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (BlocLog oLog = new BlocLog("RollbackInstaller.GetAllTask"))
            {
                // Eighteen tasks, created anew on each call. GetInstallPublicAPITask is called
                // while the list is built, so the backup product is looked up a second time here,
                // inside the log scope.
                List<PackageInstallerTask.PackageInstallerTask> lst = new List<PackageInstallerTask.PackageInstallerTask>()
                    {
                        new ValidateAdministratorGroupTask(),
                        new RerunTask(),
                        new InitRollbackInstallationTask(),
                        new PackageInstallerTask.ManageVersionCondition.ManageVersionConditionForRollbackTask(),
                        new StartSwitchTimeTask(),
                        new PackageInstallerTask.CheckRunningProcess.CheckRunningProcessesForRollbackTask(),
                        new PackageInstallerTask.ManageRootFiles.ReplaceRootFilesForRollbackTask(),
                        // Task for recovering a product
                        new ActivateProductRecoveryTask(),
                        new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesForRollbackTask(),
                        new UninstallPreviousPackageForUpgradeTask(),
                        new PackageInstallerTask.ManageInstall.ManageInstallForPendingAndRollbackTask(),
                        new AppendUpdateHistoryInformationTask(),
                        new UpdateUpdateServiceTask(),
                        this.GetInstallPublicAPITask(),
                        new MigrateWindowShortcutsTask(),
                        new RunSwitchoverToolTask(),
                        new StopSwitchTimeTask(),
                        new CleanUpAfterSuccessToInstallTask()
                    };
                return lst;
            }
        }

        /// <summary>
        /// Gets the install public API task.
        /// </summary>
        /// <returns>Install public API task.</returns>
        protected virtual PackageInstallerTask.PackageInstallerTask GetInstallPublicAPITask()
        {
            // The as-cast yields null if the backup product is not a Product4X, and that null is
            // passed to InstallPublicAPITask as is. The method is virtual so a subclass can supply
            // a different task; RollbackInstallerLessMsi keeps this one.
            Product4X oBackupProduct4X = ObjectProvider.GetInstance<IProductManager>().GetBackupProduct() as Data.Product.Product4X;
            return new InstallPublicAPITask(oBackupProduct4X);
        }

        /// <summary>
        /// Gets the type of the install.
        /// </summary>
        /// <returns>The type of the install.</returns>
        protected override string InstallType()
        {
            // Matches IsPerMachine, which returns true in this class.
            return "MACHINE";
        }

        /// <summary>
        /// Determines whether MSI is used.
        /// </summary>
        /// <returns>Whether use MSI.</returns>
        protected override bool UseMsi()
        {
            // This class takes the MSI path; RollbackInstallerLessMsi overrides this to return
            // false.
            return true;
        }

        /// <summary>
        /// Determines whether the installation is per machine.
        /// </summary>
        /// <returns>True if the installation is per machine.</returns>
        protected virtual bool IsPerMachine()
        {
            // Enforce per machine installation for EDMC
            ObjectProvider.GetInstance<ILogger>().Information("PerMachine Installation.");
            // Always true here, so GetPathObject builds a per-machine path; each call also writes
            // an information entry to the logger.
            return true;
        }
    }

    /// <summary>
    /// rollback package installer without MSI
    /// </summary>
    internal class RollbackInstallerLessMsi : RollbackInstaller
    {
        /// <summary>
        /// gets all task
        /// </summary>
        /// <returns>task list</returns>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // GetPathObject, IsPerMachine and GetInstallPublicAPITask are inherited unchanged, so
            // the path, the parameters and the public API task are the same as in
            // RollbackInstaller.
            using (BlocLog oLog = new BlocLog("RollbackInstallerLessMsi.GetAllTask"))
            {
                // Same eighteen positions as the base list, with RerunTaskLessMsi,
                // ManageInstallForPendingAndRollbackTaskLessMsi and
                // MigrateWindowShortcutsTaskLessMsi swapped in. The list is rebuilt in full, so
                // changes to the base list are not inherited.
                List<PackageInstallerTask.PackageInstallerTask> lst = new List<PackageInstallerTask.PackageInstallerTask>()
                    {
                        new ValidateAdministratorGroupTask(),
                        new RerunTaskLessMsi(),
                        new InitRollbackInstallationTask(),
                        new PackageInstallerTask.ManageVersionCondition.ManageVersionConditionForRollbackTask(),
                        new StartSwitchTimeTask(),
                        new PackageInstallerTask.CheckRunningProcess.CheckRunningProcessesForRollbackTask(),
                        new PackageInstallerTask.ManageRootFiles.ReplaceRootFilesForRollbackTask(),
                        // Task for recovering a product
                        new ActivateProductRecoveryTask(),
                        new PackageInstallerTask.ManageRelatedXmlFiles.ManageRelatedXmlFilesForRollbackTask(),
                        new UninstallPreviousPackageForUpgradeTask(),
                        new PackageInstallerTask.ManageInstall.ManageInstallForPendingAndRollbackTaskLessMsi(),
                        new AppendUpdateHistoryInformationTask(),
                        new UpdateUpdateServiceTask(),
                        this.GetInstallPublicAPITask(),
                        new MigrateWindowShortcutsTaskLessMsi(),
                        new RunSwitchoverToolTask(),
                        new StopSwitchTimeTask(),
                        new CleanUpAfterSuccessToInstallTask()
                    };
                return lst;
            }
        }

        /// <summary>
        /// Gets the type of the install.
        /// </summary>
        /// <returns>The type of the install.</returns>
        protected override string InstallType()
        {
            // Returns the same value as the base, so the install type does not change in the
            // LessMsi variant.
            return "MACHINE";
        }

        /// <summary>
        /// Determines whether MSI is used.
        /// </summary>
        /// <returns>Whether use MSI.</returns>
        protected override bool UseMsi()
        {
            // Apart from the task list, this is the only behaviour that differs from
            // RollbackInstaller.
            return false;
        }
    }
}
