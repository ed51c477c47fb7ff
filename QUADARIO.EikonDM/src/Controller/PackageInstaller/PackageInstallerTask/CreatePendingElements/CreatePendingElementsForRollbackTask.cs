/*
 * Specializes pending-element creation for a rollback. The two version hooks that the base task
 * calls while it builds its XML write the installation's target version into RollbackVersion, not
 * PackageVersion. The EikonDM executable used for the pending run is chosen the same way the base
 * task chooses it. When backups are to be removed on rollback, that executable is then passed to
 * CopyFilesForRerun, and the path it returns is used instead. A missing product or an unusable
 * executable path raises an UpgradeException tagged with the switch-elements step and status.
 */
using System;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements
{
    /// <summary>
    /// Create prending elements for rollback task
    /// </summary>
    internal class CreatePendingElementsForRollbackTask : CreatePendingElementsTask
    {
        /// <summary>
        /// Manages the version for install workflow.
        /// </summary>
        /// <param name="pendingInstallWorkflowXml">The pending eikon XML.</param>
        /// <returns>The install workflow.</returns>
        protected override Data.Xml.InstallWorkflow ManageVersionForInstallWorkflow(Data.Xml.InstallWorkflow pendingInstallWorkflowXml)
        {
            using (new BlocLog("CreatePendingElementsForRollbackTask.ManageVersionForInstallWorkflow"))
            {
                // The base hook sets PackageVersion. This override leaves PackageVersion unset and
                // puts the target version in RollbackVersion, so the rollback workflow carries its
                // version in a different field.
                pendingInstallWorkflowXml.RollbackVersion = ObjectProvider.GetInstance<IPackageInstallationInfo>().TargetVersion;
                return pendingInstallWorkflowXml;
            }
        }

        /// <summary>
        /// Manages the version for pending update.
        /// </summary>
        /// <param name="pendingUpdatesXml">The pending updates XML.</param>
        /// <returns></returns>
        protected override Data.Xml.PendingUpdateXml ManageVersionForPendingUpdate(Data.Xml.PendingUpdateXml pendingUpdatesXml)
        {
            using (new BlocLog("CreatePendingElementsForRollbackTask.ManageVersionForPendingUpdate"))
            {
                // Install must already be non-null. CreateOnePendingElement assigns it before
                // calling this hook, and that is the only shown caller.
                pendingUpdatesXml.Install.RollbackVersion = ObjectProvider.GetInstance<IPackageInstallationInfo>().TargetVersion;
                return pendingUpdatesXml;
            }
        }

        /// <summary>
        /// Copies the eikon DM files for pending installation.
        /// </summary>
        /// <returns>The file copied.</returns>
        protected override string CopyEikonDMFilesForPendingInstallation()
        {
            using (new BlocLog("CreatePendingElementsForRollbackTask.CopyEikonDMFilesForPendingInstallation"))
            {
                IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                EikonPath4X path = pmInfo.Path;
                QUADARIO.EikonDM.Tools.IO.IPath pathService = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IPath>();
                QUADARIO.EikonDM.Tools.IO.IFile fileService = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IFile>();
                ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();

                Data.Product.Product product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                // Without the current product there is no version to compare against and no bin
                // folder to fall back on, so the task stops with -601.
                if (product == null)
                {
                    throw new UpgradeException(-601,
                                               "Cannot get the current product information.")
                    {
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Switch Elements Failed)",
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep
                    };
                }

                // Take the newest version of EikonDM.
                string eikonDmExe = systemTool.CompareVersion(pmInfo.TargetVersion, product.Info.Version) >= 0 ? path.EikonDMExeFile : pathService.Combine(product.EikonXml.BinFolder, @"EikonDM.exe");
                // When RemoveBackupWhenRollback is set, the chosen executable is handed to
                // CopyFilesForRerun with the data root folder, and the path it returns replaces
                // the chosen one. Otherwise the chosen path is used as is.
                string modifiedEikonDmExe = pmInfo.RemoveBackupWhenRollback ? ObjectProvider.GetInstance<IEikonDMProcess>().CopyFilesForRerun(path.EikonDataRootFolder, eikonDmExe) : eikonDmExe;

                // Unlike the base method, the result is checked here. An empty path from the copy,
                // or a path that does not exist on disk, ends the task with -801.
                if (string.IsNullOrEmpty(modifiedEikonDmExe) || !fileService.Exists(modifiedEikonDmExe))
                {
                    throw new UpgradeException(
                        -801,
                        "Failed to prepare the EikonDM files")
                    {
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Switch Elements Failed)",
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep
                    };
                }

                // The caller stores this path either as the BinFolder directory in
                // OverrideEikon.exe.xml or as the EikonDm path in PendingUpdates.xml.
                return modifiedEikonDmExe;
            }
        }
    }
}
