/*
 * A DataStreamAddon whose Install and Uninstall call only InstallRegistry and UninstallRegistry.
 * Its reg-file arguments do not come from Product: they combine the setup path kept at
 * construction with the target Eikon install folder from the product manager.
 */
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
    internal class DataStreamAddonRegistryOnly : DataStreamAddon
    {
        internal DataStreamAddonRegistryOnly(string setupPath, bool isPerMachine, bool is64Bit) : base(setupPath, isPerMachine, is64Bit)
        {
            _setupPath = setupPath;
        }

        private readonly string _setupPath;

        public override bool Install()
        {
            return InstallRegistry();
        }

        public override bool Uninstall()
        {
            return UninstallRegistry();
        }


        protected override RegFileArguments GetRegFileArguments()
        {
            IProductManager manager = ObjectProvider.GetInstance<IProductManager>();

            EikonPath path = manager.GetTargetEikonPath();
            // Builds the arguments under the fixed "DFO" name, with the last two values left
            // empty.
            RegFileArguments argument = RegistryTool.PrepareRegFileArguments(_setupPath, path.InstallFolder, "DFO", "", "");
            return argument;
        }
    }
}
