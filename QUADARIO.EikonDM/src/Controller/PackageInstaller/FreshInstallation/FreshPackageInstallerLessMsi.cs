/*
 * Supplies the fresh-install sequence for the "MACHINE" install type without Msi by overriding
 * three members of FreshPackageInstaller: the task list, the install type string and the Msi flag.
 * The task list orders the work from Excel target handling and the direct workflow download,
 * through Office and prerequisite checks and process handling, to package extraction and file,
 * shortcut and property setup. The install step follows, then xml, history, update service,
 * permission and product configuration steps, and cleanup comes last. Unlike the PU variants, it
 * adds the Eikon data folder permission, DFO standalone uninstall and update service tasks, and it
 * uses the non-PU file, install and cleanup tasks.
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
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation
{
    /// <summary>
    ///     Coordinates steps that we need to do for installing at the first time
    /// </summary>
    internal class FreshPackageInstallerLessMsi : FreshPackageInstaller
    {
        /// <summary>
        /// Builds a new list on every call, so each caller gets its own instance. The element order
        /// is the only sequence information given here, so moving an entry changes its place
        /// relative to all the others, for example whether DownloadDirectWorkflowTask stays ahead
        /// of ManageDirectWorkflowTask.
        /// </summary>
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The BlocLog scope covers only the list construction: the return leaves the using
            // block, so the log object is disposed right after the list is built.
            using (BlocLog log = new BlocLog("FreshPackageInstallerLessMsi.GetAllTask"))
            {
                // The list holds twenty-three tasks. ManageInstallFreshPackageTaskLessMsi is the
                // install step, and related xml handling is placed both before it and after it.
                return new List<PackageInstallerTask.PackageInstallerTask>()
                           {
                               new ManageExcelTargetForFreshInstallTask(),
                               // Installation by Direct Workflow
                               new DownloadDirectWorkflowTask(),
                               new OfficeRegKeyCheckTask(),
                               new PrerequisitesCheckTask(),
                               new KillDependentProcessesTask(),
                               new ManageDirectWorkflowTask(),
                               // Extract each eik package into network folder
                               new ExtractEikPackagesForFreshInstallationTask(),
                               new ManageSmallEikonDMExeTask(),
                               new ManageFilesForFreshPackageTask(),
                               new SetEikonDataFolderPermissionTask(),
                               new ManageFilesShortcutsForFreshPackageTask(),
                               new ManageInstallPropertiesForFreshPackageTask(),
                               new UninstallDFOStandAloneTask(),
                               new CopyRootFilesTask(),
                               new ManageRelatedXmlFilesForFreshInstallationTask(),
                               new ManageInstallFreshPackageTaskLessMsi(),
                               new ManageRelatedXmlFilesAfterInstallationTask(),
                               new AppendUpdateHistoryInformationTask(),
							   new InstallUpdateServiceTask(),
                               new SetInstallRootFolderPermissionTask(),
                               new ConfigureProductTask(),
                               new RunSwitchoverToolTask(),
                               new CleanUpAfterSuccessToInstallTask()
                           };
            }
        }

        /// <summary>
        /// Returns a fixed literal. The PU variants return "USER", so this string is the only
        /// install type difference between this class and them.
        /// </summary>
        protected override string InstallType()
        {
            return "MACHINE";
        }

        /// <summary>
        /// Reports that Msi is not used. FreshPackageInstallerPU answers true, and
        /// FreshPackageInstallerPULessMsi overrides it back to false.
        /// </summary>
        protected override bool UseMsi()
        {
            return false;
        }
    }
}
