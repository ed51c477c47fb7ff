/*
 * Computes the folder and file locations used for 3.x and 4.x installs from the per-machine or
 * per-user choice, optional install, cache and log overrides and, for 4.x, an install name.
 * EikonPath holds the properties and hands out one cached default per product class and scope.
 * EikonPath3X and EikonPath4X fill every property in their constructors, each path derived from
 * ones assigned just before it, so the order of assignments matters. The 4.x constructor also
 * reads a cache folder from an XML file whose path it has just built.
 */
using System;

namespace QUADARIO.EikonDM.Data
{
    using Product;
    using Tools.IO;
    using Tools.System;
    using QUADARIO.EikonDM.Tools.Extension;
    using Xml;

    /// <summary>
    /// Eikon paths that used by eikon (3.X and 4.X) and components.<br/>
    /// This is the basement of all path classes.<br/>
    /// There is only one EikonPath for a specified eikon, so in fact it is a singleton.<br/>
    /// </summary>
    public class EikonPath
    {
        #region Singleton

        /// <summary>
        /// Cache slots for GetDefaultPath, one per version and scope.
        /// </summary>
        private static EikonPath _defaultV3PerMachine, _defaultV3PerUser,
                                 _defaultV4PerMachine, _defaultV4PerUser;

        /// <summary>
        /// Each of the four defaults is created on its first request and returned on every later
        /// call; 4.x defaults use the install name "X". Any other product class gives null.
        /// </summary>
        public static EikonPath GetDefaultPath(ProductClass productClass, bool isPerMachine)
        {
            switch (productClass)
            {
                case ProductClass.Eikon4:
                    return isPerMachine ? _defaultV4PerMachine ?? (_defaultV4PerMachine = new EikonPath4X(true, "X"))
                                          : _defaultV4PerUser ?? (_defaultV4PerUser = new EikonPath4X(false, "X"));
                case ProductClass.Eikon3:
                    return isPerMachine ? _defaultV3PerMachine ?? (_defaultV3PerMachine = new EikonPath3X(true))
                                          : _defaultV3PerUser ?? (_defaultV3PerUser = new EikonPath3X(false));
            }

            return null;
        }
        #endregion
        /// <summary>
        ///  Eikon and add-ons' program data root under [ProgramData]
        /// </summary>
        public virtual string ProductDataRootFolder { get; protected set; }


        /// <summary>
        /// Eikon data root folder (data root of all Eikon versions: [ProductDataRootFolder]/Eikon Data
        /// </summary>
        public virtual string EikonDataRootFolder { get; protected set; }

        /// <summary>
        /// The data folder for current eikon: [EikonDataRootFolder]/[InstallName] for 4.X and [EikonDataRootFolder] for 3.X.
        /// </summary>
        public virtual string EikonDataFolder { get; protected set; }  

        public virtual string LogsFolder { get; protected set; }

        public virtual string ConfigMachineFolder { get; protected set; }

        public virtual string SetupFolder { get; protected set; }

        /// <summary>
        /// Unlike its neighbours, ToInstallFolder has a public setter, so callers may redirect it
        /// after construction.
        /// </summary>
        public virtual string ToInstallFolder { get; set; }

        public virtual string UserDataRootFolder { get; protected set; }

        public virtual string EikonUserFolder { get; protected set; }

        public virtual string CacheFolder { get; protected set; }

        public virtual string ProductInstallRootFolder { get; protected set; }

        /// <summary>
        /// Install root path of eikon, e.g. [ProgramFilesX86]\[vendor]\Eikon
        /// </summary>
        public virtual string InstallRootFolder { get; protected set; }

        /// <summary>
        /// Eikon install path, PERMACHINE: [InstallRootFolder]\[InstallName]
        /// PERUSER: under the user's local application data folder
        /// </summary>
        public virtual string InstallFolder { get; protected set; }
        public virtual string BinFolder { get; protected set; }
        /// <summary>
        /// Bin64Folder is empty for 3.x and "Bin (x64)" under the install folder for 4.x.
        /// </summary>
        public virtual string Bin64Folder { get; protected set; }

        public virtual string ConfigFolder { get; protected set; }

        public virtual string EikonRootXmlFile { get; protected set; }

        /// <summary>
        /// EikonExeFile is not virtual and is publicly settable; 3.x leaves it empty.
        /// </summary>
        public string EikonExeFile { get; set; }

        public virtual string EikonExeXmlFile { get; protected set; }

        public virtual string EikonRootXmlLocationXmlFile { get; protected set; }

        public virtual string EikonXmlFile { get; protected set; }

        public virtual string TrdLocationXmlFile { get; protected set; }

        public virtual string UpdatesHistoryXmlFile { get; protected set; }

        /// <summary>
        /// Set by each public-layout constructor; the parameterless 4.x constructor leaves it
        /// false.
        /// </summary>
        public bool IsPerMachine { get; protected set; }

        /// <summary>
        /// For Eikon X version, the extensability name is form SXS config file.
        /// For Eikon 3.X version, the name is a empty string.
        /// </summary>
        /// <value>Installation name specified in SXS file.</value>
        public virtual string InstallName { get; protected set; }    
    }

    class EikonPath3X : EikonPath
    {
        /// <summary>
        /// cachePath and installPath are used when non-empty, logPath only when not blank, so a
        /// whitespace-only log path falls back to the default while a whitespace-only install path
        /// is kept.
        /// </summary>
        internal EikonPath3X(bool isPerMachine, string installPath = "", string cachePath = "", string logPath = "")
        {
            var pathProvider = Factory.ObjectProvider.GetInstance<IPath>();
            IsPerMachine = isPerMachine;
            InstallName = string.Empty;
            // User data is always under the local application data folder, whatever the scope.
            UserDataRootFolder = pathProvider.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria");
            EikonUserFolder = pathProvider.Combine(UserDataRootFolder, "TRD 6");
            CacheFolder = !string.IsNullOrEmpty(cachePath) ? cachePath : pathProvider.Combine(EikonUserFolder, "Cache");

            if (isPerMachine)
            {
                ProductDataRootFolder = pathProvider.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria");
                // A given installPath becomes both the product install root here and
                // InstallRootFolder below.
                ProductInstallRootFolder = !string.IsNullOrEmpty(installPath) ? installPath : pathProvider.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Minerex Calleria");
            }
            else
            {
                // Per-user, the data root and the install root are both the user data root.
                ProductDataRootFolder = UserDataRootFolder;
                ProductInstallRootFolder = UserDataRootFolder;
            }

            EikonDataRootFolder = pathProvider.Combine(ProductDataRootFolder, "TRD 6");
            // 3.x has no per-install-name data folder, so the data folder is the data root.
            EikonDataFolder = EikonDataRootFolder;
            LogsFolder = !string.IsNullOrWhiteSpace(logPath) ? logPath : pathProvider.Combine(EikonDataRootFolder, "Logs");
            ToInstallFolder = pathProvider.Combine(EikonDataRootFolder, "ToInstall");
            ConfigMachineFolder = pathProvider.Combine(EikonDataRootFolder, "ConfigMachine");
            SetupFolder = pathProvider.Combine(EikonDataRootFolder, "Setup");

            // Without an override, InstallRootFolder is the product install root plus "TRD 6", and
            // InstallFolder is that same folder.
            InstallRootFolder = !string.IsNullOrEmpty(installPath) ? installPath : pathProvider.Combine(ProductInstallRootFolder, "TRD 6");
            InstallFolder = InstallRootFolder;
            BinFolder = pathProvider.Combine(InstallRootFolder, "Program");
            Bin64Folder = string.Empty;
            ConfigFolder = pathProvider.Combine(InstallRootFolder, "Config");

            // 3.x has no root, exe or root-location XML files; these stay empty.
            EikonRootXmlFile = string.Empty;
            EikonExeFile = string.Empty;
            EikonExeXmlFile = string.Empty;
            EikonRootXmlLocationXmlFile = string.Empty;

            // The 3.x XML file sits in the product data root, not in the bin folder as in 4.x.
            EikonXmlFile = pathProvider.Combine(ProductDataRootFolder, "TRD_8.xml");
            TrdLocationXmlFile = pathProvider.Combine(BinFolder, "TRD_location.xml");
            UpdatesHistoryXmlFile = pathProvider.Combine(InstallRootFolder, "Updates", "UpdatesHistory.xml");
        }
    }

    internal class EikonPath4X : EikonPath
    {
        /// <summary>
        /// Leaves every property at its default, for derived types that assign their own values.
        /// </summary>
        protected EikonPath4X()
        {
        }
        /// <summary>
        /// EikonPath4X constructor.
        /// </summary>
        /// <param name="isPerMachine">true means Per-Machine otherwise Per-User of Eikon X version</param>
        internal EikonPath4X(bool isPerMachine, string sxsName, string installPath = "", string cachePath = "", string logPath = "")
        {
            var pathProvider = Factory.ObjectProvider.GetInstance<IPath>();

            // A blank name or one with invalid path characters throws ArgumentException before
            // anything is set, because the name becomes a folder name in the data and install
            // paths.
            if (string.IsNullOrWhiteSpace(sxsName) || sxsName.IndexOfAny(pathProvider.GetInvalidPathChars()) != -1)
            {
                throw new ArgumentException("sxsName cannot be null or blank string or any invalid character for io.");
            }

            IsPerMachine = isPerMachine;
            InstallName = sxsName;

            UserDataRootFolder = pathProvider.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria");
            EikonUserFolder = pathProvider.Combine(UserDataRootFolder, "Eikon User");

            // Per-machine folders come from the injected IEnvironment, while the user data root
            // above uses System.Environment directly.
            var environment = Factory.ObjectProvider.GetInstance<IEnvironment>();

            if (isPerMachine)
            {
                ProductDataRootFolder = pathProvider.Combine(environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria");
                // A given installPath is the install root itself, so its parent becomes the
                // product install root, e.g. "D:\Apps\Root" gives "D:\Apps".
                ProductInstallRootFolder = !string.IsNullOrWhiteSpace(installPath) ? pathProvider.GetDirectoryName(installPath) : pathProvider.Combine(environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Minerex Calleria");
            }
            else
            {
                ProductDataRootFolder = UserDataRootFolder;
                // Per-user ignores installPath for the product root, though InstallRootFolder
                // below still takes it when given.
                ProductInstallRootFolder = UserDataRootFolder;
            }

            EikonDataRootFolder = pathProvider.Combine(ProductDataRootFolder, "Eikon Data");
            // Data is kept per install name, e.g. name "X" gives [EikonDataRootFolder]\X;
            // ConfigMachine and Setup live under it, while Logs and ToInstall stay shared at the
            // data root.
            EikonDataFolder = pathProvider.Combine(EikonDataRootFolder, sxsName);
            LogsFolder = !string.IsNullOrWhiteSpace(logPath) ? logPath : pathProvider.Combine(EikonDataRootFolder, "Logs");
            ToInstallFolder = pathProvider.Combine(EikonDataRootFolder, "ToInstall");
            ConfigMachineFolder = pathProvider.Combine(EikonDataFolder, "ConfigMachine");
            SetupFolder = pathProvider.Combine(EikonDataFolder, "Setup");
            InstallRootFolder = !string.IsNullOrWhiteSpace(installPath) ? installPath : pathProvider.Combine(ProductInstallRootFolder, "Eikon");
            // Example: installPath "D:\Apps\Root" and name "X" give InstallFolder
            // "D:\Apps\Root\X", BinFolder "D:\Apps\Root\X\Bin" and Bin64Folder "D:\Apps\Root\X\Bin
            // (x64)"; Eikon.exe and its XML sit in the root, shared by all names.
            InstallFolder = pathProvider.Combine(InstallRootFolder, sxsName);

            BinFolder = pathProvider.Combine(InstallFolder, "Bin");
            Bin64Folder = pathProvider.Combine(InstallFolder, "Bin (x64)");

            ConfigFolder = pathProvider.Combine(InstallFolder, "Config");
            EikonRootXmlFile = pathProvider.Combine(EikonDataRootFolder, "EikonRoot.xml");
            EikonExeFile = pathProvider.Combine(InstallRootFolder, "Eikon.exe");
            EikonExeXmlFile = pathProvider.Combine(InstallRootFolder, "Eikon.exe.xml");
            EikonRootXmlLocationXmlFile = pathProvider.Combine(BinFolder, "EikonRootXMLLocation.xml");
            // EikonXmlFile must be assigned before the cache lookup below, which loads it.
            EikonXmlFile = pathProvider.Combine(BinFolder, "Eikon.xml");
            TrdLocationXmlFile = pathProvider.Combine(BinFolder, "TRD_location.xml");
            UpdatesHistoryXmlFile = pathProvider.Combine(EikonDataRootFolder, "UpdatesHistory.xml");

            // Cache precedence: a non-blank cachePath, then AppTempFolder from the XML in
            // BinFolder, then the default.
            if (!string.IsNullOrWhiteSpace(cachePath))
            {
                CacheFolder = cachePath;
            }
            else
            {
                // If it does not specify cache folder, try to get it from xmlserializer, then use default if it fails to get from xmlserializer.
                var defaultCachePath =
                    pathProvider.Combine("%LOCALAPPDATA%", "Minerex Calleria", "Eikon User", "Cache");
                // The default keeps the literal %LOCALAPPDATA% token; nothing here expands it.
                string cacheFolderInEikonXml = GetCacheFolderFromEikonXml(EikonXmlFile);
                CacheFolder = string.IsNullOrEmpty(cacheFolderInEikonXml) ? defaultCachePath : cacheFolderInEikonXml;
            }

            // Every branch, including an explicit cachePath, ends up passed through
            // EndWithBackSlash.
            CacheFolder = CacheFolder.EndWithBackSlash();
            EikonSetupFolder = pathProvider.Combine(InstallRootFolder, "EikonSetup");
            PendingUpdatesXmlFile = pathProvider.Combine(EikonDataRootFolder, "PendingUpdates.xml");
            PendingInstallWorkflowXmlFile = pathProvider.Combine(EikonDataRootFolder, "PendingInstallWorkflow.xml");
            // These paths under [SetupFolder]\Registration use the same file names that
            // Eikon4XCore matches in RegistryFilePaths, chosen by the same per-machine or per-user
            // rule.
            EikonRegistrationFile = pathProvider.Combine(SetupFolder, "Registration", isPerMachine ? "Eikon_Registration_PerMachine_full.reg" : "Eikon_Registration_PerUser_full.reg");
            EikonCommonOfficeActiveSetupFile = pathProvider.Combine(SetupFolder, "Registration", "Eikon_CommonOffice_ActiveSetup_full.reg");
            EikonControlPanelDeclarationFile = pathProvider.Combine(SetupFolder, "Registration", "Eikon_ControlPanelDeclaration_full.reg");
            EikonDMExeFile = pathProvider.Combine(BinFolder, "EikonDM.exe");
        }

        /// <summary>
        /// Returns an empty string when no serializer is registered or the file fails to load; a
        /// loaded file without AppTempFolder may yield null, which the caller's IsNullOrEmpty check
        /// treats like empty.
        /// </summary>
        private string GetCacheFolderFromEikonXml(string EikonXmlFile)
        {
            var serializer = Factory.ObjectProvider.GetInstance<IXmlSerializer>();
            if (serializer == null)
            {
                return string.Empty;
            }
            else
            {
                EikonXml eikonXml;
                if (serializer.TryLoad(EikonXmlFile, out eikonXml))
                {
                    return eikonXml.AppTempFolder;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Paths only the 4.x layout has, all assigned at the end of the constructor.
        /// </summary>
        public virtual string EikonSetupFolder { get; protected set; }
        public virtual string PendingUpdatesXmlFile { get; protected set; }
        public virtual string PendingInstallWorkflowXmlFile { get; protected set; }
        public virtual string EikonRegistrationFile { get; protected set; }
        public virtual string EikonCommonOfficeActiveSetupFile { get; protected set; }
        public virtual string EikonControlPanelDeclarationFile { get; protected set; }
        public virtual string EikonDMExeFile { get; protected set; }
    }
}
