/*
 * Sets up a fresh per-machine package install. GetPathObject checks the app temp folder taken from
 * the command line, builds an EikonPath4X from it and the INSTALLDIR parameter, and then writes
 * the resolved install folder back into INSTALLDIR. GetAllTask returns a new task list on each
 * call, starting with the Excel target, Office key and prerequisite checks and ending with
 * CleanUpAfterSuccessToInstallTask. InstallType reports "MACHINE" and UseMsi reports true. The
 * ByMsi variant drops the download, small-exe and root-xml tasks, replaces extraction with
 * BuildPackageInstallationFromExtractFolderTask, and uses the ByMsi file and install tasks.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Tools.EikonDMProcess;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation
{
    internal class FreshPackageInstaller : PackageInstaller
    {
        protected override EikonPath4X GetPathObject()
        {
            IParameters parameters = ObjectProvider.GetInstance<IParameters>();
            string appTempFolder = this.GetAppTempFolderFromCommandline();
            // Validation runs before EikonPath4X is built. A folder that fails validation goes to
            // ThrowAppTempFolderException instead of into the path object.
            if(!ObjectProvider.GetInstance<IEikonDMProcess>().ValidateAppTempFolder(appTempFolder))
            {
                ThrowAppTempFolderException(appTempFolder);
            }
            // IsPerMachine is called here, so a subclass override changes the per-machine flag
            // given to EikonPath4X.
            EikonPath4X path = new EikonPath4X(this.IsPerMachine(), "X", parameters.GetValue("INSTALLDIR"), appTempFolder, "");
            // The value written back is the folder the path object resolved, so later reads of
            // INSTALLDIR get it rather than the raw command-line value.
            parameters.SetValue("INSTALLDIR", path.InstallFolder, "n/a");
            return path;
        }

        /// <summary>
        /// Returns true and logs a line on every call.
        /// </summary>
        protected virtual bool IsPerMachine()
        {
            ObjectProvider.GetInstance<ILogger>().Information("PerMachine Installation.");
            return true;
        }

        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (new BlocLog("FreshPackageInstaller.GetAllTask"))
            {
                // KillDependentProcessesTask comes after the checks and before extraction and file
                // handling. UninstallDFOStandAloneTask comes before the root xml and root files
                // are set up.
                return new List<PackageInstallerTask.PackageInstallerTask>
                    {
                        new ManageExcelTargetForFreshInstallTask(),

                        new DownloadDirectWorkflowTask(),

                        new OfficeRegKeyCheckTask(),
                        
                        new PrerequisitesCheckTask(),

                        new KillDependentProcessesTask(),

                        new ManageDirectWorkflowTask(),
                        
                        new ExtractEikPackagesForFreshInstallationTask(),

                        new ManageSmallEikonDMExeTask(),

                        new ManageFilesForFreshPackageTask(),

                        new SetEikonDataFolderPermissionTask(),

                        new UninstallDFOStandAloneTask(),

                        // Install config the eikon data folder
                        new CreateEikonRootXmlForFreshInstallTask(),

                        // Install Root files
                        new CopyRootFilesTask(),
                        new ManageRelatedXmlFilesForFreshInstallationTask(),
                        new ManageInstallFreshPackageTask(),

                        new ManageRelatedXmlFilesAfterInstallationTask(),

                        new AppendUpdateHistoryInformationTask(),

                        new InstallUpdateServiceTask(),

                        new ConfigureProductTask(),

                        new RunSwitchoverToolTask(),

                        new CleanUpAfterSuccessToInstallTask(),
                    };
            }
        }

        /// <summary>
        /// Install type for this installer: "MACHINE".
        /// </summary>
        protected override string InstallType()
        {
            return "MACHINE";
        }

        protected override bool UseMsi()
        {
            return true;
        }
    }

    /// <summary>
    /// Same flow as the base class, but the package is built from the already extracted folder,
    /// without downloading or extracting it.
    /// </summary>
    internal class FreshPackageInstallerByMsi : FreshPackageInstaller
    {
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            using (new BlocLog("FreshPackageInstallerByMsi.GetAllTask"))
            {
                // Compared with the base list, this list has no DownloadDirectWorkflowTask,
                // ManageSmallEikonDMExeTask or CreateEikonRootXmlForFreshInstallTask. The rest of
                // the order is the same, with the ByMsi file and install tasks in place of their
                // base versions.
                return new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new ManageExcelTargetForFreshInstallTask(),
                    
                    new OfficeRegKeyCheckTask(),

                    new PrerequisitesCheckTask(),

                    new KillDependentProcessesTask(),

                    new ManageDirectWorkflowTask(),

                    new BuildPackageInstallationFromExtractFolderTask(),

                    new ManageFilesForFreshPackageByMsiTask(),

                    new SetEikonDataFolderPermissionTask(),

                    new UninstallDFOStandAloneTask(),

                        new CopyRootFilesTask(),

                        new ManageRelatedXmlFilesForFreshInstallationTask(),
                        
                        new ManageInstallFreshPackageByMsiTask(),

                        new ManageRelatedXmlFilesAfterInstallationTask(),
                        
                        new AppendUpdateHistoryInformationTask(),

                        new InstallUpdateServiceTask(),

                        new ConfigureProductTask(),

                        new RunSwitchoverToolTask(),

                        new CleanUpAfterSuccessToInstallTask(),
                };
            }
        }
    }
}
