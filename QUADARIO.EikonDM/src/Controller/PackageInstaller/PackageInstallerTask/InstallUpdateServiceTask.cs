/*
 * Package-installer step that installs the update service for the EikonDM executable of the
 * package being installed, taking the file system, UI, message and service objects from
 * ObjectProvider. It shows a progress message, checks that the executable exists, points the
 * update service at that path and installs it. A missing file and a non-zero install result are
 * both thrown as an UpdateServiceException carrying an ops-console step and status, not returned.
 */
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
  internal class InstallUpdateServiceTask : PackageInstallerTask
  {
    internal override int Run()
    {
      using (new BlocLog("InstallUpdateServiceTask.Run"))
      {
        var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
        var eikonDmExeFilePath = packageInstallationInfo.Path.EikonDMExeFile;

        var uiObject = ObjectProvider.GetInstance<IUIObject>();
        var messageService = ObjectProvider.GetInstance<IMessagesManager>();

        uiObject.SetProgressText(messageService.GetMessage("SUCCESSTOINSTALLUPDATESERVICE_MSG"), true);

        if (!ObjectProvider.GetInstance<IFile>().Exists(eikonDmExeFilePath))
        {
            throw new UpdateServiceException("EikonDM.exe file does not exist.")
            {
              OpsConsoleStep   = "EKNUPGSWST",
              OpsConsoleStatus = "Error (Update Service Failed)"
            };
        }

        var updateService = ObjectProvider.GetInstance<IUpdateService>();

        // Set before Install so the service is installed against the executable just checked.
        updateService.Path = eikonDmExeFilePath;

        var retVal = updateService.Install();
        if (retVal != 0)
        {
            throw new UpdateServiceException("Failed to install the update service.")
            {
              OpsConsoleStep   = "EKNUPGSWST",
              OpsConsoleStatus = "Error (Update Service Failed)"
            };
        }

        ObjectProvider.GetInstance<ILogger>().Information("The update agent has been installed successfully.");
        // This is always 0, since any other result threw above.
        return retVal;
      }
    }
  }
}
