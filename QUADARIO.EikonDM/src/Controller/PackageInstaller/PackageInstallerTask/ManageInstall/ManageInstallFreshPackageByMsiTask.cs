/*
 * Installs fresh packages by MSI, running each package's runner directly instead of processing the
 * DirectWorkflow file. It replaces the inherited Run entirely, so there is no progress text and no
 * result check. The runner for each package is chosen by prefix and stored on its EikInformation
 * before it runs. The Office add-in registry keys are logged once, after all packages.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Data.Xml;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using QUADARIO.EikonDM.Tools.EikonDMProcess;

    /// <summary>
    /// Manage Install Fresh Package
    /// </summary>
    internal class ManageInstallFreshPackageByMsiTask : ManageInstallFreshPackageTask
    {
        /// <summary>
        /// Run the task
        /// </summary>
        /// <returns>valid return code</returns>
        internal override int Run()
        {
            using (var traceBloc = new BlocLog("ManageInstallFreshPackageTask.Run"))
            {
                // Initialize
                var packageInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var logger = ObjectProvider.GetInstance<ILogger>();
                // Each runner is created, kept on eikInfo.Runner, and run immediately, in EikInfos
                // order.
                foreach (var eikInfo in packageInfo.EikInfos)
                {
                    // Create EikRunners
                    eikInfo.Runner = GetEikRunner(eikInfo);
                    // Install the package
                    eikInfo.Runner.Run();
                }
                // Logged once after all packages, whether or not they succeeded.
                logger.Trace("Collect Eikon Office Add-In registry keys after installation");
                var eikonDMProcess = ObjectProvider.GetInstance<IEikonDMProcess>();
                eikonDMProcess.WriteOfficeAddInRegistryKeysToLogFile();

                // Always run all packages without erro
                // Change the return code to general code
                return 0;
            } 
        }

        /// <summary>
        /// Get EikRunner for task
        /// </summary>
        /// <param name="eikInfo">EikInformation</param>
        /// <returns>EikRunner</returns>
        internal override EikRunner GetEikRunner(EikInformation eikInfo)
        {
            using (new BlocLog("ManageInstallFreshPackageByMsiTask.GetEikRunner"))
            {
                // Order: products first, then "DFO" and "INSL" prefixes, then the generic add-on
                // runner. Only the product runner is MSI-specific here; the add-on runners are the
                // same classes the base task uses.
                if (eikInfo.InstallWorkflow.PackageType == "Product")
                {
                    return new EikRunnerForProductByMsi()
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
                    return new EikRunnerForINSLAddon()
                    {
                        Information = eikInfo
                    };
                }
                
                // Any add-on whose StringId starts with neither "DFO" nor "INSL" ends up here.
                return new EikRunnerForAddOn()
                {
                    Information = eikInfo
                };
            }
        }
    }
}
