/*
 * Product generations; Eikon3 is 0, so an unset value reads as Eikon3.
 */
namespace QUADARIO.EikonDM.Data.Product
{
    public enum ProductClass
    {
        Eikon3,
        Eikon4
    }
}
