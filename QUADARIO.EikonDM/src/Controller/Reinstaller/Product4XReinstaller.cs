/*
 * Reinstaller for 4.x products: Run builds a RecoveryPackageInstaller from the stored product and
 * root and exe XML descriptions, then returns that installer's code, which is 0 on success or -2
 * when a task threw.
 */
using QUADARIO.EikonDM.Controller.Recovery;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.Reinstaller
{
	internal class Product4XReinstaller : ProductReinstaller
	{
		private readonly Product4X _product4X;
		private readonly EikonRootXml _eikonRootXml;
		private readonly EikonExeXml _eikonExeXml;

		public Product4XReinstaller(Product4X product4X, EikonRootXml eikonRootXml, EikonExeXml eikonExeXml)
		{
			_product4X = product4X;
			_eikonRootXml = eikonRootXml;
			_eikonExeXml = eikonExeXml;
		}

		internal override int Run()
		{
			var recoveryPackageInstaller = new RecoveryPackageInstaller(_product4X, _eikonRootXml, _eikonExeXml);
			return recoveryPackageInstaller.Run();
		}
	}
}
