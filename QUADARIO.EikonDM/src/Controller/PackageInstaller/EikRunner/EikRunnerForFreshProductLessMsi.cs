/*
 * Installs a product without running an MSI. Its MSI step creates core shortcuts and control panel
 * entries instead, and the root XML records UseMSI as "0". The rest of the fresh product sequence
 * is inherited unchanged.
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
    class EikRunnerForFreshProductLessMsi: EikRunnerForFreshProduct
    {
        private const string NamespaceAndClassName = "EikRunnerForFreshProductLessMsi";

        /// <summary>
        /// Shortcuts are created only when the core list has exactly one entry. Because &amp;&amp;
        /// short-circuits, any other count skips both InstallShortcuts and the control panel step.
        /// The control panel result is not checked.
        /// </summary>
        protected override void InstallMSI()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".InstallMSI"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var coreList = installationInfo.EikInfos.GetCoreList();

                bool isInstalled = (coreList.Count == 1) && InstallShortcuts();
                if (isInstalled)
                    InstallControlPanel();
            }
        }

        /// <summary>
        /// Core counterpart of the add-on helper: no StringId is passed, so shortcuts are installed
        /// for the product itself.
        /// </summary>
        private static bool InstallShortcuts()
        {
            IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

            //We are expecting users to have their shortcuts per-user
            // typical user is not an administrator so won't be able to have machine per shortcuts.
            var shortcutManager = ObjectProvider.GetInstance<IShortcutManagerEx>();
            return shortcutManager.InstallCoreShortcuts(installationInfo.Path.InstallFolder,
                                                         installationInfo.Path.SetupFolder);
        }

        private static bool InstallControlPanel()
        {
            IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

            var manager = ObjectProvider.GetInstance<IControlPanelManagerEx>();

            // Per-machine only when InstallType is exactly "MACHINE".
            var isPerMachine = installationInfo.InstallType == "MACHINE";
            return manager.InstallCoreProperties(installationInfo.Path.InstallFolder,
                                                  installationInfo.Path.SetupFolder,
                                                  isPerMachine);
        }

        /// <summary>
        /// Marks the root XML folder entry as not installed through an MSI.
        /// </summary>
        protected override string GetUseMsi()
        {
            return "0";
        }
   }
}
