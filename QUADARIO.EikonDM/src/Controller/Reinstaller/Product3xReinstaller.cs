/*
 * Reinstaller for 3.x products; its Run always throws NotSupportedException, so no 3.x reinstall
 * takes place.
 */
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Controller.Reinstaller
{
	internal class Product3xReinstaller : ProductReinstaller
	{
		private Product3X product3X;

		public Product3xReinstaller(Product3X product3X)
		{
			this.product3X = product3X;
		}

		internal override int Run()
		{
            throw new System.NotSupportedException();
		}
	}
}
