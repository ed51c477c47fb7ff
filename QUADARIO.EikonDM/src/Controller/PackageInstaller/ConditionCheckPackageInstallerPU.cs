/*
 * Per-user variant of the condition-check installer: it overrides only the task list, swapping in
 * the PU form of the upgrade check, and inherits the creation of a new PackageInstallationInfo
 * from its base.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ValidateUpgradeCondition;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    internal class ConditionCheckPackageInstallerPU : ConditionCheckPackageInstaller
    {
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (BlocLog log = new BlocLog("ConditionCheckPackageInstallerPU.GetAllTask"))
            {
                return new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new UpgradeTo4XConditionCheckTaskPU()
                };
            }
        }
    }
}
