/*
 * Holds one shared record of an install run: the backup, current and target product descriptions,
 * the loaded root and update-history XML, the paths being installed and progress flags. Product,
 * XML and path properties have internal setters, while the flags and registry value stay publicly
 * writable.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Controller.Info
{
    internal class InstallInfo : IInstallInfo
    {
        private static InstallInfo _instance;

        internal static InstallInfo Instance
        {
            get
            {
                // Builds the instance on first read when none exists yet.
                _instance = _instance ?? new InstallInfo();
                return _instance;
            }
        }

        internal InstallInfo()
        {
            // Each construction replaces the shared instance, so Instance returns the most
            // recently built object.
            _instance = this;
        }

        public IProductInfo Backup
        {
            get; internal set;
        }


        public IProductInfo Current
        {
            get; internal set;
        }

        public IProductInfo Target
        {
            get; internal set;
        }

        public EikonRootXml EikonRootXml
        {
            get; internal set;
        }

        public UpdateHistoryXml UpdateHistoryXml
        {
            get; internal set;
        }

        public EikonPath InstallingPaths
        {
            get; internal set;
        }

        public bool IsCmdInstallLocalizationAddOn
        {
            get; set;
        }

        public bool IsSwitchCompleted
        {
            get; set;
        }

        public bool IsRecovered
        {
            get; set;
        }

        public UpdateRegistryValue UpdateRegistryValue
        {
            get; set;
        }
    }
}
