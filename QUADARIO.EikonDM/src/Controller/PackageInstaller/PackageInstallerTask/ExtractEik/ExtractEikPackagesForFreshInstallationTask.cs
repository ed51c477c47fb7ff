using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ExtractEik {
	/// <summary>
	/// Validation rules for a fresh installation: one product at most, no delta package, and
	/// add-ons only alongside a product they fit.
	/// </summary>
	class ExtractEikPackagesForFreshInstallationTask : ExtractEikPackagesTask {
		protected override ValidateInstallWorkflowResult ValidateInstallWorkflow(InstallWorkflow installWorkflow) {
			using var _ = new BlocLog("ExtractEikPackagesForFreshInstallationTask.ValidateInstallWorkflow");


			var result = base.ValidateInstallWorkflow(installWorkflow);
			if (result.ErrorCode != 0)
				return result;

			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var logger = ObjectProvider.GetInstance<ILogger>();
			var eikInfos = packageInstallationInfo.EikInfos;

			// Customer Reference Architecture is generated on demand and included in the package by default.
			// For Customer Reference Architecture, we can't do the validation so we directly do the processes for the installation and
			// return dirctly since don't need to do the other validations.
			if (IsOnlySmallEikonDM(installWorkflow) && eikInfos.Count == 0) {
				logger.Information("Stop validating the eik files since customized Core package is in the package.");

				// We need to send the message to the installer to stop extracting the other eik files.
				return new ValidateInstallWorkflowResult() { ErrorCode = 10 };
			}

			// If this install workflow is for Addon, we do more validation.
			if (installWorkflow.PackageType == "Addon") {
				// Add-on checks read EikInfos, so the product must come earlier in the workflow
				// than its add-ons; otherwise the add-on fails with -330.
				result = ValidateInstallWorkflowForAddonNoDash(installWorkflow);
				if (result.ErrorCode != 0)
					return result;
			}

			// If this install workflow is for Product, we do more validation.
			if (installWorkflow.PackageType == "Product") {
				var collector = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
				// Recorded before product validation, so the data is set even when that validation
				// then fails.
				collector.InstallInfo.IsProductToInstall = true;
				collector.InstallInfo.EikonVersion = installWorkflow.PackageVersion;

				result = ValidateInstallWorkflowForProduct(installWorkflow);
				if (result.ErrorCode != 0)
					return result;
			}

			return new ValidateInstallWorkflowResult {
				ErrorCode = 0
			};
		}

		/// <summary>
		/// A fresh install always rejects delta packages with -330.
		/// </summary>
		protected virtual ValidateInstallWorkflowResult CheckDiffPackageInstallation(InstallWorkflow installWorkflow) {
			ObjectProvider.GetInstance<ILogger>().Error("Invalid DirectWorflow.xml : Cannnot install the delta package for the fresh installation.");
			return new ValidateInstallWorkflowResult {
				ErrorCode = -330
			};
		}

		private static bool IsOnlySmallEikonDM(InstallWorkflow installWorkflow) {
			EikInformation eikInfo = new EikInformation() { InstallWorkflow = installWorkflow };
			return eikInfo.IsSmallEikonDM();
		}

		protected virtual ValidateInstallWorkflowResult ValidateInstallWorkflowForAddonNoDash(InstallWorkflow installWorkflow) {
			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var logger = ObjectProvider.GetInstance<ILogger>();
			var eikInfos = packageInstallationInfo.EikInfos;

			// Check if EikonVersion is set for Addon.
			if (string.IsNullOrWhiteSpace(installWorkflow.EikonVersion) || string.IsNullOrWhiteSpace(installWorkflow.PackageVersion) || string.IsNullOrWhiteSpace(installWorkflow.StringId)) {
				logger.Error("Invalid DirectWorflow.xml : Required information is not set in the addon package.");
				return new ValidateInstallWorkflowResult {
					ErrorCode = -330
				};
			}

			var result = CheckCoreListFromEikInfo();
			if (result.ErrorCode != 0)
				return result;

			// Check the EikonVersion needed for Addon and the version of Core in the DirectWorkflow.
			var eikonVersion = new System.Version(installWorkflow.EikonVersion);
			// Compared against the first core in EikInfos. For example, an add-on needing 4.0.5
			// with core 4.0.10 passes, because each part is compared as a number.
			var productFullVersion = new System.Version(GetTargetPackageVersion());
			if (productFullVersion < eikonVersion) {
				logger.Error("Invalid DirectWorflow.xml : The required product version for Addon is not found.");
				return new ValidateInstallWorkflowResult {
					ErrorCode = -330
				};
			}

			// If this is MS Addon, check there're another MS Addon in EikInfo...
			if ((installWorkflow.StringId.StartsWith("MSPRET"))) {
				var msAddons = eikInfos.GetAddonList("MSPRET");
				if (msAddons.Count != 0) {
					return new ValidateInstallWorkflowResult {
						ErrorCode = -507
					};
				}
			}

			// Check if the architecutre of this MS office is same with the target of Addon
			if (installWorkflow.ExcelTarget != "ANY" && installWorkflow.ExcelTarget != GetExcelTarget()) {
				logger.Error(string.Format("Invalid DirectWorflow.xml: {0} does not match with Microsoft Office.", installWorkflow.PackageName));
				return new ValidateInstallWorkflowResult {
					ErrorCode = -330
				};
			}

			// Everything done.
			return new ValidateInstallWorkflowResult {
				ErrorCode = 0
			};
		}

		protected virtual ValidateInstallWorkflowResult CheckCoreListFromEikInfo() {
			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var logger = ObjectProvider.GetInstance<ILogger>();
			var eikInfos = packageInstallationInfo.EikInfos;

			var coreList = eikInfos.GetCoreList();
			if (coreList.Count == 0) {
				logger.Error("Invalid DirectWorflow.xml : Addon is going to be installed without any products.");
				return new ValidateInstallWorkflowResult {
					ErrorCode = -330
				};
			}

			// Everything done.
			return new ValidateInstallWorkflowResult {
				ErrorCode = 0
			};
		}

		protected virtual ValidateInstallWorkflowResult ValidateInstallWorkflowForProduct(InstallWorkflow installWorkflow) {
			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var logger = ObjectProvider.GetInstance<ILogger>();
			var eikInfos = packageInstallationInfo.EikInfos;

			var coreList = eikInfos.GetCoreList();
			// A product is accepted only while no core is recorded yet, so a second product fails
			// with -330.
			if (coreList.Count != 0) {
				logger.Error("Invalid DirectWorflow.xml : More than one product is going to be installed.");
				return new ValidateInstallWorkflowResult {
					ErrorCode = -330
				};
			}

			// If diff package is specified, check the delta package installation.
			if (installWorkflow.PackageBinaryType == "Diff") {
				return CheckDiffPackageInstallation(installWorkflow);
			}

			return new ValidateInstallWorkflowResult {
				ErrorCode = 0
			};
		}

		/// <summary>
		/// Assumes at least one core in EikInfos unless the only entry is a standalone core; with
		/// no core, coreList[0] throws.
		/// </summary>
		protected override void SetTargetVersionAndExcelTarget() {
			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var eikInfos = packageInstallationInfo.EikInfos;

			// Didn't install product.
			if (eikInfos.Count == 1 && eikInfos[0].IsSmallEikonDM())
				return;

			var coreList = eikInfos.GetCoreList();
			packageInstallationInfo.ExcelTarget = coreList[0].InstallWorkflow.ExcelTarget;
			packageInstallationInfo.TargetVersion = coreList[0].InstallWorkflow.PackageVersion;
		}

		protected virtual string GetTargetPackageVersion() {
			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var eikInfos = packageInstallationInfo.EikInfos;
			var coreList = eikInfos.GetCoreList();

			// "0" makes any add-on version requirement fail. Callers run CheckCoreListFromEikInfo
			// first, so this case is not reached from there.
			if (coreList.Count == 0)
				return "0";

			return coreList[0].InstallWorkflow.PackageVersion;
		}

		protected virtual string GetExcelTarget() {
			var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
			var eikInfos = packageInstallationInfo.EikInfos;
			var coreList = eikInfos.GetCoreList();

			if (coreList.Count == 0)
				return string.Empty;

			return coreList[0].InstallWorkflow.ExcelTarget;
		}
	}
}
