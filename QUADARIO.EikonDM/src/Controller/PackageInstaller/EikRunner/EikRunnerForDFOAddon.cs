/*
 * Installs the registry part of a DFO add-on. GetDFORegFilePath builds a Registration folder under
 * the setup folder, named by the workflow's StringId, and resolves a fixed per-machine .reg file
 * name there. InstallRegistry checks that the file exists, registers it with the cleanup manager,
 * and then applies it. A missing file and a nonzero install result both raise
 * InstallationException flagged as FailedToInstallRegistryKey. The LessMsi variant keeps this
 * registry step and replaces the MSI step with shortcut and control panel installation.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForDFOAddon : EikRunnerForAddOn
    {
        /// <summary>
        /// The existence check runs first, so a missing file throws before anything is queued for
        /// cleanup. After that the reg file is added to the cleanup manager before Install runs, so
        /// the cleanup manager already holds it if Install fails.
        /// </summary>
        internal override void InstallRegistry()
        {
            using (new BlocLog("EikRunnerForDFOAddon.InstallRegistry"))
            {
                string regFilePath = GetDFORegFilePath();
                IFile iFile = ObjectProvider.GetInstance<IFile>();
                if (!iFile.Exists(regFilePath))
                {
                    throw new InstallationException("A registration file can not be found : " + regFilePath)
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Registration Failed)",
                    };
                }
                EikonDMRegFile regFile = GetEikonDMRegFile(regFilePath);
                // The add-on file is applied with ForAllUsers false. The 64-bit registry view is
                // used only when ExcelTarget is exactly "x64"; any other value, including null,
                // gives false.
                regFile.ForAllUsers = false;
                regFile.Is64View = (Information.InstallWorkflow.ExcelTarget == "x64");

                ObjectProvider.GetInstance<ICleanupManager>().AddTask(regFile);

                int iResult = regFile.Install(null);

                if (iResult != 0)
                {
                    throw new InstallationException("Failed to apply product registration file: " + regFile.RegFilePath)
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedToInstallRegistryKey,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Registration Failed)",
                    };
                }
            }
        }

        protected string GetDFORegFilePath()
        {
            using (new BlocLog("EikRunnerForDFOAddon.GetDFORegFilePath"))
            {
                IPackageInstallationInfo packageInfo = this.GetInstallationInfo();
                IPath iPath = ObjectProvider.GetInstance<IPath>();
                string installFolder = packageInfo.Path.SetupFolder;
                // For example, with setup folder S and StringId W, the folder is S\W\Registration.
                // The final path is whatever GetRegistrationFilePath returns for that folder and
                // the fixed file name.
                string dfoFolder = iPath.Combine(installFolder, Information.InstallWorkflow.StringId, "Registration");
                string packageFilePath = this.GetRegistrationFilePath(dfoFolder, "DatastreamForOffice_Registration_PerMachine_full.reg");
                ObjectProvider.GetInstance<ILogger>().Information("The DFO registry file is " + packageFilePath);
                return packageFilePath;
            }
        }
    }

    /// <summary>
    /// Inherits the DFO InstallRegistry unchanged and only swaps the MSI step.
    /// </summary>
    internal class EikRunnerForDFOAddonLessMsi : EikRunnerForDFOAddon
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForDFOAddonLessMsi.InstallMSI"))
            {
                // No need to install MSI but install shortcut and control
                this.InstallShortcutAndControlPanel();
            }
        }
    }
}
