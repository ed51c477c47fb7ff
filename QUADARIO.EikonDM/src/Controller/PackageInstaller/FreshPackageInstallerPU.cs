/*
 * Per-user fresh installation. It passes false as the first EikonPath4X argument, uses the PU
 * versions of the file and install tasks, and leaves out the update service task. Installation
 * info creation is inherited.
 */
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
    class FreshPackageInstallerPU : FreshPackageInstaller
    {
        /// <summary>
        /// Uses the same parameters as the base and differs only in the first argument; the
        /// resolved folder is still written back to INSTALLDIR.
        /// </summary>
        protected override EikonPath4X GetPathObject()
        {
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var pathObject = new EikonPath4X(false, "X",
                                                     parameters.GetValue("INSTALLDIR"),
                                                     parameters.GetValue("LOCALCACHEFOLDER"),
                                                     parameters.GetValue("_logFilePath"));
            parameters.SetValue("INSTALLDIR", pathObject.InstallFolder, "n/a");
            return pathObject;
        }

        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // There is no InstallUpdateServiceTask here, so ConfigureProductTask follows the
            // history step directly.
            var tasks = new List<PackageInstallerTask.PackageInstallerTask>
            {
                new PrerequisitesCheckTask(),
                new ManageDirectWorkflowTask(),
                new ExtractEikPackagesForFreshInstallationTask(),
                new ManageFilesForFreshPackageTaskPU(),
                new UninstallDFOStandAloneTask(),
                new ManageInstallFreshPackageTaskPU(),
                new AppendUpdateHistoryInformationTask(),
                new ConfigureProductTask(),
                new CleanUpAfterSuccessToInstallTask()
            };
            return tasks;
        }
    }
}
