/*
 * Package-installer step that builds a public API installer for the product given at construction
 * and runs it, passing back the installer's result.
 */
using QUADARIO.EikonDM.Controller.PublicAPI;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
  internal class InstallPublicAPITask : PackageInstallerTask
  {
    private readonly Product4X _product;

    internal InstallPublicAPITask(Product4X product)
    {
      _product = product;
    }

    internal override int Run()
    {
      using (new BlocLog("InstallPublicAPITask.Run"))
      {
        var publicApiInstaller = new PublicAPIInstaller(_product);
        // An unsupported product counts as success and returns 0 without installing anything.
        return !publicApiInstaller.IsSupported ? 0 : publicApiInstaller.Install();
      }
    }
  }
}
