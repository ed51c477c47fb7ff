using System.Configuration;

namespace QUADARIO.EikonUpdater
{
    /// <summary>
    /// Reads the updater's settings from the program's configuration file.
    /// </summary>
    public class ConfigReader
    {
        /// <summary>
        /// Update server of the downloads whose caller names none (DownloadPackage,
        /// DownloadUpgradePackage): the "UpdateServerURL" application setting.
        /// </summary>
        internal string UpdateServerURL
        {
            get { return ConfigurationManager.AppSettings["UpdateServerURL"]; }
        }
    }
}
