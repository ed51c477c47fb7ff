/*
 * Handles the add-on side of an install or upgrade: saving, restoring and moving MSI transform
 * (.mst) files between the Windows installer cache, the current setup cache and the target setup
 * cache; migrating configuration files and the ConfigMachine folder to the target version;
 * uninstalling the add-ons listed in the current add-on database; saving a 3.x configuration with
 * an external tool; and reverting to the previous version. Every method reads and writes the
 * shared state held in theEikonDM, such as version folders, cache folders, the two add-on
 * databases and MSI_PARAMETERS. BackupTransformsFromWindowsCacheToCurrentSetup fills
 * PreviousAddonDatabase, and BackupTransformsFromCurrentSetupToTargetSetup depends on that, so the
 * first must run before the second. Most methods report through ETrdCode values or a plain 1
 * rather than throwing.
 */
namespace QUADARIO.EikonDM.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using QUADARIO.EikonDM.Command;
    using QUADARIO.EikonDM.Configuration;
    using QUADARIO.EikonDM.Controller;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Tools.System;
    using QUADARIO.EikonDM.UI;
    using QUADARIO.EikonDM.Utilities;

    internal partial class InstallWorkflow
    {
        /// <summary>
        /// Copy transform files from source  directory to destination directory
        /// </summary>
        /// <summary xml:lang="fr">
        /// Copie les fichiers de transformations vers un repertoir different
        /// </summary>
        private void CopyTransform()
        {
            // The BlocLog is created before any work and disposed when the using block ends, so
            // its scope covers the whole method, including exception paths.
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Any exception in this outer block, including one from rewriting MSI_PARAMETERS,
                // is caught below and only logged as a warning. The method returns nothing, so
                // callers cannot see a failure.
                try
                {
                    this.logger.Trace("theEikonDM.CurrentProgramDataFolder={0}", this.theEikonDM.CurrentProgramDataFolder);
                    this.logger.Trace("theEikonDM.SetupCacheFolder={0}", this.theEikonDM.SetupCacheFolder);
                    this.logger.Trace("theEikonDM.TargetVersion={0}", this.theEikonDM.TargetVersion);
                    this.logger.Trace("this.packagename={0}", this.packagename);
                    this.logger.Trace("this.packageStringID={0}", this.packageStringID);

                    // SeparateStringID fills originalPackagename, which the add-on branch uses as
                    // a directory-name prefix when it searches the setup cache.
                    string originalPackagename = string.Empty;
                    string suffixFilename = string.Empty;

                    // Do some computation on ID to separate the addon ID and the version number
                    this.theEikonDM.SeparateStringID(this.packageStringID, ref originalPackagename, ref suffixFilename);

                    // The currentPackageSetupCacheFolder is the source folder
                    string currentPackageSetupCacheFolder = string.Empty;

                    // The current setup cache folder
                    string currentSetupCacheFolder = this.fileUtilities.Combine(this.theEikonDM.CurrentProgramDataFolder, "Setup");

                    // The targetPackageSetupCacheFolder is the destination folder
                    string targetPackageSetupCacheFolder = string.Empty;

                    // Product packages use one fixed MST folder directly under Setup, while
                    // add-ons keep theirs under a per-package subfolder. The package type
                    // comparison ignores case.
                    if (this.packageType.Equals(PRODUCT_PACKAGETYPE_STR, StringComparison.OrdinalIgnoreCase))
                    {
                        // get the source folder for cache
                        currentPackageSetupCacheFolder = this.fileUtilities.Combine(currentSetupCacheFolder, @"MST");

                        // If the folder exist (may be not if fresh install)
                        if (this.fileUtilities.FolderExists(currentPackageSetupCacheFolder))
                        {
                            // The target is assigned only when the source exists, so on a fresh
                            // install both folder variables stay empty, and that is what the trace
                            // lines after the branch show.
                            targetPackageSetupCacheFolder = this.fileUtilities.Combine(this.theEikonDM.SetupCacheFolder, @"MST");
                            this.fileUtilities.CopyFolder(currentPackageSetupCacheFolder, targetPackageSetupCacheFolder, true);
                        }
                    }
                    else
                    {
                        // This is an add-on, may be we have to go look at previous version folder too
                        // Because we are copying earlier
                        try
                        {
                            // The path is rewritten only if it contains the target version folder
                            // name and at least one installed version is known. Otherwise the
                            // search below runs in the current program data Setup folder as it is.
                            if (currentSetupCacheFolder.Contains(this.theEikonDM.TargetVersionFolder) && this.theEikonDM.InstalledVersions.Length > 0)
                            {
                                this.logger.Trace("theEikonDM.installedVersion:");
                                for (int i = 0; i < this.theEikonDM.InstalledVersions.Length; i++)
                                {
                                    this.logger.Trace("{0}", this.theEikonDM.InstalledVersions[i]);
                                    // The target version itself and empty entries are skipped,
                                    // because substituting the target folder with its own folder,
                                    // or with nothing, would not lead to an earlier version's
                                    // cache.
                                    if (this.theEikonDM.InstalledVersions[i] != this.theEikonDM.TargetVersion && !string.IsNullOrEmpty(this.theEikonDM.InstalledVersions[i]))
                                    {
                                        string f = string.Empty;
                                        // If the lookup fails, f is still empty, and the Replace
                                        // below then removes the target version folder text from
                                        // the path instead of substituting it.
                                        if (this.theEikonDM.GetInstalledFolderFromVersion(this.theEikonDM.InstalledVersions[i], ref f) == false)
                                        {
                                            this.logger.Information("There is no folder name for this version: " + this.theEikonDM.CurrentVersion);
                                        }

                                        // Each qualifying version rewrites the path by
                                        // substitution on its current value, so later iterations
                                        // act on the already rewritten path.
                                        currentSetupCacheFolder = currentSetupCacheFolder.Replace(this.theEikonDM.TargetVersionFolder, f);
                                        this.logger.Trace("currentSetupCacheFolder={0}", currentSetupCacheFolder);
                                    }
                                }
                            }

                            // Only the top level is searched, for folders whose name starts with
                            // the package name. For example, a prefix "ABC" matches both "ABC1.0"
                            // and "ABC2.0". If the folder does not exist, the exception is caught
                            // below and the whole add-on copy is skipped.
                            IEnumerable<string> packageCacheFolderList = Directory.EnumerateDirectories(currentSetupCacheFolder, originalPackagename + "*", SearchOption.TopDirectoryOnly);

                            foreach (string folder in packageCacheFolderList)
                            {
                                currentPackageSetupCacheFolder = this.fileUtilities.Combine(folder, "MST");

                                // If the folder exist (may be not if fresh install)
                                if (this.fileUtilities.FolderExists(currentPackageSetupCacheFolder))
                                {
                                    // Every matching folder is copied into the same
                                    // SetupCacheFolder\packageStringID\MST target with overwrite,
                                    // so when several versions hold a file with the same name, the
                                    // one enumerated last wins.
                                    targetPackageSetupCacheFolder = this.fileUtilities.Combine(this.fileUtilities.Combine(this.theEikonDM.SetupCacheFolder, this.packageStringID), "MST");
                                    this.fileUtilities.CopyFolder(currentPackageSetupCacheFolder, targetPackageSetupCacheFolder, true);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures in the add-on copy are logged only at trace level and
                            // swallowed, so the transform handling below still runs.
                            this.logger.Trace(e.Message);
                        }
                    }

                    this.logger.Trace("currentPackageSetupCacheFolder={0}", currentPackageSetupCacheFolder);
                    this.logger.Trace("targetPackageSetupCacheFolder={0}", targetPackageSetupCacheFolder);

                    // Copy transform if exist
                    string SourceTransformFileName = string.Empty;
                    string DestinationTransformFileName = string.Empty;
                    string MSITransform = string.Empty;
                    // MSI_PARAMETERS holds the msiexec command-line options, from which any
                    // transform option is extracted here.
                    string MSIParameters = this.theEikonDM.parameters.GetValue("MSI_PARAMETERS");
                    string newParamMSI = string.Empty;
                    // RemoveTransformFromCommand returns the parameters without the transform
                    // option and puts that option's text into MSITransform through the ref
                    // argument.
                    newParamMSI = this.msiUtilities.RemoveTransformFromCommand(MSIParameters, ref MSITransform);

                    this.logger.Trace("newParamMSI={0}", newParamMSI);
                    // The stripped parameters are written back before the transform file is
                    // checked, so the transform option is removed from MSI_PARAMETERS even when
                    // the file does not exist.
                    this.theEikonDM.parameters.SetValue("MSI_PARAMETERS", newParamMSI, "n/a");

                    // For example, "TRANSFORMS=C:\t\a.mst" splits into "TRANSFORMS" and
                    // "C:\t\a.mst". Only the text between the first and second '=' is used as the
                    // path.
                    string[] transform = MSITransform.Split('=');

                    // If there is a transform option
                    string transformPath = string.Empty;
                    // When no transform was found, MSITransform is empty, Split returns a single
                    // element, and nothing is copied.
                    if (transform.Length > 1)
                    {
                        // Get the transform path
                        transformPath = transform[1];
                        this.logger.Trace("transformPath={0}", transformPath);
                        if (this.fileUtilities.FileExists(transformPath))
                        {
                            SourceTransformFileName = transformPath;
                            // The destination is CommonTrd6Folder\<TargetVersionFolder>\Setup\MST,
                            // and the transform keeps its original file name.
                            DestinationTransformFileName = this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, this.theEikonDM.TargetVersionFolder + @"\Setup\MST");
                            DestinationTransformFileName = this.fileUtilities.Combine(DestinationTransformFileName, this.fileUtilities.GetFileName(transformPath));
                            // The copy overwrites any existing transform of the same name in the
                            // target version's MST folder.
                            this.fileUtilities.CopyFile(SourceTransformFileName, DestinationTransformFileName, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    // This handler logs through the Logger singleton rather than this.logger, at
                    // warning level.
                    Logger.Instance.Warning(e.Message);
                }
            }
        }

        /// <summary>
        /// Backup transformations from Hive and put them into current setup folder.
        ///
        /// Algorithm is
        ///  - Read all transformations from Hive for each componenent
        ///  - Copy them into current setup cache before uninstalling
        /// </summary>
        private void BackupTransformsFromWindowsCacheToCurrentSetup()
        {
            // No exception is caught here, so a failure in XML loading or copying leaves
            // PreviousAddonDatabase only partly rebuilt.
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Clear database
                this.theEikonDM.PreviousAddonDatabase.Clear();

                // The source is the current version's Setup folder under CurrentProgramDataFolder.
                // Each add-on has a subfolder named by its key followed by its value.
                string currentSetupCachefolder = this.fileUtilities.Combine(this.theEikonDM.CurrentProgramDataFolder, "Setup");

                // for each entry of the add-on database
                foreach (KeyValuePair<string, string> entry in this.theEikonDM.CurrentAddonDatabase)
                {
                    // get the stringID
                    string addonStringID = entry.Key + entry.Value;
                    // Add-ons with no cache folder are skipped for the transform copy but are
                    // still recorded in PreviousAddonDatabase below.
                    string addonCurrentSetupCachefolder = this.fileUtilities.Combine(currentSetupCachefolder, addonStringID);
                    if (this.fileUtilities.FolderExists(addonCurrentSetupCachefolder))
                    {
                        string productcode = string.Empty;
                        // Only the first matching Add-on*.xml file is read, and the third argument
                        // false is passed to the search.
                        string[] xmlFiles = this.fileUtilities.SearchFileByPattern(addonCurrentSetupCachefolder, "Add-on*.xml", false);
                        if (xmlFiles.Length > 0)
                        {
                            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                            this.xmlUtilities.loadDocumentFromUrl(ref xmldoc, xmlFiles[0]);
                            // The product code falls back to "?" when the MSIProductCode child is
                            // missing, and that value is still passed on to locate the Windows
                            // cache folder.
                            productcode = this.xmlUtilities.GetNodeChildText(xmldoc.DocumentElement, "MSIProductCode", "?");
                            this.logger.Trace("Productcode from [{0}] is {1}", xmlFiles[0], productcode);
                            // The transforms end up in <add-on cache folder>\MST.
                            // CopyTransformsFromWindowsCache does nothing if the Windows cache
                            // folder is absent.
                            this.CopyTransformsFromWindowsCache(this.msiUtilities.GetWindowsCacheTransformsLocation(productcode, this.theEikonDM.PerMachine), addonCurrentSetupCachefolder);
                        }
                    }

                    // Every entry is added whatever happened above, so once the loop ends
                    // PreviousAddonDatabase holds the same key/value pairs as
                    // CurrentAddonDatabase. Because it was cleared first and the source keys are
                    // unique, Add cannot meet a duplicate.
                    this.theEikonDM.PreviousAddonDatabase.Add(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>
        /// Backup transformations from Current Setup and put them into target setup folder.
        ///
        /// Algorithm is
        ///  - Read all transformations from current setup folder for the specified component
        ///  - Copy them into target setup cache
        /// </summary>
        /// <param name="targetAddonStringId">Looking only for transform from the target stringID version</param>
        private void BackupTransformsFromCurrentSetupToTargetSetup(string targetAddonStringId)
        {
            // This depends on PreviousAddonDatabase having been filled by
            // BackupTransformsFromWindowsCacheToCurrentSetup. If the add-on's base name is not a
            // key there, nothing is copied.
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string originalPackagename = string.Empty;
                string suffixFilename = string.Empty;

                // Do some computation on ID to separate the addon ID and the version number
                this.theEikonDM.SeparateStringID(targetAddonStringId, ref originalPackagename, ref suffixFilename);
                // The lookup uses only the base name that SeparateStringID extracted from the
                // target ID. The previous version stored as the value is then appended to rebuild
                // the previous string ID.
                if (this.theEikonDM.PreviousAddonDatabase.ContainsKey(originalPackagename))
                {
                    // Generate the key to found the folder in cach
                    string addonStringID = originalPackagename + this.theEikonDM.PreviousAddonDatabase[originalPackagename];

                    // if key is valid
                    if (!string.IsNullOrEmpty(addonStringID))
                    {
                        // get the folder
                        string currentSetupCachefolder = this.GetCurrentSetupAddOnFolder(addonStringID);

                        // Get target folder
                        string targetCacheAddOnDirectory = this.fileUtilities.Combine(this.theEikonDM.SetupCacheFolder, targetAddonStringId + @"\MST");

                        // An empty result means no *MST folder path contains the previous string
                        // ID, and then no target folder is created.
                        if (!string.IsNullOrEmpty(currentSetupCachefolder))
                        {
                            // search for MST file
                            string[] transforms = this.fileUtilities.SearchFileByPattern(currentSetupCachefolder, "*.mst", false);

                            // If number of files is valid
                            if (transforms.Length > 0)
                            {
                                // Create target folder
                                this.fileUtilities.MakeDir(targetCacheAddOnDirectory);

                                // loop in transform files
                                foreach (string transform in transforms)
                                {
                                    // copy file from source to target
                                    this.fileUtilities.CopyFile(transform, this.fileUtilities.Combine(targetCacheAddOnDirectory, this.fileUtilities.GetFileName(transform)), true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the folder from setup folder if addOn stringId matches
        /// </summary>
        /// <param name="addonStringID">addon stringId</param>
        /// <returns>folder name</returns>
        private string GetCurrentSetupAddOnFolder(string addonStringID)
        {
            // The search starts at CommonTrd6Folder with pattern "*MST" and third argument true.
            // Contains is a case-sensitive substring test, so the first path containing the ID
            // anywhere is returned, in the order that SearchFolderByPattern yields them.
            string result = this.fileUtilities.SearchFolderByPattern(this.theEikonDM.CommonTrd6Folder, "*MST", true).Where(x => x.Contains(addonStringID)).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            // An empty string, rather than null, signals that no folder matched, and callers test
            // for it with IsNullOrEmpty.
            return string.Empty;
        }

        /// <summary>
        /// Copy the transformations found in the Windows cache folder into the setup folder.
        /// </summary>
        /// <param name="windowsCachefolder">the folder in Windows cache that match the uninstall windows key command</param>
        /// <param name="currentSetupcachefolder">the setup cache folder</param>
        private void CopyTransformsFromWindowsCache(string windowsCachefolder, string currentSetupcachefolder)
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Quit if folder does not exist
                if (!this.fileUtilities.FolderExists(windowsCachefolder))
                {
                    // Missing Windows cache folders are normal, for example when the product was
                    // installed without transforms, so the method returns silently.
                    return;
                }

                // The third argument false is passed to the *.mst search of the Windows cache
                // folder.
                string[] transforms = this.fileUtilities.SearchFileByPattern(windowsCachefolder, "*.mst", false);
                if (transforms.Length > 0)
                {
                    // The MST subfolder is created only when at least one transform exists, so
                    // add-ons without transforms get no empty MST folder.
                    string MstcurrentSetupcachefolder = this.fileUtilities.Combine(currentSetupcachefolder, "MST");

                    // Create the folder to insert transform
                    this.fileUtilities.MakeDir(MstcurrentSetupcachefolder);
                    foreach (string transform in transforms)
                    {
                        // Copy transform to current Setup cache folder
                        this.fileUtilities.CopyFile(transform, this.fileUtilities.Combine(MstcurrentSetupcachefolder, this.fileUtilities.GetFileName(transform)), true);
                    }
                }
            }
        }

        /// <summary>
        /// Move predefined config files to a new (temp config) folder
        /// </summary>
        /// <returns>
        /// 0 for OK
        /// -2 for excetion error
        /// </returns>
        private int CopyConfigFilesToNewFolder()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Any exception raised while copying is caught below and turned into
                // TRD_ERR_EXCEPTION. Every other way out of the method returns TRD_SUCCESS.
                try
                {
                    // This variable contains all files to move from previous Config Folder (< eikon v4) to a new (temp) Config folder
                    string[] configFiles = new string[] {
                            "charMapFile.cnf",
                            "PublicationConfigFile.rfa-configuration-file",
                            "RFASectorGuessing.RFA-Configuration-file",
                            "RFA.RFA-configuration-File",
                            "DACS.env",
                            "OverrideConfiguration.xml"};

                    // Initialize values
                    string temporaryFolder = FileUtilities.Combine(this.theEikonDM.TempPath, @"BackupConfigurationEikon3x");
                    string sourceConfigFolder = string.Empty;                   // Source Folder that contains configuration files
                    string destinationConfigFolder = string.Empty;              // Destination Folder where to go the configuration files
                    string sourceConfigMachineFolder = string.Empty;            // Source ConfigMachine folder that contains configuration machine file
                    string destinationConfigMachineFolder = string.Empty;       // Destination Folder where the configMachine file must goto
                    string version = string.Empty;

                    // IsProductInstalled selects the source. When it is true, the configuration is
                    // read back from the BackupConfigurationEikon3x folder under TempPath;
                    // otherwise it is read from the current install.
                    IPreEikon4Configuration preEikon4ConfigWhenRecover = EikonDM.Instance.PreEikon4Config;
                    if (preEikon4ConfigWhenRecover.IsProductInstalled)
                    {
                        sourceConfigFolder = FileUtilities.Combine(temporaryFolder, @"Config");   // If this is not a fresh install, we know the temp config folder
                    }
                    else
                    {
                        sourceConfigFolder = FileUtilities.Combine(this.theEikonDM.CurrentInstallFolder, @"Config");   // If this is a fresh install, we know the install folder
                    }

                    // The destination is a sibling of InstallFolder named after the target
                    // version. For example, an InstallFolder of C:\P\X gives
                    // C:\P\<TargetVersionFolder>\Config.
                    version = this.theEikonDM.TargetVersionFolder;

                    Logger.Instance.Trace("theEikonDM.TargetVersion=", this.theEikonDM.TargetVersion);
                    Logger.Instance.Trace("theEikonDM.TargetVersionFolder=", this.theEikonDM.TargetVersionFolder);

                    destinationConfigFolder = FileUtilities.Combine(FileUtilities.GetParentFolder(this.theEikonDM.InstallFolder), version);
                    destinationConfigFolder = FileUtilities.Combine(destinationConfigFolder, "Config");

                    Logger.Instance.Trace("sourceConfigFolder={0}", sourceConfigFolder);
                    Logger.Instance.Trace("destinationConfigFolder={0}", destinationConfigFolder);

                    // Skip if configPath of second installation is the same as first
                    if (sourceConfigFolder == destinationConfigFolder)
                    {
                        // The comparison is an exact, case-sensitive string match, so paths that
                        // differ only in case or in a trailing separator are not treated as the
                        // same.
                        Logger.Instance.Trace("Source folder is the same as configuration folder. Probably fresh installation.", sourceConfigFolder);
                        return (int)ETrdCode.TRD_SUCCESS;
                    }

                    // Parameter checking
                    if (!FileUtilities.FolderExists(sourceConfigFolder))
                    {
                        Logger.Instance.Information("Source folder {0} does not exist for configuration migration", sourceConfigFolder);
                        // A missing source, or a missing destination below, is only logged and
                        // still reported as success, so the caller carries on. These early returns
                        // also leave the temporary folder in place.
                        return (int)ETrdCode.TRD_SUCCESS;
                    }

                    if (!FileUtilities.FolderExists(destinationConfigFolder))
                    {
                        Logger.Instance.Error("Destination folder {0} does not exist for configuration migration", destinationConfigFolder);
                        return (int)ETrdCode.TRD_SUCCESS;
                    }

                    // Move predefined config files
                    string sourceFile = string.Empty;
                    string destinationFile = string.Empty;
                    // The six named files are copied with overwrite, and the source copies are
                    // left where they are. A missing source file raises whatever CopyFile raises,
                    // which ends in the catch below.
                    for (int i = 0; i < configFiles.Length; i++)
                    {
                        sourceFile = FileUtilities.Combine(sourceConfigFolder, configFiles[i]);
                        destinationFile = FileUtilities.Combine(destinationConfigFolder, configFiles[i]);
                        FileUtilities.CopyFile(sourceFile, destinationFile, true);
                    }

                    // ConfigMachine folder
                    if (preEikon4ConfigWhenRecover.IsProductInstalled)
                    {
                        sourceConfigMachineFolder = FileUtilities.Combine(temporaryFolder, @"ConfigMachine");   // get back ConfigMachine from temp folder
                    }
                    else
                    {
                        // Use current folder if this is a fresh install (no need to use the temporary folder)
                        sourceConfigMachineFolder = this.theEikonDM.CurrentConfigMachineFolder;     // source folder
                    }

                    // ConfigMachine goes through the same same-folder, source and destination
                    // checks as Config, each of which returns success early.
                    destinationConfigMachineFolder = this.theEikonDM.ConfigMachineFolder;                                       // destination folder is the one of the current service pack

                    Logger.Instance.Trace("sourceConfigMachineFolder={0}", sourceConfigMachineFolder);
                    Logger.Instance.Trace("destinationConfigMachineFolder={0}", destinationConfigMachineFolder);

                    // Skip if configPath of second installation is the same as first
                    if (sourceConfigMachineFolder == destinationConfigMachineFolder)
                    {
                        Logger.Instance.Trace("Source folder is the same as configuration folder. Probably fresh installation.", sourceConfigMachineFolder);
                        return (int)ETrdCode.TRD_SUCCESS;
                    }

                    // Parameter checking
                    if (!FileUtilities.FolderExists(sourceConfigMachineFolder))
                    {
                        Logger.Instance.Information("Source folder {0} does not exist for configuration migration", sourceConfigMachineFolder);
                        return (int)ETrdCode.TRD_SUCCESS;
                    }

                    if (!FileUtilities.FolderExists(destinationConfigMachineFolder))
                    {
                        Logger.Instance.Error("Destination folder {0} does not exist for configuration migration", destinationConfigMachineFolder);
                        return (int)ETrdCode.TRD_SUCCESS;
                    }

                    // The whole ConfigMachine folder is copied with overwrite into the folder
                    // theEikonDM reports as ConfigMachineFolder.
                    this.fileUtilities.CopyFolder(sourceConfigMachineFolder, destinationConfigMachineFolder, true);   // System, all users folder

                    // The temporary backup folder is removed only after both copies have
                    // succeeded, so any earlier exit keeps it for a later attempt.
                    this.fileUtilities.RemoveFolder(temporaryFolder, true);

                    return (int)ETrdCode.TRD_SUCCESS;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(e.Message);
                    // Any exception is reported only as TRD_ERR_EXCEPTION, so the caller cannot
                    // tell which file or folder failed.
                    return (int)ETrdCode.TRD_ERR_EXCEPTION;
                }
            }
        }

        /// <summary>
        /// The function change the input version (string form) to a target version (still string form), the change is
        /// that target version = input version + 1 (of the latest digital in the input string).
        /// </summary>
        /// <param name="InputVersion"> The input version string, like 4.6.0.0 </param>
        public static int TargetVersionForAddon(string InputVersion, ref string ReturnVersion)
        {
            try
            {
                // System.Version leaves Build at -1 when the string has only two parts, so "4.6"
                // takes the else branch and is returned unchanged. A string that cannot be parsed,
                // or a null, throws and ends in the catch below.
                if (new Version(InputVersion).Major != -1 && new Version(InputVersion).Minor != -1 && new Version(InputVersion).Build != -1)
                    {
                        // A four-part version has its last part raised by one. A three-part
                        // version, where Revision is -1, gets ".1" appended instead.
                        if (new Version(InputVersion).Revision != -1)
                        {
                            string[] base_string = new string[] { string.Empty };
                            base_string = InputVersion.Split('.');
                            ReturnVersion = string.Empty;
                            for (int i = 0; (i <= 2) && (i < (base_string.Length)); i++)
                            {
                                ReturnVersion = ReturnVersion + base_string[i] + ".";
                            }

                            ReturnVersion = ReturnVersion + ((new Version(InputVersion).Revision) + 1).ToString();
                        }
                        else
                        {
                            ReturnVersion = InputVersion + ".1";
                        }

                        return (int)ETrdCode.TRD_SUCCESS;
                    }
                else
                    {
                        Logger.Instance.Warning("TargetVersionForAddon: Found unexpected version number has to 3 digits minimum. Reture as input version.");
                        {
                            // Short version strings still return TRD_SUCCESS, with ReturnVersion
                            // equal to the input, so callers cannot tell this case apart from a
                            // real increment except through the warning.
                            ReturnVersion = InputVersion;

                            return (int)ETrdCode.TRD_SUCCESS;
                        }
                    }
            }
            catch (Exception)
            {
                // On an exception, ReturnVersion keeps whatever value the caller passed in.
                return (int)ETrdCode.TRD_ERR_EXCEPTION;
            }
        }

        /// <summary>
        /// Gets the current package type.
        /// </summary>
        /// <returns>a string specifying the current package type, or an empty string if error.</returns>
        public string GetPackageType()
        {
            // A missing package file yields an empty string, which matches neither package type
            // and so is not treated as a product package.
            if (!this.fileUtilities.FileExists(this.path))
            {
                this.logger.Error("The {0} does not exist.", this.path);
                return string.Empty;
            }

            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            // The result of loading the document is not checked here.
            this.xmlUtilities.loadDocumentFromUrl(ref xmldoc, this.path);
            var node = xmldoc.DocumentElement.SelectSingleNode("//install").ChildNodes;

            // The attribute is read from the first install element anywhere in the document, and
            // it defaults to an empty string when the attribute is absent.
            return this.xmlUtilities.GetNodeAttribute(xmldoc.DocumentElement.SelectSingleNode("//install"), "PackageType", string.Empty);
        }

        /// <summary>
        /// Uninstall all addons from install list
        /// Note : all uninstall process are not in the json workflow because we have to do specfic things before and after install and uninstall actions
        /// </summary>
        private int ManageAddon(string componentList)
        {
            int count = 0;
            string fileName = string.Empty;
            string subfolder = string.Empty;
            string[] installXMLs = null;
            string componentName = string.Empty;
            string MSIProductCode = string.Empty;
            string componentSimpleName = string.Empty;
            string MsiLogFilename = string.Empty;
            string currentVersionFolder = string.Empty;

            // If the current version has no folder name, currentVersionFolder stays empty and the
            // cache path below becomes CommonTrd6Folder\Setup.
            if (this.theEikonDM.GetInstalledFolderFromVersion(this.theEikonDM.CurrentVersion, ref currentVersionFolder) == false)
            {
                this.logger.Information("There is no folder name for this version: " + this.theEikonDM.CurrentVersion);
            }

            // setup cache folder
            string currentSetupCachefolder = this.fileUtilities.Combine(this.theEikonDM.CommonTrd6Folder, currentVersionFolder + @"\Setup");

            // Build it only if the previous install is valid
            if (!this.theEikonDM.IsInstalled)
            {
                // With no previous installation there is nothing to remove, so the method reports
                // success without touching the add-on database.
                this.logger.Trace("Previous product does not install, skip this action.");
                return (int)ETrdCode.TRD_SUCCESS;
            }

            // addonDatabase refers to the same dictionary as CurrentAddonDatabase, so it is the
            // live database that is looped over here.
            Dictionary<string, string> addonDatabase = new Dictionary<string, string>();
            addonDatabase = this.theEikonDM.CurrentAddonDatabase;
            count = addonDatabase.Count;

            // Display message only if there are addons
            if (count > 0)
            {
                // The progress text is shown only when the database holds at least one add-on, so
                // runs without add-ons show no message.
                this.theUIObject.SetProgressText("Installing add-ons", true);
            }

            // Loop to found which one are already installed
            bool installRegkeysAndAddRemoveProgram = ObjectProvider.GetInstance<IProductManager>().IsInstallRegkeysAndAddRemoveProgram();
            // Each add-on's cache folder is named by its key followed by its value, the same
            // naming the backup methods above use.
            foreach (KeyValuePair<string, string> entry in addonDatabase)
            {
                // produce addon version stringID like dess_1.0.0
                componentName = entry.Key + entry.Value;

                // get substructure folder in cache
                subfolder = this.fileUtilities.Combine(currentSetupCachefolder, componentName);

                // Search all Add-on*Installation.xml
                installXMLs = this.fileUtilities.SearchFileByPattern(subfolder, "Add-on*Installation.xml", false);

                // loop to found all xml files
                uint NbXmls = (uint)installXMLs.Length;
                // One XmlDocument is reused for all installation files, and each load replaces the
                // previous content.
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                for (uint i = 0; i < NbXmls; i++)
                {
                    // initialize the filename
                    fileName = installXMLs[i];

                    // Load the file
                    if (this.xmlUtilities.loadDocumentFromUrl(ref xmldoc, fileName) == 0)
                    {
                        #region ManageAddonRegistryKeys

                        // The prefix tests ignore case. Registry values are removed only when
                        // IsInstallRegkeysAndAddRemoveProgram is true, and a failure there is only
                        // logged, so the uninstall goes on.
                        if (componentName.StartsWith("DFO", StringComparison.OrdinalIgnoreCase))
                        {
                            if (installRegkeysAndAddRemoveProgram)
                            {
                                // Uninstall registry values
                                RegistryManager registryManager = new RegistryManager(
                                    this.theEikonDM,
                                    this.fileUtilities.Combine(subfolder, "Registration"),
                                    true);
                                int result = registryManager.UninstallDFORegistry();

                                if (result != (int)ETrdCode.TRD_SUCCESS)
                                {
                                    this.logger.Warning("Cannot uninstall registry key for Datastream for Office Add-Ons");
                                }
                            }
                        }

                        // This works like the DFO case, but calls UninstallInsertLinkRegistry.
                        // RegistryManager is given the add-on's Registration subfolder and true.
                        if (componentName.StartsWith("INSL", StringComparison.OrdinalIgnoreCase))
                        {
                            if (installRegkeysAndAddRemoveProgram)
                            {
                                // Uninstall registry values
                                RegistryManager registryManager = new RegistryManager(
                                    this.theEikonDM,
                                    this.fileUtilities.Combine(subfolder, "Registration"),
                                    true);
                                int result = registryManager.UninstallInsertLinkRegistry();

                                if (result != (int)ETrdCode.TRD_SUCCESS)
                                {
                                    this.logger.Warning("Cannot uninstall registry key for Insertlink Add-Ons");
                                }
                            }
                        }

                        #endregion

                        // get the product code of the targetted product

                        System.Xml.XmlNode MSIProductCodeNode = xmldoc.DocumentElement.SelectSingleNode("/Item/MSIProductCode");
                        // If the MSIProductCode or Name element is missing, the values passed on
                        // are whatever GetNodeChildText returns for a null node.
                        MSIProductCode = this.xmlUtilities.GetNodeChildText(MSIProductCodeNode, "/Item/MSIProductCode", string.Empty);

                        // Get product name
                        System.Xml.XmlNode componentNameNode = xmldoc.DocumentElement.SelectSingleNode("/Item/Name");
                        componentSimpleName = this.xmlUtilities.GetNodeChildText(componentNameNode, "/Item/Name", string.Empty);

                        // generate msi log filename and add path
                        string SimpleName = componentSimpleName.Replace(" ", "_");
                        // Spaces in the add-on name become underscores before the uninstall log
                        // file name is built. The log file is placed in LogFolderExpand.
                        MsiLogFilename = MSIUtilities.GetDefaultMsiLogFilename(SimpleName, MSIUtilities.MSIAction.Uninstall);
                        MsiLogFilename = this.fileUtilities.Combine(this.theEikonDM.LogFolderExpand, MsiLogFilename);

                        this.logger.Trace("Calling MSIUtilities.msiUninstallProduct({0},{1})", MSIProductCode, MsiLogFilename);

                        IControlPanelManager controlPanelManager = ObjectProvider.GetInstance<IControlPanelManager>();
                        IProductManager productMgr = ObjectProvider.GetInstance<IProductManager>();

                        // The product manager decides whether the add-on is removed through MSI or
                        // through the control panel and shortcut entries.
                        if (productMgr != null)
                        {
                            CurrentUseMsiValue currentUseMsi = productMgr.GetCurrentUseMsi();
                            switch (currentUseMsi)
                            {
                                // Without MSI, only the control panel entry and the shortcuts are
                                // removed, and only when registry and Add/Remove Programs handling
                                // is enabled. Otherwise nothing is uninstalled for this add-on.
                                case CurrentUseMsiValue.NoMsi:
                                    if (installRegkeysAndAddRemoveProgram)
                                    {
                                        // Remove the uninstall declaration
                                        if (controlPanelManager.Uninstall(componentName) == false)
                                        {
                                            this.logger.Error("Cannot remove add-on control panel declaration [{0}]", componentSimpleName);
                                            // Returning 1 stops the whole loop, so any add-ons
                                            // later in the database are left installed.
                                            return 1;
                                        }

                                        // Remove all shortcuts
                                        IShortcutManager shortcutManager = ObjectProvider.GetInstance<IShortcutManager>();
                                        if (shortcutManager.UninstallShortcuts(componentName) == false)
                                        {
                                            this.logger.Error("Cannot remove add-on shortcuts [{0}]", componentSimpleName);
                                            return 1;
                                        }
                                    }

                                    break;

                                // Error falls through to the MSI uninstall, so an undetermined
                                // mode is handled like UseMsi. CALLEDBYDM=1 is passed to the
                                // uninstall as a property.
                                case CurrentUseMsiValue.UseMsi:
                                case CurrentUseMsiValue.Error:
                                    if (MSIUtilities.msiUninstallProduct(MSIProductCode, MsiLogFilename, "CALLEDBYDM=1") == false)
                                    {
                                        this.logger.Error("Uninstall msi for this product failed [{0}]", componentSimpleName);
                                        return 1;
                                    }

                                    break;
                                // Any other enum value aborts with 1 and leaves the remaining
                                // add-ons untouched.
                                default:
                                    this.logger.Error("Cannot uninstall [{0}]", componentSimpleName);
                                    return 1;
                            }
                        }
                        else
                        {
                            this.logger.Error("Failed to uninstall [{0}]", componentSimpleName);
                            return 1;
                        }

                        // The uninstall is recorded in the updates history only after it
                        // succeeded.
                        this.ManageUpdatesHistoryXml("Uninstall", fileName, false);
                    }
                    else
                    {
                        // An installation file that fails to load also aborts the whole method
                        // with 1.
                        this.logger.Error("Cannot uninstall add-on from this file [{0}]", fileName);
                        return 1;
                    }
                }
            }

            // Success is reached only when every installation file of every add-on was
            // uninstalled. An add-on with no matching XML file is skipped silently.
            return (int)ETrdCode.TRD_SUCCESS;
        }

        /// <summary>
        /// Save 3.x configuration to file
        /// </summary>
        private int Save3xConfig()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string fullInstallFolder = string.Empty;
                string parameters = string.Empty;
                string cmd = string.Empty;
                string backupConfigFilepath = string.Empty;
                string copyIni = string.Empty;
                string pathIni = string.Empty;
                int returnValue = (int)ETrdCode.TRD_SUCCESS;

                // PathToTRDXML points at the 3.x TRD_8.xml configuration that the steps below
                // read.
                string pathOfConfig = this.theEikonDM.PreEikon4Config.PathToTRDXML;

                this.logger.Trace("TRD_8.xml = [{0}]", pathOfConfig);

                // The rdmc.exe path and the ini backup are resolved only when that configuration
                // file exists.
                if (this.fileUtilities.FileExists(pathOfConfig))
                {
                    PreEikon4Configuration oldConfiguration = new PreEikon4Configuration();
                    oldConfiguration.InitializeFromFile(pathOfConfig);
                    this.logger.Trace("Initialize 3.x config from file [{0}]", pathOfConfig);

                    // rdmc.exe is expected in the program subfolder of the 3.x install folder.
                    // Without it the backup cannot run and the method returns TRD_ERR_EXCEPTION.
                    cmd = this.fileUtilities.Combine(oldConfiguration.InstallFolder, @"program\rdmc.exe");

                    if (!this.fileUtilities.FileExists(cmd))
                    {
                        this.logger.Warning("Cannot find rdmc.exe, configuration cannot be saved as backup. [{0}]", cmd);
                        return (int)ETrdCode.TRD_ERR_EXCEPTION;
                    }

                    this.logger.Trace("Use rdmc.exe to save configuration. [{0}]", cmd);
                    this.fileUtilities.MakeDir(this.fileUtilities.Combine(this.theEikonDM.PreEikon4Config.SetupCacheFolder, "Registration"));

                    // Both the ini copy and the BackupConfiguration.xml written by rdmc.exe go
                    // into the Registration subfolder of the 3.x setup cache, which was created
                    // just above.
                    backupConfigFilepath = this.fileUtilities.Combine(this.theEikonDM.PreEikon4Config.SetupCacheFolder, @"Registration");
                    // The source ini folder sits two levels above the configuration file. For
                    // example, X\A\TRD_8.xml gives X\FLEXnet\Connect\Database.
                    fullInstallFolder = this.fileUtilities.Combine(this.fileUtilities.GetParentFolder(this.fileUtilities.GetParentFolder(pathOfConfig)), @"FLEXnet\Connect\Database");

                    copyIni = this.fileUtilities.Combine(fullInstallFolder, oldConfiguration.MSIProductCode + @".ini");
                    pathIni = this.fileUtilities.Combine(backupConfigFilepath, oldConfiguration.MSIProductCode + @".ini");

                    this.logger.Trace("Keep ini file for rollback: {0}", copyIni);

                    // A missing ini file is not an error: it is simply not kept for rollback.
                    if (this.fileUtilities.FileExists(copyIni))
                    {
                        this.fileUtilities.CopyFile(copyIni, pathIni, true);
                        this.logger.Information("Copy ini file from [{0}] to [{1}]", copyIni, pathIni);
                    }
                }

                // The tool runs silently with LOAD_DESKTOP and then SAVE, writing to
                // Registration\BackupConfiguration.xml. The path is wrapped in double quotes
                // because it may contain spaces.
                parameters = "_silentMode=1 _execute=LOAD_DESKTOP,SAVE _configFileName=" + this.fileUtilities.AddDoubleQuote(this.fileUtilities.Combine(this.theEikonDM.PreEikon4Config.SetupCacheFolder, @"Registration\BackupConfiguration.xml"));

                cmd = this.fileUtilities.AddDoubleQuote(cmd);

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = cmd;
                psi.Arguments = parameters;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                // SecureProcess.Start returns null when the process could not be started, and that
                // case is checked next.
                Process secure3xExec = SecureProcess.Start(psi);

                if (secure3xExec == null)
                {
                    this.logger.Warning("Failed to start RDMC process.");
                    return (int)ETrdCode.TRD_ERR_EXCEPTION;
                }

                // The wait has no timeout, so the install is blocked until rdmc.exe exits.
                secure3xExec.WaitForExit();
                returnValue = secure3xExec.ExitCode;

                // Any exit code other than TRD_SUCCESS is turned into TRD_ERR_EXCEPTION, so the
                // tool's own code is not passed on.
                if (returnValue != (int)ETrdCode.TRD_SUCCESS)
                {
                    this.logger.Warning("Cannot save configuration file for backup.");
                    return (int)ETrdCode.TRD_ERR_EXCEPTION;
                }

                return (int)ETrdCode.TRD_SUCCESS;
            }
        }

        /// <summary>
        /// Recover the installation to the previous one.
        /// </summary>
        private int RecoverToPrevious()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                int result = (int)ETrdCode.TRD_SUCCESS;
                // IsRecovered is set before any step, both on theEikonDM and on the install info,
                // so a second call skips the rollback and only returns -953.
                if (!this.theEikonDM.IsRecovered)
                {
                    // Mar-16109 replace by:
                    this.theEikonDM.IsRecovered = true;
                    IProductManager productMgr = ObjectProvider.GetInstance<IProductManager>();
                    Controller.Info.IInstallInfo proddef = productMgr.GetInstallInfo();
                    proddef.IsRecovered = true;

                    // end Mar-16109.

                    // Remove new inactive version
                    this.theEikonDM.RemoveInactiveVersion(this.theEikonDM.TargetVersion);

                    // Step 2: Uninstall new version
                    // new target version is the current.
                    this.theEikonDM.TargetVersion = this.theEikonDM.CurrentVersion;

                    // Step 3: Roll back from addons
                    RollbackCommand rollback = new RollbackCommand();
                    // RollbackCommand runs with TargetVersion already reset to the current
                    // version.
                    result = rollback.Execute(this.theEikonDM, this.theUIObject);

                    // The runtime library and the required files in the root folder are removed
                    // only after a successful rollback.
                    if (result == (int)ETrdCode.TRD_SUCCESS)
                    {
                        // delete compatibility library for 5.0
                        this.Remove2013RuntimeLib();

                        // delete required files if it is in the root folder (for install only)
                        this.RemoveRequiredFilesFromRootFolder();
                    }
                    else
                    {
                        this.logger.Warning("Revert to previous state failed, installation will stop.");

                        // -952 means that the rollback itself failed. This is distinct from -953
                        // below, which means the revert was done or had already been done.
                        return -952;
                    }
                }

                this.logger.Trace("Installation did not work properly, product is reverted to the previous state.");

                // -953 is returned whenever the rollback did not fail, including repeated calls,
                // so callers always receive a failure code for the install itself.
                return -953;
            }
        }
    }
}
