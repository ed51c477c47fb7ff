/*
 * Per-user fresh installation that also adds the shortcut and install-property tasks; paths and
 * installation info come from FreshPackageInstallerPU.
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
    class FreshPackageInstallerPULessMsi: FreshPackageInstallerPU
    {
        protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
        {
            // The two extra tasks follow the PU file management task. The install step stays
            // ManageInstallFreshPackageTaskPU, and as in the PU list there is no update service
            // task.
            var tasks = new List<PackageInstallerTask.PackageInstallerTask>
            {
                new PrerequisitesCheckTask(),
                new ManageDirectWorkflowTask(),
                new ExtractEikPackagesForFreshInstallationTask(),
                new ManageFilesForFreshPackageTaskPU(),
                new ManageFilesShortcutsForFreshPackageTask(),
                new ManageInstallPropertiesForFreshPackageTask(),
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
