/*
 * INSL add-on runner whose MSI step writes shortcuts and control-panel properties instead of
 * running an .msi; registration files are still applied.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForINSLAddonLessMsi : EikRunnerForINSLAddon
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForINSLAddonLessMsi.InstallMSI"))
            {
                InstallShortcutAndControlPanel();
            }
        }
    }
}
