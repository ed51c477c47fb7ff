/*
 * Package-installer step that ends processes holding files under the current product's folders, so
 * the installer can replace those files. It runs only when the _killDependentProcesses parameter
 * reads as true; then it shows a progress message and hands the folder list to ISystemTool. The
 * folder lookup sits in a virtual method, so a subclass can replace it. Run returns 0 whether or
 * not anything was killed.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
  internal class KillDependentProcessesTask : PackageInstallerTask
  {
    internal override int Run()
    {
      using (new BlocLog("KillDependentProcessesTask.Run"))
      {
        var doKillDependentProcessesValue = ObjectProvider.GetInstance<IParameters>().GetValue("_killDependentProcesses");
        // Any value that ToBoolean does not read as true skips the step and still returns 0 as
        // success.
        if (!doKillDependentProcessesValue.ToBoolean())
            return 0;

        var uiObject = ObjectProvider.GetInstance<IUIObject>();
        var messageService = ObjectProvider.GetInstance<IMessagesManager>();

        uiObject.SetProgressText(messageService.GetMessage("KillDependentProcesses_MSG"), true);

        KillAllDependentProcesses();
      }

      return 0;
    }

    /// <summary>
    /// Kill any process, which keeps the file,  
    /// that the installer is going to replace in order to proceed installation
    /// </summary>
    protected virtual void KillAllDependentProcesses()
    {
      using (new BlocLog("KillDependentProcessesTask.KillAllDependentProcesses"))
      {
        // When there is no current product, parentFolders stays null and is passed on as null; how
        // ForceKillDependentProcesses treats null is up to that tool.
        List<string> parentFolders = null;
        var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
        if (product != null)
        {
          var installRootFolder = product.ProductInfo.Paths.InstallRootFolder;
          var appTempFolder = product.EikonXml.AppTempFolder;
          // Both the install root and the app temp folder are given, so processes using files in
          // either one are targeted.
          parentFolders = new List<string>
          {
            installRootFolder,
            appTempFolder
          };
        }
        ObjectProvider.GetInstance<ISystemTool>().ForceKillDependentProcesses(parentFolders);
      }  
    }
  }
}
