/*
 * Supplies the fresh-install sequence for the "USER" install type and is the base class of
 * FreshPackageInstallerPUByMsi and FreshPackageInstallerPULessMsi, which both inherit its
 * IsPerMachine answer. It reports false for IsPerMachine and logs "PerUser Installation." each
 * time it is asked, true for UseMsi, and "USER" as the install type. Its task list uses the PU
 * forms of the file, install and cleanup tasks and places CreateEikonRootXmlForFreshInstallTask
 * before CopyRootFilesTask. It leaves out the shortcut, install property, permission, DFO
 * uninstall and update service tasks found in the "MACHINE" list.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFilesShortcuts;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstallProperties;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation
{
    /// <summary>
    ///     Coordinates steps that we need to do for installing at the first time
    /// </summary>
    internal class FreshPackageInstallerPU : FreshPackageInstaller
    {
        /// <summary>
        /// Logs through the ILogger resolved from ObjectProvider on every call before answering, so
        /// repeated queries repeat the log line. Subclasses that do not override this method
        /// inherit both the log line and the false result.
        /// </summary>
        protected override bool IsPerMachine()
        {
            ObjectProvider.GetInstance<ILogger>().Information("PerUser Installation.");
            return false;
        }

        /// <summary>
        /// The list holds eighteen tasks and is built fresh per call. The first eight match the
        /// "MACHINE" list exactly; after them, the PU file task and root xml creation stand where
        /// that list has the data folder permission, shortcut and property steps.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // Same disposal pattern as the other variants: the log scope ends as the built list is
            // returned.
            using (BlocLog log = new BlocLog("FreshPackageInstallerPU.GetAllTask"))
            {
                // ManageInstallFreshPackageTaskPU sits between the two related xml tasks, in the
                // same position as the install step in the other variants.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                           {
                               new ManageExcelTargetForFreshInstallTask(),
                               //Installation by Direct Workflow
                               new DownloadDirectWorkflowTask(),
                               new OfficeRegKeyCheckTask(),
                               new PrerequisitesCheckTask(),
                               new KillDependentProcessesTask(),
                               new ManageDirectWorkflowTask(),
                               //Extract each eik package into network folder
                               new ExtractEikPackagesForFreshInstallationTask(),
                               new ManageSmallEikonDMExeTask(),
                               new ManageFilesForFreshPackageTaskPU(),
                               new CreateEikonRootXmlForFreshInstallTask(),
                               new CopyRootFilesTask(),
                               new ManageRelatedXmlFilesForFreshInstallationTask(),
                               new ManageInstallFreshPackageTaskPU(),
                               new ManageRelatedXmlFilesAfterInstallationTask(),
                               new AppendUpdateHistoryInformationTask(),
                               new ConfigureProductTask(),
                               new RunSwitchoverToolTask(),
                               new CleanUpAfterSuccessToInstallTaskPU()
                           };
            }
        }

        /// <summary>
        /// Also inherited by FreshPackageInstallerPUByMsi, which does not override it.
        /// </summary>
        protected override string InstallType()
        {
            return "USER";
        }

        /// <summary>
        /// This is true only here and, by inheritance, in FreshPackageInstallerPUByMsi;
        /// FreshPackageInstallerPULessMsi overrides it to false.
        /// </summary>
        protected override bool UseMsi()
        {
            return true;
        }
    }
}
