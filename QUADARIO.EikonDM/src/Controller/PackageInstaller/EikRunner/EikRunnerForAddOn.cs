/*
 * Runs the installation of one add-on as a fixed sequence: the MSI step, then registry
 * registration, then an update-history entry, with log lines before and after. Each step is a
 * virtual method, so derived runners change one stage without rewriting the sequence, for example
 * by replacing the MSI step or applying registration files. The MSI folder, shortcut and
 * control-panel locations all derive from the setup folder of the installation info plus the
 * workflow's StringId.
 */
using System;
using System.IO;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForAddOn : EikRunner
    {
        /// <summary>
        /// Returns 0 only after every step finished; any failure arrives as an exception from a
        /// step, and the later steps then do not run.
        /// </summary>
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("EikRunnerForAddOn.Run"))
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                logger.Information("Installing " + Information.InstallWorkflow.PackageName);

                // Install MSI
                InstallMSI();

                ICollectOpsConsoleDataInstallInfo collectOpsConsoleDataInstallInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                collectOpsConsoleDataInstallInfo.StartCollectTimeForProcess("EKNINSTREG");

                // Install Registration/ActiveSetup Keys
                InstallRegistry();

                collectOpsConsoleDataInstallInfo.StopCollectTimeForProcess("EKNINSTREG");

                AddUpdateHistory();
                logger.Information("{0} has been installed.", Information.InstallWorkflow.PackageName);

                return 0;
            }
        }

        /// <summary>
        /// The INSL runners override this to apply .reg files.
        /// </summary>
        internal virtual void InstallRegistry()
        {
            // Do Nothing because there's no initial installation for Addon
            ObjectProvider.GetInstance<ILogger>().Information("There is no registration for this addon: " + Information.InstallWorkflow.PackageName);
        }

        protected override string GetMsiFolder()
        {
            using (new BlocLog("EikRunnerForAddOn.GetMsiFolder"))
            {
                IPath pathFactory = ObjectProvider.GetInstance<IPath>();

                IPackageInstallationInfo installInfo = GetInstallationInfo();
                // Example: setup folder S and StringId X give S, X and MSI joined as one path, the
                // folder InstallMSI searches for exactly one .msi.
                string metaPath = pathFactory.Combine(installInfo.Path.SetupFolder, Information.InstallWorkflow.StringId, "MSI");

                ObjectProvider.GetInstance<ILogger>().Information("The Addon MSI path is " + metaPath);

                return metaPath;
            }
        }

        protected virtual void AddUpdateHistory()
        {
            using (new BlocLog("EikRunnerForAddOn.AddUpdateHistory"))
            {
                IPackageInstallationInfo installInfo = GetInstallationInfo();

                DateTime now = DateTime.Now;
                string version = Information.InstallWorkflow.PackageVersion;
                // Build is always "1" and ActionDate uses the current culture's short date and
                // short time joined by a space; the node goes into the shared UpdateHistoryList of
                // the installation info rather than being written anywhere here.
                UpdateNode node = new UpdateNode()
                {
                    Action = "Install",
                    Type = "Add-on",
                    Name = Information.InstallWorkflow.PackageName,
                    Version = version,
                    Build = "1",
                    ActionDate = string.Format("{0:d} {1:t}", now, now),
                    InstallMethod = installInfo.InstallMethod
                };
                installInfo.UpdateHistoryList.Add(node);
                ObjectProvider.GetInstance<ILogger>().Information("Added the update history for {0} v.{1}", Information.InstallWorkflow.PackageName, version);
            }
        }

        protected override bool InstallShortcuts()
        {
            IPackageInstallationInfo installInfo = GetInstallationInfo();
            return ObjectProvider.GetInstance<IShortcutManagerEx>().InstallAddOnShortcuts(installInfo.Path.InstallFolder, installInfo.Path.SetupFolder, Information.InstallWorkflow.StringId);
        }

        protected override bool InstallControlPanel()
        {
            IPackageInstallationInfo installInfo = GetInstallationInfo();
            // The last argument is true only when InstallType is exactly "MACHINE"; any other
            // value, such as "USER", passes false.
            return ObjectProvider.GetInstance<IControlPanelManagerEx>().InstallAddOnProperties(installInfo.Path.InstallFolder, installInfo.Path.SetupFolder, Information.InstallWorkflow.StringId, installInfo.InstallType == "MACHINE");
        }
    }
}
