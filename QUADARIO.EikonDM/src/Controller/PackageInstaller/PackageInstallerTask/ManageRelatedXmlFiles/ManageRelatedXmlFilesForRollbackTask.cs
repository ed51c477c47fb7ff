/*
 * Reuses the upgrade handling of EikonRoot.xml for a rollback. It writes "1" to the Rollback node
 * and drops backup handling when RemoveBackupWhenRollback is set. The KeepBackup text still comes
 * from the inherited GetKeepBackupStr.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles
{
    internal class ManageRelatedXmlFilesForRollbackTask : ManageRelatedXmlFilesForUpgradeTask
    {
        protected override bool GetKeepBackup()
        {
            using (new BlocLog("ManageRelatedXmlFilesForRollbackTask.GetKeepBackup"))
            {
                return base.GetKeepBackup()
                    && !ObjectProvider.GetInstance<IPackageInstallationInfo>().RemoveBackupWhenRollback;
            }
        }

        protected override string GetRollbackNodeValue()
        {
            using (new BlocLog("ManageRelatedXmlFilesForRollbackTask.GetRollbackNodeValue"))
            {
                return "1";
            }
        }
    }
}
