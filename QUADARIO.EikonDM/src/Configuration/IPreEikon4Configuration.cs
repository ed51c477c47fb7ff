/*
 * Declares a configuration view of a product: its name, MSI product code and version, folder
 * paths, install type, IDs, feature flags, add-on database lists and install state. It also
 * declares one method, InitializeFromFile, which takes a file path.
 */
using System.Collections.Generic;

namespace QUADARIO.EikonDM.Configuration
{
    public interface IPreEikon4Configuration
    {
        string Name { get; }
        string MSIProductCode { get; }
        string MSIProductVersion { get; }
        string FolderName { get; }
        string InstallFolder { get; }
        string ConfigFolder { get; }
        string ConfigMachineFolder { get; }
        string SetupCacheFolder { get; }
        string LogFolder { get; }
        string LogFolderExpand { get; }
        string LocalCacheFolder { get; }
        string LocalCacheFolderExpand { get; }
        string InstallType { get; }
        string ExcelTarget { get; }
        string ProductID { get; }
        string FriendlyVersionName { get; }
        string InstallID { get; }
        string PathToTRDXML { get; }
        bool IsProductInstalled { get; }
        /// <summary>
        /// IsRollback is the only member with a setter, so callers can change only this value
        /// directly.
        /// </summary>
        bool IsRollback { get; set; }
        bool FeatureUpdateService { get; }
        bool FeaturePublicApi { get; }
        List<string> PreEikon4AddonDatabase { get; }
        List<string> PreEikon4AddonDatabaseNoVersion { get; }
        string VersionDesktop { get; }
        bool IsServiceInstalled { get; }
        string EikonMajorVersionFriendlyName { get; }

        /// <summary>
        /// The interface does not say what the properties hold before this call.
        /// </summary>
        void InitializeFromFile(string pathToTRDXML);
    }
}
