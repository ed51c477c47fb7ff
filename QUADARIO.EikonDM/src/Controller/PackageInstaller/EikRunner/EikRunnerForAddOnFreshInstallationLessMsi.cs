/*
 * Installs an add-on without running an MSI: the inherited Run sequence stays the same, but its
 * MSI step creates shortcuts and then control panel entries.
 */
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
    class EikRunnerForAddOnFreshInstallationLessMsi: EikRunnerForAddOnFreshInstallation
    {
        private const string NamespaceAndClassName = "EikRunnerForAddOnFreshInstallationLessMsi";
        /// <summary>
        /// Control panel entries are installed only when InstallShortcuts reports success. The
        /// result of InstallControlPanel is not checked, so its failure does not stop Run.
        /// </summary>
        internal override void InstallMSI()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".InstallMSI"))
            {
                bool isInstalled = InstallShortcuts();
                if (isInstalled)
                    InstallControlPanel();
            }
        }
    }
}
