/*
 * Extends the base product so its EikonXml can be assigned after construction, because the
 * constructor only passes the path and active flag.
 */
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Data.Product
{
    internal class TargetProduct4X : Product4X
    {
        internal TargetProduct4X(
            EikonPath eikonPath,
            bool isActive)
            : base(eikonPath, isActive)
        {
        }

        internal void SetEikonXml(EikonXml theEikonXml)
        {
            EikonXml = theEikonXml;
        }
    }
}
