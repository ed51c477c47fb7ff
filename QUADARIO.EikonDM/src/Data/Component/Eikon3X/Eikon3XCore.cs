/*
 * A 3.x core component; the product argument is accepted but not stored.
 */
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Data.Component.Eikon3X
{
    internal class Eikon3XCore : Eikon3XComponent
    {
        public Eikon3XCore(string setupPath, Product3X product) : base(setupPath)
        {
            
        }
    }
}
