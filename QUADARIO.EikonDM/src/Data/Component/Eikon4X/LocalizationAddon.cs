/*
 * Localization add-on whose MSI install directory is the product's install root combined with its
 * install name; it is 32-bit unless stated otherwise.
 */
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
	class LocalizationAddon : Eikon4XAddon
	{
        internal LocalizationAddon(string setupPath, bool isPerMachine, bool is64Bit = false)
            : base(setupPath, isPerMachine, is64Bit)
		{
		}

        protected override string GetMsiInstallDir()
        {
            return PathTool.Combine(Product.Info.Paths.InstallRootFolder,
                                    Product.Info.InstallName);
        }
	}
}
