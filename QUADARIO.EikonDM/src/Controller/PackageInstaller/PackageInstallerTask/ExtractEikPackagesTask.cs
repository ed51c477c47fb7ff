/*
 * Extracts every .eik package listed as a RunTask in the DirectWorkflow file into a new random
 * folder under the setup folder. It then validates each package's InstallWorkflow.xml and records
 * accepted packages in installInfo.EikInfos for later tasks. ManageDirectWorkflowTask must run
 * first, because PathToDirectWorkflow is read here. Extraction runs on a background task while the
 * calling thread animates progress; afterwards the thread waits and turns the shared extractResult
 * code into an exception. Subclasses change the acceptance rules by overriding
 * ValidateInstallWorkflow.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using QUADARIO.EikonDM.Common;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class ExtractEikPackagesTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ExtractEikPackagesTask.Run"))
            {
                var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var pathToDirectWorkflow = installInfo.PathToDirectWorkflow;
                // A workflow that cannot be loaded aborts the step with
                // DirectWorkflowInvalidException before any progress display starts.
                var directWorkflow = Data.Xml.InstallWorkflow.Get(pathToDirectWorkflow);

                if(directWorkflow == null)
                {
                    throw new EikonDMException.DirectWorkflowInvalidException();
                }

                var eikInfos = installInfo.EikInfos;
                var path = ObjectProvider.GetInstance<IPath>();

                var setupFolder = installInfo.Path.EikonSetupFolder;
                // A random folder name keeps this run's extracted files apart from anything
                // already in the setup folder.
                var targetExtractPath = path.Combine(setupFolder, path.GetRandomFileName());

                var extractor = ObjectProvider.GetInstance<IEikExtractor>();
                int extractResult = 0;

                var uiManager = ObjectProvider.GetInstance<UI.IUIObject>();
                var massageMgr = ObjectProvider.GetInstance<IMessagesManager>();
                UI.IUIObject cb = uiManager;
                // CurrentStep is incremented before it is passed, so this task shows as the next
                // step out of TotalStep.
                cb.StartProcessing(++installInfo.CurrentStep, installInfo.TotalStep, string.Empty);

                uiManager.SetProgressText(massageMgr.GetMessage("EXTRACTING_PROGRESS_MSG"), true);
                uiManager.IncreaseProgressLevel();

                var extractingTask = Task.Factory.StartNew(() =>
                {
                    // Only RunTask entries whose extension equals .eik are picked, compared
                    // case-sensitively, so a name ending in .EIK is not picked.
                    foreach (var eik in directWorkflow.Tasks.FindAll(task =>
                                                (task as Data.Xml.RunTask) != null && path.GetExtension((task as Data.Xml.RunTask).Filename) == ".eik"))
                    {
                        var task = eik as Data.Xml.RunTask;

                        if (task != null)
                        {
                            var pathInWorkflow = (eik as Data.Xml.RunTask).Filename;
                            var eikName = path.GetFileName(pathInWorkflow);
                            var eikExtractPath = path.Combine(targetExtractPath, eikName);
                            // Relative paths resolve against the folder that holds the
                            // DirectWorkflow file. For example, packages\a.eik beside
                            // C:\w\DirectWorkflow.xml becomes C:\w\packages\a.eik.
                            var eikPath = path.IsPathRooted(pathInWorkflow) ? pathInWorkflow : path.Combine(path.GetDirectoryName(installInfo.PathToDirectWorkflow), pathInWorkflow);

                            uiManager.SetProgressText(massageMgr.GetMessage("EXTRACTING_FILE_PROGRESS_MSG", eikName), true);

                            // Extraction and workflow-loading failures set extractResult and
                            // break; Run turns these two codes into exceptions after the wait.
                            if (!extractor.Extract(eikPath, eikExtractPath))
                            {
                                extractResult = (int)InstallTaskErrorCode.EIK_EXTRACT_FAILURE;
                                break;
                            }

                            var extratedWorkflowPath = path.Combine(eikExtractPath, "InstallWorkflow.xml");

                            var installWorkflow = Data.Xml.InstallWorkflow.Get(extratedWorkflowPath);

                            if (installWorkflow == null)
                            {
                                extractResult = (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID;
                                break;
                            }

                            var validResult = ValidateInstallWorkflow(installWorkflow);

                            if (validResult == (int)InstallTaskErrorCode.SUCCESS ||
                                validResult == (int)InstallTaskErrorCode.SMALLEIKONDM_WILL_BE_INSTALLED)
                            {
                                // Only accepted packages are recorded, with their workflow path
                                // and extraction folder, so ValidateInstallWorkflow sees earlier
                                // packages when checking later ones.
                                eikInfos.Add(new EikInformation { Filename = pathInWorkflow, ExtractedFolder = eikExtractPath, InstallWorkflow = installWorkflow });

                                // SmallEIKONDM is installing just as Core
                                if (validResult == (int)InstallTaskErrorCode.SMALLEIKONDM_WILL_BE_INSTALLED)
                                {
                                    break;
                                }
                            }
                            else if (validResult == (int)InstallTaskErrorCode.PRODUCT_UPGRADE_NOT_NEEDED)
                            {
                                continue;
                            }
                            else
                            {
                                // Any other validation code stops the loop without setting
                                // extractResult, so Run still returns SUCCESS with only the
                                // packages recorded so far.
                                break;
                            }
                        }

                    }
                });


                ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();

                // The bar advances one of 50 sub-steps every 800 ms, about 40 seconds at most.
                // Once the task has completed, adding 50 to i ends the loop at the next check.
                for (var i = 0; i < 50; i++)
                {
                    uiManager.SetProgressValueSubStep(i, 50);
                    systemTool.Sleep(800);

                    if (extractingTask.IsCompleted)
                    {
                        i += 50;
                    }
                }

                // This wait covers extractions that outlast the progress loop, so extractResult is
                // final before it is read.
                Task.WaitAll(extractingTask);

                uiManager.DecreaseProgressLevel();

                if (extractResult == (int)InstallTaskErrorCode.EIK_EXTRACT_FAILURE)
                {
                    throw new EikonDMException.ExtractEikException();
                }
                else if (extractResult == (int)InstallTaskErrorCode.DIRECT_WORKFLOW_INVALID)
                {
                    throw new EikonDMException.DirectWorkflowInvalidException();
                }

                ObjectProvider.GetInstance<Log.ILogger>().Information("The Extracting process has been completed.");

                return (int)InstallTaskErrorCode.SUCCESS;
            }
        }

        /// <summary>
        /// Accepts every package; overrides can return other codes to skip a package, stop on it,
        /// or single it out.
        /// </summary>
        protected virtual int ValidateInstallWorkflow(Data.Xml.InstallWorkflow installWorkflow)
        {
            return (int)InstallTaskErrorCode.SUCCESS;
        }
    }
}
