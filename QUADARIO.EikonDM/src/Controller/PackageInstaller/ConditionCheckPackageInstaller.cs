/*
 * Package installer whose only task is the upgrade-to-4X condition check; it creates a fresh
 * PackageInstallationInfo as its install info.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    internal class ConditionCheckPackageInstaller : PackageInstaller
    {
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (BlocLog log = new BlocLog("ConditionCheckPackageInstaller.GetAllTask"))
            {
                // A single-task list; the PU subclass swaps this task for another rather than
                // adding to it.
                return new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new UpgradeTo4XConditionCheckTask()
                };
            }
        }

        protected override IPackageInstallationInfo CreateInstallInfo()
        {
            return new PackageInstallationInfo();
        }
    }
}
