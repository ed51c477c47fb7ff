/*
 * Package-installer step that shows a progress message, then has the configuration manager load
 * the current configuration, followed by the input configuration. Both loads sit in virtual
 * methods, so a subclass can replace either one.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class LoadConfigurationTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("LoadConfigurationTask.Run"))
            {
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                var messageService = ObjectProvider.GetInstance<IMessagesManager>();
                uiObject.SetProgressText(messageService.GetMessage("LoadConfiguration_MSG"), true);

                LoadCurrentConfiguration();
                LoadInputConfiguration();
            }
            // Returns 0 whenever both loads come back without throwing.
            return 0;
        }

        protected virtual void LoadInputConfiguration()
        {
          ObjectProvider.GetInstance<IConfigurationManager>().LoadInputConfiguration();
        }

        protected virtual void LoadCurrentConfiguration()
        {
          ObjectProvider.GetInstance<IConfigurationManager>().LoadCurrentConfiguration();
        }
    }
}
