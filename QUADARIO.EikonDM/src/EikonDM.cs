/*
 * Holds the installer's view of one installation as a single, lazily created instance. That view
 * covers the detected product and version data, the folders derived from them, and a map from
 * fixed slot folder names to installed versions. Construction clears every field, checks for
 * administrator rights and runs FindTrd6. If the root XML under CommonTrd6Folder is missing, it
 * tries RecoverEikonRootXml and then runs FindTrd6 again. Most folder properties are rebuilt on
 * each read from installType, installFolder, targetVersion and the INSTALLDIR parameter, and
 * several of them write back into fields or parameters as they do so. A new version gets a slot
 * either from the map's free names or by probing the disk for a slot whose folders are missing or
 * empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM
{
	internal partial class EikonDM : IEikonDM, QUADARIO.EikonDM.Utilities.IAssemblyValidator
	{
        /// <summary>
        /// Exposed unchanged through SwitchInterval; the value is a count of seconds.
        /// </summary>
        private const int switchInterval = 5; // in seconds

        /// <summary>
        /// Backing field for Instance, created on the first read and reused afterwards.
        /// </summary>
        private static EikonDM _instance;

        /// <summary>
        /// Reset replaces this dictionary with a new empty one, whereas previousAddonDatabase is
        /// only ever replaced through its public setter.
        /// </summary>
        Dictionary<string, string> currentAddonDatabase = new Dictionary<string,string>();
        Dictionary<string, string> preparedVersionMapping = new Dictionary<string, string>();
        Dictionary<string, string> previousAddonDatabase = new Dictionary<string, string>();

        string packageStringID = string.Empty;
        List<string> addOnsStringIDList = new List<string>();

        string targetVersion = string.Empty;
        
        //downgrade issue
        bool freshInstallFlag = true;

        string localizePackageName = "";
        bool isFistTimePrepare = true;
        List<string> currentWindowsUsers = new List<string>();
        List<string> currentUsersSID = new List<string>();

        string trd6xml;
        private bool isInstalled;
        private string currentVersion;
        private string highestVersion;
        private string[] installedVersions;
        private string[] installedFolders;
        /// <summary>
        /// Declared here but not read or written by the members below; slot lookups all go through
        /// GetInstallFoldersByName.
        /// </summary>
        private Dictionary<string, string> _installedFoldersByName;

        private string eikonXmlLocation;
        private string eikonExeLocation;
        private string logFolder;
        private string logFolderExpand;
        private string installType;
        private string installID;
        private string rollbackFlag;
        private string currentInstallFolder;
        private string currentConfigFolder;
        private string currentBinFolder;
        private string currentConfigMachineFolder;
        private string currentProgramDataFolder;
        private string defXml;
        private string productName;
        private string productID;
        private string friendlyName;
        private string defaultFolder;
        private string userFolderName;
        private string installFolder;
        private string binFolder;
        private string binFolderX64;
        private string configFolder;
        private string commondTrd6Folder;
        private string configMachineFolder;
        private string setupCacheFolder;
        private string eikonRootXmlLocation;
        private string updatesHistoryXmlLocation;
        private string excelTarget;
        private string productCode;
        private string productVersion;
        private string localCacheFolder;
        private string localCacheFolderExpand;
        /// <summary>
        /// Slot name chosen for the target version. In this code only
        /// CheckFolderAvailableForPreparation sets it, and once it is non-empty
        /// SetTargetInstallFolder returns at once and TargetVersionFolder returns it directly.
        /// Reset does not clear it.
        /// </summary>
        private string targetFolderName = "";
        private string commonDataVersionionFolder;

        // Citrix
        private string citrixMode;

        // REPAIR
        private string productStringID;
        private string defInstallID;
        private string defInstallFolder;
        private string defInstallType;
        private string defExcelTarget;
        private string description;
        private bool featureUpdateService;
        private bool featurePublicApi;

        private string excelTargetToInstall;
        private string productIDToInstall = string.Empty;
        private string productNameToInstall = string.Empty;
        private string proxyServerUrl = "";
        private string proxyUsername = "";
        private string installDate;
        private bool isInstalledPerMachine, isInstalledPerUser, withElevation, configWithElevation;
        private string displayMode;
        private string disabledReason;
        private string TRDFolderName;
        /// <summary>
        /// Records that a non-empty name was passed to SetTRDFolderName, so a later empty name
        /// keeps that value instead of falling back to defaultFolder.
        /// </summary>
        private bool TRDFolderNameSet;
        private string[] previousTRDxmlFiles;
        private bool userIsAdmin;
        private bool switchCompleteFlag = false;
        private bool eikonIsRunningFlag = false;
        private bool isRecovered;
        private bool isInstallUHXml;
        private bool isHelpInternal;
        private bool isHelpPage;
        private bool isReturnCodePage;
        private bool iscmdInstallLocalizationAddOn;

        private Configuration.IParameters _parameters;
        private Utilities.IFileUtilities _fileUtilities;
        private Utilities.IXmlUtilities _xmlUtilities;
        private byte[] _encryptedProxyPassword;

        // User is restricted
        public bool UserIsRestricted = false;

        //MetaStock Pro Return AddOn
        bool isMetaStockProRetAddOnAlreadyInstalled;
        bool restrictedUserHasNoRightToConfigure;

        System.Globalization.CultureInfo theCultureInfo;
        Configuration.IPreEikon4Configuration preEikon4Config;

        // Count the all user & machine installations
        int allPerUserInstallationCounts;
        int allPerUserEikon3xInstallationCounts;

        bool _isSignedOn = false;
        string[] _shortcutaddOnXmlFiles;

        List<string> installedPackages = new List<string>();
        List<string> installedSuccessPackages = new List<string>();
        List<string> allPerUserXmlPaths = new List<string>();
        List<string> allPerUserEikon3xXmlPaths = new List<string>();
        string otherPerUserLocations = string.Empty;
        string otherPerUserEikon3XLocations = string.Empty;
        string _shortcutBinFolder = string.Empty;
        string _shortcutEikonExePath = string.Empty;
        string _shortcutInstallType = string.Empty;
        string _shortcutEikonProductCode = string.Empty;
        string _shortcutinstallerFolder = string.Empty;
        string _shortcutTargetSetupFolder = string.Empty;

        #region Constructor
        private EikonDM()
        {
            // Reset must run first: FindTrd6 and EikonRootXMLPath depend on installType and the
            // other fields it clears.
            Reset();

            userIsAdmin = SystemUtilities.IsAdmin();

            FindTrd6();
            // EikonRootXMLPath follows CommonTRFolder, which follows installType. The check
            // therefore looks wherever FindTrd6 left installType; an empty installType counts as
            // per-user.
            if (!fileUtilities.FileExists(EikonRootXMLPath))
            {
                // no EikonRoot.xml so attempt to recover from this by scanning disk
                if (RecoverEikonRootXml() == 0)
                {
                    FindTrd6();
                }
            }
        }

        #endregion

        #region public instance
        public static readonly string EikonUpdateServiceName = "EikonUpdateService";

        public static EikonDM Instance
        {
            get
            {
                // Not guarded by a lock: the first reader builds the instance, running the
                // constructor's disk checks, and later readers get the same object.
                if (_instance == null)
                {
                    _instance = new EikonDM();
                }
                return _instance;
            }
        }

        public Log.Logger Logger => Log.Logger.Instance;

        #endregion

        /// <summary>
        /// Returns detection state to the "not detected" defaults. productName and description
        /// become readable placeholders, and TRDFolderName returns to "Eikon" with TRDFolderNameSet
        /// cleared so the next empty SetTRDFolderName call applies the default again.
        /// targetVersion, targetFolderName, previousAddonDatabase and the slot map are not among
        /// the fields cleared.
        /// </summary>
        private void Reset()
        {
            isInstalled = false;
            trd6xml = "";
            currentVersion = "";
            highestVersion = "";
            installedVersions = null;
            eikonXmlLocation = "";
            eikonExeLocation = "";
            logFolder = "";
            logFolderExpand = "";
            installType = "";
            installID = "";
            rollbackFlag = "";
            localCacheFolder = "";
            localCacheFolderExpand = "";
            defXml = "";
            productName = "TRD not detected";
            productID = "";
            friendlyName = "";
            description = "TRD not detected";
            defaultFolder = "Eikon";
            TRDFolderName = "Eikon";
            installFolder = "";
            binFolder = string.Empty;
            binFolderX64 = string.Empty;
            configFolder = "";
            configMachineFolder = "";
            setupCacheFolder = "";
            eikonRootXmlLocation = "";
            updatesHistoryXmlLocation = "";
            excelTarget = "";
            productCode = "";
            productVersion = "";
            productStringID = "";
            defInstallID = "";
            defInstallFolder = "";
            defInstallType = "";
            defExcelTarget = "";
            installDate = "";
            isInstalledPerMachine = false;
            isInstalledPerUser = false;
            withElevation = false;
            configWithElevation = false;
            displayMode = "";
            disabledReason = "";
            userIsAdmin = SystemUtilities.IsAdmin();
            excelTargetToInstall = "";
            productIDToInstall = "";
            productNameToInstall = "";
            currentInstallFolder = "";
            currentConfigFolder = "";
            currentBinFolder = "";
            currentConfigMachineFolder = "";
            currentProgramDataFolder = "";
            switchCompleteFlag = false;
            eikonIsRunningFlag = false;
            isRecovered = false;
            isInstallUHXml = false;
            currentUsersSID.Clear();
            currentWindowsUsers.Clear();
            Logger.Trace("this.TRDFolderName = [" + TRDFolderName + "] + (reset)");
            TRDFolderNameSet = false;
            addOnsStringIDList.Clear();

            currentAddonDatabase = new Dictionary<string, string>();

            iscmdInstallLocalizationAddOn = false;
            localizePackageName = "";
            proxyServerUrl = "";
            proxyUsername = "";
            // The proxy password goes through SetProxyPassword instead of a direct field write, so
            // whatever that method does to _encryptedProxyPassword also happens on reset.
            SetProxyPassword("");
        }

        #region module scope

        public Dictionary<string, string> CurrentAddonDatabase
        {
            get { return currentAddonDatabase; }
        }


        public Dictionary<string, string> PreviousAddonDatabase
        {
            get { return previousAddonDatabase; }
            set { previousAddonDatabase = value; }
        }

        public int SwitchInterval
        {
            get { return switchInterval; }
        }

        public bool FreshInstallFlag
        {
            get { return freshInstallFlag; }
        }

        public bool IsFistTimePrepare
        {
            get { return isFistTimePrepare; }
            set { isFistTimePrepare = value; }
        }
        public bool EikonIsRunningFlag
        {
            get { return eikonIsRunningFlag; }
            set { eikonIsRunningFlag = value; }
        }
        public bool SwitchCompleteFlag
        {
            get { return switchCompleteFlag; }
            set { switchCompleteFlag = value; }
        }

        public bool IsHelpInternal
        {
            get { return isHelpInternal; }
            set { isHelpInternal = value; }
        }

        public bool IsHelpPage
        {
            get { return isHelpPage; }
            set { isHelpPage = value; }
        }
        public bool IsReturnCodePage
        {
            get { return isReturnCodePage; }
            set { isReturnCodePage = value; }
        }

        public bool IsRecovered
        {
            get { return isRecovered; }
            set { isRecovered = value; }
        }
        public bool IsInstallUHXml
        {
            get { return isInstallUHXml; }
            set { isInstallUHXml = value; }
        }

        public string ProductStringID
        {
            get { return productStringID; }
        }



        public string OverrideEikonExeXml
        {
            // Reading CurrentInstallFolder re-runs FindCurrentInstallFolder, so this also
            // refreshes the current config, bin and program data fields. The XML sits beside the
            // version slot folder, in its parent.
            get { return fileUtilities.Combine(FileUtilities.GetParentFolder(CurrentInstallFolder), "OverrideEikon.exe.xml"); }
        }

        public string UpdatesHistoryXmlLocation
        {
            get { return fileUtilities.Combine(CommonTrd6Folder, "UpdatesHistory.xml"); }
        }

        public string CustomerZoneLink
        {
            get { return "http://my.contoso.example"; }
        }

        public string MySolnetoLink
        {
            get { return "http://my.contoso.example/"; }
        }

        public string AboutUsLink
        {
            get { return "https://www.contoso.example/en/about-us"; }
        }

        public string HelpLink
        {
            get
            {
                return "https://my.contoso.example/content/my/en/helpandsupport.html";
            }
        }

        public string ContactUsLink
        {
            get { return "https://www.contoso.example/en/contact-us"; }
        }


        public string HighestVersion
        {
            get { return highestVersion; }
        }

        public string ExcelTargetToInstall
        {
            get { return excelTargetToInstall; }
            set { excelTargetToInstall = value; }
        }

        public string ProductNameToInstall
        {
            get { return productNameToInstall; }
            set { productNameToInstall = value; }
        }


        public string ProductID
        {
            get { return productID; }
        }

        public string ProductIDToInstall
        {
            get { return productIDToInstall; }
            set { productIDToInstall = value; }
        }

        public string CurrentVersion
        {
            get { return currentVersion; }
        }
        /// <summary>
        /// Reverse lookup of CurrentVersion in the slot map. When no slot holds that version,
        /// GetInstalledFolderFromVersion leaves folder untouched and the result is an empty string.
        /// </summary>
        public string CurrentVersionFolder
        {
            get
            {
                string folder = string.Empty;
                GetInstalledFolderFromVersion(CurrentVersion, ref folder);
                return folder;
            }
        }
        public string[] InstalledVersions
        {
            get { return installedVersions; }
        }

        public string[] InstalledFolders
        {
            get { return installedFolders; }
        }

        public string BinFolder
        {
            get { return binFolder; }
        }

        public string BinFolderX64
        {
            get { return binFolderX64; }
        }

        public string EikonRootXMLPath
        {
            get { return fileUtilities.Combine(CommonTrd6Folder, "EikonRoot.xml"); }
        }

        public string EikonXmlLocation
        {
            get { return eikonXmlLocation; }
        }

        public string EikonExeLocation
        {
            // Each read calls ComputeInstallFolder, which also rewrites the INSTALLDIR parameter.
            // The executable sits one level above the computed slot folder; for example, a
            // computed folder of C:\Apps\T\1 gives C:\Apps\T plus the executable file name.
            get
            {
                eikonExeLocation = fileUtilities.Combine(fileUtilities.GetParentFolder(ComputeInstallFolder()), "Eikon.exe");
                return eikonExeLocation;
            }
        }

        public string LocalAppData
        {
            get
            {
                // Handle Specific Proxy Case which force the use of "%LOCALAPPDATA%" in place of the real local AppData path
                string localAppData = "%LOCALAPPDATA%";

                string envVarFilePath = Configuration.Parameters.Instance.GetValue("_envVarFilePath");
                if (!string.IsNullOrEmpty(envVarFilePath))
                {
                    // Proxy "LocalApplicationData" is not in sync as it is executed as NT SERVICE so cannot rely on SpecialFolder.LocalData
                    localAppData = envVariablesUtilities.GetValue(envVarFilePath, localAppData);
                    return localAppData;
                }
                // Without the parameter, this is the real per-user LocalApplicationData path of
                // the running account.
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
        }

        public string ProgramFile
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86); // ProgramFiles macro
            }
        }

        public string EikonFolderName
        {
            get { return TRDFolderName; }
        }

        public string TempPath
        {
            get
            {
                // Expansion goes through the shared Parameters instance rather than the process
                // environment directly.
                string tempPath = "%TEMP%";
                Configuration.Parameters.Instance.Expand(ref tempPath);
                return tempPath;
            }
        }

        public string TRD6Xml
        {
            get { return trd6xml; }
        }

        public bool IsInstalled
        {
            get { return isInstalled; }
        }

        public bool IsDisabledMode
        {
            // displayMode is cleared to an empty string by Reset, so IsDisabledMode, IsConfigMode
            // and IsInstallMode are all false until something assigns it.
            get { return displayMode == "disabled"; }
        }

        public bool IsConfigMode
        {
            get { return displayMode == "reconfigure"; }
        }

        public bool IsInstallMode
        {
            // Three displayMode values count as install: "install", "upgrade" and "side-by-side".
            // The comparison is exact and case-sensitive.
            get { return displayMode == "install" || displayMode == "upgrade" || displayMode == "side-by-side"; }
        }


        public string Description
        {
            get { return description; }
        }

        public string ProductName
        {
            get { return productName; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
        }

        public string FriendlyName1
        {
            get { return GetFriendlyName1(friendlyName); }
        }

        public string ProductVersion
        {
            get { return currentVersion; }
        }

        public string ExcelTarget
        {
            get { return excelTarget; }
        }

        public string InstallFolder
        {
            get { return installFolder; }
        }

        public string InstallDate
        {
            get { return installDate; }
        }

        public string InstallType
        {
            get { return installType; }
        }

        public string InstallID
        {
            // The value is created lazily and cached. The first read with no installID produces a
            // new GUID wrapped in braces, and every later read returns that same string.
            get
            {
                if (string.IsNullOrEmpty(installID))
                {
                    installID = "{" + fileUtilities.GenerateGuid() + "}";
                }
                return installID;
            }
        }

        public bool RollbackFlag
        {
            // Only the exact string "1" counts as set. Values such as "true" or " 1" give false.
            get { return rollbackFlag == "1"; }
        }

        public bool UserIsAdmin
        {
            get { return userIsAdmin; }
        }

        public string TargetVersion
        {
            get { return targetVersion; }
            set { targetVersion = value; }
        }

        public bool IsMetaStockProRetAddOnAlreadyInstalled
        {
            get { return isMetaStockProRetAddOnAlreadyInstalled; }
            set { isMetaStockProRetAddOnAlreadyInstalled = value; }
        }

        public Dictionary<string, string> GetDictInstalledFolderByName()
        {
            return GetInstallFoldersByName();
        }

        public string TargetVersionFolder
        {
            // Slot for targetVersion, chosen in this order: the registered slot if the version is
            // already installed; the version string itself for versions below 4.0.23000; any
            // already chosen targetFolderName; a slot probed next to the current install when one
            // exists; and finally a free name from the map. For example, "4.0.22000" returns
            // "4.0.22000" unchanged when it is not installed.
            get
            {
                string folderName = string.Empty;
                if (IsVersionAlreadyInstalled(targetVersion))
                {
                    // If the installed version has no registered slot, folderName stays empty and
                    // the getter returns an empty string.
                    if (GetInstalledFolderFromVersion(TargetVersion, ref folderName))
                        logger.Information("Call GetInstalledFolderFromVersion function: Target version folder {0} map with {1}",
                            targetVersion, folderName);
                    else
                        logger.Information(
                            "Call GetInstalledFolderFromVersion function: All avaliable folder name is used then use default install folder name : {0} map with {1}",
                            targetVersion, folderName);
                }
                else
                {
                    // keep target as version to preserve installation folders now computed as "0", "1", ..
                    if (!string.IsNullOrEmpty(targetVersion) && SystemUtilities.CompareVersion(targetVersion, "4.0.23000") < 0)
                    {
                        return targetVersion;
                    }

                    // scenario , pending install require target folder name exist
                    if (!string.IsNullOrEmpty(targetFolderName))
                    {
                        return targetFolderName;
                    }

                    //scenario , repair always run in currect install folder
                    if (IsInstalled && !string.IsNullOrEmpty(CurrentInstallFolder))
                    {
                        // Compute target folder
                        SetTargetInstallFolder(fileUtilities.GetParentFolder(CurrentInstallFolder));
                        if (!string.IsNullOrEmpty(targetFolderName)) 
                        {
                            return targetFolderName;
                        }
                    }
                    // The log line is the only difference between the two outcomes. In both cases
                    // folderName holds a slot name, falling back to the first enum name when the
                    // map is full.
                    if (ReqAvaliableInstallFolderName(ref folderName))
                    {
                        logger.Information("Call ReqAvaliableInstallFolderName function: Target version folder {0} map with {1}",
                            targetVersion, folderName);
                    }
                    else
                    {
                        logger.Information(
                            "Call ReqAvaliableInstallFolderName function: All avaliable folder name is used then use default install folder name : {0} map with {1}",
                            targetVersion, folderName);
                    }

                    {
                        // While a pending install workflow file exists, a slot with no folder
                        // under CommonTrd6Folder is replaced by the version string. That keeps the
                        // pending install pointed at a folder that really exists on disk.
                        if (fileUtilities.FileExists(PendingInstallWorkflowPath))
                        {
                            if (!fileUtilities.FolderExists(fileUtilities.Combine(CommonTrd6Folder, folderName)))
                            {
                                folderName = targetVersion;
                            }
                        }
                    }
                }
                return folderName;
            }
        }

        public bool PerMachine
        {
            get
            {
                // Both MACHINE and DEVELOPMENT count as per machine, case-insensitively. An empty
                // installType is neither per machine nor per user.
                return (installType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase) ||
                    installType.Equals("DEVELOPMENT", StringComparison.OrdinalIgnoreCase));
            }
        }

        public bool PerUser
        {
            get
            {
                return installType.Equals("USER", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool FeatureUpdateService
        {
            get { return featureUpdateService; }
        }

        public bool FeaturePublicApi
        {
            get { return featurePublicApi; }
        }

        public bool isCmdInstallLocalizationAddOn
        {
            get { return iscmdInstallLocalizationAddOn; }
            set { iscmdInstallLocalizationAddOn = value; }
        }

        public string LocalizePackageName
        {
            get { return localizePackageName; }
            set { localizePackageName = value; }
        }


        // Even if parameter "INSTALLDIR" is empty or not set, an actionable install folder string is returned
        public string ComputeInstallFolder()
        {
            // Sources are tried in order: the INSTALLDIR parameter, overridden by the parent of
            // InstallFolder whenever InstallFolder is known, and otherwise DefaultInstallFolder.
            // The result is expanded and written back to INSTALLDIR, so later readers of the
            // parameter see the resolved path.
            var path = Configuration.Parameters.Instance.GetValue("INSTALLDIR");

            // if install Eikon 4.x on the same PC that Eikon 3.x, the installer get the legacy instalation path from DataManager XML. 
            // To avoid this problem we force the install path to default if the DataManager XML path match the Eikon 3.x legacy path.
            // Same Behavior as Eikon 4.25.043795964 because site prepared in the previous version forced to reset the path when running a new DM
            if (IsEikon3xInstalled)
            {
                string progFile = fileUtilities.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86), "Minerex Calleria");
                string localAppDataTR = fileUtilities.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria");

                if (path.StartsWith(progFile, StringComparison.OrdinalIgnoreCase) || path.StartsWith(localAppDataTR, StringComparison.OrdinalIgnoreCase))
                {
                    logger.Trace("Reset the default installation location of Eikon 3.x");
                    path = string.Empty;
                }
            }

            // Install folder is just the parent
            if (!string.IsNullOrEmpty(InstallFolder))
            {
                path = fileUtilities.GetParentFolder(InstallFolder);
            }


            if (path != "")
            {
                if (!string.IsNullOrEmpty(targetVersion))
                {
                    // ReProvision issue
                    SetTargetInstallFolder(path);
                    path = System.IO.Path.Combine(path, TargetVersionFolder);
                    
                }
                Logger.Trace("ComputeInstallFolder(): INSTALLDIR -> [" + path + "]");
            }
            else
            {
                // An empty path after the checks above means neither INSTALLDIR nor InstallFolder
                // gave a usable location.
                path = DefaultInstallFolder();
                Logger.Trace("ComputeInstallFolder(): default -> [" + path + "]");
            }

            // Expands the values in this string, normally to set the installation folder to the actual "C:\Users\<user name>\AppData\Local ..." for a 
            // per-use case. Else will leave the value untouched "%LOCALAPPDATA%" for an installation running as the account
            // of the background proxy server
            parameters.Expand(ref path); 

            // Assign value to "INSTALLDIR" parameter
            parameters.SetValue("INSTALLDIR", path, "n/a");

            return path;
        }

        /// <param name="installFolder">The parent install folder for the version that is targeted</param>
        public void SetTargetInstallFolder(string installFolder)
        {
            // scenario , pending install require target folder name exist
            if (!string.IsNullOrEmpty(targetFolderName))
            {
                return;
            }

            string folder = string.Empty;
            Dictionary<string, string> folders = GetInstallFoldersByName();

            // With an empty map, the first enum name is tried first. If it is locked on disk, the
            // loop below still checks every name, including that first one again.
            if (folders.Count == 0)
            {
                folder = Enum.GetNames(typeof(AvaiableInstallFolderName)).GetValue(0).ToString();
                if (CheckFolderAvailableForPreparation(installFolder, folder))
                {
                    // targetFolderName is set as useful side effect of CheckFolderAvailableForPreparation in previous line
                    return;
                }
            }
            else if (folders.Count == Enum.GetNames(typeof(AvaiableInstallFolderName)).Length)
            {
                // There is no a good way to set target install folder since all folder are locked.
                folder = Enum.GetNames(typeof(AvaiableInstallFolderName)).GetValue(0).ToString();
                return;
            }

            string val;
            string item;
            // Only names with no mapped version are probed, in enum order. The first one whose
            // folders are missing or empty wins, through the side effect of
            // CheckFolderAvailableForPreparation. If all are locked, targetFolderName stays empty.
            foreach (var i in Enum.GetNames(typeof(AvaiableInstallFolderName)))
            {
                item = i.ToString();
                folders.TryGetValue(item, out val);
                if (string.IsNullOrEmpty(val))
                {
                    if (CheckFolderAvailableForPreparation(installFolder, item))
                    {
                        folder = item;
                        return;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// A slot is rejected when either its install folder or its CommonTrd6Folder counterpart
        /// exists and contains files. Missing folders and empty folders both pass. Returning true
        /// also stores the name in targetFolderName.
        /// </summary>
        private bool CheckFolderAvailableForPreparation(string theInstallFolder, string folderName)
        {
            // check new install folder is exist or not
            string checkInstallFolder = fileUtilities.Combine(theInstallFolder, folderName);
            if (fileUtilities.FolderExists(checkInstallFolder))
            {
                if (fileUtilities.IsThereAnyFilesInDirectory(checkInstallFolder))
                {
                    // folder is exist and not empty, skip this folder
                    logger.Warning("This folder is not available as it was locked : " + folderName);
                    return false;
                }
            }
            // check common data folder is exist or not
            string checkCommonDataFolder = fileUtilities.Combine(CommonTrd6Folder, folderName);
            if (fileUtilities.FolderExists(checkCommonDataFolder))
            {
                if (fileUtilities.IsThereAnyFilesInDirectory(checkCommonDataFolder))
                {
                    // folder is exist and not empty, skip this folder
                    logger.Warning("This folder under an Eikon Data folder is not available as it was locked : " + folderName);
                    return false;
                }
            }
            logger.Information("This folder is available : " + folderName);
            targetFolderName = folderName;
            return true;
        }

        /// <summary>
        /// Admins get Program Files (x86), others LocalAppData, followed by
        /// Minerex Calleria\&lt;TRDFolderName&gt;\&lt;slot&gt;. For a non-admin with TRDFolderName "Eikon"
        /// and slot S this gives &lt;LocalAppData&gt;\Minerex Calleria\Eikon\S. Without a target version the
        /// slot is empty, so the path ends in "Minerex Calleria\Eikon\".
        /// </summary>
        public string DefaultInstallFolder()
        {
            string folderName = string.Empty;

            if (!string.IsNullOrEmpty(targetVersion))
            {
                // Runs before TargetVersionFolder is read, so whatever it sets is seen by that
                // getter. The slot is only appended when a target version is known.
                SetTargetFolderNamefromPendingInstall(targetVersion);
                folderName = TargetVersionFolder;
            }

            // Removing the "%SystemRoot%\" portion of the install path as "EikonDM --install-background-proxy"
            // does not resolve this portion and the proxy install always runs under its own service account
            return Path.Combine(
                userIsAdmin 
                    ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) 
                    : Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria\\" + TRDFolderName + "\\" + folderName);
        }

        /// <param name="version">Version string</param>
        /// <param name="folder">Installation folder</param>
        /// <returns></returns>
        public bool RegisterInstalledFolderName(string version, string folder)
        {
            logger.Information("RegisterInstalledFolderName : " + version);
            // A null or empty version or folder is rejected before the map is touched.
            if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(folder))
            {
                return false;
            }
            Dictionary<string, string> folders = GetInstallFoldersByName();

            // A missing key makes FirstOrDefault return a default pair with a null key, which
            // cannot equal the non-empty folder. This test is therefore true only when the slot is
            // already a key. Its version is then overwritten.
            if (folders.FirstOrDefault(x => x.Key == folder).Key == folder)
            {
                folders[folder] = version;
            }
            else
            {
                // A new slot is not added once the map already holds as many entries as there are
                // enum names; the method returns false instead.
                if (folders.Count == Enum.GetNames(typeof(AvaiableInstallFolderName)).Length)
                {
                    folder = Enum.GetNames(typeof(AvaiableInstallFolderName)).GetValue(0).ToString();
                    return false;
                }
                folders.Add(folder, version);
            }

            return true;
        }

        public void UnRegisterInstalledFolderName(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return;
            }
            Dictionary<string, string> folders = GetInstallFoldersByName();

            // Only the first slot mapped to this version is removed. Any other slot holding the
            // same version stays.
            string key = folders.FirstOrDefault(x => x.Value == version).Key;
            if (!string.IsNullOrEmpty(key))
            {
                folders.Remove(key);
            }
        }

        /// <summary>
        /// Reverse lookup from version to slot name. If the map is empty or has no matching value,
        /// the method returns false and folder keeps whatever the caller passed in.
        /// </summary>
        public bool GetInstalledFolderFromVersion(string version, ref string folder)
        {
            Dictionary<string, string> folders = GetInstallFoldersByName();

            if (folders.Count() == 0)
            {
                return false;
            }
            string token = folders.FirstOrDefault(x => x.Value == version).Key;
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }
            folder = token;
            return true;
        }

        /// <summary>
        /// Returns true with the first enum name when the map is empty, or false with the first
        /// enum name when every name is taken. Otherwise it picks the first name with no mapped
        /// version. If the loop finds none, folder keeps the caller's value and the result is still
        /// true.
        /// </summary>
        public bool ReqAvaliableInstallFolderName(ref string folder)
        {
            Dictionary<string, string> folders = GetInstallFoldersByName();
            if (folders.Count == 0)
            {
                folder = Enum.GetNames(typeof(AvaiableInstallFolderName)).GetValue(0).ToString();
                return true;
            }
            else if (folders.Count == Enum.GetNames(typeof(AvaiableInstallFolderName)).Length)
            {
                folder = Enum.GetNames(typeof(AvaiableInstallFolderName)).GetValue(0).ToString();
                return false;
            }
            else
            {
                string val;
                string item;
                foreach (var i in Enum.GetNames(typeof(AvaiableInstallFolderName)))
                {
                    item = i.ToString();
                    folders.TryGetValue(item, out val);
                    if (string.IsNullOrEmpty(val))
                    {
                        folder = item;
                        break;
                    }

                }
            }
            return true;
        }

        public void SetTRDFolderName(string name)
        {
            // An empty name only resets TRDFolderName to defaultFolder if no explicit name was set
            // earlier, so an empty value read later cannot undo an explicit one.
            if (name.Length == 0)
            {
                // REU-24628: [SECUIRITY] Untrusted Search Path of EikonDM.exe.xml
                // that File is supposed to be placed next to EikonDM.exe in Eikon root folter, in this case we ignore it,
                // reverting to default value
                if (!TRDFolderNameSet)
                {
                    TRDFolderName = defaultFolder;
                    Logger.Trace("TRDFolderName = [" + TRDFolderName + "] (SetTRDFolderName - Default)");
                }
                else
                {
                    Logger.Trace("TRDFolderName = [" + TRDFolderName + "] (Keep current)");
                }
            }
            else
            {
                TRDFolderName = name;
                Logger.Trace("this.TRDFolderName = [" + TRDFolderName + "] (SetTRDFolderName)");
                TRDFolderNameSet = true;
            }
        }

        public string DefaultLocalCacheFolder
        {
            get
            {
                // Fixed per-user location, independent of installType and TRDFolderName.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Minerex Calleria\Eikon User");
            }
        }
        public string ProgramFolder
        {
            get { return Path.Combine(installFolder, "Bin"); }
        }
    

        public string CurrentInstallFolder
        {
            get
            {
                // Each read recomputes the current folders. CurrentConfigFolder, CurrentBinFolder,
                // CurrentConfigMachineFolder and CurrentProgramDataFolder only hold values from
                // the most recent run, so read this property first.
                FindCurrentInstallFolder();
                return currentInstallFolder;
            }
        }

        public string CurrentConfigFolder
        {
            get { return currentConfigFolder; }
        }

        public string CurrentConfigMachineFolder
        {
            get { return currentConfigMachineFolder; }
        }
        public string CurrentBinFolder
        {
            get { return currentBinFolder; }
        }
        public string CurrentProgramDataFolder
        {
            get { return currentProgramDataFolder; }
        }

        public string ConfigFolder
        {
            get { return configFolder; }
            set { configFolder = value; }
        }

        public string ConfigMachineFolder
        {
            get { return configMachineFolder; }
        }

        public string UpdatesFolder
        {
            get
            {
                return fileUtilities.Combine(installFolder, "Updates");
            }
        }

        public string LogFolder
        {
            get
            {
                // Precedence: the _logFilePath parameter, then any value already cached in
                // logFolder, then DefaultLogFolder. The chosen value is stored, so a default or
                // parameter value picked once stays after the parameter is cleared.
                string logFolderFromParam = Configuration.Parameters.Instance.GetValue("_logFilePath");
                logger.Trace("logFolderFromParam={0}", logFolderFromParam);
                if (!string.IsNullOrEmpty(logFolderFromParam))
                {
                    logFolder = logFolderFromParam;
                }
                else if (string.IsNullOrEmpty(logFolder))
                {
                    logFolder = DefaultLogFolder;
                    logger.Trace("logFolderFromDefault={0}", logFolder);
                }
                else
                {
                    logger.Trace("logFolderFromExistingValue={0}", logFolder);
                }
                logger.Trace("using this.logFolder={0}", logFolder);
                return logFolder;
            }
        }

        public string LogFolderExpand
        {
            get
            {
                // The unexpanded LogFolder is kept in logFolder, and only this copy is expanded.
                logFolderExpand = LogFolder;
                parameters.Expand(ref logFolderExpand);

                return logFolderExpand;
            }
        }

        public string LocalCacheFolder
        {
            get { return localCacheFolder; }
        }

        public string LocalCacheFolderExpand
        {
            get
            {
                localCacheFolderExpand = LocalCacheFolder;
                parameters.Expand(ref localCacheFolderExpand);

                return localCacheFolderExpand;
            }
        }

        /// <summary>
        /// Follows installType: per machine gives &lt;CommonApplicationData&gt;\Minerex Calleria, anything
        /// else gives &lt;LocalApplicationData&gt;\Minerex Calleria. An empty installType, as after Reset,
        /// counts as per-user. EikonRootXMLPath, UpdatesHistoryXmlLocation and DefaultLogFolder all
        /// move with it.
        /// </summary>
        public string CommonTRFolder
        {
            get
            {
                if (PerMachine)
                {
                    // The vendor's entire folder must exist in Local Machine rather than the root that can differ from one user to the other
                    return fileUtilities.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria");
                }
                else
                {
                    return fileUtilities.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria");
                }
            }
        }

        public string CommonTrd6Folder
        {
            get
            {
                commondTrd6Folder = fileUtilities.Combine(CommonTRFolder, "Eikon Data");
                return commondTrd6Folder;
            }
        }

        private void FindCurrentInstallFolder()
        {
            // Without a current version, the current install is installFolder itself.
            // currentProgramDataFolder is only recomputed when a target version exists; otherwise
            // it keeps its previous value.
            if (currentVersion == "")
            {
                currentInstallFolder = installFolder;
                if (!string.IsNullOrWhiteSpace(targetVersion))
                {
                    // ReProvision issue
                    currentProgramDataFolder = fileUtilities.Combine(CommonTrd6Folder, TargetVersionFolder);
                }
            }
            else
            {
                var folderInstall = string.Empty;
                // For example, an installFolder of C:\X\T\0 with currentVersion mapped to slot 1
                // gives C:\X\T\1, and program data goes under CommonTrd6Folder\1. If the lookup
                // fails, folderInstall stays empty, and the parent C:\X\T is used.
                if (!GetInstalledFolderFromVersion(currentVersion, ref folderInstall))
                {
                    logger.Information("There is no folder name for this version: " + currentVersion);
                }
                currentInstallFolder = fileUtilities.Combine(fileUtilities.GetParentFolder(installFolder), folderInstall);
                currentProgramDataFolder = fileUtilities.Combine(CommonTrd6Folder, folderInstall);
            }

            // The config folder move relative to each app versions as it stores this TRD version information in it.
            currentConfigFolder = fileUtilities.Combine(currentInstallFolder, "Config");

            currentBinFolder = fileUtilities.Combine(currentInstallFolder, "Bin");

            currentConfigMachineFolder = fileUtilities.Combine(currentProgramDataFolder, "ConfigMachine");
        }

        /// <summary>
        /// To be used to know where the installer package is located (to do trust validation on it for example)
        /// </summary>
        public string SetupCacheFolder
        {
            get { return setupCacheFolder; }
        }

        public string DefaultLogFolder
        {
            get
            {
                return System.IO.Path.Combine(CommonTrd6Folder, "Logs");
            }
        }

        public string ProductCode
        {
            get { return productCode; }
            set
            {
                // An empty string is ignored and the previous code is kept. A null value is not
                // equal to string.Empty and is stored.
                if (value != string.Empty)
                    productCode = value;
            }
        }

        public string PackageStringID
        {
            get { return packageStringID; }
            set
            {
                // Same rule as ProductCode: an empty string leaves the previous ID in place.
                if (value != string.Empty)
                    packageStringID = value;
            }
        }

        public bool IsEikonExcel()
        {
            return (productID == "2");
        }

        public string ConnectionType
        {
            get
            {
                return Configuration.Parameters.Instance.GetValue("CONNECTION_TYPE");
            }
        }

        public bool RunFromInstallFolder()
        {
            var execPath = SystemUtilities.GetExecPath();
            // A plain == comparison is case-sensitive and exact, so a difference in letter case or
            // a trailing separator gives false.
            if (execPath == ProgramFolder)
            {
                Logger.Trace("This instance of RDMC is running from the install folder");
                Logger.Trace("RunFromInstallFolder() -> true");
                return true;
            }
            Logger.Trace("RunFromInstallFolder() -> false");
            return false;
        }

        public string GetProductDescription(string TRDfilename)
        {
            XmlDocument TRDxml = new XmlDocument();
            // Any non-zero result from the loader is reported as the literal text "[Error]"
            // instead of throwing.
            if (XmlUtilities.loadDocumentFromUrl(ref TRDxml, TRDfilename) != 0)
                return "[Error]";

            var trdProductName = XmlUtilities.GetNodeChildText(TRDxml.DocumentElement, "Name", "?");
            var trdMSIProductVersion = XmlUtilities.GetNodeChildText(TRDxml.DocumentElement, "MSIProductVersion", "?");

            // For example, Name "X" and MSIProductVersion "4.1" give "X (4.1)". A missing child
            // falls back to "?".
            return trdProductName + " (" + trdMSIProductVersion + ")";
        }

        #endregion

    }
}
