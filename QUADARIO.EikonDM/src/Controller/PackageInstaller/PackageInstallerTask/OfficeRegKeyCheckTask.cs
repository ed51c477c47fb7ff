/*
 * Checks for an empty type-library registry key that stops the add-in from loading and logs a
 * warning when the check returns true. The check never blocks installation: Run returns 0 either
 * way, and the path it receives through the out parameter is not used.
 */
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask {
	class OfficeRegKeyCheckTask : PackageInstallerTask {
		/// <summary>
		/// Check whether the registry key HKCR\TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}\2.8 exists.
		/// </summary>
		internal override int Run() {
			using var _ = new BlocLog("OfficeRegKeyCheckTask.Run");

			var officeRegKeyPath = string.Empty;
			// Only the returned flag is used to decide whether to warn.
			var result = OfficeInfoUtils.CheckFixRegKeySkype(false, out officeRegKeyPath);
			//if the key exists, we log a warning message
			//this check shouldn't block the installation	

			if (result) {
				// The warning goes to the log only and is not shown in the UI.
				var message = "An empty registry key (\"HKCR\\TypeLib\\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}\\2.8\") that prevents Eikon for Microsoft Office to load correctly in Excel, Word and PowerPoint has been detected. The key should be deleted as per Microsoft recommendation. You can get more information online regarding this key's conflict.";
				ObjectProvider.GetInstance<ILogger>().Warning(message);
			}
						
			return 0;
		}
	}
}
