/*
 * Base class for runners that install a package by executing its single MSI. InstallMSI asks the
 * subclass for the MSI folder through GetMsiFolder and checks that exactly one .msi file lies at
 * its top level. It runs that file with a RunTaskExecutor bound to the current workflow and throws
 * InstallationException on any non-zero exit code.
 */
using System.IO;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using Microsoft.Win32;
using System.Security.Principal;
using QUADARIO.EikonDM.Tools.Shortcut;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Tools.Process;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    abstract class EikRunnerMSI: EikRunner
    {
        private const string NamespaceAndClassName = "EikRunnerMSI";

        internal virtual void InstallMSI()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".InstallMSI"))
            {
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();

                var msiFolder = GetMsiFolder();

                var files = directory.GetFiles(msiFolder, "*.msi", SearchOption.TopDirectoryOnly);
                // Subfolders are not searched. A null result, zero files and several files all
                // fail here.
                if (files == null || files.Length != 1)
                    throw new InstallationException("There are more than MSI files in the package.");

                var executor = new RunTaskExecutor
                {
                    InstallWorkflow = Information.InstallWorkflow,
                    Task = new RunTask {Filename = files[0]}
                };

                // Any exit code other than 0 counts as failure.
                var exitNumber = executor.Execute();

                if (exitNumber != 0)
                    throw new InstallationException("Error while processing : " + files[0]);
            }
        }

        /// <summary>
        /// Subclasses return the folder that holds the package's MSI.
        /// </summary>
        protected abstract string GetMsiFolder();
    }
}
