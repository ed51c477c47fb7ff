/*
 * Per-user fresh install by MSI. Like ManageInstallFreshPackageByMsiTask, it skips the
 * DirectWorkflow processing and runs each package's runner in turn, then logs the Office add-in
 * registry keys once. Only the product gets a per-user MSI runner; its add-on choices match the
 * per-machine tasks rather than the parent ManageInstallFreshPackageTaskPU.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using QUADARIO.EikonDM.Data.Xml;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using QUADARIO.EikonDM.Tools.EikonDMProcess;

    /// <summary>
    /// ManageInstallFreshPackageTaskPUByMsi
    /// </summary>
    internal class ManageInstallFreshPackageTaskPUByMsi : ManageInstallFreshPackageTaskPU
    {
        /// <summary>
        /// Run
        /// </summary>
        internal override int Run()
        {
            using (var traceBloc = new BlocLog("ManageInstallFreshPackageTaskPUByMsi.Run"))
            {
                // Initialize
                var packageInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var logger = ObjectProvider.GetInstance<ILogger>();

                // Each runner is stored on eikInfo.Runner before it runs. Its return value is
                // discarded, so a failure stops the loop only by throwing.
                foreach (var eikInfo in packageInfo.EikInfos)
                {
                    // Create EikRunners
                    eikInfo.Runner = GetEikRunner(eikInfo);
                    // Install the package
                    eikInfo.Runner.Run();
                }
                // Runs once after the loop, whatever the packages returned.
                logger.Trace("Collect Eikon Office Add-In registry keys after installation");
                var eikonDMProcess = ObjectProvider.GetInstance<IEikonDMProcess>();
                eikonDMProcess.WriteOfficeAddInRegistryKeysToLogFile();

                // Always run all packages without erro
                // Change the return code to general code
                return 0;
            }
        }

        /// <summary>
        /// GetEikRunner
        /// </summary>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            using (new BlocLog("ManageInstallFreshPackageTaskPUByMsi.GetEikRunner"))
            {
                // Unlike the parent ManageInstallFreshPackageTaskPU, this brings back the "DFO"
                // branch.
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProductPUByMsi()
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("DFO"))
                {
                    return new EikRunnerForDFOAddon()
                    {
                        Information = eikInfo
                    };
                }
                else if (eikInfo.InstallWorkflow.StringId.StartsWith("INSL"))
                {
                    // Uses EikRunnerForINSLAddon, not the EikRunnerForINSLAddonPU the parent
                    // chooses.
                    return new EikRunnerForINSLAddon()
                    {
                        Information = eikInfo
                    };
                }

                // Fallback for add-ons whose StringId starts with neither "DFO" nor "INSL".
                return new EikRunnerForAddOn()
                {
                    Information = eikInfo
                };
            }
        }
    }
}
