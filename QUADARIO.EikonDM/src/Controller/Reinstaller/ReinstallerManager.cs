/*
 * Picks a reinstaller by the product's runtime type: 4.x products get Product4XReinstaller, 3.x
 * products get Product3xReinstaller, and anything else, including null, yields null.
 */
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.Reinstaller
{
	internal class ReinstallerManager
	{
		internal static ProductReinstaller GetReinstaller(Product product, EikonRootXml eikonRootXml, EikonExeXml eikonExeXml)
		{
			if (product is Product4X)
			{
				return new Product4XReinstaller(product as Product4X, eikonRootXml, eikonExeXml);
			}
			if (product is Product3X)
			{
				return new Product3xReinstaller(product as Product3X);
			}
			// Callers must handle this null before calling Run.
			return null;
		}
	}
}
