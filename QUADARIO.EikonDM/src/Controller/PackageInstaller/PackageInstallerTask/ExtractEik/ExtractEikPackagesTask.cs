/*
 * Reads the top-level workflow file, extracts each .eik package it lists into a random folder
 * under the setup folder, and collects each package's parsed workflow on the shared
 * IPackageInstallationInfo. Extraction and validation run on a background task while the calling
 * thread animates the progress bar and then waits for it. The background loop writes its outcome
 * into extractResult and addonErrorMsg, and these are read only after Task.WaitAll. Validation and
 * the final target-version step are virtual hooks: the base versions accept everything and do
 * nothing, and subclasses supply the real checks. Every failure ends in an exception, and a
 * completed run returns 0.
 */
using System.IO;
using System.Threading.Tasks;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik {
	using Task = global::System.Threading.Tasks.Task;
	class ExtractEikPackagesTask : PackageInstallerTask {
		internal override int Run() {
			using var _ = new BlocLog("ExtractEikPackagesTask.Run");

			# region Extract Basic Information

			//Get the DirectWorkflow.xml path and some settings.
			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var directWorkflowPath = packageInstallationInfo.DirectWorkflow.Path;

			// When Get returns null, the run stops with -330 and the DirectWorkflowIsMissing
			// blocked state.
			var directWorkflow = InstallWorkflow.Get(directWorkflowPath);
			if (directWorkflow == null) {
				throw new DirectWorkflowInvalidException(-330, "Failed to get DirectWorkflow.xml.") { OpsConsoleStep = "EKNUPGPRST", OpsConsoleStatus = "Error (Invalid DirectWorkflow)", CollectDataBlockedByState = UpgradeBlockedByState.DirectWorkflowIsMissing };
			}

			// An InstallMethod in the workflow takes priority. Otherwise a _calledByCheckUpdate
			// parameter equal to "1" marks the run as an automatic update, and in any other case
			// the existing value is kept.
			if (!string.IsNullOrEmpty(directWorkflow.InstallMethod)) {
				packageInstallationInfo.InstallMethod = directWorkflow.InstallMethod;
			}
			else if (ObjectProvider.GetInstance<IParameters>().GetValue("_calledByCheckUpdate") == "1") {
				packageInstallationInfo.InstallMethod = "Automatic Update";
			}

			#endregion

			//Extract eik files and install workflows
			var eikInfos = packageInstallationInfo.EikInfos;
			var installWorkflowInfos = packageInstallationInfo.InstallWorkflowsInfos;

			var path = ObjectProvider.GetInstance<IPath>();
			var eikonSetupPath = packageInstallationInfo.Path.EikonSetupFolder;

			var extractor = ObjectProvider.GetInstance<IEikExtractor>();
			// Starts at 0 and is overwritten by the background loop. The checks after the wait use
			// its ErrorCode to decide which exception, if any, to throw.
			var extractResult = new ValidateInstallWorkflowResult {
				ErrorCode = 0
			};
			// Holds the message from the last package that validated with -506. An empty value
			// means no such package was seen.
			string addonErrorMsg = string.Empty;

			var uiObject = ObjectProvider.GetInstance<IUIObject>();
			var massageMgr = ObjectProvider.GetInstance<IMessagesManager>();

			uiObject.SetProgressText(massageMgr.GetMessage("EXTRACTING_PROGRESS_MSG"), true);
			// This nested level is closed after the wait, before the failure checks, so it is
			// already lowered when any exception is thrown.
			uiObject.IncreaseProgressLevel();

			var productInstallPath = packageInstallationInfo.Path.ProductInstallRootFolder;
			var grandInstallPath = packageInstallationInfo.Path.InstallRootFolder;
			var dir = ObjectProvider.GetInstance<IDirectory>();
			var cleanTask = ObjectProvider.GetInstance<ICleanupManager>();

			// GrandInstall path and ProductInstall path includes a random number just generated outside of the EikonDM process
			// to mitigate DLL hijacking attacks, so these folders might not exist yet at this moment when folders are going be created.
			if (!dir.Exists(grandInstallPath)) {
				// Only folders that are missing at this point go to the cleanup manager, so
				// folders that already existed are not put on its list.
				cleanTask.AddTask(grandInstallPath, false);
			}
			if (!dir.Exists(productInstallPath)) {
				cleanTask.AddTask(productInstallPath, false);
			}

			ObjectProvider.GetInstance<ICleanupManager>().AddTask(eikonSetupPath, false);

			// The extension check is an exact string comparison, so only lowercase .eik names are
			// picked. All other tasks in the workflow are ignored here.
			var runEikTaskList = directWorkflow.Tasks.FindAll(
				task => task is RunTask && path.GetExtension(((task as RunTask).Filename)) == ".eik");

			var taskResult = Task.Factory.StartNew(() => {
				foreach (InstallWorkflowTask task in runEikTaskList) {
					if (task is RunTask runTask) {
						// Each package gets its own random folder under the setup folder, which is
						// registered for cleanup above.
						var extractPath = path.Combine(eikonSetupPath, path.GetRandomFileName());

						var eikFileRelativePath = ((task as RunTask).Filename);
						var innerEikFileName = path.GetFileName(eikFileRelativePath);

						var extractedFolder = extractPath;
						// Relative package paths are resolved against the folder holding the
						// workflow file. For example, packages\core.eik next to
						// C:\setup\DirectWorkflow.xml becomes C:\setup\packages\core.eik.
						var absoluteEikFilePath = path.IsPathRooted(eikFileRelativePath) ? eikFileRelativePath : path.Combine(path.GetDirectoryName(packageInstallationInfo.DirectWorkflow.Path), eikFileRelativePath);

						uiObject.SetProgressText(massageMgr.GetMessage("EXTRACTING_FILE_PROGRESS_MSG", innerEikFileName), true);

						// EIK packages extraction
						if (!extractor.Extract(absoluteEikFilePath, extractedFolder)) {
							// A failed extraction stops the loop at once and appends the file
							// name, ending in a semicolon, to the collected update data.
							extractResult.ErrorCode = -40;

							// NOTE: Add the failed file name to UpdateData.
							var collector = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
							collector.InstallInfo.FailedToExtractFileNames += innerEikFileName + ";";

							break;
						}

						// Parse extracted InstallWorkflow.xml
						var installWorkflowPath = path.Combine(extractedFolder, "InstallWorkflow.xml");
						// Each package must have InstallWorkflow.xml at its extracted root.
						// Without it, the loop stops with -330.
						var installWorkflow = InstallWorkflow.Get(installWorkflowPath);
						if (installWorkflow == null) {
							extractResult.ErrorCode = -330;
							break;
						}

						// Validate extracted InstallWorkflow.xml
						var result = ValidateInstallWorkflow(installWorkflow);
						// For -507 and 500, the workflow is recorded and result.Message is shown
						// as a warning. No EikInformation is added for the package, and the loop
						// continues.
						if (result.ErrorCode == -507 || result.ErrorCode == 500) {
							installWorkflowInfos.Add(installWorkflow);

							// Show warning message
							ObjectProvider.GetInstance<IUIObject>().Warning(result.Message);
						}
						else if (result.ErrorCode == -200) {
							// Pass baseline version to reference it in error message.
							extractResult.BaselineVersion = result.BaselineVersion;

							// Error code is different from result.
							extractResult.ErrorCode = -200;

							// install fail
							break;
						}
						else if (result.ErrorCode == -506) {
							// A -506 result only warns and skips the package. Whether it becomes
							// fatal is decided after the wait, based on how many .eik tasks there
							// were.
							addonErrorMsg = ObjectProvider.GetInstance<IMessagesManager>().GetMessage("AnotherVersion_IsAlreadyInstall_MSG", installWorkflow.PackageName + " " + installWorkflow.PackageVersion);

							ObjectProvider.GetInstance<IUIObject>().Warning(addonErrorMsg);

							ObjectProvider.GetInstance<ILogger>().Warning(addonErrorMsg);

							// Don't do nothing
						}
						else if (result.ErrorCode != 0 && result.ErrorCode != 10) {
							// Error code is different from result.
							extractResult = result;
							// install fail
							break;
						}
						else {
							// Results 0 and 10 both register the package in both lists and in the
							// collected file names. A result of 10 also stops the loop, so no
							// further packages are extracted.
							ObjectProvider.GetInstance<ILogger>().Information("The validation passed for " + installWorkflow.PackageName);
							installWorkflowInfos.Add(installWorkflow);

							// Add eik iformation
							eikInfos.Add(new EikInformation() { Filename = eikFileRelativePath, ExtractedFolder = extractedFolder, InstallWorkflow = installWorkflow });
							var updateInfo = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
							updateInfo.InstallInfo.AllEikFilesName += innerEikFileName + ";";

							if (result.ErrorCode == 10) {
								// Stop and don't validate any other files
								break;
							}
						}
					}
				}
				return;
			});

			//Progressbar remains.
			var systemTool = ObjectProvider.GetInstance<ISystemTool>();
			int count = 0;
			// Moves the bar forward one fiftieth every 200 ms, for about ten seconds at most. Once
			// the task is complete, count jumps by 50 and the loop ends. For example, if
			// completion is seen on the pass that starts at 3, count becomes 53 and the loop
			// exits.
			while (count < 50) {
				uiObject.SetProgressValueSubStep(count, 50);
				systemTool.Sleep(200);
				if (taskResult.IsCompleted) {
					count += 50;
					continue;
				}
				count += 1;
			}
			// The wait is still needed because the loop gives up after 50 ticks. extractResult is
			// read only after this point.
			Task.WaitAll(taskResult);
			uiObject.DecreaseProgressLevel();

			// The order of checks matters: an extraction failure is reported before an add-on
			// mismatch, and an add-on mismatch before any other validation code.
			if (extractResult.ErrorCode == -40) {
				throw new ExtractEikException() { OpsConsoleStep = "EKNUPGPRST", OpsConsoleStatus = "Error (Extraction Failed)" };
			}
			else if (!string.IsNullOrEmpty(addonErrorMsg) && runEikTaskList.Count == 1) {
				throw new DirectWorkflowInvalidException(-506, addonErrorMsg) { OpsConsoleStep = "EKNUPGPRST", OpsConsoleStatus = "Error (Add-on Mismatch)", CollectDataBlockedByState = UpgradeBlockedByState.PreprarationFailed };
			}
			else if (extractResult.ErrorCode != 0) {
				if (extractResult.ErrorCode == -200) {
					// A -200 result carries the baseline version from validation into the message
					// shown to the user.
					var errMessage = massageMgr.GetMessage("Product_IsNotInstall_MSG", extractResult.BaselineVersion);
					throw new UpgradeException(-200, errMessage) {
						CollectDataBlockedByState = UpgradeBlockedByState.BaselineVersionIsNotInstalled,
						OpsConsoleStep = "EKNUPGPRST", OpsConsoleStatus = "Error (Invalid DirectWorkflow)" };
				}
				else {
					throw new DirectWorkflowInvalidException() { OpsConsoleStep = "EKNUPGPRST", OpsConsoleStatus = "Error (Invalid DirectWorkflow)", CollectDataBlockedByState = UpgradeBlockedByState.FailedToExtractEikFile };
				}
			}

			// Set target version and Excel target.
			SetTargetVersionAndExcelTarget();

			ObjectProvider.GetInstance<ILogger>().Information("The Extracting process has been completed.");

			return 0;
		}

		/// <summary>
		/// Called only after every package has validated. The base version does nothing.
		/// </summary>
		protected virtual void SetTargetVersionAndExcelTarget() {
			// Do nothing.
		}

		/// <summary>
		/// The base validation accepts every package with 0. Overrides return the codes that the
		/// loop in Run handles.
		/// </summary>
		protected virtual ValidateInstallWorkflowResult ValidateInstallWorkflow(InstallWorkflow installWorkflow) {
			return new ValidateInstallWorkflowResult {
				ErrorCode = 0
			};
		}
	}
}
