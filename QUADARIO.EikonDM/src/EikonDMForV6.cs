/*
 * Works out, on each run, whether the product is installed for the whole machine or only for the
 * current user, and from that picks the display mode (install, reconfigure, upgrade, side-by-side
 * or disabled) that the rest of the class reads. FindTrd6 resets its flags and counts the
 * EikonRoot.xml files under common and local application data. It then sets trd6xml and calls
 * ReadTrdFile, which loads versions, locations and the folder-by-name map and chains into
 * ReadEikonDef for the product definition, add-on list and features. These steps hand data to each
 * other through shared instance fields, so trd6xml must be set before any reader runs. Most read
 * failures are logged and end that read early rather than propagating.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Log;


namespace QUADARIO.EikonDM
{
    internal partial class EikonDM : IEikonDM, IAssemblyValidator
    {
        /// <summary>
        /// Looks for the "Programs\Solneto" folder under the all-users Start menu first, then under
        /// the current user's Start menu, and returns an empty string when neither folder exists.
        /// </summary>
        public string StartMenuLocation
        {
            get
            {
                string result = FileUtilities.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartMenu), "Programs\\Solneto");
                if (!FileUtilities.FolderExists(result))
                {
                    result = FileUtilities.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu), "Programs\\Solneto");
                    if (!FileUtilities.FolderExists(result))
                    {
                        result = String.Empty;
                    }
                }
                return result;
            }
        }
        #region Apply project lifecyle

        /// <summary>
        /// Decides displayMode and the elevation flags. An existing root XML at the chosen location
        /// wins and leads to reconfigure (or disabled when elevation is impossible). Otherwise the
        /// per-machine and per-user installation counts, the admin status, the _sideBySide
        /// parameter and ReconfigureWhenOneVersionOnlyIsDetected pick the mode.
        /// </summary>
        public void FindTrd6()
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Reset globals (possibly set at previous executions)
                withElevation = false;
                // These flags are cleared on every call so that a second run on the same object
                // cannot inherit elevation or a refusal from the previous run.
                configWithElevation = false;
                restrictedUserHasNoRightToConfigure = false;
                // defaultFolder is itself overwritten by ReadEikonDef (FolderName, falling back to
                // "Eikon"), so on a repeat call this default is the value from the last definition
                // read.
                TRDFolderName = defaultFolder;    // set default name!
                Logger.Trace("TRDFolderName = [" + TRDFolderName + "] (default)");

                // Common files are installed in c:\programdata for Windows NT/7
                // We should find the eikonRoot.xml here for admin user.
                // If we are a restricted user, we should search in the c:\Documents and settings\u_names\Application Data folder instead
                // This allow detection of installation / missing TRD (Fresh installation)
                string appDataFolder;
                // Per-machine installations keep their root XML under the common application data
                // folder, and per-user ones under local application data (below).
                appDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria");
                appDataFolder = Path.Combine(appDataFolder, "Eikon Data");
                string[] trdFilename1 = FileUtilities.SearchFileByPattern(appDataFolder, "EikonRoot.xml", false); // find if it exists
                // The number of matches is used as the number of per-machine installations: more
                // than one sends admins straight to side-by-side mode.
                int AllInstallationCounts = trdFilename1.Length;

                string appLocalDataFolder;
                appLocalDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria");
                appLocalDataFolder = Path.Combine(appLocalDataFolder, "Eikon Data");
                string[] trdFilename2 = FileUtilities.SearchFileByPattern(appLocalDataFolder, "EikonRoot.xml", false); // find if it exists
                int allPerUserInstallationCounts = trdFilename2.Length;

                // Both flags can be true at once; the per-machine path then takes precedence when
                // choosing the XML file below.
                isInstalledPerMachine = (AllInstallationCounts > 0) ? true : false;
                isInstalledPerUser = (allPerUserInstallationCounts > 0) ? true : false;

                // Select the appropriate xml file, depending on user mode
                string newTRDxmlfileName;


                if (isInstalledPerMachine)
                {
                    newTRDxmlfileName = fileUtilities.Combine(appDataFolder, "EikonRoot.xml");
                }
                else
                {
                    newTRDxmlfileName = fileUtilities.Combine(appLocalDataFolder, "EikonRoot.xml");
                }

                Logger.Trace("newTRDxmlfileName={0}", newTRDxmlfileName);
                // The Parameters path is used only when the combined path comes back empty.
                if (newTRDxmlfileName != "")
                {
                    Logger.Trace("New TRD xml file \"" + newTRDxmlfileName + "\" found.");
                    trd6xml = newTRDxmlfileName;
                }
                else
                {
                    trd6xml = Parameters.Instance.GetTRDXmlFilePath();
                }
                Logger.Trace("this.trd6xml={0}", trd6xml);
                // When the chosen root XML exists, this branch settles the mode and returns, so
                // the count-based decisions further down are skipped entirely.
                if (fileUtilities.FileExists(trd6xml))
                {
                    displayMode = "reconfigure"; // RECONFIGURE (maintenance)
                    Logger.Trace("TRD xml file found, entering 'reconfigure' mode.");
                    ReadTrdFile();
                    // A restricted user facing a per-machine installation can only reconfigure
                    // through elevation; without it the mode becomes disabled with the not-admin
                    // message, and restrictedUserHasNoRightToConfigure records why.
                    if (PerMachine && !UserIsAdmin)
                    {
                        if (CanElevate())
                        {
                            Logger.Trace("Can elevate, stay in 'reconfigure' mode.");
                            configWithElevation = true;
                        }
                        else
                        {
                            displayMode = "disabled";
                            Logger.Trace("Cannot elevate, entering 'disabled' mode.");
                            disabledReason = GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG");
                            restrictedUserHasNoRightToConfigure = true;
                        }
                    }
                    Logger.Trace("FindTrd6 -> " + displayMode);
                    return;
                }
                // An installType kept from an earlier read is left alone; only an empty or blank
                // value is defaulted, to MACHINE for admins and USER for restricted users.
                if (string.IsNullOrWhiteSpace(installType))
                {
                    if (UserIsAdmin)
                    {
                        installType = "MACHINE";
                        Logger.Trace("Per machine install by default (user has admin rights)");
                    }
                    else
                    {
                        installType = "USER";
                        Logger.Trace("Per user install by default (user is restricted)");
                    }
                }

                // Admin decision table: two or more per-machine roots → side-by-side; exactly one
                // → side-by-side if forced, else reconfigure or upgrade and that root is read;
                // none → install, unless a per-user installation exists, which disables
                // everything.
                if (UserIsAdmin)
                {
                    Logger.Trace("Admin user detected.");
                    // Admin users check per-machine versions
                    if (AllInstallationCounts > 0)
                    {
                        Logger.Trace($"{AllInstallationCounts} per-machine installation(s) detected.");

                        if (AllInstallationCounts > 1)
                        {
                            // side-by-side
                            displayMode = "side-by-side"; // SIDE BY SIDE
                            Logger.Trace("Several versions are already installed, entering 'side-by-side' mode.");
                        }
                        else if (ForceSideBySide())
                        {
                            displayMode = "side-by-side"; // SIDE BY SIDE
                            Logger.Trace("Parameter _sideBySide is set, entering 'side-by-side' mode.");
                        }
                        else
                        {
                            if (ReconfigureWhenOneVersionOnlyIsDetected())
                            {
                                displayMode = "reconfigure";
                                Logger.Trace("Only one per-machine version has been detected, entering 'reconfigure' mode.");
                            }
                            else
                            {
                                displayMode = "upgrade"; // DOWNGRADE or UPGRADE
                                Logger.Trace("Target version may be more recent than the installed one, entering 'upgrade' mode.");
                            }

                            // Indexing [0] is valid here because this branch requires exactly one
                            // per-machine match; reading it fills the version fields that
                            // reconfigure or upgrade work from.
                            trd6xml = trdFilename1[0];
                            Logger.Trace("Using trd xml file: " + trd6xml);
                            ReadTrdFile();
                        }
                    }
                    else
                    {
                        // No machine-wide installation: installs the first versions for all users
                        if ((allPerUserInstallationCounts == 0 && this.allPerUserInstallationCounts == 0))
                        {
                            // Install mode is chosen only when no per-machine and no per-user root
                            // XML was found.
                            displayMode = "install";
                            Logger.Trace("No existing per-user installation detected, entering 'install' mode.");
                        }
                        else
                        {
                            displayMode = "disabled";
                            Logger.Trace("Cannot install per-machine when a per-user installation already exists, disabling everything.");
                            this.GetNewerTRDFile(trdFilename2);
                            // The message is filled with whatever currentVersion holds at this
                            // point; nothing in this branch reads a root XML to refresh it.
                            disabledReason = GetMessage1("CHECK_ALREADY_INSTALLED_PER_USER_MSG", currentVersion);
                        }
                    }
                }
                else
                {
                    // Restricted users never install alongside a per-machine installation; with
                    // none present, their per-user count drives the same install / side-by-side /
                    // reconfigure-or-upgrade choice as the admin branch.
                    Logger.Trace("Restricted user detected.");
                    // !UserIsAdmin
                    // Restricted users only check per-user versions
                    if (AllInstallationCounts > 0)
                    {
                        displayMode = "disabled";
                        Logger.Trace("Cannot install per-user when a per-machine installation exists, disabling everything.");
                        this.GetNewerTRDFile(trdFilename1);
                        disabledReason = GetMessage1("CHECK_ALREADY_INSTALLED_FOR_ALL_DETAILS_MSG", currentVersion);
                    }
                    else
                    {
                        // Reached only when no per-machine root exists, so a zero per-user count
                        // means nothing is installed at all.
                        if ((allPerUserInstallationCounts == 0 && allPerUserInstallationCounts == 0))
                        {
                            displayMode = "install";
                            Logger.Trace("No existing installation detected, entering 'install' mode.");
                        }
                        else if (allPerUserInstallationCounts > 1)
                        {
                            // side-by-side
                            displayMode = "side-by-side"; // SIDE BY SIDE
                            Logger.Trace("Several versions are already installed, entering 'side-by-side' mode.");

                        }
                        else if (ForceSideBySide())
                        {
                            displayMode = "side-by-side"; // SIDE BY SIDE
                            Logger.Trace("Parameter _sideBySide is set, entering 'side-by-side' mode.");

                        }
                        else
                        {
                            if (ReconfigureWhenOneVersionOnlyIsDetected())
                            {
                                displayMode = "reconfigure";
                                Logger.Trace("Only one per-user version has been detected, entering 'reconfigure' mode.");
                            }
                            else
                            {
                                displayMode = "upgrade"; // DOWNGRADE or UPGRADE
                                Logger.Trace("Target version may be more recent than the installed one, entering 'upgrade' mode.");
                            }

                            // Indexing [0] is valid because the zero and more-than-one cases were
                            // handled above, leaving exactly one per-user match.
                            trd6xml = trdFilename2[0];
                            Logger.Trace("Using trd xml file: " + trd6xml);
                            ReadTrdFile();
                        }
                    }
                }
                Logger.Trace("FindTrd6 -> " + displayMode);
            }
        }

        /// <summary>
        /// Checks in this order: no _webStartPath → true; not silent → false; _execute containing
        /// "INSTALL" → false; otherwise true. For example, a silent webstart run with _execute
        /// "CONFIGURE" reconfigures, while the same run with "INSTALL" upgrades.
        /// </summary>
        private bool ReconfigureWhenOneVersionOnlyIsDetected()
        {
            string webStartPath = Parameters.Instance.GetValue("_webStartPath");
            string runMode = Parameters.Instance.GetValue("_execute");
            // A case-sensitive substring test, so any command text that contains "INSTALL" counts
            // as an installation run.
            bool isInstallationRunMode = runMode.Contains("INSTALL");

            if (webStartPath == "")   // launch from RDMC
            {
                Logger.Trace("ReconfigureWhenOneVersionOnlyIsDetected -> True (Not in webstart)");
                return true;
            }

            if (!RDMCIsInSilentMode())
            {
                Logger.Trace("ReconfigureWhenOneVersionOnlyIsDetected -> False (interactive mode)");
                return false;
            }

            if (isInstallationRunMode)
            {
                Logger.Trace("ReconfigureWhenOneVersionOnlyIsDetected -> False (INSTALL command detected)");
                return false;
            }

            Logger.Trace("ReconfigureWhenOneVersionOnlyIsDetected -> True (No INSTALL command detected)");
            return true;
        }

        public bool RDMCIsInSilentMode()
        {
            // Only the exact string "1" means silent; any other value, including "true", is
            // interactive.
            return Parameters.Instance.GetValue("_silentMode") == "1";
        }

        /// <summary>
        /// Returns "[Error]" when the file cannot be loaded and "?" when it has no
        /// FriendlyVersionName element.
        /// </summary>
        public string GetFriendlyNameFromFile(string trdFilename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Loads the file in the document object model (DOM);
            if (XmlUtilities.loadDocumentFromUrl(ref xmlDoc, trdFilename) != 0)
            {
                return "[Error]";
            }
            else
            {
                return XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "FriendlyVersionName", "?");
            }
        }

        /// <summary>
        /// Returns the path with the latest creation time, or an empty string for an empty list.
        /// The comparison is strict, so among files with equal times the first in the list wins.
        /// The year-1000 seed lets the first real file always replace it.
        /// </summary>
        public string GetNewerTRDFile(string[] TrdXmlFilesList)
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                string NewTrdXmlFile = string.Empty;
                DateTime BestDate = new DateTime(1000, 01, 01);
                for (uint index = 0; index < TrdXmlFilesList.Length; index++)
                {
                    if (System.IO.File.GetCreationTime(TrdXmlFilesList[index]).CompareTo(BestDate) > 0)
                    {
                        NewTrdXmlFile = TrdXmlFilesList[index];
                        BestDate = System.IO.File.GetCreationTime(TrdXmlFilesList[index]);
                    }
                }
                Logger.Trace("GetNewerTRDFile() -> {0}", NewTrdXmlFile);
                return NewTrdXmlFile;
            }
        }

        public bool ForceSideBySide()
        {
            // Matches only the exact lowercase string "true"; "True" or "1" do not force
            // side-by-side.
            return (Parameters.Instance.GetValue("_sideBySide") == "true");
        }

        /// <summary>
        /// In silent mode this returns false without asking SystemUtilities, so silent runs never
        /// take the elevation path.
        /// </summary>
        public bool CanElevate()
        {
            bool res = false;
            if (RDMCIsInSilentMode()) { return res; }

            res = SystemUtilities.CanElevate();
            return res;
        }

        public bool MustElevate
        {
            // True only for a per-machine setup run by a restricted user on a system where
            // elevation is possible; CanElevate makes this false in silent mode.
            get { return PerMachine && UserIsRestricted && CanElevate(); }

        }

        public bool WithElevation
        {
            get { return withElevation; }
        }

        /// <summary>
        /// Writes every loaded field to the trace log, grouped by the file it came from;
        /// ReadTrdFile calls it once folders and the current folder index are computed.
        /// </summary>
        private void DumpValuesToLog()
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                Logger.Trace("From {0} file", trd6xml);
                Logger.Trace("this.isInstalled={0}", isInstalled);
                Logger.Trace("this.productName={0}", productName);
                Logger.Trace("this.description={0}", description);

                // From EikonRoot.xml file
                Logger.Trace("this.currentVersion={0}", currentVersion);
                Logger.Trace("this.highestVersion={0}", highestVersion);
                // installedVersions comes from String.Split, which returns at least one element,
                // so after a successful ReadTrdFile this loop always logs something, "?" when the
                // root XML had no InstalledVersions.
                if (installedVersions.Length > 0)
                {
                    Logger.Trace("this.installedVersion:");
                    for (int i = 0; i < installedVersions.Length; i++)
                    {
                        Logger.Trace("{0}", installedVersions[i]);
                    }
                }
                Logger.Trace("this.configMachineFolder={0}", configMachineFolder);
                Logger.Trace("this.setupCacheFolder={0}", setupCacheFolder);
                Logger.Trace("this.eikonXmlLocation={0}", eikonXmlLocation);
                Logger.Trace("this.eikonExeLocation={0}", eikonExeLocation);
                Logger.Trace("this.installType={0}", installType);
                Logger.Trace("this.installID={0}", installID);

                Logger.Trace("this.rollbackFlag={0}", rollbackFlag);

                Logger.Trace("this.logFolder={0}", logFolder);
                Logger.Trace("this.localCacheFolder={0}", localCacheFolder);

                // From Eikon.xml file
                Logger.Trace("From {0} file", defXml);
                Logger.Trace("this.productID={0}", productID);
                Logger.Trace("this.friendlyName={0}", friendlyName);
                Logger.Trace("this.TRDFolderName={0}", TRDFolderName);
                Logger.Trace("this.userFolderName={0}", userFolderName);
                Logger.Trace("this.installFolder={0}", installFolder);
                Logger.Trace("this.binFolder={0}", binFolder);
                Logger.Trace("this.binFolderX64={0}", binFolderX64);
                Logger.Trace("this.configFolder={0}", configFolder);
                Logger.Trace("this.excelTarget={0}", excelTarget);
                Logger.Trace("this.productCode={0}", productCode);
                Logger.Trace("this.productVersion={0}", productVersion);
                Logger.Trace("this.installDate={0}", installDate);

                // Default values
                Logger.Trace("this.defInstallID={0}", defInstallID);
                Logger.Trace("this.defaultFolder={0}", defaultFolder);
                Logger.Trace("this.defInstallFolder={0}", defInstallFolder);
                Logger.Trace("this.defInstallType={0}", defInstallType);
                Logger.Trace("this.defExcelTarget={0}", defExcelTarget);
            }
        }

        /// <summary>
        /// Specificy future value for TargetFolderName
        /// </summary>
        public void SetTargetFolderNamefromPendingInstall(string targetVersion)
        {
            // targetFolderName changes only when ReadTrdFile recorded a non-empty folder for this
            // exact version string; otherwise it keeps its previous value.
            if (preparedVersionMapping.ContainsKey(targetVersion) && !string.IsNullOrEmpty(preparedVersionMapping[targetVersion]))
            {
                targetFolderName = preparedVersionMapping[targetVersion];
            }
        }

        /// <summary>
        /// Loads the root XML named by trd6xml into the version and location fields. It then builds
        /// the prepared-version and folder maps, reads the product definition through ReadEikonDef,
        /// derives installedFolders and the current folder, and publishes the feature flag. Each
        /// guard below returns early and leaves the remaining fields as they were.
        /// </summary>
        public void ReadTrdFile()
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(trd6xml))
                    {
                        Logger.Warning("EikonRoot.xml is empty.");
                        return;
                    }
                    if (!FileUtilities.FileExists(trd6xml))
                    {
                        Logger.Warning("EikonRoot.xml does not exist [{0}]", trd6xml);
                        return;
                    }
                    XmlDocument xmlDoc = new XmlDocument();
                    // Loads the file in the document object model (DOM);
                    if (XmlUtilities.loadDocumentFromUrl(ref xmlDoc, trd6xml) != 0)
                    {
                        Logger.Warning("Cannot load xml document from [{0}]", trd6xml);
                        return;
                    }
                    // Load general information from common file xml
                    currentVersion = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "CurrentVersion", currentVersion);
                    highestVersion = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "HighestVersion", "?");

                    string installedVersion = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "InstalledVersions", "?");
                    // For example "6.1,6.2" gives ["6.1","6.2"]; a missing element gives the
                    // single entry "?", which the loop below still processes.
                    installedVersions = installedVersion.Split(',');
                    eikonXmlLocation = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "EikonXMLLocation", "");
                    eikonExeLocation = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "EikonExeLocation", "");
                    installType = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "InstallType", "");
                    installID = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "InstallID", "?");
                    rollbackFlag = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "Rollback", "");

                    // Get prepared version
                    XmlNode NodePreparedVersion;
                    // The "//" XPath searches the whole document, but only the first
                    // PreparedVersion element is used, so the mapping holds at most one entry.
                    NodePreparedVersion = xmlDoc.DocumentElement.SelectSingleNode("//PreparedVersion");
                    // Cleared on every read so that a prepared version from an earlier root XML
                    // cannot survive into this one.
                    preparedVersionMapping.Clear();
                    if (NodePreparedVersion != null)
                    {
                        string version = NodePreparedVersion.InnerText;
                        string folderName = xmlUtilities.GetNodeAttribute(NodePreparedVersion, "Folder", "");
                        // The pair is recorded only when both the version text and its Folder
                        // attribute are non-empty.
                        if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(folderName))
                        {
                            preparedVersionMapping[version] = folderName;
                        }
                    }

                    // The folder map is reloaded before the loop so each installed version can be
                    // checked against it; a version with no recorded folder is registered with its
                    // own string as the folder name, e.g. version "6.2" → folder "6.2".
                    LoadInstallFoldersByNameFromRootXML();
                    foreach (var version in installedVersions)
                    {
                        string installedFolder = string.Empty;
                        logger.Information("version : " + version);
                        bool IsGet = GetInstalledFolderFromVersion(version, ref installedFolder);
                        // 残り品が無ければ作る
                        if (!IsGet)
                        {
                            // フォルダの個別記載がなければ、バージョン番号と同値で扱う
                            RegisterInstalledFolderName(version, version);
                        }
                    }

                    // Setting these flags after the root XML parsed means a missing or unreadable
                    // file leaves them untouched.
                    isInstalled = true;
                    freshInstallFlag = false;

                    // The definition file path comes from the root XML's EikonXMLLocation;
                    // ReadEikonDef also sets installFolder, which the folder derivation below
                    // depends on.
                    ReadEikonDef(eikonXmlLocation);

                    {
                        // Build installed folder names from known installed versions:
                        var parentFolder = FileUtilities.GetParentFolder(InstallFolder);
                        string installedFolder = string.Empty;
                        if (installedVersions.Length > 0)
                        {
                            // Each installed folder is a sibling of InstallFolder: with
                            // InstallFolder "C:\P\6.1" and version "6.2" mapped to folder "6.2",
                            // the entry becomes "C:\P\6.2".
                            installedFolders = new string[installedVersions.Length];
                            for (int i = 0; i < installedVersions.Length; i++)
                            {
                                bool IsGet = GetInstalledFolderFromVersion(installedVersions[i], ref installedFolder);
                                if (IsGet == false)
                                {
                                    logger.Information($"There is no folder name for this version: { installedVersions[i]}");
                                }
                                installedFolders[i] = fileUtilities.Combine(parentFolder, installedFolder);
                                Logger.Trace("this.installedFolders{0}={1}", i, installedFolders[i]);
                            }
                        }
                        // calculation of currentFolderIndex
                        FindCurrentInstallFolder();
                        DumpValuesToLog();

                        // Runs after ReadEikonDef so that featurePublicApi reflects the PublicAPI
                        // feature just read.
                        SetRetrievedValuesToParameter();
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; fields assigned before the failure keep their
                    // new values.
                    Logger.Error(ex.Message);
                    return;
                }
            }
        }
        /// <summary>
        /// Loads the map lazily on first use. Because the load creates the dictionary before
        /// checking the file, a missing or invalid root XML yields an empty dictionary rather than
        /// null, and later calls do not retry the load.
        /// </summary>
        public Dictionary<string, string> GetInstallFoldersByName()
        {
            if(_installedFoldersByName == null)
            {
                LoadInstallFoldersByNameFromRootXML();
            }

            return _installedFoldersByName;
        }
        /// <summary>
        /// Installされた存在するバージョンをフォルダ名から取得できる辞書オブジェクトを生成する。
        /// </summary>
        public bool LoadInstallFoldersByNameFromRootXML()
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Creating the dictionary first guarantees callers a non-null object even when the
                // checks below return false.
                if (_installedFoldersByName == null)
                {
                    _installedFoldersByName = new Dictionary<string, string>();
                }
                try
                {
                    // Called only to validate the path: a null, empty or malformed trd6xml throws
                    // here and the method returns false without touching the map.
                    Path.GetFullPath(trd6xml);
                }
                catch (System.Exception)
                {
                    Logger.Warning("Path of EikonRoot.xml doesn't proper");
                    return false;
                }
                if (!FileUtilities.FileExists(trd6xml))
                {
                    Logger.Information("EikonRoot.xml does not exist [{0}]: The Fresh Installation.", trd6xml);
                    return false;
                }

                // Load general information from common file xml
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(trd6xml))
                {
                    // Find the relative nodes 
                    reader.MoveToContent();
                    // Cleared only after the reader opened the file, so a failure to open keeps
                    // the previous entries.
                    _installedFoldersByName.Clear();
                    while (reader.Read())
                    {
                        // look for elements
                        if (reader.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            // Any element named Folder at any depth is considered, with its
                            // Version and Name attributes read in whatever order they appear.
                            if (reader.Name == "Folder")
                            {
                                var version = string.Empty;
                                var name = string.Empty;
                                while (reader.MoveToNextAttribute()) // Read the next attribute.
                                {
                                    switch (reader.Name)
                                    {
                                        case "Version":
                                            version = reader.Value;
                                            continue;
                                        case "Name":
                                            name = reader.Value;

                                            break;
                                    }
                                }

                                // XMLに記述が不正なら無視
                                if ((string.IsNullOrEmpty(version))
                                    || (string.IsNullOrEmpty(name))
                                    || (_installedFoldersByName.ContainsKey(name)))
                                {
                                    continue;
                                }

                                // Nameをkeyに、valueに残りをいれて辞書形式に変換。
                                _installedFoldersByName.Add(name, version);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Publishes featurePublicApi as the string "true" or "false" under INSTALL_3RDPARTIES_API;
        /// any exception from Parameters is logged and does not reach the caller.
        /// </summary>
        private void SetRetrievedValuesToParameter()
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    if (featurePublicApi)
                    {
                        Parameters.Instance.SetVariableValue("INSTALL_3RDPARTIES_API", "true", mustExist: true);
                        logger.Trace("Retrieved current value INSTALL_3RDPARTIES_API = true");
                    }
                    else
                    {
                        Parameters.Instance.SetVariableValue("INSTALL_3RDPARTIES_API", "false", mustExist: true);
                        logger.Trace("Retrieved current value INSTALL_3RDPARTIES_API = false");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the product definition XML into the product, folder, feature and add-on fields,
        /// decides TRDFolderName, and finally takes the install date from UpdatesHistory.xml. Each
        /// missing or unreadable file ends the read early with a log entry, and exceptions are
        /// caught and logged.
        /// </summary>
        public void ReadEikonDef(string eikonDefPath)
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Read Eikon.xml file
                try
                {
                    // Stored before the checks so the dump and log messages show the path that was
                    // attempted, even when the file is missing.
                    defXml = eikonDefPath;
                    if (string.IsNullOrWhiteSpace(defXml))
                    {
                        Logger.Warning("Eikon.xml is empty.");
                        return;
                    }
                    if (!FileUtilities.FileExists(defXml))
                    {
                        Logger.Warning("Eikon.xml does not exist [{0}]", defXml);
                        return;
                    }

                    XmlDocument xmlDoc = new XmlDocument();
                    // Loads the file in the document object model (DOM);
                    if (XmlUtilities.loadDocumentFromUrl(ref xmlDoc, defXml) != 0)
                    {
                        Logger.Warning("Cannot load xml document from [{0}]", defXml);
                        return;
                    }
                    else
                    {
                        // Load file name information from  ...\<TRDEIKON>\Eikon.xml
                        productName = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "Name", "?");
                        productID = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "ProductID", "?");
                        friendlyName = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "FriendlyVersionName", "");
                        // This value also becomes the fallback TRDFolderName for the next FindTrd6
                        // call, which resets to defaultFolder.
                        defaultFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "FolderName", "Eikon");
                        userFolderName = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "UserFolderName", "Eikon User");
                        installFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "InstallFolder", "?");
                        string ParentFolder = "";
                        // The install folder is resolved relative to the folder holding the root
                        // XML, so trd6xml must already point at the file ReadTrdFile loaded.
                        ParentFolder = FileUtilities.GetParentFolder(trd6xml);
                        this.installFolder = CleanPath(this.installFolder, ParentFolder);
                        binFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "BinFolder", string.Empty);
                        binFolderX64 = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "BinFolderX64", string.Empty);
                        configFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "ConfigFolder", "?");
                        configMachineFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "ConfigMachineFolder", "?");
                        setupCacheFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "SetupCacheFolder", "");
                        logFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "LogFolder", "");
                        eikonRootXmlLocation = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "EikonRootXMLLocation", "");
                        updatesHistoryXmlLocation = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "UpdatesHistoryXMLLocation", "");
                        excelTarget = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "ExcelTarget", "?");
                        productCode = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "MSIProductCode", "?");
                        productVersion = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "MSIProductVersion", "?");
                        localCacheFolder = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "AppTempFolder", "");
                        // CitrixMode defaults to "0" when absent and is passed on as
                        // _setCitrixMode.
                        citrixMode = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "CitrixMode", "0");

                        // For example, Name "Eikon" and MSIProductVersion "4.0" give "Eikon
                        // (4.0)"; missing values appear as "?".
                        description = productName + " (" + productVersion + ")";
                        productStringID = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "//Version/Desktop", "");

                        // Citrix mode
                        parameters.SetValue("_setCitrixMode", citrixMode);

                        // Building complete add-ons list
                        BuildAddOnsStringIDList(xmlDoc);

                        // TRDFolderName precedence: the FolderName element; else the name of the
                        // directory above ConfigMachineFolder (e.g. "C:\D\Eikon\Config" →
                        // "Eikon"); else defaultFolder.
                        string FolderName = XmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "FolderName", "");
                        string ParentConfigFolder = FileUtilities.GetParentFolder(configMachineFolder);
                        if (!string.IsNullOrWhiteSpace(FolderName))
                        {
                            TRDFolderName = FolderName;
                            Logger.Trace("TRDFolderName = [{0}] (from Eikon xml file - FolderName)", TRDFolderName);
                        }
                        else if (!string.IsNullOrWhiteSpace(ParentConfigFolder))
                        {
                            TRDFolderName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(configMachineFolder));
                            Logger.Trace("TRDFolderName = [{0}] (from trd xml file - ConfigMachineFolder)", TRDFolderName);
                        }
                        else
                        {
                            TRDFolderName = defaultFolder;    // set default name
                            Logger.Trace("TRDFolderName = [{0}] (default)", TRDFolderName);
                        }

                        // Feature names are upper-cased so matching is case-insensitive; unknown
                        // names are ignored, a missing Value is treated as "false", and features
                        // absent from the file keep their previous flag values.
                        XmlNodeList featureNodes = xmlDoc.SelectNodes("//Features/Feature");
                        for (int i = 0; i < featureNodes.Count; i++)
                        {
                            var featureName = XmlUtilities.GetNodeChildText(featureNodes[i], "Name", "<undefined>");
                            var featureValue = XmlUtilities.GetNodeChildText(featureNodes[i], "Value", "false");
                            featureName = featureName.ToUpperInvariant();

                            switch (featureName)
                            {
                                case "UPDATESERVICE":
                                    Logger.Trace("UPDATESERVICE={0}", featureValue);
                                    featureUpdateService = StringUtilities.ConvertToBoolean(featureValue);
                                    break;
                                case "PUBLICAPI":
                                    Logger.Trace("PUBLICAPI={0}", featureValue);
                                    featurePublicApi = StringUtilities.ConvertToBoolean(featureValue);
                                    break;
                            }
                        }

                        // read installation date
                        string updateHistoryLocalFile = "";
                        // Without this history file installDate keeps its previous value; the
                        // early returns below end the method without error.
                        updateHistoryLocalFile = Path.Combine(this.UpdatesFolder, "UpdatesHistory.xml");
                        if (!FileUtilities.FileExists(updateHistoryLocalFile))
                        {
                            Logger.Information("UpdatesHistory.xml was not found [{0}]", updateHistoryLocalFile);
                            return;
                        }

                        // The same XmlDocument is reloaded with the history file; the definition
                        // data has already been copied into fields, so it is no longer needed.
                        if (XmlUtilities.loadDocumentFromUrl(ref xmlDoc, updateHistoryLocalFile) != 0)
                        {
                            Logger.Information("Cannot load xml document from [{0}]", updateHistoryLocalFile);
                            return;
                        }
                        XmlNodeList updateNodes = xmlDoc.SelectNodes("//Update");
                        // Only entries whose Action is "install" and Type is "full package",
                        // compared case-insensitively, set the date; when several match, the last
                        // one in document order wins.
                        for (int i = 0; i < updateNodes.Count; i++)
                        {
                            string action = XmlUtilities.GetNodeChildText(updateNodes[i], "Action", "<undefined>");
                            string type = XmlUtilities.GetNodeChildText(updateNodes[i], "Type", "<undefined>");

                            if (action.ToLower() == "install" && type.ToLower() == "full package")
                            {
                                this.installDate = XmlUtilities.GetNodeChildText(updateNodes[i], "ActionDate", "?");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the add-on lists from the definition XML of a given version. An installed
        /// version uses its recorded folder and any other version uses TargetVersionFolder; that
        /// folder name replaces the current version folder in the known path. If that file is
        /// missing, the current definition file is read instead.
        /// </summary>
        public void ReadEikonXmlForAddon(string targetVersion)
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Read Eikon.xml file
                try
                {
                    string xmlFileName = string.Empty;
                    string eikonXmlFileName = eikonXmlLocation;

                    // if version is specified, read XML from target path
                    if (!string.IsNullOrEmpty(targetVersion))
                    {
                        string targetFolderName = string.Empty;
                        if (IsVersionAlreadyInstalled(targetVersion))
                        {
                            GetInstalledFolderFromVersion(targetVersion, ref targetFolderName);
                        }
                        else
                        {
                            targetFolderName = TargetVersionFolder;
                        }
                        // Replace swaps every occurrence: with eikonXmlLocation
                        // "C:\P\6.1\Eikon.xml", CurrentVersionFolder "6.1" and target folder "6.2"
                        // the result is "C:\P\6.2\Eikon.xml".
                        xmlFileName = eikonXmlFileName.Replace(CurrentVersionFolder, targetFolderName);
                    }

                    // With an empty targetVersion no path was built, so the method logs a warning
                    // here and leaves the add-on lists unchanged.
                    if (string.IsNullOrWhiteSpace(xmlFileName))
                    {
                        Logger.Warning("Path is empty.");
                        return;
                    }

                    // Falling back to the current definition file lets a target version whose
                    // folder has no Eikon.xml yet still get the current add-on set.
                    if (!FileUtilities.FileExists(xmlFileName))
                    {
                        // Try to read from default path instead
                        xmlFileName = eikonXmlFileName;
                        if (!FileUtilities.FileExists(xmlFileName))
                        {
                            Logger.Warning("Eikon.xml does not exist [{0}]", xmlFileName);
                            return;
                        }
                    }
                    Logger.Trace("Reading Eikon.xml from {0}", xmlFileName);

                    XmlDocument xmlDoc = new XmlDocument();
                    // Loads the file in the document object model (DOM);
                    if (XmlUtilities.loadDocumentFromUrl(ref xmlDoc, xmlFileName) != 0)
                    {
                        Logger.Warning("Cannot load xml document from [{0}]", xmlFileName);
                        return;
                    }
                    // Building complete add-ons list
                    BuildAddOnsStringIDList(xmlDoc);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Lookup for add-on information in XML file and attempts to build a compatible add-on list
        /// (with latest version strings if multiple installations of the same product are found in the list).
        /// Build the current StringID database from Eikon xml file containing deployed add-ons
        /// (used for rollback)
        /// </summary>
        /// <param name="xmlDoc"></param>
        private void BuildAddOnsStringIDList(XmlDocument xmlDoc)
        {
            // Both collections are cleared first, so an XML with no add-on nodes leaves them empty
            // rather than holding entries from an earlier file.
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Clear arrays
                addOnsStringIDList.Clear();
                currentAddonDatabase.Clear();

                XmlNodeList addonNodes = xmlDoc.SelectNodes("//Version/Add-ons/Add-on");
                if (addonNodes.Count == 0)
                {
                    Logger.Information("No add-on information retrieved from Eikon xml file");
                    return;
                }

                List<string> tmpList = new List<string>();
                int index = 0;

                string namePart = "";
                string versionPart = "";

                for (int i = 0; i < addonNodes.Count; i++)
                {
                    // SeparateStringID fills namePart and versionPart from the node text; the same
                    // two variables are reused on every iteration.
                    SeparateStringID(addonNodes[i].InnerText, ref namePart, ref versionPart);

                    // Build current string database
                    currentAddonDatabase.Add(namePart, versionPart);

                    tmpList.Add(addonNodes[i].InnerText);
                    Logger.Trace("[{0}] -> [{1}]", addonNodes[i].InnerText, tmpList[index]);
                    index++;
                }
                DumpCurrentStringIDDatabase();

                // Updating add-on default list
                if (tmpList.Count > addOnsStringIDList.Count)
                {
                    Logger.Trace("Updating list");
                    addOnsStringIDList = tmpList;
                }
                else
                {
                    Logger.Trace("Keeping previous list");
                }
            }
        }

        /// <summary>
        /// Traces each name/version pair built by BuildAddOnsStringIDList; an empty database logs
        /// nothing.
        /// </summary>
        private void DumpCurrentStringIDDatabase()
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                if (currentAddonDatabase.Count > 0)
                {
                    foreach (KeyValuePair<string, string> nameValues in currentAddonDatabase)
                    {
                        logger.Trace("NamePart={0}|VersionPart={1}", nameValues.Key, nameValues.Value);
                    }
                }
            }
        }
        #endregion
    }
}
