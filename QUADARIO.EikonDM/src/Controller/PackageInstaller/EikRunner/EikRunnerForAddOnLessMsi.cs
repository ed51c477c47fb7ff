/*
 * Add-on runner without an MSI: Run's first step writes shortcuts and control-panel properties
 * instead of searching for and running an .msi.
 */
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForAddOnLessMsi : EikRunnerForAddOn
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForAddOnLessMsi.InstallMSI"))
            {
                InstallShortcutAndControlPanel();
            }
        }
    }
}
