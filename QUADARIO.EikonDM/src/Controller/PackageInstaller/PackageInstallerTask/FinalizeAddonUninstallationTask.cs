/*
 * Ends an add-on uninstallation step by hiding the details view, lowering the UI progress level by
 * one and returning 0.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class FinalizeAddonUninstallationTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (var log = new BlocLog("FinalizeAddonUninstallationTask.Run"))
            {
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                uiObject.SetData("HIDE_DETAILS", "");
                // This matches the IncreaseProgressLevel call in
                // InitializeAddonUninstallationTask, which keeps the level balanced across the
                // step.
                uiObject.DecreaseProgressLevel();
                return 0;
            }
        }
    }
}
