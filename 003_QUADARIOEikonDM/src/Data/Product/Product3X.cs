using System;
using QUADARIO.EikonDM.Data.Component.Eikon3X;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Data.Product
{
    /// <summary>
    /// Eikon 3.x product: only its information is read (to detect, back up and clean it up);
    /// this deployment manager does not install or uninstall it.
    /// </summary>
    public class Product3X : Product
    {
        internal Product3X(EikonPath eikonPath, bool isActive)
            : base(eikonPath)
        {
            BuildInformation(eikonPath, isActive);
            if (EikonXml != null)
            {
                SetCoreComponent(new Eikon3XCore(EikonXml.SetupCacheFolder, this));
            }
            UpdateHistoryXml = new UpdateHistoryXml { Updates = new UpdateNode[0] };
            IsInstalled = EikonXml != null;
        }

        public override int Install()
        {
            throw new NotSupportedException();
        }

        public override int UnInstall()
        {
            throw new NotSupportedException();
        }
    }
}
