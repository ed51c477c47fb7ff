/*
 * Installs an add-on on a fresh setup. Run first executes the package MSI through the inherited
 * InstallMSI, then the registry step, then appends an "Install" entry to the shared update
 * history, logging before and after. Every step reads the same IPackageInstallationInfo and
 * Information.InstallWorkflow from ObjectProvider, so both must be populated before Run is called.
 * GetMsiFolder gives the base class the add-on's own MSI location. InstallShortcuts and
 * InstallControlPanel are helpers that subclasses call in place of an MSI run.
 */
using System;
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
    class EikRunnerForAddOnFreshInstallation: EikRunnerMSI
    {
        /// <summary>
        /// Prefix for the BlocLog scope names opened in this class.
        /// </summary>
        private const string NamespaceAndClassName = "EikRunnerForAddOnFreshInstallation";

        /// <summary>
        /// An exception from InstallMSI or InstallRegistry stops the sequence before
        /// AddUpdateHistory, so a history entry is added only after both steps return; when the end
        /// is reached the result is always 0.
        /// </summary>
        internal override int Run ()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".Run"))
            {
                var log = ObjectProvider.GetInstance<ILogger>();

                log.Information("Installing " + Information.InstallWorkflow.PackageName);

                // Runs the single MSI found in the folder from GetMsiFolder, or whatever step a
                // subclass puts in its place.
                InstallMSI();

                InstallRegistry();

                AddUpdateHistory();

                log.Information("{0} has been installed.", Information.InstallWorkflow.PackageName);

                return 0;
            }
        }

        /// <summary>
        /// The default registry step for add-ons only logs that nothing is registered; override it
        /// to write real registration.
        /// </summary>
        internal virtual void InstallRegistry()
        {
            ObjectProvider.GetInstance<ILogger>().Information("There is no registration for this addon: " + Information.InstallWorkflow.PackageName);
        }

        /// <summary>
        /// Add-on MSIs sit in a per-add-on subfolder: SetupFolder, then the workflow StringId, then
        /// "MSI", combined in that order.
        /// </summary>
        protected override string GetMsiFolder()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".GetMsiFolder"))
            {
                IPath path = ObjectProvider.GetInstance<IPath>();
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var msiFolder = path.Combine(installationInfo.Path.SetupFolder, Information.InstallWorkflow.StringId, "MSI");

                ObjectProvider.GetInstance<ILogger>().Information("The Addon MSI path is " + msiFolder);

                return msiFolder;
            }
        }

        /// <summary>
        /// Records the fresh install in the shared UpdateHistoryList, with Type fixed at "Add-on"
        /// and Build fixed at "1".
        /// </summary>
        protected virtual void AddUpdateHistory()
        {
            using (var factoryLog = new BlocLog("EikRunnerForProduct.AddUpdateHistory"))
            {
                var installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                // One DateTime value feeds both parts of ActionDate so they describe the same
                // instant; "{0:d} {1:t}" gives the current culture's short date followed by its
                // short time.
                DateTime date = DateTime.Now;
                var currentVersion = Information.InstallWorkflow.PackageVersion;

                UpdateNode history = new UpdateNode
                {
                    Action = "Install",
                    Type = "Add-on",
                    Name = Information.InstallWorkflow.PackageName,
                    Version = currentVersion,
                    Build = "1",
                    ActionDate = string.Format("{0:d} {1:t}", date, date),
                    InstallMethod = installationInfo.InstallMethod
                };

                installationInfo.UpdateHistoryList.Add(history);
                ObjectProvider.GetInstance<ILogger>().Information("Added the update history for {0} v.{1}",
                                                                  Information.InstallWorkflow.PackageName,
                                                                  currentVersion);
            }
        }

        /// <summary>
        /// Installs the add-on's shortcuts from its install and setup folders, keyed by StringId,
        /// and returns the manager's success flag.
        /// </summary>
        protected bool InstallShortcuts()
        {
            IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

            //We are expecting users to have their shortcuts per-user
            // typical user is not an administrator so won't be able to have machine per shortcuts.
            var shortcutManager = ObjectProvider.GetInstance<IShortcutManagerEx>();
            return shortcutManager.InstallAddOnShortcuts(installationInfo.Path.InstallFolder,
                                                         installationInfo.Path.SetupFolder,
                                                         Information.InstallWorkflow.StringId);
        }

        protected bool InstallControlPanel()
        {
            IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

            var manager = ObjectProvider.GetInstance<IControlPanelManagerEx>();

            // Only the exact string "MACHINE" selects per-machine properties.
            // FreshPackageInstaller.CreateInstallInfo sets it for administrators and sets "USER"
            // otherwise; any other value is treated as per-user.
            var isPerMachine = installationInfo.InstallType == "MACHINE";
            return manager.InstallAddOnProperties(installationInfo.Path.InstallFolder,
                                                  installationInfo.Path.SetupFolder,
                                                  Information.InstallWorkflow.StringId,
                                                  isPerMachine);
        }
    }
}
