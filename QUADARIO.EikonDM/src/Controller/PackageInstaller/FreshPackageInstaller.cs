/*
 * Sets up a fresh package installation: it builds the installation paths from parameters, creates
 * the shared installation info and lists the tasks to run. GetPathObject writes the resolved
 * install folder back into the parameters, so later readers of INSTALLDIR see the resolved value.
 * CreateInstallInfo sets the install type from administrator rights and the Citrix mode from a
 * parameter. The PU and LessMsi variants override only GetPathObject or GetAllTask.
 */
using System.IO;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Backup;
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Task;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Principal;
using QUADARIO.EikonDM.Controller.Executor.InternalCommand;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Controller.Executor.InternalCommand.Xml;
using QUADARIO.EikonDM.Tools.Shortcut;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    class FreshPackageInstaller : PackageInstaller
    {
        protected override EikonPath4X GetPathObject()
        {
            var parameters = ObjectProvider.GetInstance<IParameters>();
            // The path object is built from INSTALLDIR, LOCALCACHEFOLDER and _logFilePath;
            // FreshPackageInstallerPU differs only by passing false as the first argument.
            var pathObject = new EikonPath4X(true, "X",
                                                     parameters.GetValue("INSTALLDIR"),
                                                     parameters.GetValue("LOCALCACHEFOLDER"),
                                                     parameters.GetValue("_logFilePath"));
            // Stores the resolved install folder back under INSTALLDIR so later reads use it.
            parameters.SetValue("INSTALLDIR", pathObject.InstallFolder, "n/a");
            return pathObject;
        }

        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // List order: prerequisites and workflow first, then extraction and file placement,
            // then install, history, update service and configuration, with clean-up last.
            var tasks = new List<PackageInstallerTask.PackageInstallerTask>
            {
                new PrerequisitesCheckTask(),
                new ManageDirectWorkflowTask(),
                new ExtractEikPackagesForFreshInstallationTask(),
                new ManageFilesForFreshPackageTask(),
                new UninstallDFOStandAloneTask(),
                new ManageInstallFreshPackageTask(),
                new AppendUpdateHistoryInformationTask(),
                new InstallUpdateServiceTask(),
                new ConfigureProductTask(),
                new CleanUpAfterSuccessToInstallTask()
            };

            return tasks;
        }

        protected override IPackageInstallationInfo CreateInstallInfo()
        {
            // Starts at step 0 with no direct workflow path. InstallType is "MACHINE" for an
            // administrator and "USER" otherwise. CitrixMode is "0" only when _setCitrixMode is
            // exactly "0", and "1" for any other value, null included.
            return new PackageInstallationInfo
            {
                PathToDirectWorkflow = string.Empty,
                CurrentStep = 0,
                Path = GetPathObject(),
                InstallType = ObjectProvider.GetInstance<ISystemTool>().IsAdministrator() ? "MACHINE" : "USER",
                CitrixMode = ObjectProvider.GetInstance<IParameters>().GetValue("_setCitrixMode") == "0" ? "0" : "1"
            };
        }
    }
}
