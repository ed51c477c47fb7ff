/*
 * Overrides the fresh-package file step so that the core package's extracted Setup, ConfigMachine
 * and Files folders and its Root.EXE and Root.XML are copied into the install layout instead of
 * moved. It does not call the base MoveFiles, so the base's Files_x64 copy and the
 * per-architecture Setup and Root.EXE copies are not performed here.
 */
using System.Diagnostics;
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
    class ManageFilesForFreshPackageByMsiTask : ManageFilesForFreshPackageTask
    {
        protected override void MoveFiles(EikInformation eikInfo)
        {
            using (new BlocLog("ManageFilesForFreshPackageByMsiTask.MoveFiles"))
            {
                EikonPath4X eikonPath4X = ObjectProvider.GetInstance<IPackageInstallationInfo>().Path;
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                IPath path = ObjectProvider.GetInstance<IPath>();

                ObjectProvider.GetInstance<ILogger>().Trace("ExtractedFolder : " + eikInfo.ExtractedFolder);

                // The five copies are chained with &&, so the first one that returns false stops
                // the rest. Copies already made are not undone here.
                if (directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Setup"), eikonPath4X.SetupFolder, true, true)
                    && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "ConfigMachine"), eikonPath4X.ConfigMachineFolder, true, true)
                    && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Files"), eikonPath4X.InstallFolder, true, true)
                    && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Root.EXE"), path.Combine(eikonPath4X.SetupFolder, "Root.EXE"), true, true)
                    && directory.Copy(path.Combine(eikInfo.ExtractedFolder, "Root.XML"), path.Combine(eikonPath4X.SetupFolder, "Root.XML"), true, true))
                {
                    return;
                }

                // Reached only when one of the copies returned false. The error code -113 and the
                // ErrorFileCopyFailed status match the failures of the base move step.
                throw new PreprationFailedException(-113, string.Format("Failed to copy the product files.")) { OpsConsoleStep = OpsConsoleInstallStepEnum.EKNUPGPRST, OpsConsoleStatus = OpsConsoleInstallStatusEnum.ErrorFileCopyFailed };    
            }
        }
    }
}
