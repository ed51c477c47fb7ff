/*
 * Defines the per-user add-on uninstaller as a fixed task list plus two settings: the install type
 * string "USER" and a flag that turns MSI use on. The list starts with a rerun task, then
 * initialises and validates, stops dependent processes and waits for running ones to end, and only
 * then uninstalls, records history and finalises.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Rerun;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation
{
    internal class AddonUninstallerPU : AddonUninstaller
    {
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (BlocLog log = new BlocLog("AddonUninstallerPU.GetAllTask"))
            {
                // A new list and new task objects are built on every call, so no task state
                // carries over from one call to the next.
                return new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new RerunTaskPU(),
                    new PackageInstallerTask.InitializeAddonUninstallationTask(),
                    new PackageInstallerTask.ValidateAddonUninstallationConditionTask(),
                    new PackageInstallerTask.KillDependentProcessesTask(),
                    new CheckingRunningProcessesUntilAllProcessesEnddedTask(),
                    new PackageInstallerTask.UninstallTargetAddonTask(),
                    new PackageInstallerTask.AppendUpdateHistoryInformationTask(),
                    new PackageInstallerTask.FinalizeAddonUninstallationTask()
                };
            }
        }

        protected override string InstallType()
        {
            return "USER";
        }

        protected override bool UseMsi()
        {
            return true;
        }
    }
}
