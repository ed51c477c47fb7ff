/*
 * Runs product configuration through IConfigurationManager.ConfigureAll, times it under
 * ops-console code "EKNRECONF", updates the progress text, and returns ConfigureAll's result as
 * the task result.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class ConfigureProductTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("ConfigureProductTask.Run"))
            {
                ICollectOpsConsoleDataInstallInfo opsConsoleData = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                opsConsoleData.StartCollectTimeForProcess("EKNRECONF");
                IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
                IMessagesManager messages = ObjectProvider.GetInstance<IMessagesManager>();
                ui.SetProgressText(messages.GetMessage("ConfiguringProgress_MSG"), true);
                // The progress level is raised only for the duration of ConfigureAll and lowered
                // right after, so progress reported during configuration sits one level deeper.
                ui.IncreaseProgressLevel();

                int res = ObjectProvider.GetInstance<IConfigurationManager>().ConfigureAll();

                ui.DecreaseProgressLevel();

                // The success text is shown only for a result of 0. Any other value is passed back
                // unchanged, with no message.
                if (res == 0)
                {

                    ui.SetProgressText(EikonDM.Instance.GetMessage("ConfigurationSuccess_MSG"), true);

                }

                // The timer is stopped on both the success and the non-zero path before the result
                // is returned.
                opsConsoleData.StopCollectTimeForProcess("EKNRECONF");
                return res;
            }
        }
    }
}
