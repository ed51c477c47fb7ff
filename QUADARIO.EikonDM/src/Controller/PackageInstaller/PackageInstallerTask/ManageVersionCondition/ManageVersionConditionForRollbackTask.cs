using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition
{
    /// <summary>
    /// Runs the upgrade checks, then decides whether rollback drops the backup.
    /// </summary>
    internal class ManageVersionConditionForRollbackTask : ManageVersionConditionTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageVersionConditionForRollbackTask.Run"))
            {
                base.Run();
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                string targetVersion = installationInfo.TargetVersion;
                ISystemTool tool = ObjectProvider.GetInstance<ISystemTool>();
                // 23000 is the version which don't generate the BACKUP informaton to EikonRoot. So need to delete it when rollback. It will be add back in pendingmove.
                // 30000 is the version which backup is invalid.
                //27000-> change the msi. 27010->use the msi to uninstall. This is used to control the msi uninstallation is used when rollback the installation.
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                // Any target below 4.0.37000 satisfies the last test, so the first two add nothing
                // and the result is just targetVersion < 4.0.37000.
                bool removeBackupWhenRollback = tool.CompareVersion(targetVersion, "4.0.23000") < 0
                    || tool.CompareVersion(targetVersion, "4.0.30000") < 0 && !productManager.GetUseMsiFromCurrentProduct()
                    || tool.CompareVersion(targetVersion, "4.0.37000") < 0;

                installationInfo.RemoveBackupWhenRollback = removeBackupWhenRollback;
                return 0;
            }
        }
    }
}
