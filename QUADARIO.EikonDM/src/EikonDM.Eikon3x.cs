/*
 * Handles an older 3x installation and the pending and inactive installs of the newer product. It
 * detects the 3x install through a lazily created PreEikon4Configuration, backs up its
 * configuration into the temp folder, copies each user's chart cache file into the new cache,
 * removes 3x folders and backup records, and edits the pending-updates and EikonRoot.xml records.
 * Most methods return int codes, with 0 for success and -2 for a file failure. The preEikon4Config
 * field is shared: IsEikon3xInstalled and PreEikon4Config create it on first read, but
 * Backup3xFiles and BackupConfigFiles2SetupCache only act if it already exists, so one of those
 * properties has to be read before them. Cleanup3x calls RemoveAll3x when the parameters or the 3x
 * version call for full removal, and RemoveInactiveVersion relies on CheckBackup to find the
 * version to delete.
 */
#region USING_DIRECTIVES

using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Xml;
using Microsoft.Win32;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;

#endregion

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Eikon Deployment Manager.
    /// </summary>
    partial class EikonDM : IEikonDM, IAssemblyValidator
    {
        /// <summary>
        /// Adds the dependent processes to pending updates file.
        /// </summary>
        /// <returns>
        /// 
        /// 0 : Success.
        /// 
        /// -2 : Failure. The file is missing or could not be loaded, updated or saved.
        /// </returns>
        public int AddDependentProcessesToPendingUpdatesFile()
        {
            // The pending-updates file is only written if it already exists; the method never
            // creates it.
            String updatesFile = this.PendingUpdatesPath;
            String dependentProcesses = String.Empty;
            // The optional "_excludeProcesses" parameter holds process file names separated by
            // '|', which are passed on to the process check.
            String excludedList = this.parameters.GetValue("_excludeProcesses");
            if (String.IsNullOrEmpty(excludedList))
            {
                // Default exclusion list, used when the parameter is missing or empty.
                excludedList = "eikon.exe|eikonbox.exe|eikonboxnet.exe";
            }
            // The process check runs before the file is checked, so it also runs when the file is
            // missing. Its result comes back through the ref argument, and whatever string it
            // leaves there is written to the file below, even an empty one.
            this.systemUtilities.CheckForProcess(true, true, ref dependentProcesses, excludedList);
            if (this.fileUtilities.FileExists(updatesFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // The three steps short-circuit. A failed load skips the edit, and a failed edit
                // skips the save. Each helper must return 0, and the "//Updates" query matches the
                // first Updates element anywhere in the document, not only directly under the
                // root.
                if (this.xmlUtilities.loadDocumentFromUrl(ref xmlDoc, updatesFile) == 0 &&
                    this.xmlUtilities.SetNodeChildText(xmlDoc.DocumentElement.SelectSingleNode("//Updates"), "Processes", dependentProcesses) == 0
                    && this.xmlUtilities.saveDocument(xmlDoc, updatesFile) == 0)
                    return 0;
            }
            // A missing file and a failure at any of the three steps all give the same -2, so
            // callers can't tell them apart.
            return -2;
        }
        /// <summary>
        /// Deletes the pending updates file. This method is for using updater to update TREikon itself
        /// </summary>
        /// <returns>
        /// 
        /// 0 : Success.
        /// 
        /// -2 : Failed to remove file.
        /// </returns>
        public int DeletePendingUpdatesFile()
        {
            // A null or blank path counts as nothing to delete and gives 0. -2 is returned only
            // when RemoveFile reports false for a real path.
            if (!String.IsNullOrWhiteSpace(this.PendingUpdatesPath))
                if (!FileUtilities.RemoveFile(this.PendingUpdatesPath))
                {
                    return -2;
                }
            return 0;
        }
        /// <summary>
        /// Gets the update method.
        /// </summary>
        /// <returns>
        /// An empty string.
        /// </returns>
        public string UpdateMethod
        {
            get
            {
                // Fixed value: every read returns an empty string.
                return String.Empty;
            }
        }
        /// <summary>
        /// @brief Split the specified version
        /// </summary>
        /// <return>
        /// A string containing the first three field of the specified version
        /// Return empty string when failed
        /// </return>
        /// <param name="inputVersion">
        /// The version to be split
        /// </param>
        public string GetThreePartVersion(string inputVersion)
        {
            // Holds the partial result and is also the fallback return value. If inputVersion is
            // null, Split throws, the catch below logs the exception, and this empty string is
            // returned.
            string result = "";
            try
            {
                string[] splitVer = new string[0];
                // For any non-null string, Split returns at least one element. An empty input
                // gives one empty field.
                splitVer = inputVersion.Split('.');
                if (splitVer.Length > 0)
                {
                    // Appends at most the first three fields (indexes 0 to 2), each followed by a
                    // dot. For example, "4.0.23000.1234" builds "4.0.23000." and "4.0" builds
                    // "4.0.". Inputs with fewer than three fields are kept whole.
                    for (int i = 0; i < splitVer.Length && i <= 2; i++)
                        result = result + splitVer[i] + '.';
                    // The loop always adds at least one dot, so the trailing dot is trimmed.
                    // "4.0.23000." becomes "4.0.23000", and an empty input ("." after the loop)
                    // becomes "".
                    if (result.Length >= 1)
                    {
                        // Remove last '.'
                        result = result.Substring(0, result.Length - 1);
                    }
                    return result;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, as a warning, and the caller gets the
                // empty string.
                logger.Warning(ex.Message);
                return result;
            }
        }
        /// <summary>
        /// @brief Gets friendly version
        /// </summary>
        /// <return>
        /// The version number which shows on About Eikon window eg: "Desktop " + Major + '.' + Minor + '.' + first digit of Build
        /// Return empty string when failed
        /// </return>
        /// <param name="fullVersion">
        /// The full version.
        /// </param>
        public string GetFriendlyVersion(string fullVersion)
        {
            System.Version install;
            // System.Version.TryParse needs two to four numeric components. Any other input,
            // including null, yields an empty string.
            if (!System.Version.TryParse(fullVersion, out install))
                return string.Empty;
            // Only the first character of the build number is used. For example, "4.0.23000.1234"
            // gives Major 4, Minor 0, Build 23000 and the result "Desktop 4.0.2".
            return "Desktop " + install.Major + '.' + install.Minor + '.' + install.Build.ToString().Substring(0, 1);
        }
        /// <summary>
        /// @brief Is Eikon 3x installed on the same machine
        /// </summary>
        /// <return>
        /// true when Eikon 3x is installed on current machine ;
        /// false when Eikon 3x is not installed on current machine.
        /// </return>
        public bool IsEikon3xInstalled
        {
            get
            {
                // The configuration object is created on the first read of this property or of
                // PreEikon4Config, and both share the same instance after that.
                if (preEikon4Config == null)
                {
                    preEikon4Config = new PreEikon4Configuration();
                }
                return preEikon4Config.IsProductInstalled &&
                    SystemUtilities.CompareVersion(preEikon4Config.MSIProductVersion, "8.0.0.0") > 0;
            }
        }
        /// <summary>
        /// @brief Gets the pre eikon 4 configuration
        /// </summary>
        /// <value>
        /// The pre eikon 4 configuration.
        /// </value>
        public IPreEikon4Configuration PreEikon4Config
        {
            get
            {
                if (preEikon4Config == null)
                {
                    preEikon4Config = new PreEikon4Configuration();
                }
                // Never returns null, because the instance is created on first access.
                return preEikon4Config;
            }
        }
        /// <summary>
        /// @brief Backup additional files for clean up process
        /// </summary>
        /// <return>
        /// 0 : FILE_OPERATION_SUCCESSFULLY ;
        /// -2 : FILE_OPERATION_FAILED .
        /// </return>
        public int Backup3xFiles()
        {
            // Stays 0 when there is nothing to back up, so a missing installation or a missing
            // source file is not treated as an error.
            int result = 0;// FILE_OPERATION_SUCCESSFULLY

            string backTRDXMLFile = "";

            // The field is read directly, not through the property, so nothing is backed up and 0
            // is returned unless the configuration was already created by IsEikon3xInstalled or
            // PreEikon4Config.
            if (preEikon4Config != null && preEikon4Config.IsProductInstalled)
            {
                if (FileUtilities.FileExists(preEikon4Config.PathToTRDXML))
                {
                    // The backup sits next to the original, with ".bk" appended to the full name.
                    // For example, "C:\x\a.xml" is copied to "C:\x\a.xml.bk".
                    backTRDXMLFile = preEikon4Config.PathToTRDXML + ".bk";
                    // The copy's boolean result is mapped to 0 or -2.
                    result = FileUtilities.CopyFile(preEikon4Config.PathToTRDXML, backTRDXMLFile, true) ? 0 : -2;
                }
            }
            return result;

        }
        /// <summary>
        /// @brief Backup Configuration files.
        /// </summary>
        /// <return>
        /// The backup configuration files to set up cache.
        /// </return>
        public int BackupConfigFiles2SetupCache()
        {
            // The BlocLog object is built from the type and method name and is disposed when the
            // using block ends, around every return path.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                int res = 0;

                // Same precondition as Backup3xFiles: the configuration field must already exist
                // and report the product as installed. Otherwise 0 is returned with nothing
                // copied.
                if (preEikon4Config != null && preEikon4Config.IsProductInstalled)
                {
                    // All backups go under one root folder inside TempPath, with a Config
                    // subfolder for the listed files and a ConfigMachine subfolder for the machine
                    // folder.
                    String configFolder = FileUtilities.Combine(this.TempPath,
                        "BackupConfigurationEikon3x");

                    // Only failure to create the backup root stops the method at once with -2.
                    // Every later failure marks -2 and carries on.
                    if (FileUtilities.MakeDir(configFolder))// Backup folder "Config"
                    {
                        // Six fixed file names are copied from the installation's Config folder.
                        // Other files in that folder are not backed up.
                        String[] configFiles = {
												   "charMapFile.cnf"
												   ,"PublicationConfigFile.rfa-configuration-file"
												   ,"RFASectorGuessing.RFA-Configuration-file"
												   ,"RFA.RFA-configuration-File"
												   ,"DACS.env"
												   ,"OverrideConfiguration.xml"
											   };

                        String configFullFolder = FileUtilities.Combine(preEikon4Config.InstallFolder, "Config");
                        String backupConfigFullFolder = FileUtilities.Combine(configFolder, "Config");
                        // A missing source Config folder is logged and marks -2, but the method
                        // does not stop: the backup folder is still created and the copy loop
                        // below still runs.
                        if (!FileUtilities.FolderExists(configFullFolder))
                        {
                            Logger.Instance.Error("Source folder '{0}' does not exist to backup configuration.", configFullFolder);
                            res = -2;//FILE_OPERATION_FAILED
                        }
                        // If the Config backup folder cannot be created, the file copies are
                        // skipped, but the ConfigMachine step below still runs.
                        if (!FileUtilities.MakeDir(backupConfigFullFolder))
                        {
                            Logger.Instance.Error("Cannot create '{0}' to backup configuration files.", backupConfigFullFolder);
                            res = -2;//FILE_OPERATION_FAILED
                        }
                        else
                        {
                            String srcFile = "";
                            String destFile = "";

                            // Each file is copied on its own. A failed copy marks -2 but does not
                            // end the loop, so the rest of the files are still attempted.
                            for (int i = 0; i < configFiles.Length; ++i)
                            {
                                srcFile = FileUtilities.Combine(configFullFolder, configFiles[i]);
                                destFile = FileUtilities.Combine(backupConfigFullFolder, configFiles[i]);
                                if (!FileUtilities.CopyFile(srcFile, destFile, true))
                                {
                                    res = -2;//FILE_OPERATION_FAILED

                                }

                            }
                        }

                        // Backup foldder "ConfigMachine"
                        String configMFolder = preEikon4Config.ConfigMachineFolder;
                        // Built from TempPath again with a nested relative path, which resolves to
                        // the ConfigMachine subfolder of the same backup root created above.
                        String backupConfigMFullFolder = FileUtilities.Combine(TempPath,
                            "BackupConfigurationEikon3x\\ConfigMachine");
                        // The folder copy is attempted only when the source exists. Either a
                        // missing source or a failed copy marks the overall result -2.
                        if (!FileUtilities.FolderExists(configMFolder))
                        {
                            Logger.Instance.Error("Source folder '{0}' does not exist to backup configuration.", configMFolder);
                            res = -2;//FILE_OPERATION_FAILED
                        }
                        else if (!FileUtilities.CopyFolder(configMFolder, backupConfigMFullFolder, true))
                        {

                            res = -2;//FILE_OPERATION_FAILED

                        }
                    }
                    else
                    {

                        Logger.Error("Cannot create '{0}' to backup configuration files.", configFolder);
                        return -2;//FILE_OPERATION_FAILED

                    }


                }
                // 0 only when every step succeeded. One failure anywhere gives -2, even though the
                // other steps still ran.
                return res;
            }
        }
        /// <summary>
        /// @brief Migrate Cache  data for update data
        /// </summary>
        /// <return>
        /// MigrateCacheData3x result.
        /// </return>
        public int MigrateCacheData3x()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // The outer catch turns any exception not handled in the per-profile loop into -2.
                // This includes Directory.GetDirectories throwing in the per-user branch when the
                // old cache folder does not exist.
                try
                {
                    // Stays 0 unless a profile in the per-machine branch throws, which sets -120.
                    // The outer catch overrides this with -2.
                    int res = 0;
                    // Nothing is migrated unless the 3x product is installed with a version above
                    // 8.0.0.0. This read also creates the configuration object if needed.
                    if (this.IsEikon3xInstalled)
                    {
                        // Relative path of the one file migrated from each cache subfolder. The
                        // same relative path is used on the destination side.
                        string chartCachePath = @"PersistentFiles\Chart\chartenv.xml";
                        string src = string.Empty;
                        string desc = string.Empty;
                        string dirName = string.Empty;
                        // A per-user install handles only the running user's local application
                        // data. A per-machine install walks every user profile listed in the
                        // registry.
                        if (!PerMachine)
                        {

                            // Default cache locations for the new and old installations. Each is
                            // replaced by the matching expanded LocalCacheFolder setting when that
                            // setting is non-empty.
                            string eikonUserCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria\\Eikon User\\Cache");
                            string eikonUserCachePath3x = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria\\TRD 6\\Cache");
                            if (!string.IsNullOrEmpty(LocalCacheFolderExpand))
                                eikonUserCachePath = LocalCacheFolderExpand;
                            if (!string.IsNullOrEmpty(PreEikon4Config.LocalCacheFolderExpand))
                                eikonUserCachePath3x = PreEikon4Config.LocalCacheFolderExpand;
                            Logger.Instance.Trace("LocalCacheFolderExpand={0}", LocalCacheFolderExpand);
                            Logger.Instance.Trace("LocalCacheFolder={0}", LocalCacheFolder);
                            Logger.Instance.Trace("PreEikon4Config.LocalCacheFolderExpand={0}", PreEikon4Config.LocalCacheFolderExpand);
                            Logger.Instance.Trace("PreEikon4Config.LocalCacheFolder={0}", PreEikon4Config.LocalCacheFolder);
                            Logger.Instance.Trace("eikonUserCachePath={0}", eikonUserCachePath);
                            Logger.Instance.Trace("eikonUserCachePath3x={0}", eikonUserCachePath3x);

                            // Each subfolder of the old cache is mirrored by name into the new
                            // cache. For example, Old\Cache\abc\PersistentFiles\Chart\chartenv.xml
                            // is copied to New\Cache\abc\PersistentFiles\Chart\chartenv.xml.
                            foreach (string item in Directory.GetDirectories(eikonUserCachePath3x))
                            {

                                dirName = fileUtilities.GetFileName(item);
                                src = fileUtilities.Combine(item, chartCachePath);
                                desc = fileUtilities.Combine(fileUtilities.Combine(eikonUserCachePath, dirName), chartCachePath);
                                // Only source files that exist are copied. The copy's result is
                                // not checked, so a failed copy does not change the return code.
                                if (fileUtilities.FileExists(src))
                                    fileUtilities.CopyFile(src, desc, false);
                            }
                        }
                        else
                        {
                            Logger.Instance.Trace("Per-machine");
                            // Each subkey name under ProfileList is a profile SID. OpenSubKey
                            // returns null when the key is missing, and the following
                            // GetSubKeyNames call would then throw into the outer catch, giving
                            // -2.
                            RegistryKey reg = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList");
                            string[] sids = reg.GetSubKeyNames();
                            // The new installation's unexpanded LocalCacheFolder setting. Below,
                            // it is resolved separately for each profile so that each user's own
                            // AppData folder is used.
                            string pathReg = this.LocalCacheFolder;
                            for (int p = 0; p < sids.Length; p++)
                            {
                                string sid = sids[p];
                                // Subkey names containing ".bak" are skipped.
                                if (!sid.Contains(".bak"))
                                {
                                    SecurityIdentifier objSid;
                                    try
                                    {
                                        // A subkey name that is not a valid SID string makes the
                                        // constructor throw, and that profile is skipped without
                                        // affecting the result.
                                        objSid = new SecurityIdentifier(sid);
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                    // Only SIDs that IsAccountSid accepts are processed. All other
                                    // profiles are skipped.
                                    if (objSid.IsAccountSid())
                                    {
                                        try
                                        {
                                            string UserFolder = string.Empty;
                                            string Eikon3xFolder = string.Empty;
                                            string temp = string.Empty;
                                            string temppath = string.Empty;
                                            // ProfileImagePath gives the profile's root folder,
                                            // which all of this user's paths are built from. A
                                            // profile without that value is skipped.
                                            if (regUtilities.ReadRegistryValue(@"HKLM\Software\Microsoft\Windows NT\CurrentVersion\ProfileList\" + sid, @"ProfileImagePath", ref UserFolder))
                                            {
                                                Logger.Instance.Trace("Eikon User folder for {0} = {1}", sid, Eikon3xFolder);
                                                //Eikon4 LocalCacheFolder=%LOCALAPPDATA%\Minerex Calleria\Eikon User\Cache
                                                string eikonUserCachePath = fileUtilities.Combine(UserFolder, @"AppData\Local\Minerex Calleria\Eikon User\Cache");
                                                //Eikon3x LocalCacheFolder=%LOCALAPPDATA%\Minerex Calleria\TRD 6\Cache
                                                string eikonUserCachePath3x = fileUtilities.Combine(UserFolder, @"AppData\Local\Minerex Calleria\TRD 6\Cache");
                                                // An expanded 3x setting replaces the default path.
                                                // The unexpanded setting checked next takes priority
                                                // over both when it is present.
                                                if (!string.IsNullOrEmpty(PreEikon4Config.LocalCacheFolderExpand))
                                                    eikonUserCachePath3x = PreEikon4Config.LocalCacheFolderExpand;
                                                if (!string.IsNullOrEmpty(PreEikon4Config.LocalCacheFolder))
                                                {
                                                    if (PreEikon4Config.LocalCacheFolder.IndexOf("%LOCALAPPDATA%") == 0)
                                                    {
                                                        temp = fileUtilities.Combine(UserFolder, "AppData\\Local");
                                                        temppath = PreEikon4Config.LocalCacheFolder.Replace("%LOCALAPPDATA%", temp);
                                                        eikonUserCachePath3x = temppath;
                                                    }
                                                    else if (PreEikon4Config.LocalCacheFolder.IndexOf("%APPDATA%") == 0)
                                                    {
                                                        temp = fileUtilities.Combine(UserFolder, @"AppData\Roaming");
                                                        temppath = PreEikon4Config.LocalCacheFolder.Replace("%APPDATA%", temp);
                                                        eikonUserCachePath3x = temppath;
                                                    }
                                                    else
                                                    {
                                                        eikonUserCachePath3x = PreEikon4Config.LocalCacheFolder;
                                                    }
                                                }
                                                // The new installation's cache path is resolved the
                                                // same way from pathReg. If pathReg is empty, the
                                                // default under the profile's AppData\Local is kept.
                                                if (!string.IsNullOrEmpty(pathReg))
                                                {
                                                    if (pathReg.IndexOf("%LOCALAPPDATA%") == 0)
                                                    {
                                                        temp = fileUtilities.Combine(UserFolder, "AppData\\Local");
                                                        temppath = pathReg.Replace("%LOCALAPPDATA%", temp);
                                                        eikonUserCachePath = temppath;
                                                    }
                                                    else if (pathReg.IndexOf("%APPDATA%") == 0)
                                                    {
                                                        temp = fileUtilities.Combine(UserFolder, @"AppData\Roaming");
                                                        temppath = pathReg.Replace("%APPDATA%", temp);
                                                        eikonUserCachePath = temppath;
                                                    }
                                                    else
                                                    {
                                                        eikonUserCachePath = pathReg;
                                                    }
                                                }

                                                Logger.Instance.Trace("LocalCacheFolderExpand={0}", LocalCacheFolderExpand);
                                                Logger.Instance.Trace("LocalCacheFolder={0}", LocalCacheFolder);
                                                Logger.Instance.Trace("PreEikon4Config.LocalCacheFolderExpand={0}", PreEikon4Config.LocalCacheFolderExpand);
                                                Logger.Instance.Trace("PreEikon4Config.LocalCacheFolder={0}", PreEikon4Config.LocalCacheFolder);
                                                Logger.Instance.Trace("eikonUserCachePath={0}", eikonUserCachePath);
                                                Logger.Instance.Trace("eikonUserCachePath3x={0}", eikonUserCachePath3x);

                                                // If this user has no old cache folder,
                                                // GetDirectories throws. The catch below records
                                                // -120 and moves on to the next profile.
                                                foreach (string item in Directory.GetDirectories(eikonUserCachePath3x))
                                                {


                                                    dirName = fileUtilities.GetFileName(item);
                                                    src = fileUtilities.Combine(item, chartCachePath);
                                                    desc = fileUtilities.Combine(fileUtilities.Combine(eikonUserCachePath, dirName), chartCachePath);
                                                    // As in the per-user branch, only existing chart
                                                    // files are copied, and the copy result is ignored.
                                                    if (fileUtilities.FileExists(src))
                                                        fileUtilities.CopyFile(src, desc, false);

                                                }
                                            }
                                            else
                                                continue;
                                        }
                                        catch (Exception ex)
                                        {
                                            // One profile's failure does not stop the walk. -120
                                            // is kept as the final result unless the outer catch
                                            // later returns -2.
                                            Logger.Instance.Trace("Exception in MigrateCacheData3x:" + ex.Message);
                                            res = -120;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }

                    }
                    return res;
                }
                catch (Exception ex)
                {
                    // Any other exception, for example from the per-user branch or the registry
                    // lookup, is logged and reported as -2.
                    Logger.Instance.Trace("Exception in MigrateCacheData3x:" + ex.Message);
                    return -2;
                }
            }
        }

        /// <summary>
        /// @brief Cleanup 3x
        /// </summary>
        /// <return>
        /// The cleanup 3x result.
        /// </return>
        public int Cleanup3x()
        {

            // Never changes, so the method always returns 0. Removal failures are only reflected
            // in the log.
            int res = 0; //FILE_OPERATION_SUCCESSFULLY ;

            // This property read also makes sure preEikon4Config exists before its InstallFolder
            // and MSIProductVersion are used below.
            if (this.IsEikon3xInstalled)
            {
                //Remove "$PreEikon_Install_Path\TRD 6.bk", because new product is installed in same folder .
                if (FileUtilities.FolderExists(preEikon4Config.InstallFolder))
                {
                    // The backup folder is a sibling of the install folder. For example, an
                    // InstallFolder of "C:\P\TRD 6" gives "C:\P\TRD 6.bk".
                    String trd6bkFile = FileUtilities.Combine(FileUtilities.GetParentFolder(
                        preEikon4Config.InstallFolder), "TRD 6.bk");
                    // A log entry is written only when the removal reports success.
                    if (FileUtilities.RemoveFolder(trd6bkFile, true))
                        Logger.Information("Remove " + trd6bkFile);
                }
                //Remove "$PreEikon_Common_Path\TRD 6.bk", because new product is installed in same folder .
                if (FileUtilities.FolderExists(this.CommonTRFolder))
                {
                    // The same backup folder name is also removed from the common folder.
                    String commonTRD6bkFile = FileUtilities.Combine(CommonTRFolder, "TRD 6.bk");
                    if (FileUtilities.RemoveFolder(commonTRD6bkFile, true))
                        Logger.Information("Remove " + commonTRD6bkFile);
                }

                bool removeall = this.parameters.GetValue("_keepBackup") == "0" ||
                    SystemUtilities.CompareVersion(preEikon4Config.MSIProductVersion, "8.2.0.0") < 0 ||
                    Parameters.Instance.GetValue("_execute") == "UNINSTALL";
                // check keepbackupfile
                if (removeall)
                {
                    //Remove "$PreEikon_Install_Path\TRD 6" folder, because new product is installed in same folder .
                    //Remove "$PreEikon_Common_Path\TRD 6" folder, because new product is installed in same folder .
                    //remove all backup files.
                    this.RemoveAll3x();
                }
            }

            return res;
        }
        /// <summary>
        /// @brief Removes the 3X Eikon registries
        /// </summary>
        /// <return>
        /// 0 : Succeed .
        /// 
        /// -2 : Failed to delete key.
        /// </return>
        public int Remove3xRegistries()
        {
            // Delegates to the ConfigurationManager singleton and returns its code unchanged.
            return ConfigurationManager.Instance.Remove3xRegistries();
        }
        /// <summary>
        /// @brief Removes the 3X Eikon folders and backup files
        /// </summary>
        /// <return>
        /// 0 : Succeed.
        /// </return>
        public int RemoveAll3x()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Never changes, so the method always returns 0. Failures are only logged.
                int res = 0;
                // Nothing is removed unless CommonTRFolder exists, including the per-user cache
                // folder handled at the end.
                if (FileUtilities.FolderExists(CommonTRFolder))
                {
                    // The backup XML is first looked for in the common folder. If it is not there,
                    // the path falls back to the same file name under the current user's local
                    // application data.
                    String eikon3xxml = FileUtilities.Combine(CommonTRFolder, "TRD_8.xml.bk");
                    if (!this.fileUtilities.FileExists(eikon3xxml))
                    {
                        String UserFolderStr = "%LOCALAPPDATA%";
                        // Expand rewrites the string in place through ref, replacing the variable
                        // with the actual folder path.
                        this.parameters.Expand(ref UserFolderStr);
                        eikon3xxml = Path.Combine(UserFolderStr, @"Minerex Calleria\TRD_8.xml.bk");
                    }

                    // A separate configuration is loaded from the backup XML, so the folders
                    // removed below come from the saved record rather than from preEikon4Config.
                    Configuration.PreEikon4Configuration a3xConfig = new Configuration.PreEikon4Configuration();
                    a3xConfig.InitializeFromFile(eikon3xxml);


                    if (FileUtilities.FolderExists(a3xConfig.InstallFolder))
                    {
                        // Trailing backslashes are trimmed first so that the suffix test below
                        // compares the real end of the path. For example, "C:\P\TRD 6\" becomes
                        // "C:\P\TRD 6" and matches a FolderName of "TRD 6".
                        String a3xInstallPath = a3xConfig.InstallFolder.TrimEnd(new char[] { '\\' });
                        // A folder ending in the default name is deleted whole. For any other
                        // (custom) folder, only selected subfolders are deleted, so unrelated
                        // content in it is kept.
                        if (a3xInstallPath.EndsWith(a3xConfig.FolderName))
                        {
                            Logger.Information("Delete the default install folder.");
                            FileUtilities.RemoveFolder(a3xConfig.InstallFolder, true);
                        }
                        else
                        {
                            Logger.Information("Try to delete the custom install folder.");
                            try
                            {
                                logger.Trace("a3xConfig.InstallFolder={0}", a3xConfig.InstallFolder);
                                DirectoryInfo topDirectoryInfo = new DirectoryInfo(a3xConfig.InstallFolder);
                                DirectoryInfo[] subdirs = topDirectoryInfo.GetDirectories();
                                // Ten known subfolder names that are removed from a custom install
                                // folder.
                                string[] foldersTR = { "Config", "Fonts", "Icons", "Medias", "Models", "News", "Program", "Templates", "Updates", "www" };
                                for (int i = 0; i < subdirs.Length; ++i)
                                {
                                    DirectoryInfo subdirInfo = subdirs[i];
                                    logger.Trace("subdirs[{0}]={1}", i, subdirInfo.ToString());
                                    // A listed subfolder is deleted only when the
                                    // installedVersions field is non-null.
                                    if (installedVersions != null && Array.IndexOf(foldersTR, subdirInfo.Name) >= 0)
                                    {
                                        String delDir = FileUtilities.Combine(a3xConfig.InstallFolder, subdirInfo.Name);
                                        Logger.Information("Try to delete : " + delDir);
                                        FileUtilities.RemoveFolder(delDir, true);
                                    }
                                    // In uninstall mode, every subfolder is deleted whether or not
                                    // it is listed, so a listed folder can be passed to
                                    // RemoveFolder twice.
                                    if (Parameters.Instance.GetValue("_execute") == "UNINSTALL")
                                    {
                                        string TRDirctory = FileUtilities.Combine(a3xConfig.InstallFolder, subdirInfo.Name);
                                        Logger.Information("Deleting : " + TRDirctory);
                                        FileUtilities.RemoveFolder(TRDirctory, true);
                                    }
                                }

                                // The custom install folder itself is removed only when nothing is
                                // left in it. A failed removal is logged as a warning.
                                if (FileUtilities.IsDirectoryEmpty(a3xConfig.InstallFolder))
                                    if (!FileUtilities.TryToRemove(a3xConfig.InstallFolder))
                                        this.logger.Warning("Cannot remove this empty folder [{0}]", a3xConfig.InstallFolder);

                            }
                            catch (Exception ex)
                            {
                                // Errors while listing or deleting subfolders are logged, and the
                                // method goes on to the backup XML cleanup.
                                this.logger.Error(ex.Message);
                            }
                        }
                    }


                    if (this.fileUtilities.FolderExists(this.fileUtilities.GetParentFolder(eikon3xxml)))
                    {
                        //Remove "%LOCALAPPDATA%\Minerex Calleria\TRD 6" folder, because new product is installed in same folder .
                        String configTRD6 = FileUtilities.Combine(this.fileUtilities.GetParentFolder(eikon3xxml), "TRD 6");
                        // Order: the sibling folder is removed, then the backup XML, then
                        // RemoveEmptyFolderOrDelayUntilReboot makes a second pass on the same
                        // folder.
                        FileUtilities.RemoveFolder(configTRD6, true);

                        //Delete Backup file
                        FileUtilities.RemoveFile(eikon3xxml);

                        FileUtilities.RemoveEmptyFolderOrDelayUntilReboot(configTRD6, true);
                    }
                    // Per-machine installs also remove the running user's local cache folder, then
                    // its parent folder when that has no subfolders left.
                    if (this.PerMachine)
                    {
                        //Remove %LOCALAPPDATA%\Minerex Calleria\TRD 6
                        String localCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Minerex Calleria\TRD 6");
                        if (FileUtilities.FolderExists(localCachePath))
                        {
                            FileUtilities.RemoveFolder(localCachePath, true);
                            //Remove %LOCALAPPDATA%\Minerex Calleria\ when it has no subfolders
                            try
                            {
                                String trPath = FileUtilities.GetParentFolder(localCachePath);
                                DirectoryInfo topDirectoryInfo = new DirectoryInfo(trPath);

                                // Only subfolders are counted, so files sitting directly in the
                                // parent do not stop it from being removed.
                                DirectoryInfo[] subdirs = topDirectoryInfo.GetDirectories();
                                if (subdirs.Length == 0)
                                {
                                    FileUtilities.RemoveFolder(trPath, true);
                                }
                            }
                            catch (System.Exception)
                            {

                            }
                        }
                    }

                }

                return res;
            }
        }
        /// <summary>
        /// @brief Saves the keep up flag
        /// </summary>
        /// <return>
        /// 0 : Saved KeepBackup into "TRD 6.xml" successfully, or the file is missing or cannot be loaded ;
        /// 
        /// otherwise the error code of setting the node text or saving the file .
        /// </return>
        public int SaveKeepUpFlag()
        {
            // A missing or unreadable file is not an error: 0 is returned and nothing is written.
            int result = 0;
            if (!FileUtilities.FileExists(trd6xml))
            {
                return result;
            }
            // This overload returns null on failure instead of an error code.
            XmlDocument xmlDoc = XmlUtilities.loadDocumentFromUrl(trd6xml);
            if (xmlDoc == null)
            {
                return result;
            }
            // The "_keepBackup" parameter value is written into the root's KeepBackup child. The
            // save runs only if that write returned 0, and either error code is passed to the
            // caller.
            result = XmlUtilities.SetNodeChildText(xmlDoc.DocumentElement, "KeepBackup", Configuration.Parameters.Instance.GetValue("_keepBackup"));
            if (result == 0)
            {
                result = XmlUtilities.saveDocument(xmlDoc, trd6xml);
            }
            return result;
        }
        /// <summary>
        /// @brief Removes the pending installation
        /// </summary>
        /// <return>
        /// 0 : Removed Pending installation successfully.
        /// 
        /// -2 : Failed to save EikonRoot.xml.
        /// </return>
        public int RemovePendingInstallation()
        {
            // Stays 0 unless the EikonRoot.xml save at the end fails. Failed folder or file
            // removals do not change it.
            int result = 0;
            // The first existing file is used, in this order: the pending install workflow file,
            // the pending-updates file, then ToBeRemoved.xml in the workflow file's folder.
            String installPath = string.Empty;
            // Remove the PendingInstallWorkflow.xml
            if (fileUtilities.FileExists(this.PendingInstallWorkflowPath))
                installPath = this.PendingInstallWorkflowPath;
            else if (fileUtilities.FileExists(this.PendingUpdatesPath))
                installPath = this.PendingUpdatesPath;
            else if (fileUtilities.FileExists(fileUtilities.Combine(fileUtilities.GetDirectoryName(this.PendingInstallWorkflowPath), "ToBeRemoved.xml")))
                installPath = fileUtilities.Combine(fileUtilities.GetDirectoryName(this.PendingInstallWorkflowPath), "ToBeRemoved.xml");
            if (!String.IsNullOrEmpty(installPath))
            {
                XmlDocument installXml = new XmlDocument();
                // If the file can't be loaded, no folder is removed and the file itself is kept.
                // Only the pending-updates and override files below are deleted in that case.
                if (XmlUtilities.loadDocumentFromUrl(ref installXml, installPath) == 0)
                {
                    // The PackageVersion attribute of the first install element anywhere in the
                    // document, or an empty string if it is missing.
                    string version = XmlUtilities.GetNodeAttribute(installXml.DocumentElement.SelectSingleNode("//install"), "PackageVersion", string.Empty);
                    string name = string.Empty;
                    // The folder name is chosen in order. An installed version uses its recorded
                    // folder. A version below 4.0.23000 uses the version string itself, so
                    // "4.0.22000" gives the folder "4.0.22000". Anything else, including an empty
                    // version, uses the target folder name from the pending install, or a newly
                    // requested available name.
                    if (this.IsVersionAlreadyInstalled(version))
                    {
                        this.GetInstalledFolderFromVersion(version, ref name);
                    }
                    else if (!String.IsNullOrEmpty(version) && SystemUtilities.CompareVersion(version, "4.0.23000") < 0)
                    {
                        name = version;
                    }
                    else
                    {
                        this.SetTargetFolderNamefromPendingInstall(version);

                        if (String.IsNullOrEmpty(this.targetFolderName))
                        {
                            ReqAvaliableInstallFolderName(ref name);
                        }
                        else
                            name = this.targetFolderName;
                    }
                    // With a folder name, the same-named folder is removed in two places: the
                    // location derived from EikonExeLocation in EikonRoot.xml next to the pending
                    // file, and the parent folder of the pending file.
                    if (!String.IsNullOrWhiteSpace(name))
                    {
                        XmlDocument eikonRoot = new XmlDocument();
                        XmlUtilities.loadDocumentFromUrl(ref eikonRoot, FileUtilities.Combine(FileUtilities.GetParentFolder(installPath), "EikonRoot.xml"));
                        string eikonExeLocation = XmlUtilities.GetNodeChildText(eikonRoot.DocumentElement, "EikonExeLocation", String.Empty);
                        if (!String.IsNullOrWhiteSpace(eikonExeLocation))
                        {

                            FileUtilities.RemoveFolder(FileUtilities.Combine(FileUtilities.GetParentFolder(eikonExeLocation), name), true);

                        }
                        FileUtilities.RemoveFolder(FileUtilities.Combine(FileUtilities.GetParentFolder(installPath), name), true);

                    }
                    // The pending file is deleted only after it was loaded successfully.
                    FileUtilities.RemoveFile(installPath);
                }
            }
            // These two files are removed every time, whichever pending file was found above.
            FileUtilities.RemoveFile(this.PendingUpdatesPath);
            FileUtilities.RemoveFile(OverrideEikonExeXml);

            // The PreparedVersion entry is removed from the main EikonRoot.xml. A missing file, a
            // failed load or a missing node still returns the current result.
            string path = EikonDM.Instance.EikonRootXMLPath;
            if (FileUtilities.FileExists(path))
            {
                XmlDocument xmlDoc = new XmlDocument();
                if (XmlUtilities.loadDocumentFromUrl(ref xmlDoc, EikonDM.Instance.EikonRootXMLPath) == 0)
                {
                    // The absolute query only matches when the root element is Product.
                    XmlNode xmlNode = xmlDoc.DocumentElement.SelectSingleNode("/Product/PreparedVersion");
                    if (xmlNode != null)
                    {
                        xmlNode.ParentNode.RemoveChild(xmlNode);
                        if (xmlUtilities.saveDocument(xmlDoc, EikonDM.Instance.EikonRootXMLPath) != 0)
                        {
                            logger.Error("Failed to save file: " + path);
                            return -2;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// @brief  Determine if backup version exists.
        /// </summary>
        /// <param name="targetVersion">
        /// in and out, if backup version exists and return the version.
        /// </param>
        /// <returns>
        /// true if suceess determine if backup version exists.
        /// </returns>
        public bool CheckBackup(ref string targetVersion)
        {
            // Stays false, and targetVersion is left unchanged, when InstalledVersions is null or
            // no backup applies.
            bool res = false;
            if (this.InstalledVersions != null)
            {
                int k = this.InstalledVersions.Length;

                // The recovered state comes first and reports CurrentVersion as the backup,
                // whatever the count of installed versions.
                if (this.IsRecovered)
                {
                    targetVersion = this.CurrentVersion;
                    res = true;
                }
                else if (k == 2)
                {
                    // Without recovery, a backup exists only when exactly two versions are
                    // installed. The second entry is the backup, and any other count gives false.
                    targetVersion = this.InstalledVersions[1];
                    res = true;
                }

            }
            return res;
        }
        /// <summary>
        /// @brief Select roll back version.
        /// </summary>
        /// <param name="version">
        /// in and out, if no version to roll back return false ,else return
        /// the version that to roll back(Depends on the switchComplete).
        /// </param>
        /// <returns>
        /// true if to roll back
        /// </returns>
        public bool SelectRollBackVersion(ref String version)
        {
            if (this.InstalledVersions != null)
            {
                int k = this.InstalledVersions.Length;

                // Without recovery, rollback needs exactly two installed versions. Otherwise
                // version is left untouched and false is returned.
                if ((k != 2) && !this.IsRecovered) // No backup installation.
                {
                    return false;
                }

                if (this.IsRecovered)
                {
                    // When recovered, the choice depends on switchCompleteFlag: the second
                    // installed entry if the switch completed, otherwise the current version.
                    version = this.switchCompleteFlag ? this.InstalledVersions[1] : this.CurrentVersion;
                }
                else
                {
                    version = this.InstalledVersions[1];
                }

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// @brief Remove the version that is not active
        /// </summary>
        /// <returns>
        /// true if successful otherwise false.
        /// </returns>
        public bool RemoveInactiveVersion(string specificVersion = "")
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Never changes, so the method always returns true, even when nothing is removed.
                bool res = true;
                String targetVersion = string.Empty;
                String versionToRemove = string.Empty;
                // A requested version equal to CurrentVersion is ignored, which leaves nothing to
                // remove and leads to the warning at the end. With no request, the backup found by
                // CheckBackup is used, and targetVersion is also checked again in step 3.
                if (!string.IsNullOrEmpty(specificVersion))
                {
                    if (specificVersion != this.CurrentVersion)
                        versionToRemove = specificVersion;
                }
                else if (CheckBackup(ref targetVersion))
                    versionToRemove = targetVersion;

                if (!String.IsNullOrEmpty(versionToRemove))
                {
                    // 1. Update EikonRoot.xml, update root installed versions
                    // and GUID
                    String xmlFullFileName = this.EikonRootXMLPath;
                    if (fileUtilities.FileExists(xmlFullFileName))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        if (xmlUtilities.loadDocumentFromUrl(ref xmlDoc, xmlFullFileName) == 0)
                        {

                            // The list is wrapped in commas so that only whole entries match. For
                            // example, "4.0.1,4.0.2" becomes ",4.0.1,4.0.2,", which contains
                            // ",4.0.2," but not ",4.0.".
                            string allVer = xmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "//InstalledVersions", "");

                            allVer = "," + allVer + ",";

                            if (allVer.Contains("," + versionToRemove + ","))
                            {
                                // The record is rewritten so that CurrentVersion is the only
                                // installed version, with EikonXMLLocation pointing to Eikon.xml
                                // in currentBinFolder. The results of these writes are not
                                // checked.
                                xmlUtilities.SetNodeChildText(xmlDoc.DocumentElement, "//CurrentVersion", this.CurrentVersion);
                                string EikonXmlFullPath = fileUtilities.Combine(currentBinFolder, "Eikon.xml");
                                xmlUtilities.SetNodeChildText(xmlDoc.DocumentElement, "//EikonXMLLocation", EikonXmlFullPath);
                                xmlUtilities.SetNodeChildText(xmlDoc.DocumentElement, "//InstalledVersions", this.CurrentVersion);
                                string hVer = xmlUtilities.GetNodeChildText(xmlDoc.DocumentElement, "//HighestVersion", "");
                                // HighestVersion is reset to the current version only if it named
                                // the removed version.
                                if (hVer == versionToRemove)
                                {
                                    xmlUtilities.SetNodeChildText(xmlDoc.DocumentElement, "//HighestVersion", this.CurrentVersion);
                                }
                                // The Folder entry for the version is removed when present. If it
                                // is missing, the rest of the record is still saved.
                                XmlNode versionNode = xmlDoc.SelectSingleNode("/Product/Folders/Folder[@Version='" + versionToRemove + "']");
                                if (versionNode != null)
                                    versionNode.ParentNode.RemoveChild(versionNode);
                                // The save result is ignored, so a failed save still lets the
                                // folder removal below go ahead.
                                xmlUtilities.saveDocument(xmlDoc, this.EikonRootXMLPath);
                            }
                        }
                    }
                    // 2. Delete the folder click of eikon 
                    string folderToDelete = string.Empty;
                    // The folder comes from the installed-version record. If there is none,
                    // TargetVersionFolder is used when recovered. Otherwise no folder is removed.
                    if (this.IsVersionAlreadyInstalled(versionToRemove))
                    {
                        if (!this.GetInstalledFolderFromVersion(versionToRemove, ref folderToDelete))
                            logger.Information("There is no folder name for this version: " + versionToRemove);
                    }
                    else if (this.IsRecovered)
                        folderToDelete = this.TargetVersionFolder;

                    // Step 3 runs only when IsThisVersionAlreadyRemoved is true and either
                    // isInstallUHXml is set or a backup was found through CheckBackup. The flag is
                    // cleared after the attempt even if the update failed.
                    if (!String.IsNullOrEmpty(folderToDelete))
                    {
                        // 3 remove XML Merge adds by setup for keep UH xml.
                        if (IsThisVersionAlreadyRemoved(versionToRemove) && (this.isInstallUHXml || !string.IsNullOrEmpty(targetVersion)))
                        {
                            if (!ManageUpdatesHistoryXml("Uninstall", this.fileUtilities.Combine(this.CommonTrd6Folder, folderToDelete + "\\Setup\\Root.XML\\UpdatesHistory.xml"), true))
                            {
                                logger.Warning("Failed to update UpdatesHistory.xml");
                            }
                            this.isInstallUHXml = false;
                        }
                        // 4. Remove the folder of the old version
                        fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(fileUtilities.GetParentFolder(InstallFolder), folderToDelete));
                        // The version's folder is removed next to the install folder and again
                        // next to EikonRoot.xml, through RemoveFolderOrDelayUntilReboot.
                        fileUtilities.RemoveFolderOrDelayUntilReboot(fileUtilities.Combine(fileUtilities.GetDirectoryName(EikonRootXMLPath), folderToDelete));

                    }
                }
                else
                    logger.Warning("Cannot find the inactive version.");

                return res;
            }
        }
    }
}
