/*
 * Add-on runner that, after the base MSI step, applies registration files from a Registration
 * folder beside the add-on's MSI folder: first the product registration, then the active-setup
 * registration. Each file path comes from GetProperRegFilePath with a default name and a delta
 * name, and each file is loaded, flagged for all users or not, set to the 64-bit view when Excel
 * targets x64, handed to the cleanup manager and installed. Subclasses change the product file
 * name or the all-users flag for active setup, or skip the product file.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForINSLAddon : EikRunnerForAddOn
    {
        internal override void InstallRegistry()
        {
            using (new BlocLog("EikRunnerForINSLAddon.InstallRegistry"))
            {
                string regFilePath = GetINSLRegFilePath();

                // A missing Registration folder means the add-on ships no registration: the method
                // returns without error and active setup is skipped too. A present folder with a
                // missing file is an error.
                if (!DoesRegistrationFolderExist(regFilePath))
                    return;

                IFile file = ObjectProvider.GetInstance<IFile>();
                if (!file.Exists(regFilePath))
                {
                    // This check gives the "can not be found" message; otherwise GetEikonDMRegFile
                    // would throw its own "does not exist" error.
                    throw new InstallationException("A registration file can not be found : " + regFilePath)
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (Registration Failed)" };
                }

                EikonDMRegFile eikonDMRegFile = GetEikonDMRegFile(regFilePath);
                // The product file is always installed with ForAllUsers false; only active setup
                // consults IsINSLActiveSetupRegistryForAllUsers.
                eikonDMRegFile.ForAllUsers = false;
                // Exact match on "x64"; any other ExcelTarget, including null, leaves the 64-bit
                // view off.
                eikonDMRegFile.Is64View = Information.InstallWorkflow.ExcelTarget == "x64";
                // Registered with the cleanup manager before installing, so it is handed over even
                // when Install then fails.
                ObjectProvider.GetInstance<ICleanupManager>().AddTask(eikonDMRegFile);

                if (0 != eikonDMRegFile.Install(null))
                {
                    throw new InstallationException("Failed to apply product registration file: " + eikonDMRegFile.RegFilePath)
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (Registration Failed)" };
                }

                // Active setup runs only after the product file installed with result 0.
                InstallActiveSetup();
            }
        }

        protected bool DoesRegistrationFolderExist(string aINSLRegFilePath)
        {
            using (new BlocLog("EikRunnerForINSLAddon.DoesRegistrationFolderExist"))
            {
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                IPath pathFactory = ObjectProvider.GetInstance<IPath>();

                // Checks the directory of the resolved file, not the file itself.
                return directory.Exists(pathFactory.GetDirectoryName(aINSLRegFilePath));
            }
        }

        internal virtual void InstallActiveSetup()
        {
            using (new BlocLog("EikRunnerForINSLAddon.InstallActiveSetup"))
            {
                string regActivePath = GetINSLActiveSetupRegFilePath();

                if (!DoesRegistrationFolderExist(regActivePath))
                    return;

                IFile file = ObjectProvider.GetInstance<IFile>();
                if (!file.Exists(regActivePath))
                {
                    throw new InstallationException("A registration file can not be found : " + regActivePath)
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (Registration Failed)" };
                }

                EikonDMRegFile eikonDMRegFile = GetEikonDMRegFile(regActivePath);
                eikonDMRegFile.ForAllUsers = IsINSLActiveSetupRegistryForAllUsers();
                eikonDMRegFile.Is64View = Information.InstallWorkflow.ExcelTarget == "x64";
                ObjectProvider.GetInstance<ICleanupManager>().AddTask(eikonDMRegFile);

                if (0 != eikonDMRegFile.Install(null))
                {
                    throw new InstallationException("Failed to apply product registration file: " + eikonDMRegFile.RegFilePath)
                    { CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey, OpsConsoleStep = "EKNUPGSWST", OpsConsoleStatus = "Error (Registration Failed)" };
                }
            }
        }

        /// <summary>
        /// Default true; the per-user and reduced-privilege runners return false.
        /// </summary>
        protected virtual bool IsINSLActiveSetupRegistryForAllUsers()
        {
            return true;
        }

        protected string GetINSLRegFilePath()
        {
            using (new BlocLog("EikRunnerForINSLAddon.GetINSLRegFilePath"))
            {
                IPackageInstallationInfo installInfo = GetInstallationInfo();
                IPath pathFactory = ObjectProvider.GetInstance<IPath>();
                // Example: setup folder S and StringId X give S, X and Registration joined as the
                // folder; the default name comes from GetINSLRegFileName.
                string registrationFolder = pathFactory.Combine(installInfo.Path.SetupFolder, Information.InstallWorkflow.StringId, "Registration");
                string insObjRegFile = GetRegistrationFilePath(registrationFolder, GetINSLRegFileName());

                ObjectProvider.GetInstance<ILogger>().Information("The INSL Registry is " + insObjRegFile);

                return insObjRegFile;
            }
        }

        private string GetINSLActiveSetupRegFilePath()
        {
            using (new BlocLog("EikRunnerForINSLAddon.GetINSLActiveSetupRegFilePath"))
            {
                IPackageInstallationInfo installInfo = GetInstallationInfo();
                IPath pathFactory = ObjectProvider.GetInstance<IPath>();
                string registrationFolder = pathFactory.Combine(installInfo.Path.SetupFolder, Information.InstallWorkflow.StringId, "Registration");
                // Active setup has a fixed default file name for every INSL runner; only the
                // product file name is virtual.
                string insObjRegFile = GetActiveSetupFilePath(registrationFolder, "Insertlink_Registration_ActiveSetup_full.reg");

                ObjectProvider.GetInstance<ILogger>().Information("The INSL ActiveSetup Registry is " + insObjRegFile);

                return insObjRegFile;
            }
        }

        protected virtual string GetINSLRegFileName()
        {
            return "Insertlink_Registration_PerMachine_full.reg";
        }
    }
}
