/*
 * Runs an installation as an ordered list of tasks while holding a global mutex named after the
 * product's install id. Subclasses supply the tasks and the path, MSI flag and install type that
 * go into a shared install-info object. That object is registered with the object provider so
 * tasks and the exception handler read the same step counters and paths. Any exception from setup
 * or a task goes to a type-by-type handler that maps it to an integer code and sets the
 * upgrade-data state. That handler also cleans up or recovers and finishes the UI. Every run,
 * whatever its outcome, then sends the result to a pipe and writes ops-console statistics.
 */
using System;
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Tools.Extension;
using System.Diagnostics;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
	/// <summary>
	/// Base class for installer variants; InstallType, UseMsi and GetPathObject throw
	/// NotImplementedException here, so a subclass must override all three or every Run ends in the
	/// handler's generic -2 branch.
	/// </summary>
	internal class PackageInstaller
	{
		internal virtual int Run()
		{
			Tools.System.IMutex mutex = Factory.ObjectProvider.GetInstance<Tools.System.IMutex>();
			int errorCode = 0;
			// With no installed 4X product the id is a fresh random GUID, so such runs never find
			// the mutex already held.
			var guid = GetInstallationGuid();
			using (var newMutex = mutex.CreateGlobalMutex(guid))
			{
				try
				{
					// An existing mutex of the same name means another run for this install id is
					// active; the resulting exception is mapped to -10.
					if (!newMutex.IsNewlyCreated())
					{
						throw new EikonDMException.InstallationMutexException();
					}

					// Tasks are built before the install info so TotalStep can be set from their
					// count.
					List<PackageInstallerTask.PackageInstallerTask> tasks = GetAllTask();

					IPackageInstallationInfo installInfo = CreateInstallInfo();
					// For AddonUninstaller this is 9, so the UI shows steps 1 of 9 through 9 of 9.
					installInfo.TotalStep = tasks.Count;

					// From here on, GetInstance<IPackageInstallationInfo> returns this instance,
					// which the handler reads for CurrentStep, TotalStep and paths.
					Factory.ObjectProvider.RegisterFactoryFunc<IPackageInstallationInfo>((args) => installInfo, typeof(IPackageInstallationInfo), true);

					var ui = Factory.ObjectProvider.GetInstance<UI.IUIObject>();
					foreach (PackageInstallerTask.PackageInstallerTask task in tasks)
					{
						// Pre-increment makes the first task step 1; when a task throws,
						// CurrentStep keeps that task's number and the handler passes it to
						// FinishExecution.
						ui.StartProcessing(++installInfo.CurrentStep, installInfo.TotalStep, String.Empty);
						task.Run();
					}

					// Reached only when every task ran; the final code 0 marks success in the UI.
					ui.FinishExecution(installInfo.CurrentStep, installInfo.TotalStep, 0);

					// Registered cleanup tasks are cleared only on success; failure paths instead
					// call DoCleanup or Recover in the handler.
					Factory.ObjectProvider.GetInstance<Cleanup.ICleanupManager>().ClearTask();
				}
				catch (Exception exception)
				{
					// Catches everything thrown after the mutex is created, including the mutex
					// check, task building and install-info creation, and replaces the default 0
					// with the handler's code.
					errorCode = HandleInstallationException(exception);
				}

				// Upgrade data goes to the server only for the INSTALL action (case-insensitive),
				// after success and failure alike.
				if (Factory.ObjectProvider.GetInstance<Configuration.IParameters>().GetValue("_execute").Equals("INSTALL", StringComparison.InvariantCultureIgnoreCase))
				{
					SendUpgradeDataToServer(errorCode);

				}
				// For example, a mutex collision gives "OnInstallFailed,-10"; a handler returning
				// 0 for running processes still yields "OnInstallCompleted".
				SendInstallResultCallback(errorCode != 0 ? "OnInstallFailed," + errorCode : "OnInstallCompleted");

				// Runs inside the using block, so the mutex stays held until statistics are
				// written.
				CollectDataToOpsConsole();
			}

			return errorCode;
		}

		/// <summary>
		/// Stops timing for all steps and writes the results; called once at the end of every Run.
		/// </summary>
		private void CollectDataToOpsConsole()
		{
			using (var log = new Log.BlocLog("PackageInstaller.CollectDataToOpsConsole"))
			{
				var collectOpsConsoleDataInstallInfo = Factory.ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
				collectOpsConsoleDataInstallInfo.StopCollectTimeForAllSteps();
				collectOpsConsoleDataInstallInfo.WriteStatResultToOpsConsoleForAllSteps();
			}
		}

		/// <summary>
		/// On success, resets the report to code 0 and NoError unless the state says another
		/// process blocked the upgrade. That state was set by the running-process branch, which
		/// also returns 0, so it is kept. Failures while sending are only traced, so they never
		/// change Run's result.
		/// </summary>
		protected virtual void SendUpgradeDataToServer(int result)
		{
			try
			{
				var collectUpdateDataManager = Factory.ObjectProvider.GetInstance<ICollectUpdateDataManager>();
				if (result == 0 && collectUpdateDataManager.InstallInfo.UpgradeBlockedByState != Model.UpgradeBlockedByState.BlockingProcessOtherProcess)
				{
					collectUpdateDataManager.InstallInfo.ReturnCode = 0;
					collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.NoError;
				}

				collectUpdateDataManager.SendInstallationDataToServer();
			}
			catch (Exception)
			{
				Factory.ObjectProvider.GetInstance<Log.ILogger>().Trace("Failed to send upgrade data to server.");
			}
		}

		/// <summary>
		/// Calls the subclass hooks; any exception from GetPathObject, UseMsi or InstallType
		/// surfaces here inside Run's try block.
		/// </summary>
		protected virtual IPackageInstallationInfo CreateInstallInfo()
		{
			return new PackageInstallationInfo()
			{
				TargetVersion = "0", //It will be updated in each class
				CurrentStep = 0, // Undefined step
				Path = GetPathObject(),
				UseMsi = UseMsi(),
				InstallType = InstallType(),
				CitrixMode = Factory.ObjectProvider.GetInstance<Configuration.IParameters>().GetValue("_setCitrixMode") == "0" ? "0" : "1",
				IsPendingInstall = IsPendingInstaller(),
			};
		}

		/// <summary>
		/// Default is not pending; when true, the generic failure branch removes the pending
		/// element and starts the product.
		/// </summary>
		protected virtual bool IsPendingInstaller()
		{
			return false;
		}

		protected virtual string InstallType()
		{
			throw new NotImplementedException();
		}

		protected virtual bool UseMsi()
		{
			throw new NotImplementedException();
		}

		protected virtual Data.EikonPath4X GetPathObject()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns an empty list, so a subclass that does not override it runs zero steps and
		/// finishes with code 0.
		/// </summary>
		protected virtual List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
		{
			using (var log = new Log.BlocLog("PackageInstaller.GetAllTask"))
			{
				// Create
				// Hey! if this is Task Registration space, you should create task collection in child class based on install type
				var tasks = new List<PackageInstallerTask.PackageInstallerTask>
                {
                };
				//Just return create result
				return tasks;
			}
		}

		/// <summary>
		/// Maps an exception to a return code by testing types in a fixed order with `is`; a
		/// derived type is caught by the first branch matching it or any of its base types. Most
		/// branches record the code and a blocked-by state for the upgrade report, finish the UI
		/// with the same code, and clean up, delete folders or recover the previous product.
		/// </summary>
		protected virtual int HandleInstallationException(Exception exception)
		{
			using (var log = new Log.BlocLog("PackageInstaller.HandleInstallationException"))
			{
				Log.ILogger logger = Factory.ObjectProvider.GetInstance<Log.ILogger>();

				IMessagesManager messageManager = Factory.ObjectProvider.GetInstance<IMessagesManager>();
				UI.IUIObject warningHandler = Factory.ObjectProvider.GetInstance<UI.IUIObject>();
				IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
				Cleanup.ICleanupManager cleanupManager = Factory.ObjectProvider.GetInstance<Cleanup.ICleanupManager>();
				Recovery.IRecoveryManager recoveryManager = Factory.ObjectProvider.GetInstance<Recovery.IRecoveryManager>();
				ICollectUpdateDataManager collectUpdateDataManager = Factory.ObjectProvider.GetInstance<ICollectUpdateDataManager>();
				Configuration.IParameters parameters = Factory.ObjectProvider.GetInstance<Configuration.IParameters>();

				logger.Information(exception.GetType().Name + " was thrown.");

				// Every InstallationException first pushes its own status to the ops console,
				// whichever branch then handles it.
				if (exception is EikonDMException.InstallationException)
				{
					(exception as EikonDMException.InstallationException).SetStatusOpsConsole();

					var needCollectData = (exception as EikonDMException.InstallationException).CollectDataIsNeeded;
				}

				// Delta registry files are cleaned up for every exception except the
				// running-process one.
				if (!(exception is EikonDMException.CheckRunningProcessesException))
				{
					Factory.ObjectProvider.GetInstance<Tools.EikonDMProcess.IEikonDMProcess>().CleanupDeltaRegFiles();
				}

				// Another run holds the mutex: no collect data is recorded, and a pending
				// installation gets its product started again.
				if (exception is EikonDMException.InstallationMutexException)
				{
					logger.Information(messageManager.GetMessage("DEPLOYMENT_RUNNING_MSG"));

					// Install info may not be available when the mutex check fails, so step
					// counters fall back to 0, 0.
					if (packageInstallationInfo != null)
					{
						warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, -10);
					}
					else
					{
						warningHandler.FinishExecution(0, 0, -10);
					}

					if (PackageInstallerManager.IsPendingInstallation())
					{
						new StartProductForPendingTask().Run();
					}

					return -10;
				}
				else if (exception is EikonDMException.NotMatchInstallationTypeException)
				{
					var e = exception as EikonDMException.NotMatchInstallationTypeException;
					if (e.locations != null)
					{
						warningHandler.SetData("OTHER_INSTALL_INSTANCES", e.locations);
					}
					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, -502);

					// Both paths return -502; only the collect-data case records the code and the
					// exception's blocked-by state.
					if (!e.CollectDataIsNeeded)
					{
						return -502;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.ReturnCode = -502;
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = e.CollectDataBlockedByState;

						return -502;
					}
				}
				else if (exception is EikonDMException.SystemTestExcpetion)
				{
					// The code comes from the exception; cleanup runs, but the UI is not finished
					// here.
					var errorCode = (exception as EikonDMException.SystemTestExcpetion).ErrorCode;

					collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
					collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.PrerequisiteFailed;

					cleanupManager.DoCleanup();

					return errorCode;
				}
				else if (exception is EikonDMException.DirectWorkflowNotFoundException)
				{
					logger.Error("DirectWorkflow.xml is not found.");

					collectUpdateDataManager.InstallInfo.ReturnCode = -320;
					collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.DirectWorkflowIsMissing;

					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, -320);

					cleanupManager.DoCleanup();

					return -320;
				}

				// Resolved here because only the branches below delete folders.
				var directoryComponent = Factory.ObjectProvider.GetInstance<Tools.IO.IDirectory>();
				if (exception is EikonDMException.ExtractEikException)
				{
					logger.Error("Failed to extract EIK packages.");

					collectUpdateDataManager.InstallInfo.ReturnCode = -40;
					collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.FailedToExtractEikFile;

					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, -40);

					// Recursively removes the extracted setup folder before running registered
					// cleanup.
					directoryComponent.Delete(Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>().Path.EikonSetupFolder, true);
					cleanupManager.DoCleanup();

					return -40;
				}
				else if (exception is EikonDMException.DirectWorkflowInvalidException)
				{
					logger.Error("Failed to extract EIK packages.");
					var e = exception as EikonDMException.DirectWorkflowInvalidException;
					int errorCode = e.ErrorCode;
					// An ErrorCode of 0 would read as success, so it is replaced by -330.
					if (errorCode == 0)
					{
						errorCode = -330;
					}

					collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
					if (e.CollectDataIsNeeded)
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = e.CollectDataBlockedByState;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.DirectWorkflowIsMissing;
					}

					// Only code -506 puts a non-empty exception message into the progress text.
					if (!string.IsNullOrEmpty(exception.Message) && errorCode == -506)
					{
						warningHandler.SetProgressText(exception.Message, false);
					}

					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, errorCode);

					// Both the setup folder and the to-install folder are removed recursively.
					directoryComponent.Delete(Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>().Path.EikonSetupFolder, true);
					directoryComponent.Delete(Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>().Path.ToInstallFolder, true);

					cleanupManager.DoCleanup();

					return errorCode;
				}
				else if (exception is EikonDMException.InvalidEikException)
				{
					logger.Error(exception.Message);
					warningHandler.Error(exception.Message);
					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, -40);

					directoryComponent.Delete(Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>().Path.EikonSetupFolder, true);
					cleanupManager.DoCleanup();

					return -40;
				}
				else if (exception is EikonDMException.ManageDirectWorkflowExcecption)
				{
					//ManageDirectWorkFlow failed
					logger.Error(exception.Message);
					warningHandler.Error(exception.Message);
					var e = exception as EikonDMException.ManageDirectWorkflowExcecption;
					// The exception's own code is returned unchanged, even if 0.
					int errorCode = e.ErrorCode;

					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, errorCode);

					collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
					if (e.CollectDataIsNeeded)
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = e.CollectDataBlockedByState;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.DirectWorkflowIsMissing;
					}

					cleanupManager.DoCleanup();

					return errorCode;
				}
				else if (exception is EikonDMException.SmallEikonDmException)
				{
					var errorCode = (exception as EikonDMException.SmallEikonDmException).ErrorCode;
					// Code 10 closes the UI quietly and records no collect data, yet it is still
					// non-zero, so Run reports "OnInstallFailed,10".
					if (errorCode == 10)
					{
						logger.Information(exception.Message);
						warningHandler.SetData("CLOSE_UI", string.Empty);
					}
					else
					{
						collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep;

						logger.Error(exception.Message);
						warningHandler.Error(exception.Message);
						warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, errorCode);
					}
					return errorCode;
				}
				else if (exception is EikonDMException.UpgradeException)
				{
					var e = exception as EikonDMException.UpgradeException;
					var errorCode = e.ErrorCode;

					collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
					if (e.CollectDataIsNeeded)
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = e.CollectDataBlockedByState;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.Unknown;
					}

					// Code 500 is shown as a warning and deletes the setup folder; other codes are
					// shown as errors.
					if (errorCode == 500)
					{
						logger.Warning(exception.Message);
						warningHandler.Warning(exception.Message);
						directoryComponent.Delete(Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>().Path.EikonSetupFolder, true);
					}
					else
					{
						logger.Error(exception.Message);
						warningHandler.Error(exception.Message);
					}


					if (packageInstallationInfo != null)
					{
						warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, errorCode);
					}
					else
					{
						warningHandler.FinishExecution(0, 0, errorCode);
					}

					// Restores the previous product if one is marked for recovery; the result does
					// not change the returned code.
					Recover();

					return errorCode;
				}
				else if (exception is EikonDMException.CheckRunningProcessesException)
				{
					logger.Warning(exception.Message);
					warningHandler.SetData("PROCESS_RUNNING", string.Empty);
					warningHandler.FinishExecution(0, 0, 0);
					collectUpdateDataManager.InstallInfo.IsSwitchLater = true;
					collectUpdateDataManager.InstallInfo.ReturnCode = 0;
					var e = (exception as EikonDMException.CheckRunningProcessesException);
					if (e.CollectDataIsNeeded)
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = e.CollectDataBlockedByState;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.BlockingProcessOtherProcess;
					}

					directoryComponent.Delete(Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>().Path.ToInstallFolder, true);

					return 0;
				}
				else if (exception is EikonDMException.PendingInstallationException)
				{
					var e = exception as EikonDMException.PendingInstallationException;
					int errorCode = e.ErrorCode;

					logger.Warning("ErrorCode: " + errorCode);
					logger.Warning(exception.Message);
					collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
					if (e.CollectDataIsNeeded)
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = e.CollectDataBlockedByState;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep;
					}

					//Remove pending element, only in startpendingProgram and rerunpendingsetup
					new PackageInstallerTask.RemovePendingElements.RemoveCurrentPendingElementTaskNoThrow().Run();

					Recover();

					new StartProductForPendingTask().Run();

					return errorCode;
				}
				else if (exception is EikonDMException.RecoveryNeededWhenFailedToUninstallException)
				{
					// Recovery runs before logging, and -953 is returned whatever Recover reports.
					Recover();

					logger.Error(exception.Message);

					collectUpdateDataManager.InstallInfo.ReturnCode = -953;
					var e = exception as EikonDMException.RecoveryNeededWhenFailedToUninstallException;
					if (e.CollectDataIsNeeded)
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = e.CollectDataBlockedByState;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.Unknown;
					}

					warningHandler.Error(exception.Message);
					// With no install info the UI is not finished in this branch.
					if (packageInstallationInfo != null)
					{
						warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, -953);
					}
					return -953;
				}
				else if (exception is EikonDMException.RerunException)
				{
					//logs already done where exceptin was thrown

					var errorCode = (exception as EikonDMException.RerunException).ErrorCode;

					logger.Information("ErrorCode: " + errorCode);
					logger.Information(exception.Message);
					collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
					collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.FailedInRunStep;

					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, errorCode);
					return errorCode;
				}
				else if (exception is EikonDMException.RollbackException)
				{
					var errorCode = (exception as EikonDMException.RollbackException).ErrorCode;

					// -501 means the product cannot be rolled back and is logged as a warning, not
					// an error.
					if (errorCode == -501)
					{
						logger.Warning("Cannot rollback product with : {0}", exception.Message);
					}
					else
					{
						logger.Error("ErrorCode: " + errorCode);
						logger.Error(exception.Message);
					}

					warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, errorCode);

					return errorCode;
				}
				else if (exception is EikonDMException.PreprationFailedException)
				{
					var preprationFailedException = exception as EikonDMException.PreprationFailedException;
					var preprationFailedExceptionErrorCode = preprationFailedException.ErrorCode;

					// When called by the update check, the product folder is deleted only if it
					// exists and the web-start path begins with it, trailing slash removed. For
					// example, a product folder of C:\P\ and a web-start path of C:\P\x match.
					var calledByCheckUpdate = parameters.GetValue("_calledByCheckUpdate").ToBoolean();
					if (calledByCheckUpdate)
					{
						var productPath = packageInstallationInfo.Path.ToInstallFolder;
						var webStartPath = parameters.GetValue("_webStartPath");
						var pathComponent = Factory.ObjectProvider.GetInstance<Tools.IO.IPath>();
						if (!string.IsNullOrWhiteSpace(webStartPath) && webStartPath.StartsWith(pathComponent.RemoveTrailingSlash(productPath)) && directoryComponent.Exists(productPath))
						{
							directoryComponent.Delete(productPath, true);
						}
					}

					// IsSwitch is false here, while the generic InstallationException branch sets
					// it to true.
					collectUpdateDataManager.InstallInfo.IsSwitch = false;
					collectUpdateDataManager.InstallInfo.ReturnCode = preprationFailedExceptionErrorCode;
					if (preprationFailedException.CollectDataIsNeeded)
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = preprationFailedException.CollectDataBlockedByState;
					}
					else
					{
						collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.UnspecifiedError;
					}

					cleanupManager.DoCleanup();
					warningHandler.FinishExecution(0, 0, preprationFailedExceptionErrorCode);
					return preprationFailedExceptionErrorCode;
				}
				else
				{
					// -2 is kept for exceptions that are not InstallationException, such as
					// NotImplementedException from a missing override.
					int errorCode = -2;
					if (exception is EikonDMException.InstallationException)
					{
						logger.Error(exception.Message);
						var installationException = exception as EikonDMException.InstallationException;
						errorCode = installationException.ErrorCode;

						collectUpdateDataManager.InstallInfo.IsSwitch = true;
						collectUpdateDataManager.InstallInfo.ReturnCode = errorCode;
						if (installationException.CollectDataIsNeeded)
						{
							collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = installationException.CollectDataBlockedByState;
						}
						else
						{
							collectUpdateDataManager.InstallInfo.UpgradeBlockedByState = Model.UpgradeBlockedByState.UnspecifiedError;
						}
					}

					//not a task exception but need to recover
					if (recoveryManager.ToBeRecoveryProduct == null)
					{
						cleanupManager.DoCleanup();
					}
					else
					{
						warningHandler.Warning(messageManager.GetMessage("DoRecover_MSG"));

						errorCode = Recover() == 0 ? -953 : -952;
					}

					if (packageInstallationInfo != null)
					{
						// Pending installs drop their pending element and restart the product
						// before the UI is finished.
						if (packageInstallationInfo.IsPendingInstall)
						{
							new PackageInstallerTask.RemovePendingElements.RemoveCurrentPendingElementTaskNoThrow().Run();
							new StartProductForPendingTask().Run();
						}

						warningHandler.FinishExecution(packageInstallationInfo.CurrentStep, packageInstallationInfo.TotalStep, errorCode);
					}
					else
					{
						warningHandler.FinishExecution(0, 0, errorCode);
					}
					return errorCode;
				}
			}
		}

		/// <summary>
		/// Returns 0 when nothing is marked for recovery, otherwise the recovery manager's result.
		/// </summary>
		private int Recover()
		{
			Recovery.IRecoveryManager recoveryManager = Factory.ObjectProvider.GetInstance<Recovery.IRecoveryManager>();
			if (recoveryManager.ToBeRecoveryProduct != null)
			{
				return recoveryManager.RecoverPreviousProduct();
			}
			return 0;
		}

		/// <summary>
		/// Prefers the install id from the root XML of an installed 4X product. A fresh GUID in
		/// braces format is used when there is no such product or the id is blank.
		/// </summary>
		private static string GetInstallationGuid()
		{
			var productManager = Factory.ObjectProvider.GetInstance<IProductManager>();
			var currentProduct = productManager.GetCurrentProduct() as Data.Product.Product4X;
			var installId = Guid.NewGuid().ToString("B");
			if (currentProduct == null)
			{
				return installId;
			}
			var eikonRoot = productManager.GetInstallInfo().EikonRootXml.InstallId;
			if (!String.IsNullOrWhiteSpace(eikonRoot))
			{
				return eikonRoot;
			}

			return installId;
		}

		/// <summary>
		/// Sends the result message to the "UpdateManualUI" pipe.
		/// </summary>
		protected virtual void SendInstallResultCallback(string message)
		{
			Factory.ObjectProvider.GetInstance<IPipeManager>().SendToPipe("UpdateManualUI", message);
		}

		/// <summary>
		/// Logs and shows the invalid folder, then always throws. The exception carries the
		/// PreprarationFailed state and ops-console step details.
		/// </summary>
		protected void ThrowAppTempFolderException(string appTempFolder)
		{
			var message = String.Format("The USERCONFIGFOLDER value is invalid: \"{0}\"", appTempFolder);
			var logger = Factory.ObjectProvider.GetInstance<Log.ILogger>();

			logger.Error(message);
			Factory.ObjectProvider.GetInstance<UI.IUIObject>().Warning(message);
			throw new EikonDMException.InstallationException(message)
			{
				CollectDataBlockedByState = Model.UpgradeBlockedByState.PreprarationFailed,
				OpsConsoleStep = "EKNUPGPRST",
				OpsConsoleStatus = "Error (Invalid AppTempFolder)"
			};
		}

		/// <summary>
		/// A value counts only when its source is not "default". A non-empty USERCONFIGFOLDER wins
		/// over LOCALCACHEFOLDER, and either result passes through EndWithBackSlash.
		/// </summary>
		protected string GetAppTempFolderFromCommandline()
		{
			using (var log = new Log.BlocLog("PackageInstaller.GetAppTempFolderFromCommandline"))
			{
				var parameters = Factory.ObjectProvider.GetInstance<Configuration.IParameters>();
				var localCacheFolder = parameters.IsFrom("LOCALCACHEFOLDER") != "default" ? parameters.GetValue("LOCALCACHEFOLDER") : String.Empty;
				var userConfigFolder = parameters.IsFrom("USERCONFIGFOLDER") != "default" ? parameters.GetValue("USERCONFIGFOLDER") : String.Empty;
				var appTempFolder = String.IsNullOrEmpty(userConfigFolder) ? localCacheFolder.EndWithBackSlash() : userConfigFolder.EndWithBackSlash();
				return appTempFolder;
			}
		}
	}
}
