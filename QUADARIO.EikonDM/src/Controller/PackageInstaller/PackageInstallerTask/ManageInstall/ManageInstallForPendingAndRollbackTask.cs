/*
 * Installs each pending or rolled-back package by running its runner directly, instead of
 * processing the DirectWorkflow file as the inherited fresh-install step does. Run from
 * ManageInstallFreshPackageTask still wraps this step: it sets the progress text, calls this
 * override, logs the Office add-in registry keys, and throws if the result is non-zero. This
 * override never reaches that check with a failure, because a failing package throws
 * PendingInstallationException straight away.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageInstall
{
    using System.ServiceProcess;

    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Data.Xml;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.EikonDMProcess;
    using QUADARIO.EikonDM.Model;
    using QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner;
    using EikonDMException;

    /// <summary>
    /// Manage Install For PendingAndRollback
    /// </summary>
    internal class ManageInstallForPendingAndRollbackTask : ManageInstallFreshPackageTask
    {
        /// <summary>
        /// Install Package
        /// </summary>
        /// <returns>valid return code</returns>
        protected override int DoInstallPackage()
        {
            using (var traceBloc = new BlocLog("ManageInstallForPendingAndRollbackTask.DoInstallPackage"))
            {
                // Process to install each package
                var packageInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messageManager = ObjectProvider.GetInstance<IMessagesManager>();
                // Packages run one at a time in EikInfos order. The runner is built by the
                // inherited GetEikRunner and is not stored on eikInfo.Runner.
                foreach (var eikInfo in packageInfo.EikInfos)
                {
                    uiObject.SetProgressText(messageManager.GetMessage("PROCESS_FILE_PROGRESS_MSG", 
                        new[] { eikInfo.InstallWorkflow.PackageName }), true);

                    // A new runner is created for each package, and its Run result is the only
                    // signal of success.
                    int returnCode = GetEikRunner(eikInfo).Run();
                    // The first non-zero code stops the loop, so later packages are not attempted.
                    // The code travels in the exception rather than the return value.
                    if (returnCode != 0)
                    {
                        throw new PendingInstallationException(returnCode, "Failed to upgrade package : " + eikInfo.InstallWorkflow.PackageName);
                    }
                }

                // Reached only when every runner returned 0, including when EikInfos is empty.
                return 0;
            }
        }
    }
}
