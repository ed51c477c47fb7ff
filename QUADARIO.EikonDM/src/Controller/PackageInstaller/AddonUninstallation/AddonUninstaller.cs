/*
 * Builds the add-on uninstallation run on top of the base installer's task loop. It supplies nine
 * tasks, which run in list order. They validate administrator rights and conditions and stop
 * dependent processes, and the running-process check must pass before the target add-on is
 * uninstalled and history is written. Settings are a machine-wide install type, MSI enabled, and
 * paths taken from the installed 4X product. Two exception types get special handling before, or
 * instead of, the base handler.
 */
using System;
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation
{
	internal class AddonUninstaller : PackageInstaller
	{
		protected override List<PackageInstallerTask.PackageInstallerTask> GetAllTask()
		{
			using (var log = new Log.BlocLog("AddonUninstaller.GetAllTask"))
			{
				// Order matters: the base Run numbers steps by position, and each task runs only
				// if every earlier one returned without throwing.
				var tasks = new List<PackageInstallerTask.PackageInstallerTask>
                {
                    new PackageInstallerTask.ValidateRollbackCondition.ValidateAdministratorGroupTask(),
                    new PackageInstallerTask.Rerun.RerunTask(),
                    new InitializeAddonUninstallationTask(),
                    new ValidateAddonUninstallationConditionTask(),
                    new KillDependentProcessesTask(),
                    new PackageInstallerTask.CheckRunningProcess.CheckingRunningProcessesUntilAllProcessesEnddedTask(),
                    new UninstallTargetAddonTask(),
                    new AppendUpdateHistoryInformationTask(),
                    new FinalizeAddonUninstallationTask()
                };
				return tasks;
			}
		}

		protected override Data.EikonPath4X GetPathObject()
		{
			// Called from the base CreateInstallInfo inside Run's try block, so the exception
			// below reaches HandleInstallationException rather than escaping Run.
			var currentProduct = Factory.ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;

			// The `as` cast also yields null for a current product that is not a Product4X, so
			// that case is reported as no product installed.
			if (currentProduct == null)
			{
				throw new EikonDMException.NoProductInstalledException();
			}

			return currentProduct.ProductInfo.Paths as Data.EikonPath4X;
		}

		protected override string InstallType()
		{
			return "MACHINE";
		}

		protected override bool UseMsi()
		{
			return true;
		}

		protected override int HandleInstallationException(Exception exception)
		{
			var logger = Factory.ObjectProvider.GetInstance<Log.ILogger>();

			var warningHandler = Factory.ObjectProvider.GetInstance<UI.IUIObject>();
			// Returns 0 without calling the base handler, so none of the base cleanup, UI
			// finishing or collect-data updates run, and Run reports OnInstallCompleted.
			if (exception is EikonDMException.CheckRunningProcessesException)
			{
				logger.Warning(exception.Message);
				//Will be parse in DP code, do not modify UpdateMachineErrorCode.UI
				return 0; //check failed
			}
			else if (exception is EikonDMException.NoTargetAddonProvidedException)
			{
				// Hides the progress bar and shows the no-match message, then still falls through
				// to the base handler for the error code.
				warningHandler.SetData("HIDE_PROGRESSBAR", "");
				warningHandler.Error(Factory.ObjectProvider.GetInstance<IMessagesManager>().GetMessage("NO_MATCH_ADDON_ID_MSG"));
			}

			return base.HandleInstallationException(exception);
		}
	}
}
