/*
 * Declares everything the commands, controllers and windows reach on the central EikonDM object.
 * This covers localized messages and folder and path values. It also covers install, uninstall,
 * rollback and update-service operations, and the helper objects for logging, files, registry,
 * MSI, XML, strings, configuration and UI. Most members are read-only; the settable properties and
 * flags are where callers hand state back to the implementation. Operations report their outcome
 * as a bool, as an int, or through text written into a ref parameter, and callers must check
 * whichever form the member uses.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// What the commands, controllers and windows use of the EikonDM class.
    /// </summary>
    public interface IEikonDM
    {
        /// <summary>
        /// GetMessage1 below is the variant that also takes format arguments.
        /// </summary>
        string GetMessage(string messageId);
        /// <summary>
        /// The members with lower-case names hand out helper objects, not values, so callers reach
        /// logging, files and so on through this one object.
        /// </summary>
        IParameters parameters { get; }
        IPreEikon4Configuration PreEikon4Config { get; }
        ISystemUtilities systemUtilities { get; }
        ILogger logger { get; }
        string CurrentVersion { get; }
        /// <summary>
        /// The arguments are a params array, so callers list them inline after the message id.
        /// </summary>
        string GetMessage1(string messageId, params object[] arg);
        IFileUtilities fileUtilities { get; }
        string CommonTrd6Folder { get; }
        string TargetVersionFolder { get; }
        /// <summary>
        /// Settable, like the other flags with a setter, so any caller holding this object can
        /// change it for the callers after it.
        /// </summary>
        bool IsRecovered { get; set; }
        IXmlUtilities xmlUtilities { get; }
        string TargetVersion { get; set; }
        string InstallFolder { get; }
        bool PerMachine { get; }
        bool IsEikon3xInstalled { get; }
        string ToInstallFolder { get; }
        string SetupCacheFolder { get; }
        bool SwitchCompleteFlag { get; set; }
        bool UserIsAdmin { get; }
        Dictionary<string, string> CurrentAddonDatabase { get; }
        string PendingInstallWorkflowPath { get; }
        bool IsInstalled { get; }
        string TempPath { get; }
        string BinFolder { get; }
        string PendingUpdatesPath { get; }
        string[] InstalledVersions { get; }
        string CurrentInstallFolder { get; }
        string ProductName { get; }
        string EikonRootXMLPath { get; }
        /// <summary>
        /// The folder comes back through a ref parameter beside the bool result, so the caller must
        /// assign the variable before the call.
        /// </summary>
        bool GetInstalledFolderFromVersion(string version, ref string folder);
        string ExcelTarget { get; }
        bool IsPendingInstallation();
        bool FreshInstallFlag { get; }
        string CustomerZoneLink { get; }
        string MySolnetoLink { get; }
        IMSIUtilities msiUtilities { get; }
        string HelpLink { get; }
        string ContactUsLink { get; }
        string AboutUsLink { get; }
        string InstallID { get; }
        /// <summary>
        /// All three values are passed by ref, so the implementation may overwrite what the caller
        /// supplied; each must be assigned before the call.
        /// </summary>
        void TryToUseEikonCredentials(ref String server, ref string username, ref string password);
        bool isCmdInstallLocalizationAddOn { get; set; }
        bool IsSilentMode();
        /// <summary>
        /// IsSwitchSuccess defaults to false when omitted.
        /// </summary>
        void AddInstallPackage(string packageName, string packageVersion, bool IsSwitchSuccess = false);
        bool PerUser { get; }
        bool IsReRun();
        IRegUtilities regUtilities { get; }
        string CurrentProgramDataFolder { get; }
        string LogFolderExpand { get; }
        string ProductIDToInstall { get; set; }
        string ProductID { get; }
        string ExcelTargetToInstall { get; set; }
        string GetThreePartVersion(string inputVersion);
        /// <summary>
        /// Only copy and elevate are required; the four others default to empty text or false, and
        /// the result is a string.
        /// </summary>
        string ReRun(bool copy, bool elevate, string param = "", bool useSameLog = false, bool waitForExit = false, string targetFolderName = "");
        int RemovePendingInstallation();
        string LocalCacheFolderExpand { get; }
        /// <summary>
        /// Returns an int and may also write a matching string ID into the ref parameter.
        /// </summary>
        int IsThisAddonAlreadyInstalled(string stringIDToCheck, ref string existingStringID);
        string CurrentVersionFolder { get; }
        string ProductNameToInstall { get; set; }
        string ProductCode { get; set; }
        int AddDependentProcessesToPendingUpdatesFile();
        bool CanElevate();
        string LocalAppData { get; }
        string CommonTRFolder { get; }
        bool IsVersionAlreadyInstalled(string targetVersion);
        void StartProduct();
        /// <summary>
        /// With no argument the empty-string default is passed.
        /// </summary>
        bool RemoveInactiveVersion(string specificVersion = "");
        bool IsOnePendingElement();
        /// <summary>
        /// Splits one string ID into two ref outputs and returns an int.
        /// </summary>
        int SeparateStringID(string inputStingID, ref string namePart, ref string versionPart);
        /// <summary>
        /// Unlike CurrentAddonDatabase, this map has a setter, so callers can replace it as a
        /// whole.
        /// </summary>
        Dictionary<string, string> PreviousAddonDatabase { get; set; }
        List<string> InstalledPackages { get; }
        List<string> InstalledSuccessPackages { get; }
        bool IsUpdateServiceInstalled();
        string[] InstalledFolders { get; }
        string LocalCacheFolder { get; }
        string ConfigMachineFolder { get; }
        string DefaultLogFolder { get; }
        int RemoveAll3x();
        void StartProductFromButton();
        void Rebuild();
        string EikonExeLocation { get; }
        int DeletePendingUpdatesFile();
        string GetFriendlyVersion(string fullVersion);
        string GetFriendlyName1(string friendlyName);
        /// <summary>
        /// linkListToManage may be omitted; null is then passed.
        /// </summary>
        void ManageShortcut(String versionProductDestination, List<string> linkListToManage = null);
        void RemoveRollbackFlag();
        bool EikonIsRunningFlag { get; set; }
        bool IsUpdateServiceRunning();
        string LocalizePackageName { get; set; }
        IConfigurationManager configurationManager { get; }
        bool RollbackFlag { get; }
        string LogFolder { get; }
        /// <summary>
        /// Returns an int and writes its explanation into the ref reason; the bool says whether the
        /// caller is actually trying to uninstall.
        /// </summary>
        int CanUninstall(bool tryingToUninstall, ref string reason);
        int InstallUpdateService();
        int Cleanup3x();
        string ComputeInstallFolder();
        string OverrideEikonExeXml { get; }
        void ReadEikonXmlForAddon(string targetVersion);
        bool IsFistTimePrepare { get; set; }
        string watchDogFileName { get; }
        /// <summary>
        /// The flag defaults to false when omitted.
        /// </summary>
        int CreateOverrideEikonExe(bool createBinFromPenddingXml = false);
        void CopyEikonXmlToX64();
        void SetRollbackFlag();
        int WriteRegistrationInformationFile();
        int SavePendingUpdatesFile();
        int StopUpdateService();
        string CurrentConfigMachineFolder { get; }
        void UpdateAddonInEikonXml(string targetInstallFolder, string packageStringID);
        bool IsNeedReboot();
        /// <summary>
        /// Both parameters are optional: an empty workflow path and false.
        /// </summary>
        void SetProductInfoToInstall(string pathToDirectWorkflow = "", bool isInstallByMSI = false);
        bool IsMetaStockProRetAddOnAlreadyInstalled { get; set; }
        int StartUpdateService();
        Dictionary<string, string> GetDictInstalledFolderByName();
        /// <summary>
        /// Proxy server, user name and password are all settable, so callers can store the values
        /// to be used later.
        /// </summary>
        string ProxyServerUrl { get; set; }
        string ProxyUsername { get; set; }
        string ProxyPassword { get; set; }
        void HandleTheError(int currentError);
        int RollbackByCheckUpdate();
        bool IsInstallMode { get; }
        string ConnectionType { get; }
        bool IsPublicApiSupported { get; }
        IAnimationDialog AnimationDialog { get; }
        IUIManager uiManager { get; }
        string ConfigFolder { get; set; }
        string ProgramFolder { get; }
        string DefaultLocalCacheFolder { get; }
        IStringUtilities stringUtilities { get; }
        int UninstallUpdateService();
        string TRD6Xml { get; }
        bool RemoveEikonInstallFolders();
        string EikonFolderName { get; }
        string ProgramFile { get; }
        void RemoveManaulShortcut();
        void SetTargetInstallFolder(string installFolder);
        void SetTargetFolderNamefromPendingInstall(string targetVersion);
        void RebuildInstallPath(string targetVersion);
        void RebuildCommonDataPath(string targetVersion);
        void BackupUserManualShortcut(string currentInstallFolder, string backupShortcutLocation);
        bool RunFromInstallFolder();
        /// <summary>
        /// Like CanUninstall, the explanation comes back through ref reason, but there is no flag
        /// argument here.
        /// </summary>
        int CanInstall(ref String reason);
        /// <summary>
        /// The list is passed by ref, so the implementation may swap in a different list object,
        /// not only change its contents.
        /// </summary>
        bool FilterEikonLink(string installFolder, ref List<string> eikonLinkFileList);
        bool IsThisVersionAlreadyRemoved(string versionToDelete);
        bool ModifyUpdateService();
        int UpdateEikonStarterFiles();
        /// <summary>
        /// targetVersion is passed by ref and may come back changed.
        /// </summary>
        bool CheckBackup(ref string targetVersion);
        string UpdatesHistoryXmlLocation { get; }
        void ClearEikonExcelShortcut();
        int DetectAllPerUserEikon3xInstallations();
        string OtherPerUserEikon3XLocations { get; }
        int DetectAllPerUserInstallations();
        string OtherPerUserLocations { get; }
        int AdjustCommonTRFolderPermission();
        int MigrateCacheData3x();
        int Backup3xFiles();
        int BackupConfigFiles2SetupCache();
        int Remove3xRegistries();
        string GetMessageFromResourceXML(string msgID);
        bool IsHelpInternal { get; set; }
        bool IsInstallUHXml { get; set; }
        /// <summary>
        /// isRollback defaults to false.
        /// </summary>
        void UpdateEikonXml(XmlNode node, string msiFileName, bool isRollback = false);
        int SwitchInterval { get; }
        /// <summary>
        /// Paired with UnRegisterInstalledFolderName, which removes by version alone.
        /// </summary>
        bool RegisterInstalledFolderName(string version, string folder);
        void UnRegisterInstalledFolderName(string version);
    }
}
