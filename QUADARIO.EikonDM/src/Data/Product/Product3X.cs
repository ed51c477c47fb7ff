using QUADARIO.EikonDM.Data.Component.Eikon3X;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Data.Product
{
    /// <summary>
    /// Eikon 3.x product: its information is read (to detect, back up and clean it up); install
    /// and uninstall go through its core component.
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

        /// <summary>
        /// As Product4X: -1 when the core install fails, else 0.
        /// </summary>
        public override int Install()
        {
            if (!CoreComponent.Install())
            {
                return -1; //-1 : core install fails
            }
            return 0;
        }

        /// <summary>
        /// As Product4X, the core uninstall runs and its result is ignored.
        /// </summary>
        public override int UnInstall()
        {
            CoreComponent.Uninstall();
            return 0;
        }
    }
}
