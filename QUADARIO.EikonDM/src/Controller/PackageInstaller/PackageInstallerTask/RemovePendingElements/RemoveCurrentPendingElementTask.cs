/*
 * Clears the pending-upgrade leftovers of the installed 4.x product: the pending XML files, the
 * override file, any prepared but uninstalled version folders, and the PreparedVersion node in
 * EikonRoot.xml. Products whose paths are not EikonPath4X are skipped with 0. Most deletion and
 * EikonRoot.xml failures go through the virtual ThrowUpgradeException, so the no-throw subclass
 * turns them into log lines. A missing current product, or an unloadable EikonRoot.xml in
 * RemovePendingInstallFolders, throws directly.
 */
using System.Linq;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.RemovePendingElements
{
    internal class RemoveCurrentPendingElementTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("RemoveCurrentPendingElementTask.Run"))
            {
                // NOTE Both previous install and current install will remove pending element, 
                // this can be handled properly plus validate.
                EikonPath4X currentVersion = GetCurrentEikonPath4X();
                // A path object that is not EikonPath4X yields null from the cast, and the task
                // does nothing.
                if (currentVersion == null)
                {
                    return 0;
                }

                var path = ObjectProvider.GetInstance<IPath>();
                var file = ObjectProvider.GetInstance<IFile>();
                if (!file.Delete(currentVersion.PendingUpdatesXmlFile))
                {
                    ThrowUpgradeException(-112, "Failed to remove PendingUpdates.xml");
                }
                // The result of this delete is not checked, so a failure here never stops the
                // task.
                file.Delete(path.Combine(currentVersion.EikonDataRootFolder, "ToBeRemoved.xml"));

                if (!file.Delete(currentVersion.PendingInstallWorkflowXmlFile))
                {
                    ThrowUpgradeException(-112, "Failed to remove PendingInstallWorkflow.xml");
                }

                if (!file.Delete(path.Combine(currentVersion.InstallRootFolder, "OverrideEikon.exe.xml")))
                {
                    ThrowUpgradeException(-112, "Failed to remove OverrideEikon.exe.xml");
                }

                // Must run before the node is cleared, because the folder name to delete is read
                // from PreparedVersion, which RemovePreparedVersionNodeFromEikonRoot sets to null.
                RemovePendingInstallFolders();

                RemovePreparedVersionNodeFromEikonRoot();
                return 0;
            }
        }

        protected virtual void ThrowUpgradeException(int errorCode, string errorMessage)
        {
            using (new BlocLog("RemoveCurrentPendingElementTask.ThrowUpgradeException"))
            {
                throw new UpgradeException(errorCode, errorMessage)
                {
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (File Copy Failed)",
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep
                };
            }
        }

        #region private methods

        /// <summary>
        /// Queries the product manager on every call. The exception is thrown only for a null
        /// product and bypasses ThrowUpgradeException, so it propagates from the no-throw subclass
        /// too. Returns null when the paths are not EikonPath4X.
        /// </summary>
        private EikonPath4X GetCurrentEikonPath4X()
        {
            Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            var gettingCurrentProductFailedException = new UpgradeException(-601, "Cannot get the current product information.") { CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep };
            if (currentProduct == null)
            {
                throw gettingCurrentProductFailedException;
            }
            var currentEikonPath = currentProduct.Info.Paths as EikonPath4X;
            return currentEikonPath;
        }

        private void RemovePendingInstallFolders()
        {
            EikonPath4X currentEikonPath4X = GetCurrentEikonPath4X();

            var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
            var path = ObjectProvider.GetInstance<IPath>();
            var directory = ObjectProvider.GetInstance<IDirectory>();
            EikonRootXml eikonRootXml;
            if (!serializer.TryLoad(currentEikonPath4X.EikonRootXmlFile, out eikonRootXml))
            {
                throw new UpgradeException(-331, "EikonRoot.xml is invalid.")
                {
                    OpsConsoleStep = "EKNUPGPRST",
                    OpsConsoleStatus = "Error (Others)",
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep
                };
            }

            // With no prepared version recorded, no folders are deleted.
            if (eikonRootXml.PreparedVersion == null)
            {
                return;
            }
            string folderName = eikonRootXml.PreparedVersion.Folder;
            if (eikonRootXml.Folders != null && eikonRootXml.Folders.Any(f => f.Name == folderName))
            {
                // The prepared version is an installed version.
                return;
            }

            string backupFolder = path.Combine(currentEikonPath4X.InstallRootFolder, folderName);
            string dataFolder = path.Combine(currentEikonPath4X.EikonDataRootFolder, folderName);
            // Both the install-root and data-root copies are deleted recursively. If the first
            // delete fails, the second is not attempted, and either failure only logs a warning.
            if (!directory.Delete(backupFolder, true) || !directory.Delete(dataFolder, true))
            {
                ObjectProvider.GetInstance<ILogger>().Warning("Failed to remove the previous prepared folders.");
            }
        }

        /// <summary>
        /// Reloads EikonRoot.xml instead of reusing the copy read earlier, then saves it with
        /// PreparedVersion removed.
        /// </summary>
        private void RemovePreparedVersionNodeFromEikonRoot()
        {
            EikonPath4X currentEikonPath4X = GetCurrentEikonPath4X();
            var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
            EikonRootXml eikonRootXml;
            if (!serializer.TryLoad(currentEikonPath4X.EikonRootXmlFile, out eikonRootXml))
            {
                ThrowUpgradeException(-331, "EikonRoot.xml is invalid.");
            }
            
            eikonRootXml.PreparedVersion = null;
            if (!serializer.Save(currentEikonPath4X.EikonRootXmlFile, eikonRootXml))
            {
                ThrowUpgradeException(-112, "Cannot update EikonRoot.xml");
            }
        }
        
        #endregion
    }
}
