/*
 * Static helpers around the CPBootstrap library: connectToProxyAgent installs the proxy agent as
 * the default proxy through ProxyAgentUtils, while startProxyAgent takes a bootstrap through
 * initialization, provider setup and agent start-up, then terminates it.
 */
using CPBootstrap;
using QUADARIO.EikonUpdater.Utilities;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM
{
    class ProxyAgent
    {
        public static void connectToProxyAgent()
        {
            ProxyAgentUtils.installProxyAgentAsDefaultProxy();
        }

        public static void startProxyAgent()  {
           
            BootstrapContext context = new BootstrapContext();
            Bootstrap bootstrap = new Bootstrap();
            
            bootstrap.Context = context;

            context.ComputeBasicSettingsValues();
            bootstrap.Initialize(); // will call context.Initialize()
            bootstrap.InitializeProviders();
            bootstrap.StartEikonLibAgent();
            bootstrap.StartProxyAgent(); // this is what we want
            bootstrap.Terminate();

            
            return;

        }
    }
}
