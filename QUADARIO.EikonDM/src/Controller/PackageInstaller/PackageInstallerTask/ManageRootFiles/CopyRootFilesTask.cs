/*
 * Copies every top-level file from the Root.EXE folder under the setup folder into the install
 * root, overwriting existing files. CopyFileList keeps going after a failed copy and reports false
 * if any copy failed. Run then calls the virtual ThrowException, which throws an
 * InstallationException here and does nothing in the no-throw subclass, so installation continues
 * there.
 */
using System.IO;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles
{
    internal class CopyRootFilesTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("CopyRootFilesTask.Run"))
            {
                IPackageInstallationInfo installationInfo = GetInstallationInfo();
                var directory = ObjectProvider.GetInstance<IDirectory>();
                var path = ObjectProvider.GetInstance<IPath>();
                string installRootFolder = installationInfo.Path.InstallRootFolder;

                string rootExeBackupFolder = path.Combine(installationInfo.Path.SetupFolder, "Root.EXE");
                string[] toBeCoppiedList = directory
                    .GetFiles(rootExeBackupFolder, "*.*", SearchOption.TopDirectoryOnly);
                // The source folder is passed separately because CopyFileList rebuilds each source
                // path from that folder and the bare file name.
                if (!CopyFileList(toBeCoppiedList, rootExeBackupFolder, installRootFolder))
                {
                    ThrowException();
                }

                return 0;
            }
        }

        protected virtual void ThrowException()
        {
            throw new InstallationException("Error while copying the root exe files.")
            {
                CollectDataBlockedByState = UpgradeBlockedByState.FailedToCopyRootExeToInstallDir,
                OpsConsoleStep = "EKNUPGSWST",
                OpsConsoleStatus = "Error (Root Files Copy Failed)"
            };
        }

        /// <summary>
        /// An empty list returns true. Entries whose file name comes back empty are skipped without
        /// affecting the result.
        /// </summary>
        protected bool CopyFileList(string[] toBeCopyList, string sourceDir, string targetDir)
        {
            var result = true;
            var file = ObjectProvider.GetInstance<IFile>();
            var path = ObjectProvider.GetInstance<IPath>();
            foreach (string filePath in toBeCopyList)
            {
                string fileName = path.GetFileName(filePath);
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (!file.Copy(path.Combine(sourceDir, fileName), path.Combine(targetDir, fileName), true))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
    }
}
