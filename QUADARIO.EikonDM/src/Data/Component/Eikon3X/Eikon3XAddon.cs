/*
 * Ties an add-on installation XML and its 3.x product to a component at a setup path; install and
 * uninstall come from Eikon3XComponent.
 */
namespace QUADARIO.EikonDM.Data.Component.Eikon3X
{
    internal class Eikon3XAddon : Eikon3XComponent
    {
        private readonly Xml.AddOnInstallationXml anAddOnInstallationXml;
        private readonly Product.Product3X product;

        public Eikon3XAddon(string setupPath, Xml.AddOnInstallationXml anAddOnInstallationXml, Product.Product3X product)
            : base(setupPath)
        {
            this.anAddOnInstallationXml = anAddOnInstallationXml;
            this.product = product;
        }
    }
}
