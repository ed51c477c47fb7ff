/*
 * Has the product manager run its switchover tool and always reports success with 0. Any failure
 * can only surface as an exception from that call.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class RunSwitchoverToolTask :PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("RunSwitchoverToolTask.Run"))
            {
                ObjectProvider.GetInstance<IProductManager>().RunSwitchoverTool();

                return 0;
            }
        }
    }
}
