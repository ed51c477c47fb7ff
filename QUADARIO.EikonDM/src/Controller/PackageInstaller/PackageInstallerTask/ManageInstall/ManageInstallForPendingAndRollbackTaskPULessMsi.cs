/*
 * Per-user pending and rollback install for installations without MSI. It reuses the loop shared
 * by the other pending-and-rollback tasks on top of ManageInstallFreshPackageTaskPULessMsi, whose
 * GetEikRunner decides the runner types. Packages install one by one, and a non-zero runner code
 * ends the batch with PendingInstallationException.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Data.Xml;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.EikonDMProcess;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using EikonDMException;

    /// <summary>
    /// Manage Install For PendingAndRollback
    /// </summary>
    internal class ManageInstallForPendingAndRollbackTaskPULessMsi : ManageInstallFreshPackageTaskPULessMsi
    {
        /// <summary>
        /// Install Package
        /// </summary>
        /// <returns>valid return code</returns>
        protected override int DoInstallPackage()
        {
            using (var traceBloc = new BlocLog("ManageInstallForPendingAndRollbackTaskPULessMsi.DoInstallPackage"))
            {
                // Process to install each package
                var packageInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messageManager = ObjectProvider.GetInstance<IMessagesManager>();
                // Each package's progress text is shown before its runner starts, so the UI names
                // the package that failed.
                foreach (var eikInfo in packageInfo.EikInfos)
                {
                    uiObject.SetProgressText(messageManager.GetMessage("PROCESS_FILE_PROGRESS_MSG",
                        new[] { eikInfo.InstallWorkflow.PackageName }), true);

                    // A new runner is built for each package and run at once; it is not kept on
                    // eikInfo.
                    int returnCode = GetEikRunner(eikInfo).Run();
                    if (returnCode != 0)
                    {
                        // Later packages in EikInfos are skipped once one fails.
                        throw new PendingInstallationException(returnCode, "Failed to upgrade package : " + eikInfo.InstallWorkflow.PackageName);
                    }
                }

                // Reached only after all runners succeed or when there are no packages.
                return 0;
            }
        }
    }
}
