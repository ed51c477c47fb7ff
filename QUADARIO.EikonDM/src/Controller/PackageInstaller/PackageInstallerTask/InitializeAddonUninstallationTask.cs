/*
 * Opens an add-on uninstallation step: it shows the uninstalling progress text, raises the UI
 * progress level, shows the progress bar, hides the details and returns 0.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class InitializeAddonUninstallationTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (var log = new BlocLog("InitializeAddonUninstallationTask.Run"))
            {
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messageMgr = ObjectProvider.GetInstance<IMessagesManager>();

                uiObject.SetProgressText(messageMgr.GetMessage("UninstallingProgress_MSG"), true);
                // The level raised here is lowered again by FinalizeAddonUninstallationTask, so
                // both tasks must run for it to stay balanced.
                uiObject.IncreaseProgressLevel();
                uiObject.SetData("SHOW_PROGRESSBAR", "");
                uiObject.SetData("HIDE_DETAILS", "");

                return 0;
            }
        }
    }
}
