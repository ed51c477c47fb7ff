/*
 * Registry-only variant of the Insertlink add-on. Install and Uninstall run only the inherited
 * registry steps. Its .reg arguments are built from the stored setup path and the target Eikon
 * install folder, so no Product is needed.
 */
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Data.Component.Eikon4X;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
	class InsertlinkAddonRegistryOnly : InsertlinkAddon
    {
        private readonly string _setupPath;

        internal InsertlinkAddonRegistryOnly(string setupPath, bool isPerMachine, bool is64Bit)
            : base(setupPath, isPerMachine, is64Bit)
        {
            _setupPath = setupPath;
        }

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
            IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
            EikonPath eikonPath = productManager.GetTargetEikonPath();
            // The target install folder comes from the product manager, not from Product.Info,
            // which the parent class uses instead.
            RegFileArguments args = RegistryTool.PrepareRegFileArguments(_setupPath, eikonPath.InstallFolder, "DFO", "", "");

            return args;
        }
	}
}
