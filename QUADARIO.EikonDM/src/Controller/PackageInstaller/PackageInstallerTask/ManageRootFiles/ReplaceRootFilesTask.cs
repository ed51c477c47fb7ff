/*
 * Swaps the root executable files of the installed product for those of the package being
 * installed, and undoes the swap if copying fails. Run compares the current product version with
 * the first core package and returns early when they match. Otherwise it lists the current and the
 * new Root.EXE setup folders, leaving out the exe XML file and, on the shim-less switch, the
 * Office shim DLL. It then copies the new files into place and deletes the old files that have no
 * new counterpart. On a failed copy it restores the old files and the saved XML, starts the
 * product through a hook, runs a pending-elements task and throws. The subclasses only swap that
 * pending-elements task and the product-start hook.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements;
using System.IO;
using System;
using System.Linq;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Controller.Recovery;
using Minerex.EikonStudio;
using QUADARIO.EikonDM.Controller.PackageInstaller.Uninstaller;
using System.Security.AccessControl;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.UninstallPreviousPackage;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles
{
    /// <summary>
    /// Base version: its failure path does not restart the product and uses the plain
    /// CreatePendingElementsTask.
    /// </summary>
    internal class ReplaceRootFilesTask : CopyRootFilesTask
    {
        /// <summary>
        /// Returns 0 both when no replacement is needed and after a successful replacement. A
        /// failed copy never returns here, because that path always ends in an exception.
        /// </summary>
        internal override int Run()
        {
            using (new BlocLog("ReplaceRootFilesTask.Run"))
            {
                var collectOpsConsoleDataInstallInfo = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                // This timer is stopped only on the two return paths.
                collectOpsConsoleDataInstallInfo.StartCollectTimeForProcess(OpsConsoleDataCollectConstants.EKNCOPROOT);

                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var product = productManager.GetCurrentProduct();
                var fileTool = ObjectProvider.GetInstance<IFile>();
                var pathTool = ObjectProvider.GetInstance<IPath>();

                var installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var coreList = installationInfo.EikInfos.GetCoreList();

                // The version check only looks at the first core entry, and an empty core list
                // never counts as a match. The skip applies only when the installed MSI product
                // version equals that entry's EikonVersion.
                if (coreList.Count > 0 && product.EikonXml.MsiProductVersion == coreList[0].InstallWorkflow.EikonVersion)
                {
                    collectOpsConsoleDataInstallInfo.StopCollectTimeForProcess(OpsConsoleDataCollectConstants.EKNCOPROOT);
                    return 0;
                }

                // Old files come from the current product's setup folder, so they can be copied
                // back if the new copy fails.
                var sourceFolder = pathTool.Combine(product.Info.Paths.SetupFolder, "Root.EXE");

                var sourceFileList = fileTool.SearchFileByPattern(sourceFolder, "*.*", false);

                // The exe XML file is left out of both lists, so it is never copied or deleted as
                // a root file. On failure it is restored separately from the copy loaded below.
                sourceFileList = ExcludeEikonExeXml((sourceFileList));

                var exeXmlPath = pathTool.Combine(product.Info.Paths.InstallRootFolder, "Eikon.exe.xml");
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonExeXml eikonExeXml;
                // res records whether the existing XML could be loaded. Only then is it written
                // back on failure.
                var res = xmlSerializer.TryLoad(exeXmlPath, out eikonExeXml);

                var directoryTool = ObjectProvider.GetInstance<IDirectory>();
                var installationInfoNew = GetInstallationInfo();

                var toBeInstalledFolder = installationInfoNew.Path.InstallRootFolder;
                var toBeInstalledSourceFolder = pathTool.Combine(installationInfoNew.Path.SetupFolder, "Root.EXE");
                // Only top-level files are taken, matching the non-recursive search of the old
                // folder above.
                var toBeInstalledFileList = directoryTool.GetFiles(toBeInstalledSourceFolder, "*.*", SearchOption.TopDirectoryOnly);
                toBeInstalledFileList = ExcludeEikonExeXml(toBeInstalledFileList);

                var processer = ObjectProvider.GetInstance<IEikonDMProcess>();
                var isSwitchToExcelShimLessOfficeEkn = processer.CheckSwitchNotDependOfficeParam();

                // With the shim-less switch, the shim DLL is removed from both lists, so it is
                // neither copied, restored nor deleted by this task.
                if (isSwitchToExcelShimLessOfficeEkn)
                {
                    sourceFileList = ExcludeEikonOfficeShimDll(sourceFileList);
                    toBeInstalledFileList = ExcludeEikonOfficeShimDll(toBeInstalledFileList);
                }

                // The new root files are copied first. Old files are deleted only after this copy
                // succeeds.
                if (!CopyFileList(toBeInstalledFileList, toBeInstalledSourceFolder, toBeInstalledFolder))
                {
                    ObjectProvider.GetInstance<ILogger>()
                        .Warning("Failed to replace the root exe files.");

                    // Restores the old root files over whatever was partly copied. The result of
                    // this restore copy is not checked.
                    CopyFileList(sourceFileList, sourceFolder, product.Info.Paths.InstallRootFolder);

                    if (res)
                    {
                        xmlSerializer.Save(exeXmlPath, eikonExeXml);
                    }

                    // Deletes the files that exist only in the new package, for example a new
                    // X.dll with no X.dll among the old files, so the root folder again matches
                    // the old file set.
                    RemoveFileWithExceptList(toBeInstalledFileList, sourceFileList, product.Info.Paths.InstallRootFolder);

                    StartProductIfRequired();

                    var createPendingElementsTask = GetCreatePendingElementsTask();

                    // A non-zero result from the pending-elements task turns into an
                    // UpgradeException with code -111 instead of the running-process exception
                    // below.
                    if (0 != createPendingElementsTask.Run())
                    {
                        throw new UpgradeException(-111, "Failed to create the pending elements.")
                                  {
                                      CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                                      OpsConsoleStep = OpsConsoleProcessStepConstant.EKNUPGSWST,
                                      OpsConsoleStatus = "Error (Switch Elements Failed)"
                                  };
                    }

                    var messageManager = ObjectProvider.GetInstance<IMessagesManager>();

                    // Reached whenever the pending elements were created, so a failed copy is
                    // always reported as blocked by a running process.
                    throw new CheckRunningProcessesException(messageManager.GetMessage(MessageConstants.PROCESS_RUNNING))
                          {
                              CollectDataBlockedByState = UpgradeBlockedByState.BlockingProcessOtherProcess,
                              OpsConsoleStep = OpsConsoleProcessStepConstant.EKNUPGSWST,
                              OpsConsoleStatus = "Error (Root Files Copy Failed)"
                          };
                }

                // After a successful copy, deletes old files whose names are not in the new list.
                // Files present in both lists were just overwritten and are kept.
                RemoveFileWithExceptList(sourceFileList, toBeInstalledFileList, product.Info.Paths.InstallRootFolder);

                collectOpsConsoleDataInstallInfo.StopCollectTimeForProcess(OpsConsoleDataCollectConstants.EKNCOPROOT);
                return 0;
            }
        }

        /// <summary>
        /// Matches only by file name, ignoring folders, with a case-sensitive comparison. For
        /// example, source {a\X.dll, a\Y.dll} and except {b\Y.dll} removes only X.dll from
        /// toBeRemovedPath. An empty except list removes every source file.
        /// </summary>
        private void RemoveFileWithExceptList(string[] sourceFileList, string[] exceptFileList, string toBeRemovedPath)
        {
            var pathTool = ObjectProvider.GetInstance<IPath>();

            var finalRemovedFileList = sourceFileList.Where(f => exceptFileList.All(t =>  pathTool.GetFileName(t) != pathTool.GetFileName(f))).ToArray();

            RemoveFileList(finalRemovedFileList, toBeRemovedPath);

        }

        /// <summary>
        /// The name comparison ignores case under the current culture, so any capitalisation of the
        /// exe XML file name is filtered out.
        /// </summary>
        private string[] ExcludeEikonExeXml(string[] fileList)
        {
            var pathTool = ObjectProvider.GetInstance<IPath>();
            return fileList.Where(file => !pathTool
                    .GetFileName(file)
                    .Equals("Eikon.exe.xml", System.StringComparison.CurrentCultureIgnoreCase))
                    .ToArray() ;
        }

        private string[] ExcludeEikonOfficeShimDll(string[] fileList)
        {
            var pathTool = ObjectProvider.GetInstance<IPath>();
            return fileList.Where(file => !pathTool
                .GetFileName(file)
                .Equals("EikonOfficeShim.dll", System.StringComparison.CurrentCultureIgnoreCase))
                .ToArray();
        }

        /// <summary>
        /// Builds each target path from the bare file name under rootInstallDir and skips entries
        /// with no file name. It stops at the first failed delete and returns false, leaving the
        /// remaining files in place.
        /// </summary>
        private bool RemoveFileList(string[] toBeRemovedList, string rootInstallDir)
        {
            var fileTool = ObjectProvider.GetInstance<IFile>();
            var pathTool = ObjectProvider.GetInstance<IPath>();
            foreach (var toBeRemovedFile in toBeRemovedList)
            {
                var newFileName = pathTool.GetFileName(toBeRemovedFile);
                if (string.IsNullOrEmpty(newFileName)) continue;
                if (!fileTool.Delete(pathTool.Combine(rootInstallDir, newFileName)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hook called on the copy-failure path before the pending elements are created. The base
        /// class starts nothing.
        /// </summary>
        protected virtual void StartProductIfRequired()
        {
        }

        /// <summary>
        /// Factory for the task run on the copy-failure path. Subclasses override it to return
        /// rollback or PU variants.
        /// </summary>
        protected virtual CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            using (new BlocLog("ReplaceRootFilesTask.CreatePendingElementsTask"))
            {
                return new CreatePendingElementsTask();
            }
        }
    }

    /// <summary>
    /// Failure path uses the rollback variant of the pending-elements task.
    /// </summary>
    internal class ReplaceRootFilesForRollbackTask : ReplaceRootFilesTask
    {
        protected override CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            using (new BlocLog("ReplaceRootFilesForRollbackTask.GetCreatePendingElementsTask"))
            {
                return new CreatePendingElementsForRollbackTask();
            }
        }
    }

    /// <summary>
    /// Rollback variant that also starts the product, with -skippendingupdate, before creating the
    /// pending elements.
    /// </summary>
    internal class ReplaceRootFilesForPendingRollbackTask : ReplaceRootFilesForRollbackTask
    {
        protected override void StartProductIfRequired()
        {
            using (new BlocLog("ReplaceRootFilesForPendingRollbackTask.StartProductIfRequired"))
            {
                ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }

    /// <summary>
    /// PU variant: its failure path uses CreatePendingElementsTaskPU.
    /// </summary>
    internal class ReplaceRootFilesTaskPU : ReplaceRootFilesTask
    {
        protected override CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            using (new BlocLog("ReplaceRootFilesTaskPU.CreatePendingElementsTask"))
            {
                return new CreatePendingElementsTaskPU();
            }
        }
    }

    /// <summary>
    /// PU rollback variant: its failure path uses CreatePendingElementsForRollbackTaskPU.
    /// </summary>
    internal class ReplaceRootFilesForRollbackTaskPU : ReplaceRootFilesTaskPU
    {
        protected override CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            using (new BlocLog("ReplaceRootFilesForRollbackTaskPU.GetCreatePendingElementsTask"))
            {
                return new CreatePendingElementsForRollbackTaskPU();
            }
        }
    }

    /// <summary>
    /// PU rollback variant that also starts the product, with -skippendingupdate, on the failure
    /// path.
    /// </summary>
    internal class ReplaceRootFilesForPendingRollbackTaskPU : ReplaceRootFilesForRollbackTaskPU
    {
        protected override void StartProductIfRequired()
        {
            using (new BlocLog("ReplaceRootFilesForPendingRollbackTaskPU.StartProductIfRequired"))
            {
                ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }

    /// <summary>
    /// Non-rollback variant that starts the product, with -skippendingupdate, before creating the
    /// pending elements on failure.
    /// </summary>
    internal class ReplaceRootFilesForPendingTask : ReplaceRootFilesTask
    {
        protected override void StartProductIfRequired()
        {
            using (new BlocLog("ReplaceRootFilesForPendingTask.StartProductIfRequired"))
            {
                ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }

    /// <summary>
    /// PU counterpart of ReplaceRootFilesForPendingTask, starting the product the same way on
    /// failure.
    /// </summary>
    internal class ReplaceRootFilesForPendingTaskPU : ReplaceRootFilesTaskPU
    {
        protected override void StartProductIfRequired()
        {
            using (new BlocLog("ReplaceRootFilesForPendingTaskPU.StartProductIfRequired"))
            {
                ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
            }
        }
    }
}
