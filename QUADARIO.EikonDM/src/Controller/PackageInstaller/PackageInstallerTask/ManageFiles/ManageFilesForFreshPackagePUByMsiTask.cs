/*
 * Copies a fresh package's extracted Setup, ConfigMachine and Files folders and its Root.EXE and
 * Root.XML into the install targets, for the task whose Eikon.xml records UpdateService as false.
 * The inherited Run reaches this copy through ManageFileForCore for the single core entry. That
 * happens after any existing install folder is deleted and before the large-address files are
 * copied over the result.
 */
using System.IO;

using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageFiles
{
    /// <summary>
    /// Unlike the non-PU MSI variant, this MoveFiles opens no BlocLog scope and writes no trace of
    /// the extracted folder.
    /// </summary>
    class ManageFilesForFreshPackagePUByMsiTask : ManageFilesForFreshPackageTaskPU
    {
        /// <summary>
        /// Same sources and targets as the base MSI variant. The last argument differs, passing
        /// false instead of true to each copy.
        /// </summary>
        protected override void MoveFiles(EikInformation eikInfo)
        {
            // Targets come from the shared installation info, the same paths Run schedules for
            // cleanup and UpdateEikonXml writes into Eikon.xml.
            EikonPath4X eikonPath4X = ObjectProvider.GetInstance<IPackageInstallationInfo>().Path;
            IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
            IPath path = ObjectProvider.GetInstance<IPath>();

            // The chain stops at the first copy that fails, and the step then throws a file-copy
            // error.
            if (directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Setup"), eikonPath4X.SetupFolder, true, false)
                && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "ConfigMachine"), eikonPath4X.ConfigMachineFolder, true, false)
                && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Files"), eikonPath4X.InstallFolder, true, false)
                && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Root.EXE"), path.Combine(eikonPath4X.SetupFolder, "Root.EXE"), true, false)
                && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Root.XML"), path.Combine(eikonPath4X.SetupFolder, "Root.XML"), true, false))
            {
                return;
            }

            // The -113 code and ErrorFileCopyFailed status match the other file-copy failures of
            // this step.
            throw new PreprationFailedException(-113, string.Format("Failed to copy the product files.")) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };
        }
    }
}
