/*
 * Base runner for installing one package: it holds the package's EikInformation and optional
 * install info, and gives subclasses shared steps for running a single .msi, loading registration
 * files and writing shortcuts and control-panel properties. Subclasses override Run and supply the
 * MSI folder, shortcut and control-panel hooks; the base versions of those hooks throw
 * NotSupportedException and the base Run returns -2. Every dependency is fetched through
 * ObjectProvider at call time. Failures surface as InstallationException carrying a blocked-by
 * state plus an ops-console step and status, rather than as return codes.
 */
using System;
using System.IO;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunner
    {
        /// <summary>
        /// Must be set before any step runs; InstallMSI and the subclasses read its
        /// InstallWorkflow.
        /// </summary>
        public EikInformation Information;
        /// <summary>
        /// Optional; when null, GetInstallationInfo falls back to the instance from ObjectProvider.
        /// </summary>
        public IPackageInstallationInfo PackageInstallInfo;

        internal virtual int Run()
        {
            using (new BlocLog("EikRunner.Run"))
            {
                // Result for runners that do not override Run; the add-on runners return 0 on
                // success instead.
                return -2;
            }
        }

        internal string GetRegistrationFilePath(string registrationFolder, string defaultRegistrationName)
        {
            using (new BlocLog("EikRunner.GetRegistrationPath"))
            {
                // The delta file name is passed as a third candidate; which path comes back is
                // decided by GetProperRegFilePath.
                return ObjectProvider.GetInstance<IEikonDMProcess>().GetProperRegFilePath(registrationFolder, defaultRegistrationName, "Registration_Delta.reg");
            }
        }

        internal string GetActiveSetupFilePath(string registrationFolder, string defaultActiveSetupName)
        {
            using (new BlocLog("EikRunner.GetActiveSetupFilePath"))
            {
                return ObjectProvider.GetInstance<IEikonDMProcess>().GetProperRegFilePath(registrationFolder, defaultActiveSetupName, "Registration_Active_Setup_Delta.reg");
            }
        }

        protected virtual void InstallMSI()
        {
            using (BlocLog log = new BlocLog("EikRunner.InstallMSI"))
            {
                ICollectOpsConsoleDataInstallInfo collectOpsConsoleDataInstallInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                collectOpsConsoleDataInstallInfo.StartCollectTimeForProcess("EKNINSTMSI");

                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                string msiFolder = GetMsiFolder();

                // Only the top level of the MSI folder is searched, and exactly one .msi must be
                // there: a null or empty result throws the "No .msi" error and two or more files
                // throw the "More than one" error, so no file is ever picked from several.
                string[] files = directory.GetFiles(msiFolder, "*.msi", SearchOption.TopDirectoryOnly);
                if (files == null || files.Length != 1)
                {
                    if (files == null || files.Length == 0)
                        throw new InstallationException("No .msi file under : " + msiFolder)
                        { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallMsi, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (MSI Failed)" };

                    throw new InstallationException("More than one .msi file under : " + msiFolder)
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallMsi, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (MSI Failed)" };
                }

                // The .msi runs as a new RunTask inside the package's own workflow, so the
                // executor sees the same workflow as the other steps.
                RunTaskExecutor executor = new RunTaskExecutor() { InstallWorkflow = Information.InstallWorkflow, Task = new RunTask() { Filename = files[0] } };
                ObjectProvider.GetInstance<ICleanupManager>().AddTask(files[0], false); // Don't cleanup .msi

                int result = executor.Execute();
                // Any non-zero exit from the executor counts as failure; 0 is the only accepted
                // result.
                if (result != 0)
                    throw new InstallationException("Error while processing : " + files[0])
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallMsi, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (MSI Failed)" };

                // Reached only when every check above passed, so a thrown error leaves this timer
                // started.
                collectOpsConsoleDataInstallInfo.StopCollectTimeForProcess("EKNINSTMSI");
            }
        }

        protected virtual string GetMsiFolder()
        {
            throw new NotSupportedException();
        }

        protected virtual bool IsPerMachine()
        {
            throw new NotSupportedException();
        }

        protected EikonDMRegFile GetEikonDMRegFile(string regFilePath)
        {
            // A missing file fails with the registry-key blocked state, so it is reported under
            // the same status as a failed registration.
            IFile file = ObjectProvider.GetInstance<IFile>();
            if (!file.Exists(regFilePath))
            {
                throw new InstallationException("A registration file does not exist : " + regFilePath)
                { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (Registration Failed)" };
            }

            return new EikonDMRegFile(regFilePath);
        }

        protected void InstallShortcutAndControlPanel()
        {
            using (new BlocLog("EikRunner.InstallShortcutAndControlPanel"))
            {
                ICollectOpsConsoleDataInstallInfo collectOpsConsoleDataInstallInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                collectOpsConsoleDataInstallInfo.StartCollectTimeForProcess("EKNINSLESS");

                // Shortcuts come first; if they fail, control-panel properties are not attempted.
                bool bResult = InstallShortcuts();
                if (!bResult)
                {
                    throw new InstallationException("Error while processing shortcuts.")
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (Shortcuts Failed)" };
                }

                bResult = InstallControlPanel();
                if (!bResult)
                {
                    throw new InstallationException("Error while processing install properties.")
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (Control Panel Failed)" };
                }

                collectOpsConsoleDataInstallInfo.StopCollectTimeForProcess("EKNINSLESS");
            }
        }

        protected virtual bool InstallShortcuts()
        {
            throw new NotSupportedException();
        }

        protected virtual bool InstallControlPanel()
        {
            throw new NotSupportedException();
        }

        protected IPackageInstallationInfo GetInstallationInfo()
        {
            // An explicitly assigned info object takes precedence over the shared one from
            // ObjectProvider.
            return PackageInstallInfo ?? ObjectProvider.GetInstance<IPackageInstallationInfo>();
        }
    }
}
