/*
 * Reinstalls a 4.x product by running an ordered list of installer tasks that all share one
 * installation description. Run fills a PackageInstallationInfo from the product's paths, install
 * type, Citrix mode, Excel target and version. It then asks GetAllTask for the task list, records
 * the list's length as the total step count, and hands the same info object to each task before
 * running it. GetAllTask decides which tasks appear, and in what order, from the install type and
 * from whether the product version uses MSI.
 */
using System;
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.Cleanup;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRootFiles;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.MigrateWindowShortcuts;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.Recovery
{
	internal class RecoveryPackageInstaller : PackageInstaller.PackageInstaller
	{
		private readonly Product4X _product;
		private readonly EikonRootXml _eikonRootXml;
		private readonly EikonExeXml _eikonExeXml;

		internal RecoveryPackageInstaller(Product4X product, EikonRootXml eikonRootXml, EikonExeXml eikonExeXml)
		{
			_product = product;
			_eikonRootXml = eikonRootXml;
			_eikonExeXml = eikonExeXml;
		}

		internal override int Run()
		{
			try
			{
				PackageInstallationInfo packageInstallInfo;
				List<PackageInstallerTask> taskList;
				// The as-cast leaves Path null when the product's Paths is not an EikonPath4X.
				packageInstallInfo = new PackageInstallationInfo()
				{
					Path = _product.ProductInfo.Paths as EikonPath4X,
					InstallType = _product.ProductInfo.InstallType,
					CitrixMode = _product.ProductInfo.CitrixMode,
					ExcelTarget = _product.EikonXml.ExcelTarget,
					TargetVersion = _product.Info.Version
				};
				taskList = GetAllTask();
				// TotalStep is set before any task runs, so every task sees the full count: 11 for
				// a MACHINE install and 9 otherwise.
				packageInstallInfo.TotalStep = taskList.Count;
				foreach (PackageInstallerTask packageInstallerTask in taskList)
				{
					packageInstallerTask.packageInstallInfo = packageInstallInfo;
					// Tasks run strictly in list order, and an exception from any one of them
					// skips the rest and becomes -2.
					packageInstallerTask.Run();
				}
				// 0 means every task finished without throwing.
				return 0;
			}
			catch (Exception)
			{
				return -2;
			}
		}

		protected override List<PackageInstallerTask> GetAllTask()
		{
			using (var traceLog = new BlocLog("RecoveryPackageInstaller.GetAllTask"))
			{
				#region common tasks

				var returnValue = new List<PackageInstallerTask>
				                  	{
				                  		new ManageVersionConditionTask(),
				                  		new RemoveRootExeFileFor4029AndBelowTask(),
				                  		new CopyRootFilesTaskNoThrow(),
				                  		new ManageRelatedXmlFilesForRecoveryTask(_eikonRootXml, _eikonExeXml),
				                  		new ManageInstallForRecoveryTask(_product),
				                  		new ManageRelatedXmlFilesAfterInstallationTask()				                  		
				                  	};

				#endregion

				#region specific tasks

				// This is an exact, case-sensitive match, so any other install type gets neither
				// extra task and takes the per-user cleanup below.
				if (_product.ProductInfo.InstallType == "MACHINE")
				{
					returnValue.Add(new UpdateUpdateServiceTask());
					returnValue.Add(new InstallPublicAPITask(_product));
				}
				
				// The product version decides whether shortcuts are migrated with the MSI task or
				// with the variant that does without it.
				var useMsiFromVersion = ObjectProvider.GetInstance<IProductManager>().GetUseMsiFromVersion(_product.Info.Version);
				returnValue.Add(useMsiFromVersion
					? (PackageInstallerTask) new MigrateWindowShortcutsTask()
					: new MigrateWindowShortcutsTaskLessMsi());
				
				//Finalisation
				returnValue.Add(new RunSwitchoverToolTask());
				// Cleanup is added last, so it runs only if no earlier task threw.
				returnValue.Add(
					_product.ProductInfo.InstallType == "MACHINE"
						? (PackageInstallerTask) new CleanUpAfterSuccessToInstallTask()
						: new CleanUpAfterSuccessToInstallTaskPU());
				#endregion

				return returnValue;
			}
		}
	}
}
