/*
 * Per-user variant of the fresh product runner; its only difference is that the Office
 * registration file is applied with ForAllUsers set to false.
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
    class EikRunnerForFreshProductPU: EikRunnerForFreshProduct
    {
        /// <summary>
        /// Makes InstallOfficeRegistry set ForAllUsers to false instead of true.
        /// </summary>
        protected override bool IsOfficeRegistryForAllUsers()
        {
            return false;
        }
    }
}
