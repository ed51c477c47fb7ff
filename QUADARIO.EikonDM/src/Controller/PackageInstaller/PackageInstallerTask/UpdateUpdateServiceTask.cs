/*
 * Points the update service at the installed EikonDM executable and refreshes the service's
 * display name and description, after first checking that the executable exists. A missing
 * executable or a failed update ends the task with an UpdateServiceException carrying console
 * status fields.
 */
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    /// This class is to provide update service setting tasks.
    /// </summary>
    internal class UpdateUpdateServiceTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("UpdateUpdateServiceTask.Run"))
            {
                IPackageInstallationInfo info = GetInstallationInfo();
                string exeFile = info.Path.EikonDMExeFile;

                // UI update.
                IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
                IMessagesManager messageManager = ObjectProvider.GetInstance<IMessagesManager>();
                // The progress text is set before any check, so it is already shown if the task
                // then throws.
                ui.SetProgressText(messageManager.GetMessage("SUCCESSTOINSTALLUPDATESERVICE_MSG"));

                if (!ObjectProvider.GetInstance<IFile>().Exists(exeFile))
                {
                    throw new UpdateServiceException("EikonDM.exe file does not exist.")
                    {
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Others)"
                    };
                }

                IUpdateService service = ObjectProvider.GetInstance<IUpdateService>();
                // Set Image path.
                bool imagePathUpdated = service.UpdateImagePath(exeFile);
                // Update service display name and description.
                bool displayNameAndDescriptionUpdated = service.UpdateDisplayNameAndDescription();

                if (!(imagePathUpdated && displayNameAndDescriptionUpdated))
                {
                    throw new UpdateServiceException("Failed to install the update service.")
                    {
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Update Service Failed)"
                    };
                }

                ObjectProvider.GetInstance<ILogger>().Information("The update agent has been installed successfully.");
                return 0;
            }
        }
    }
}
