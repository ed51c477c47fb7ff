/*
 * Per-user INSL runner whose MSI step writes shortcuts and control-panel properties instead of
 * running an .msi.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    internal class EikRunnerForINSLAddonPULessMsi : EikRunnerForINSLAddonPU
    {
        protected override void InstallMSI()
        {
            using (new BlocLog("EikRunnerForINSLAddonPULessMsi.InstallMSI"))
            {
                InstallShortcutAndControlPanel();
            }
        }
    }
}
