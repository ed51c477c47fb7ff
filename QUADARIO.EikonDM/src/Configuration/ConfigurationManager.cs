/*
 * Pushes installer parameters into the product's stored configuration. ConfigureAll runs a short
 * chain of steps and stops at the first non-zero code; within it, ConfigureRealtime runs nine
 * sub-steps in turn and keeps going after failures. The sub-steps cover connection type, the RFA
 * file, DACS, feeds, DBU, logs, platform, URLs and network. Values are read from the Parameters
 * singleton and written through SettingProvider to the "Machine" and "LocalOverride" sources, to
 * registry keys through RegUtilities, to Traces.xml and dacs.env, and to an RFA file held in the
 * theRFAFile field. The theUIObject field, set by ConfigureAll, is the shared channel for
 * progress, warnings and errors, and every direct use of it is null-checked. Other public entry
 * points load input configuration from a local file or an HTTP(S) URL, and delete legacy registry
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Xml;
using Microsoft.Win32;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Installation;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using ErrorCode = QUADARIO.EikonDM.Utilities.ErrorCode;
using QUADARIO.EikonDM.Utilities;
using Variable = QUADARIO.EikonDM.Configuration.Variable;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// Singleton implementation of IConfigurationManager. Its three mutable fields are shared state
    /// between steps: theUIObject is written by ConfigureAll, theRFAFile is created by ConfigureRFA
    /// and read by the RFA helpers, and rfaConfig5x switches how session names are looked up.
    /// </summary>
    class ConfigurationManager : IConfigurationManager
    {
        /// <summary>
        /// Stays null until Instance is first read; after that the same object is returned for the
        /// life of the process.
        /// </summary>
        private static ConfigurationManager _Instance;
        /// <summary>
        /// Only ConfigureAll assigns this field, so any method called before ConfigureAll, or
        /// through ConfigureAll with a null UI, reports only to the logger.
        /// </summary>
        private UI.IUIObject theUIObject= null;
        /// <summary>
        /// When true, GetMFSessionName reads the MarketFeed session name from the registry and
        /// GetOMMSessionName returns an empty OMM session. This makes RetrieveNames report the OMM
        /// connection type as NONE.
        /// </summary>
        private bool rfaConfig5x;
        /// <summary>
        /// ConfigureRFA replaces this with a new RFAFile on each run. WriteRSSL, WriteRSSLMCAST,
        /// WriteSSLED, WriteSASS3, WriteRV, CheckSASS3Connections, SameRVConnection and the
        /// Get*Connection lookups all go through it. They therefore depend on ConfigureRFA having
        /// loaded it first, including the public GetAllConnection.
        /// </summary>
        private RFAFile theRFAFile;

        /// <summary>
        /// Registry roots use the short HKCU/HKLM form passed to RegUtilities. The four
        /// *LogsRegistryBase keys are filled by the per-module log-level methods called from
        /// ConfigureLogs and are deleted again by Remove3xRegistries.
        /// </summary>
        public readonly string CalculatorLogsRegistryBase = @"HKCU\Software\Minerex Calleria\Calculator\";
        /// <summary>
        /// Remove3xRegistries never deletes this key. It only resets two of its values, and only
        /// when the key already exists.
        /// </summary>
        private readonly string FLEXNETConnectRegistryBase = @"HKCU\Software\FLEXnet\Connect\Trace\";
        private readonly string FNCServiceRegistryBase = @"HKLM\SYSTEM\CurrentControlSet\Services\EikonUpdateService\";
        /// <summary>
        /// Deleted recursively by Remove3xRegistries together with the other legacy keys.
        /// </summary>
        private readonly string FNCServiceRegistryBase3X = @"HKLM\SYSTEM\CurrentControlSet\Services\Minerex Calleria Update Agent\";
        /// <summary>
        /// CheckIDNKeyLetterAndALias forces IDN_KEYLETTER to this value when ConfigureFeeds runs.
        /// As a result, row 0 of both alias tables always carries it.
        /// </summary>
        public readonly string DEFAULT_IDN_KEYLETTER = "Q";
        /// <summary>
        /// Forced onto IDN_ALIAS in the same way, so the reference row's alias is fixed whatever
        /// the parameter held before.
        /// </summary>
        private readonly string DEFAULT_IDN_ALIAS = "IDN";
        public readonly string DEFAULT_TULLET_FEEDNAME = "Tullett Prebon";
        /// <summary>
        /// ConfigureFeeds stores these *_REALSERVICE constants, not the configured *_FEEDNAME
        /// values, in column 0 of the built-in rows. That column becomes the realservice attribute
        /// of the generated aliases.
        /// </summary>
        public readonly string TULLET_REALSERVICE = "ECP_TUL";
        public readonly string DEFAULT_GFI_FEEDNAME = "GFI";
        public readonly string GFI_REALSERVICE = "ECP_GFI";
        public readonly string DEFAULT_REMATE_FEEDNAME = "Remate";
        public readonly string REMATE_REALSERVICE = "ECP_REMATE";
        public readonly string DEFAULT_REMVAR_FEEDNAME = "Remate Var";
        public readonly string REMVAR_REALSERVICE = "ECP_REMVAR";
        public readonly string DEFAULT_HILL_FEEDNAME = "Hill Farber";
        public readonly string HILL_REALSERVICE = "ECP_HILL";
        public readonly string DEFAULT_SIF_FEEDNAME = "SIF ICAP";
        public readonly string SIF_REALSERVICE = "ECP_SIF";
        public readonly string DEFAULT_ICAP_FEEDNAME = "ICAP";
        public readonly string ICAP_REALSERVICE = "ECP_ICAP";
        public readonly string DEFAULT_SUN_FEEDNAME = "Sunrise";
        public readonly string SUN_REALSERVICE = "ECP_SUN";
        /// <summary>
        /// ConfigureFeeds stores the keyletter-keyed and alias-keyed &lt;ALIASES&gt; documents
        /// under these two keys in the LocalOverride source. Each run replaces the whole document.
        /// </summary>
        public readonly string KOBRA_ALIASES = "COMMON.PIXL.CUSTOMERMANAGED.KOBRA.ALIASES";
        public readonly string POWERLINK_ALIASES = "COMMON.PIXL.CUSTOMERMANAGED.POWERLINK.ALIASES";
        private readonly string RUSServiceName = "EikonUpdateService";
        private readonly string FNCCollectProfileDataReg = @"HKLM\SYSTEM\CurrentControlSet\Services\EikonUpdateService\Parameters\CollectProfileData";
        private readonly string FNCCollectProfileDataRegBase = @"HKLM\SYSTEM\CurrentControlSet\Services\EikonUpdateService\Parameters";
        private readonly string RUS_REG_PARAMETERS = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\EikonUpdateService\Parameters\";
        public readonly string RPLUSLogsRegistryBase = @"HKCU\Software\Minerex Calleria\Rplus\";
        public readonly string TASLogsRegistryBase = @"HKCU\Software\Minerex Calleria\TAS\";
        public readonly string ChartsLogsRegistryBase = @"HKCU\Software\Minerex Calleria\Chart\";

        #region use it as a singleton
        /// <summary>
        /// The constructor is private, so Instance is the only way to obtain an object and all
        /// callers share the fields above.
        /// </summary>
        private ConfigurationManager()
        {
        }

        public static ConfigurationManager Instance
        {
            get
            {
                // if the variable _instance is null (this is the first call to the Instance property),
                //  create a new instance of this class object and assign it to the variable.
                if (_Instance == null)
                {
                    _Instance = new ConfigurationManager();
                }
                return _Instance;
            }
        }
        #endregion
        #region ConfigureAll
        //
        /// <summary>
        /// Intermediate configuration function
        /// It calls one (or more) other Configure function
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        public int ConfigureAll(UI.IUIObject theUIObject)
        {
            // Each step opens a BlocLog in a using block. Because of using semantics, it is
            // disposed on every exit path, including early returns and exceptions.
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Stored in the field before any step runs, because the steps report through the
                // field rather than through a parameter. A null argument is accepted.
                this.theUIObject = theUIObject;
                int myres = 0;
                // Special case: CMCP
                string myValue = Parameters.Instance.GetValue("_configProxyURL");
                // A non-blank _configProxyURL switches DEPLOYMENT_MODE to CMCP and becomes
                // INTRANET_URL. ConfigureConnectionType later turns CMCP into "intranet override
                // enabled" and stores that URL as the override file.
                if (!string.IsNullOrWhiteSpace(myValue))
                {
                    Parameters.Instance.SetVariableValue("DEPLOYMENT_MODE", "CMCP", true);
                    Parameters.Instance.SetVariableValue("INTRANET_URL", myValue, true);
                }
                myValue = Parameters.Instance.GetValue("_fallbackFilePath");
                // The fallback path is only copied here. ConfigureURLs later accepts it only when
                // it is an absolute path, and deletes the fallback setting otherwise.
                if (!string.IsNullOrWhiteSpace(myValue))
                {
                    Parameters.Instance.SetVariableValue("INTRANET_OVERRIDE_FALLBACKFILE", myValue, true);
                }
                // Public API registration runs only for a per-machine install by an administrator.
                // Otherwise myres stays 0 and the chain continues as if the step had succeeded.
                if (EikonDM.Instance.PerMachine && EikonDM.Instance.UserIsAdmin)
                {
                    myres = ConfigurePublicAPI();
                }
                // The steps are chained: each runs only when every earlier step returned 0. For
                // example, a failure in ConfigureCacheFolder skips Configure, the x64 copy and the
                // keep-backup flag.
                if (myres == 0)
                {
                    myres = ConfigureCacheFolder();
                }
                if (myres == 0)
                {
                    // The x64 copy that follows runs whenever Configure ran, whatever Configure
                    // returned. Only ConfigureKeepBackupFlag is then skipped on a non-zero result.
                    myres = Configure();
                    // Eikon64 Config sync
                    EikonDM.Instance.CopyEikonXmlToX64();
                }
                if (myres == 0)
                {
                    myres = ConfigureKeepBackupFlag();
                }
                // Any non-zero code from the chain is shown once to the UI and replaced by -120.
                // Callers therefore see only 0 or -120; a merged non-zero code from Configure ends
                // as -120 just like a failed cache-folder step.
                if (myres != 0)
                {
                    if (theUIObject != null)
                    {
                        theUIObject.Error(EikonDM.Instance.GetMessage("ConfigurationFailed_MSG"));
                    }
                    myres = -120;
                }
                return myres;
            }
        }

        /// <summary>
        /// Intermediate configuration function
        /// It calls one (or more) other Configure function
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        protected virtual int ConfigureKeepBackupFlag()
        {
            // The result comes entirely from SaveKeepUpFlag and decides whether ConfigureAll
            // succeeds. Being protected virtual, a subclass can replace this step.
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                return EikonDM.Instance.SaveKeepUpFlag();
            }
        }

        /// <summary>
        /// Intermediate configuration function
        /// It calls one (or more) other Configure function
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        public int ConfigureAll()
        {
            // Whatever ObjectProvider returns for IUIObject, including null, is passed on. The
            // steps tolerate null because every use of the field is checked.
            return ConfigureAll(QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<QUADARIO.EikonDM.UI.IUIObject>());
        }
        #endregion

        /// <summary>
        /// Picks the cache folder in this order: USERCONFIGFOLDER, then LOCALCACHEFOLDER, then a
        /// fixed %LOCALAPPDATA% default. The chosen value is passed unexpanded to
        /// SetLocalCacheFolder, and that call's code is the step's result.
        /// </summary>
        private int ConfigureCacheFolder()
        {
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                if (theUIObject != null)
                {
                    theUIObject.SetProgressText("Configuring the local cache folder...");
                }
                int myres = 0;
                string userConfigFolder = Parameters.Instance.GetValue("USERCONFIGFOLDER");
                // Only a null or empty USERCONFIGFOLDER falls through to LOCALCACHEFOLDER. A
                // whitespace-only value wins here, skips the default below, and ends in the
                // "Ignoring empty value" branch with result 0 and nothing set.
                string localCacheFolder = string.IsNullOrEmpty(userConfigFolder) ? Parameters.Instance.GetValue("LOCALCACHEFOLDER") : userConfigFolder;
                if (string.IsNullOrEmpty(localCacheFolder))
                {
                    localCacheFolder = @"%LOCALAPPDATA%\Minerex Calleria\Eikon User\Cache";
                }
                if (!string.IsNullOrWhiteSpace(localCacheFolder))
                {
                    myres = EikonDM.Instance.SetLocalCacheFolder(localCacheFolder);
                }
                else
                {
                    Logger.Instance.Trace("Ignoring empty value");
                }
                Logger.Instance.Trace(MethodInfo.GetCurrentMethod().Name + " -> " + myres);
                return myres;
            }
        }

        #region Configure
        /// <summary>
        /// Config On Premises
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        public int Configure()
        {
            // Runs the realtime configuration while local sources are forced on, then flushes and
            // releases them. Only ConfigureRealtime's merged code is returned; the restore step at
            // the end does not change it.
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int myres = 0;
                int globalErrorCode = 0;
                // Switched on for the whole pass and off again after both flushes. There is no
                // return between the two calls.
                SettingProvider.Instance.ForceLocalSources(true);
                if (theUIObject != null)
                {
                    theUIObject.SetProgressText(EikonDM.Instance.GetMessage("ConfigRealTime_MSG"));
                }
                // Just before configuring
                Parameters.Instance.CheckVariables();
            
                // CheckVariables has just run once before any setting is written. The single
                // sub-step's code seeds globalErrorCode, which is what this method returns.
                myres = ConfigureRealtime();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                if (theUIObject != null)
                {
                    theUIObject.SetProgressText(EikonDM.Instance.GetMessage("ConfigEnd_MSG"));
                }
                // Do not forget to flush ! ;-)
                SettingProvider.Instance.Flush("Machine");
                SettingProvider.Instance.Flush("LocalOverride");
                // drop all dirty flags
                Parameters.Instance.ResetDirtyAll();
                // Runs after the flushes and the dirty-flag reset, so the forced mode covers every
                // write made by ConfigureRealtime.
                SettingProvider.Instance.ForceLocalSources(false);

                // Checked only after everything has been flushed. The restore call's result is
                // ignored and does not reach globalErrorCode.
                if (EikonDM.Instance.NeedToRestoreRealtimeConfig)
                {
                    RestoreRealtimeConfigFilesFromTemp();
                }

                Logger.Instance.Trace(MethodInfo.GetCurrentMethod().Name + " -> " + globalErrorCode);
                return globalErrorCode;
            }
        }

        private int RestoreRealtimeConfigFilesFromTemp()
        {
            return ErrorCode.NO_REASON;
        }

        /// <summary>
        /// Writes value to the named source, or deletes the key when remove is true, in which case
        /// value is ignored. ConfigureLogs passes bremove, so switching local log management off
        /// deletes those keys instead of writing them.
        /// </summary>
        private void SetOrRemoveValue(string source, string name, string value, bool remove)
        {
            if (remove)
            {
                SettingProvider.Instance.RemoveValue(source, name);
            }
            else
            {
                SettingProvider.Instance.SetValue(source, name, value);
            }
        }

        #region RealTime
        /// <summary>
        /// Runs nine sub-steps in a fixed order: connection type, RFA, DACS, feeds, DBU, logs,
        /// platform, URLs and network. None of them stops the sequence: each result is folded into
        /// globalErrorCode by ErrorCode.AddErrorCode and the next step still runs. A progress line
        /// goes to the UI before each step when one is set.
        /// </summary>
        private int ConfigureRealtime()
        {
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int myres = 0;
                int globalErrorCode = 0;
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring connection type...");
                }
                myres = ConfigureConnectionType();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // RFA
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring RFA...");
                }
                myres = ConfigureRFA();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // DACS
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring DACS...");
                }
                myres = ConfigureDACS();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // Feednames
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring Feednames, keyletters and aliases...");
                }
                myres = ConfigureFeeds();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // DBU server
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring DBU...");
                }
                myres = ConfigureDBU();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // Logs
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring Logs...");
                }
                myres = ConfigureLogs();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // Platform
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring Platform...");
                }
                myres = ApplyPlatform();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // URL for <CMH Intranet configuration> or <CMCP>
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring URLs...");
                }
                myres = ConfigureURLs();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);

                // Network
                if (theUIObject != null)
                {
                    theUIObject.Information("Configuring Network...");
                }
                myres = ConfigureNetwork();
                ErrorCode.AddErrorCode(ref globalErrorCode, myres);
                Logger.Instance.Trace(
                     this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " + globalErrorCode);
                return globalErrorCode;
            }
        }

        #region URL
        /// <summary>
        /// Used from ConfigureRealtime - Feb2017: for <CMH Intranet configuration> or <CMCP>
        /// IF value is empty => remove from registry
        /// ELSE =>  change value
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureURLs()
        {
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int errorCode = 0;
                string myFolder = Parameters.Instance.GetValue("INTRANET_OVERRIDE_FALLBACKFILE");
                // Validity depends only on IsFullPath of the raw parameter. A blank value and a
                // relative value both delete the fallback-file setting, but only the relative one
                // is reported to the user.
                bool absolutePathNameCandidate = FileUtilities.IsFullPath(myFolder);
                if (string.IsNullOrWhiteSpace(myFolder) ||
                    !absolutePathNameCandidate)
                {
                    if (!string.IsNullOrWhiteSpace(myFolder) &&
                        !absolutePathNameCandidate &&
                        theUIObject != null)
                    {
                        theUIObject.Error(
                            string.Format(
                                "Location '{0}' is not a valid full path location, it will be ignored", myFolder));
                    }
                    // The setting is deleted rather than left alone, so a value from an earlier
                    // run does not survive a blank or rejected input. RemoveValue's code becomes
                    // the step's result.
                    errorCode = SettingProvider.Instance.RemoveValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FALLBACKFILE");
                    return errorCode;
                }
                // The parameter names a folder and the fixed file name is appended. For example,
                // C:\Cfg is stored as C:\Cfg\FallbackIntranetOverrideConfiguration.xml.
                myFolder = FileUtilities.Combine(myFolder, "FallbackIntranetOverrideConfiguration.xml");
                SettingProvider.Instance.SetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FALLBACKFILE", myFolder);
                // Expand value to create the fallback folder if needed
                SettingProvider.Instance.GetExpandedValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FALLBACKFILE", ref myFolder);
                // GetExpandedValue has overwritten myFolder with the stored value after expansion.
                // The parent folder is therefore derived from a concrete path rather than one
                // containing %...% tokens.
                string parentFolder = FileUtilities.GetParentFolder(myFolder);
                // Creating the folder does not affect the result; errorCode is still 0 on this
                // path.
                if (!FileUtilities.FolderExists(parentFolder))
                {
                    FileUtilities.MakeDir(parentFolder);
                }
                return errorCode;
            }
        }

        #endregion

        #region ConfigurePlatform
        /// <summary>
        /// Config Platform Embedded/Desktop
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ApplyPlatform()
        {
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // The platform is written into ConfigMachineFolder, which needs an installed
                // product. Without one, the step fails before any parameter is read.
                if (!EikonDM.Instance.IsInstalled)
                {
                    Logger.Instance.Error("Cannot set platform: product is not installed");
                    return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                int retCode = 0;
                string value = Parameters.Instance.GetValue("_platformConfig");
                Logger.Instance.Trace("Target platform = " + value);
                // A blank _platformConfig changes nothing and succeeds. The stored platform, the
                // SAP rules file, the PVIE server key and the SSO mode are all left untouched
                // here.
                if (string.IsNullOrWhiteSpace(value))
                {
                    retCode = 0;
                    Logger.Instance.Trace("Empty platform config parameter");
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " +
                                          ErrorCode.CIP_BAD_INSTALL_NOT_SET);
                    return retCode;
                }
                // "?" is treated as an explicit invalid choice and fails the step before anything
                // is written.
                if (value == "?")
                {
                    retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    Logger.Instance.Trace("Bad platform config parameter " + value);
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " +
                                          retCode);
                    return retCode;
                }

                // write into registry
                bool res = EikonDM.Instance.WriteConfigPlatform(EikonDM.Instance.ConfigMachineFolder, value, true);
                // WriteConfigPlatform reports only true or false. On failure the step returns
                // before SetPlatformConfig, so the stored platform and the download-manager keys
                // are unchanged.
                if (!res)
                {
                    Logger.Instance.Error("Cannot set platform config parameter " + value);
                    retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " +
                                          retCode);
                    return retCode;
                }
                // something changes ?
                SetPlatformConfig(value);
                // For CIPAPI the platformConfig value is not set in configuration file and is not saved
                // If user choose desktop chooses PVIE, after desktop, he will get 'Platform Embedded'
                Parameters.Instance.GetVariable("_platformConfig").ResetDirty();
                // Clear SAPRules
                string oldSapRulesName = FileUtilities.Combine(EikonDM.Instance.ConfigMachineFolder, "SAPRules.xml");
                // Any earlier SAPRules.xml is deleted before delivery is decided. Switching away
                // from PVIE, or choosing PVIE with the Default server, therefore leaves no rules
                // file.
                if (FileUtilities.FileExists(oldSapRulesName))
                {
                    FileUtilities.RemoveFile(oldSapRulesName);
                }
                // Deploy SAP Rules
                string PVIEServer = Parameters.Instance.GetValue("_PVIEServer");
                // The raw _PVIEServer value is stored before the blank-to-Default substitution
                // below, so a blank parameter is saved blank.
                SettingProvider.Instance.SetValue("Machine", "Rdmc/PVIEServer", PVIEServer);
                // This comparison is case-sensitive on the original parameter, while
                // SetPlatformConfig stored an upper-cased copy. For example, "pvie" is stored as
                // PVIE but does not trigger delivery here.
                if (value == "PVIE")
                {
                    if (string.IsNullOrWhiteSpace(PVIEServer))
                    {
                        PVIEServer = "Default";
                    }
                    if (PVIEServer != "Default")
                    {
                        // For example, PVIEServer "XYZ" passes SAPRULES_XYZ.xml and SAPRules.xml
                        // to DeliverFile for ConfigMachineFolder. A false result fails the step
                        // before the SSO mode is written.
                        string SAPRulesFile = "SAPRULES_" + PVIEServer + ".xml";
                        res = EikonDM.Instance.DeliverFile(EikonDM.Instance.ConfigMachineFolder, "SAPRules.xml",
                                                           SAPRulesFile);
                        if (!res)
                        {
                            Logger.Instance.Error("Cannot deliver SAP Rules");
                            retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                            Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " +
                                                  retCode);
                            return retCode;
                        }
                    }
                }
                // SSO
                retCode = SetSSOConnectionMode();
                // On the full path, the step's result is SetSSOConnectionMode's result, which
                // replaces the 0 set at the top.
                Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " +
                                      retCode);
                return retCode;
            }
        }

        /// <summary>
        /// Stores the target platform; cleans the download registry when the platform changes
        /// </summary>
        /// <param name="platformConfig">Target platform</param>
        private void SetPlatformConfig(string platformConfig)
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string currentPlatform = string.Empty;
                // The stored platform is read with an empty default, so a first run always counts
                // as a change. The comparison is case-sensitive against the upper-cased value
                // written last time: "pvie" after "PVIE" counts as a change and clears the keys.
                SettingProvider.Instance.GetValue("Machine", "RDMC.PLATFORMCONFIG", ref currentPlatform, "");
                Logger.Instance.Trace("Current Platform = '" + currentPlatform + "'");
                Logger.Instance.Trace("Target  Platform = '" + platformConfig + "'");
                if (platformConfig == currentPlatform)
                {
                    Logger.Instance.Trace("Nothing to do - same platform");
                }
                else
                {
                    Logger.Instance.Trace("Cleaning FNC registry for platform change");
                    // Both download-manager subtrees are removed recursively, and only when the
                    // platform changes. The new value below is written in every case.
                    RegUtilities.RemoveRegistry(@"HKCU\Software\InstallShield\DownloadManager\Files", true);
                    RegUtilities.RemoveRegistry(@"HKCU\Software\InstallShield\DownloadManager\Jobs", true);
                }
                // Stored upper-cased; ToUpper uses the current culture.
                SettingProvider.Instance.SetValue("Machine", "RDMC.PLATFORMCONFIG", platformConfig.ToUpper());
            }
        }
       
        #endregion
        #region Logs
        /// <summary>
        /// Used from ConfigureRealtime - Feb2017
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureLogs()
        {
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int retCode = 0;
                Parameters.Instance.SaveOptions();
                // The value is normalised with GetNotLocalizedBooleanValue. bremove is true only
                // when the result reads "false" in any case; the keys passed bremove are then
                // deleted rather than written.
                string myData = Parameters.Instance.GetValue("MANAGE_LOGS_LOCALLY").GetNotLocalizedBooleanValue("false", "true");
                bool bremove = myData.ToLower() == "false";
                SettingProvider.Instance.SetValue("Machine", "RDMC.LOGS.MANAGE_LOGS_LOCALLY", myData);

                // LOGS-KOBRA
                myData = Parameters.Instance.GetValue("KOBRA_PIXL_LOG");
                // The PIXL filters are always written (remove is false), even when bremove is set,
                // so they apply whether or not logs are managed locally.
                myData = LogsPIXLActivate("KOBRA_PIXL_LOG", myData);
                SetOrRemoveValue("Machine", "COMMON.PIXL.KOBRA.LOG.FILTER", myData, false);


                // LOGS-POWERLINK
                myData = Parameters.Instance.GetValue("PLINK_PIXL_LOG");
                myData = LogsPIXLActivate("PLINK_PIXL_LOG", myData);
                SetOrRemoveValue("Machine", "COMMON.PIXL.POWERLINK.LOG.FILTER", myData, false);

                // LOGS-PIXL RECORDER
                myData = Parameters.Instance.GetValue("PIXL_RECORDER_ACTIVATED").GetNotLocalizedBooleanValue("false", "true");
                // This flag, and the RFA-log and TSI keys that follow, are written when local
                // management is on and deleted when it is off.
                SetOrRemoveValue("Machine", "COMMON.PIXL.DEFAULT.RECORDER.ACTIVATED", myData, bremove);

                // LOGS-KOBRA RFA LOG Enabled
                myData = Parameters.Instance.GetValue("RFA_KOBRA_LOG_ENABLED").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue("Machine", "COMMON.PIXL.KOBRA.LOG.RFALOGACTIVATED", myData, bremove);

                // LOGS-POWERLINK RFA LOG Enabled
                myData = Parameters.Instance.GetValue("RFA_PLINK_LOG_ENABLED").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue("Machine", "COMMON.PIXL.POWERLINK.LOG.RFALOGACTIVATED", myData, bremove);

                // LOGS-TSI
                string infogrp = Parameters.Instance.GetValue("TSI_LOG_LEVEL_INFO").GetNotLocalizedBooleanValue("false", "true");
                string datagrp = Parameters.Instance.GetValue("TSI_LOG_LEVEL_DATA").GetNotLocalizedBooleanValue("false", "true");
                string errorgrp = Parameters.Instance.GetValue("TSI_LOG_LEVEL_ERROR").GetNotLocalizedBooleanValue("false", "true");
                string val = string.Empty;
                // Builds a comma list from the three TSI flags in the fixed order info, data,
                // error. For example, info and error set gives "info,error"; none set gives an
                // empty string together with LOG_ENABLE FALSE.
                if (infogrp == "true") Concat(ref val, ",", "info");
                if (datagrp == "true") Concat(ref val, ",", "data");
                if (errorgrp == "true") Concat(ref val, ",", "error");
                SetOrRemoveValue("Machine", "TIMESERIES.TSI.LOGGER.LOG_LEVEL", val, bremove);
                // True when at least one group is selected. It is written as upper-case
                // TRUE/FALSE, unlike the lower-case flags above.
                bool tsienable = infogrp == "true" || datagrp == "true" || errorgrp == "true";
                SetOrRemoveValue("Machine", "TIMESERIES.TSI.LOGGER.LOG_ENABLE", tsienable ? "TRUE" : "FALSE", bremove);

                // If "Manage logs file locally" is disabled (empty): verbosity parameters have no effect
                myData = String.Empty;
                // Reads back the value written a few lines above from the Machine source, falling
                // back to the parameter's default. notUseLocalCFG therefore reflects what was
                // actually stored.
                SettingProvider.Instance.GetValue("Machine", "RDMC.LOGS.MANAGE_LOGS_LOCALLY", ref myData, Parameters.Instance.GetVariableDefaultValue("MANAGE_LOGS_LOCALLY"));

                // Convert.ToBoolean accepts only "true" or "false" text in any case and throws
                // FormatException otherwise. Traces.xml is deleted only when local management is
                // off and CompareVersion returns 1 for CurrentVersion against "4.0.25000"; in that
                // case both trace-level writers below are skipped.
                bool notUseLocalCFG = !Convert.ToBoolean(myData) && SystemUtilities.CompareVersion(EikonDM.Instance.CurrentVersion, "4.0.25000") == 1;

                if (notUseLocalCFG)
                {
                    FileUtilities.RemoveFile(FileUtilities.Combine(EikonDM.Instance.ConfigMachineFolder, "Traces.xml"));
                }
                else
                {
                    // LOGS-KOBRA TRACE LEVEL
                    myData = Parameters.Instance.GetValue("KOBRA_TRACES_LEVEL");
                    // A negative KobraTraceSetLevel result ends ConfigureLogs at once. Every later
                    // log setting, including the log folder, is then skipped.
                    retCode = KobraTraceSetLevel(myData);
                    if (retCode < 0)
                    {
                        return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    }
                }

                // LOGS-KOBRA PROVIDER DUMP
                myData = Parameters.Instance.GetValue("KOBRA_PROVIDER_DUMP").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue("Machine", "KOBRA.TRACE.DUMPXMLCONFIGATSTARTUP", myData, bremove);

                // LOGS-KOBRA DUMP FORMAT MODE
                SetOrRemoveValue("Machine", "KOBRA.TRACE.DUMPFORMAT",
                                 "EXPANDEDVALUEATTRIBUTE-USEXMLNAMEATTRIBUTE-ALLOWFLATXML-EXPANDVALUE-CPURLTOHTTP-USEXMLATTRIBUTES",
                                 bremove);
                
                // LOGS-TASXMISERVER LEVEL
                myData = Parameters.Instance.GetValue("PLINK_LOG_LEVEL");
                // Both keys are always deleted. The PLINK level is instead written into Traces.xml
                // by OfficeTraceSetLevel, which is skipped when local management is off.
                SettingProvider.Instance.RemoveValue("Machine", "POWERLINK.LOGS.LEVEL");
                SettingProvider.Instance.RemoveValue("Machine", "POWERLINK.LOGS.ACTIVATED");
                if (!notUseLocalCFG)
                {
                    // OfficeTraceSetLevel reopens the Traces.xml that KobraTraceSetLevel has just
                    // saved, so both trace levels end up in one file. A non-negative save code
                    // stays in retCode.
                    retCode = OfficeTraceSetLevel(myData);
                    if (retCode < 0)
                    {
                        return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    }
                }

                // MKN and Prefab
                // LOGS-ADFINXREALTIME LEVEL
                myData = Parameters.Instance.GetValue("ADFINXRT_LOG_LEVEL");
                // The level is stored as given, with no normalisation or validation.
                SetOrRemoveValue("Machine", "COMMON.ADFINXREALTIME.LOG.LEVEL", myData, bremove);

                // LOGS-DESKTOP AGENT
                myData = Parameters.Instance.GetValue("DESKTOPAGENT_LOG_ENABLED").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue("Machine", "KOBRA.APPLICATION.TRADE.DESKTOPAGENT.LOGENABLED", myData, bremove);

                // LOGS-KOBRA PERF-STAT
                myData = Parameters.Instance.GetValue("KOBRA_PERFSTAT_LOG_LEVEL");
                // Normalised to "0"-"3" and always written (remove false), like the PIXL filters.
                myData = LogsPerfStatActivate("KOBRA_PERFSTAT_LOG_LEVEL", myData);
                SetOrRemoveValue("Machine", "KOBRA.TRACE.PERFSTAT.LEVEL", myData, false);

                // The next log folder is applied first. If that fails, an error is shown and the
                // step returns, so none of the per-module registry levels below are written.
                string newLogFolder = EikonDM.Instance.GetNextLogFolder();
                if (EikonDM.Instance.SetLogFolder(newLogFolder) < 0)
                {
                    if (theUIObject != null)
                    {
                        theUIObject.Error("Cannot set the log folder to \"" + newLogFolder + "\"");
                    }
                    return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                // SetLogFolder received the unexpanded form. The expanded copy is what
                // ConfigureCalculatorsLog writes as the calculator log Location.
                Parameters.Instance.Expand(ref newLogFolder);
                // LOGS-CALCULATOR
                if (ConfigureCalculatorsLog(newLogFolder) < 0)
                {
                    // From here on failures no longer stop the step: each module only marks
                    // retCode and the remaining modules still run. If all four succeed, the step
                    // returns the value retCode held from the trace writers.
                    retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                // LOGS-DESKTOP DEFAULT
                if (ConfigureChartsLogLevel() < 0)
                {
                    retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                // LOGS-DESKTOP DEFAULT
                if (ConfigureTASLogLevel() < 0)
                {
                    retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                // LOGS-DESKTOP DEFAULT
                if (ConfigureRplusLogLevel() < 0)
                {
                    retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                return retCode;
            }
        }

        /// <summary>
        /// Used from ConfigureLogs - Sept2015
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureRplusLogLevel()
        {
            // Reads RPLUS_LOG_LEVEL and, unless it is "custom", writes one EnableLogging DWORD
            // under each of five subkeys of RPLUSLogsRegistryBase. "custom" leaves the registry as
            // it is and only logs. Matching is exact and case-sensitive.
            string level = Parameters.Instance.GetValue("RPLUS_LOG_LEVEL");
            int res = 0;

                uint orderBk = 0;
                uint idxMov = 0;
                uint flexQuote = 0;
                uint flexChain = 0;
                uint others = 0;
            if (level != "custom")
            {
                // Each named level maps to one value per subkey. For example, "warning" writes 2
                // to OrderBk, FlexQuote, FlexChain and Others and 0x113 to IdxMov. An unknown
                // level logs an error and returns before any write.
                switch (level)
                {
                    case "none":
                        orderBk = 0; idxMov = 0; flexQuote = 0; flexChain = 0; others = 0;
                        break;
                    case "error":
                        orderBk = 1; idxMov = 1; flexQuote = 1; flexChain = 1; others = 1;
                        break;
                    case "warning":
                        orderBk = 2; idxMov = 0x113; flexQuote = 2; flexChain = 2; others = 2;
                        break;
                    case "information":
                        orderBk = 3; idxMov = 0x337; flexQuote = 3; flexChain = 3; others = 3;
                        break;
                    case "all":
                        orderBk = 0xFF; idxMov = 0x73F; flexQuote = 4; flexChain = 4; others = 4;
                        break;
                    default:
                        Logger.Instance.Error("[Rplus Logs Level] Unexpected value: " + level);
                        return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
            
            int regRes = 0;
            
                // All five writes are attempted even when one fails. Any negative write makes the
                // result CIP_BAD_INSTALL_NOT_SET.
                regRes = RegUtilities.WriteRegistry(RPLUSLogsRegistryBase + @"OrderBk", "EnableLogging", orderBk,
                                                 RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                regRes = RegUtilities.WriteRegistry(RPLUSLogsRegistryBase + @"IdxMov", "EnableLogging", idxMov,
                                                 RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                regRes = RegUtilities.WriteRegistry(RPLUSLogsRegistryBase + @"FlexQuote", "EnableLogging", flexQuote,
                                                 RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                regRes = RegUtilities.WriteRegistry(RPLUSLogsRegistryBase + @"FlexChain", "EnableLogging", flexChain,
                                                 RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                regRes = RegUtilities.WriteRegistry(RPLUSLogsRegistryBase + @"Others", "EnableLogging", others,
                                                 RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
            }
                // Logged for every level, including "custom". For "custom" all five values print
                // as 0 because nothing was assigned.
                Logger.Instance.Trace("[Rplus Logs Level] Change configuration to [" + level + "] => OrderBk\\EnableLogging=[" + orderBk + "], IdxMov\\EnableLogging=[" + idxMov + "], FlexQuote\\EnableLogging=[" + flexQuote + "], FlexChain\\EnableLogging=[" + flexChain + "], Others\\EnableLogging=[" + others + "]");
            

            return res;
        }

        /// <summary>
        /// Used from ConfigureLogs - Sept2015
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureTASLogLevel()
        {
            // Maps none, error, warning, information and all to 0-4 in a single EnableLogging
            // DWORD under TASLogsRegistryBase. "custom" skips the write, and any other value fails
            // before writing.
            string level = Parameters.Instance.GetValue("TAS_LOG_LEVEL");
            int res = 0;

                uint logging = 0;
            if (level != "custom")
            {
                switch (level)
                {
                    case "none":
                        logging = 0;                        
                        break;
                    case "error":
                        logging = 1;
                        break;
                    case "warning":
                        logging = 2;
                        break;
                    case "information":
                        logging = 3;
                        break;
                    case "all":
                        logging = 4;
                        break;
                    default:
                        Logger.Instance.Error("[Time&Sales (TSA) Logs Level] Unexpected value: " + level);
                        return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                // A negative WriteRegistry result marks the failure; the trace line below still
                // runs.
                int regRes = RegUtilities.WriteRegistry(TASLogsRegistryBase, "EnableLogging", logging, RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
            }
                // For "custom" the logged value is the initial 0, not what the registry holds.
                Logger.Instance.Trace("[Time&Sales (TSA) Logs Level] Change configuration to [" + level + "] => EnableLogging=[" + logging + "]");
            

            return res;
        }

        /// <summary>
        /// Used from ConfigureLogs - Sept2015
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureChartsLogLevel()
        {
            // Uses the same mapping as ConfigureTASLogLevel but writes under
            // ChartsLogsRegistryBase. For example, "information" writes EnableLogging=3 and
            // "custom" writes nothing.
            string level = Parameters.Instance.GetValue("CHARTS_LOG_LEVEL");
            int res = 0;

                uint logging = 0;
            if (level != "custom")
            {
            switch (level)
                {
                    case "none":
                        logging = 0;
                        break;
                    case "error":
                        logging = 1;
                        break;
                    case "warning":
                        logging = 2;
                        break;
                    case "information":
                        logging = 3;
                        break;
                    case "all":
                        logging = 4;
                        break;
                    default:
                        Logger.Instance.Error("[Charts Logs Level] Unexpected value: "+level);
                        return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                int regRes = RegUtilities.WriteRegistry(ChartsLogsRegistryBase, "EnableLogging", logging, RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
            }
                Logger.Instance.Trace("[Charts Logs Level] Change configuration to [" + level + "] => EnableLogging=[" + logging + "]");
            

            return res;
        }

        /// <summary>
        /// Used from ConfigureLogs - Sept2015
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureCalculatorsLog(string logPath)
        {
            // Maps CALCULATORS_LOG to a Severity DWORD and a LogModules string, and writes them
            // with the log folder passed in by ConfigureLogs. "none" gives 0 and an empty module
            // list, "business" gives 4 and Engine, "framework" gives 5 and All.
            string level = Parameters.Instance.GetValue("CALCULATORS_LOG");
            uint logging = 0;
            // "?" survives only for "custom", where it appears in the trace line but is never
            // written.
            string modules = "?";
            int res = 0;

            if (level != "custom")
            {
                switch (level)
                {
                    case "none":
                        logging = 0;
                        modules = "";
                        break;
                    case "business":
                        logging = 4;
                        modules = "Engine";
                        break;
                    case "framework":
                        logging = 5;
                        modules = "All";
                        break;
                    default:
                        Logger.Instance.Error("[Calculator Logs] Unexpected value: " + level);
                        return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                int regRes = 0;
            
                regRes = RegUtilities.WriteRegistry(CalculatorLogsRegistryBase, "Severity", logging, RegistryValueKind.DWord, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                // regRes is OR-ed with the first result. A negative value stays negative under OR,
                // and res is already set in that case, so the test gives the same outcome as a
                // plain assignment.
                regRes |= RegUtilities.WriteRegistry(CalculatorLogsRegistryBase, "LogModules", (object)modules, RegistryValueKind.String, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                // Location, like the other two values, is written only for non-custom levels. The
                // regRes reassignment here drops the OR-ed value.
                regRes = RegUtilities.WriteRegistry(CalculatorLogsRegistryBase, "Location", (object)logPath, RegistryValueKind.String, false);
                if (regRes < 0)
                {
                    res = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
            }
                Logger.Instance.Trace("[Calculator Logs] Change configuration to [" + level + "] => Severity=[" + logging + "], LogModules=[" + modules + "]; logPath=[" + logPath + "]");
            

            return res;
        }

        /// <summary>
        /// Used from ConfigureLogs - Feb2017
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int KobraTraceSetLevel(string level)
        {
            int retCode = 0;
            var xdoc = new XmlDocument();
            string fullpath = FileUtilities.Combine(EikonDM.Instance.ConfigMachineFolder, "Traces.xml");
            // Edits the existing Traces.xml when there is one, and otherwise starts from the
            // embedded Traces.Light.xml resource. Either load failure becomes
            // CIP_BAD_INSTALL_NOT_SET before anything is changed.
            if (FileUtilities.FileExists(fullpath))
            {
                retCode = XmlUtilities.loadDocumentFromUrl(ref xdoc, fullpath);
            }
            else
            // Create a default XML document with targets "Debug Output" and "File" disabled
            {
                // Any exception becomes -2, including the one StreamReader throws when the
                // resource stream is null.
                try
                {
                    using (
                        StreamReader sr =
                            new StreamReader(
                                Assembly.GetExecutingAssembly().GetManifestResourceStream(
                                    "QUADARIO.EikonDM.Configuration.ResourcesXML.Traces.Light.xml")))
                    {
                        xdoc.LoadXml(sr.ReadToEnd());
                        retCode = 0;
                    }
                }
                catch (Exception)
                {
                    retCode = -2;
                }
            }
            if (retCode < 0)
            {
                return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
            }
            // Normalised for the file: blank, "-1", "disabled" and unknown values all end as "-1",
            // while "0"-"4" pass through. For example, "" becomes "disabled" and then "-1".
            KobraTraceCheckLevel(ref level, true);
            // Always update both levels (filter and traceTargetFile) for yet another PIC-151698 bugfix
            retCode = xdoc.DocumentElement.SetNodeChildText("TraceSourcesList/DefaultFilter/Level", level);
            if (retCode < 0)
            {
                return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
            }
            retCode = xdoc.DocumentElement.SetNodeChildText("TraceTargetsList/TraceTarget/Filter/Level", level);
            if (retCode < 0)
            {
                return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
            }

            // The folder is created on demand because the resource-based document may be the first
            // Traces.xml on this machine. saveDocument's code is the method's result.
            if (!FileUtilities.FolderExists(EikonDM.Instance.ConfigMachineFolder))
            {
                FileUtilities.MakeDir(EikonDM.Instance.ConfigMachineFolder);
            }
            return xdoc.saveDocument(fullpath);
        }

        //Fix for PPD-20323
        /// <summary>
        /// Sets the Logging Level in the traces.xml for the TargetTraceFile class
        /// </summary>
        /// <param name="doc">The xml containing all the information on the ine in the TraceTargetsList for the TraceTargetFile</param>
        /// <param name="newFilterKobraLevelStr">The new Kobra Log Level, being added to the traces.xml</param>
        /// <returns>
        /// 0 => field did not change
        /// !0 => Error
        /// </returns>
        private static int SetTraceTarget_TraceTargetFile(ref XmlDocument doc, string newFilterKobraLevelStr)
        {
            // Only ever raises the TraceTargetFile filter level. Both levels are parsed as
            // integers, an unparsable value counting as 0, and the new text is written only when
            // strictly greater. For example, old "2" and new "3" writes "3"; old "3" and new "-1"
            // leaves "3" and returns 0.
            int res = 0;
            int oldFilterKobraLevel = 0;
            int newFilterKobraLevel = 0;
            string oldFilterKobraLevelAsString = doc.DocumentElement.GetNodeChildText("TraceTargetsList/TraceTarget[ClassName='TraceTargetFile']/Filter/Level", "");
            int.TryParse(oldFilterKobraLevelAsString, out oldFilterKobraLevel);
            int.TryParse(newFilterKobraLevelStr, out newFilterKobraLevel);
            if (newFilterKobraLevel > oldFilterKobraLevel)
            {
                res = doc.DocumentElement.SetNodeChildText("TraceTargetsList/TraceTarget[ClassName='TraceTargetFile']/Filter/Level", newFilterKobraLevelStr);
            }
            return res;
        }

        

        /// <summary>
        /// Used from ConfigureLogs - Sept2015
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int OfficeTraceSetLevel(string level)
        {
            // Loads Traces.xml or the embedded default exactly as KobraTraceSetLevel does. It then
            // sets the OFFICE_LOGGER source level and may raise the file target level.
            int retCode = 0;
            var xdoc = new XmlDocument();
            string fullpath = FileUtilities.Combine(EikonDM.Instance.ConfigMachineFolder, "Traces.xml");
            if (FileUtilities.FileExists(fullpath))
            {
                retCode = XmlUtilities.loadDocumentFromUrl(ref xdoc, fullpath);
            }
            else
            // Create a default XML document with targets "Debug Output" and "File" disabled
            {
                try
                {
                    using (
                        StreamReader sr =
                            new StreamReader(
                                Assembly.GetExecutingAssembly().GetManifestResourceStream(
                                    "QUADARIO.EikonDM.Configuration.ResourcesXML.Traces.Light.xml")))
                    {
                        xdoc.LoadXml(sr.ReadToEnd());
                        retCode = 0;
                    }
                }
                catch (Exception)
                {
                    retCode = -2;
                }
            }
            if (retCode < 0)
            {
                return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
            }
            // Converts letters to numbers; for example, "W" becomes "1". A blank level becomes
            // "disabled", which is written as text below and parses as 0 in
            // SetTraceTarget_TraceTargetFile.
            OfficeTraceConvertLevelToNum(ref level);
            {
                // If there is no OFFICE_LOGGER source, one is created by writing its SourceName.
                // The level path below then matches it.
                XmlNode officeSource =
                    xdoc.DocumentElement.SelectSingleNode("//TraceSourcesList/TraceSource[SourceName='OFFICE_LOGGER']");
                if (officeSource == null)
                {
                    // Add a child to create a new node named OFFICE_LOGGER if it does not exist
                    retCode = xdoc.DocumentElement.SetNodeChildText("TraceSourcesList/TraceSource/SourceName", "OFFICE_LOGGER");
                    if (retCode < 0)
                    {
                        return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    }
                }

                // For FR13736 and PPD-3389
                if (!Parameters.Instance.IsFrom("PLINK_LOG_LEVEL").Equals(Variable.FROMCOMMANDLINE, StringComparison.OrdinalIgnoreCase)
                    && !Parameters.Instance.IsFrom("PLINK_LOG_LEVEL").Equals(Variable.FROMCONFIGFILE, StringComparison.OrdinalIgnoreCase)
                    && level == "-1")
                    level = "2";

                // A "-1" that came from neither the command line nor a config file has just been
                // replaced by "2", so only an explicit choice switches this logger off. For
                // example, a default "-1" is written as "2", while "-1" from the command line
                // stays "-1".
                retCode =xdoc.DocumentElement.SetNodeChildText("TraceSourcesList/TraceSource[SourceName='OFFICE_LOGGER']/Filter/Level", level);
                if (retCode < 0)
                {
                    return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }

                // The same numeric level may also raise the TraceTargetFile filter. A failure
                // there aborts before saving.
                retCode = SetTraceTarget_TraceTargetFile(ref xdoc, level);
                if (retCode < 0)
                {
                    return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                if (!FileUtilities.FolderExists(EikonDM.Instance.ConfigMachineFolder))
                {
                    FileUtilities.MakeDir(EikonDM.Instance.ConfigMachineFolder);
                }
                return xdoc.saveDocument(fullpath);
            }
        }

        /// <summary>
        /// Convert old Office Trace level (E,W,I,V,D)
        /// To numerical level
        /// </summary>
        /// <param name="level"></param>
        public void OfficeTraceConvertLevelToNum(ref string level)
        {
            // Letters E, W, I, V and D map to "0"-"4", and "disabled" maps to "-1". Numeric "-1"
            // to "4" pass unchanged; anything else is logged and becomes "2". Matching is
            // case-sensitive, so "w" falls to the default. A blank input becomes only "disabled",
            // not "-1", because the switch is evaluated once.
            switch (level)
            {
                case "":
                    level = "disabled";
                    break;
                case "disabled":
                    level = "-1";
                    break;
                case "E":
                    level = "0";
                    break;
                case "W":
                    level = "1";
                    break;
                case "I":
                    level = "2";
                    break;
                case "V":
                    level = "3";
                    break;
                case "D":
                    level = "4";
                    break;
                case "-1":
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                    // nothing to do
                    break;
                default:
                    Logger.Instance.Error("Unexpected Office Trace level [" + level + "]");
                    level = "2";
                    break;
            }
        }
        /// <summary>
        /// Normalises a trace level to "disabled" or "0"-"4". Blank, "-1" and unrecognised values
        /// become "disabled", the last one with an error log. When toFile is true, "disabled" is
        /// then rewritten as "-1"; for example, "-1" becomes "disabled" and then "-1", while "3"
        /// stays "3".
        /// </summary>
        private void KobraTraceCheckLevel(ref string level, bool toFile)
        {
            switch (level)
            {
                case "":
                    level = "disabled";
                    break;
                case "-1":
                    level = "disabled";
                    break;
                case "disabled":
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                    // nothing to do
                    break;
                default:
                    Logger.Instance.Error("Unexpected Kobra Trace level [" + level + "]");
                    level = "disabled";
                    break;
            }
            if (toFile
                && level == "disabled")
                level = "-1";
        }

        /// <summary>
        /// Adds the separator only when data already holds non-blank text, so the first item has no
        /// leading separator. For example, "" plus "info" gives "info", then "data" gives
        /// "info,data".
        /// </summary>
        private void Concat(ref string data, string separator, string toAdd)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                data = toAdd;
            }
            else
            {
                data = data + separator + toAdd;
            }
        }
        /// <summary>
        /// Turns a PIXL log setting into a space-separated filter, matching after lower-casing, so
        /// activated must not be null. Levels accumulate: "warning" gives "ERROR WARNING" and
        /// "info" adds INFO. "none" yields an empty filter only when the value came from the
        /// command line or a config file; otherwise it yields ERROR, the same as an unknown value.
        /// </summary>
        private string LogsPIXLActivate(string paramName, string activated)
        {
            string filter = string.Empty;
            activated = activated.ToLower();
            switch (activated)
            {
                case "none":
                    if (Parameters.Instance.IsFrom(paramName).Equals(Variable.FROMCOMMANDLINE, StringComparison.OrdinalIgnoreCase)
                        || Parameters.Instance.IsFrom(paramName).Equals(Variable.FROMCONFIGFILE, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Instance.Information(
                            "[LogsPIXLActivate]IsFrom {0}", Parameters.Instance.IsFrom(paramName));
                        filter = string.Empty;
                    }
                    else
                    {
                        Logger.Instance.Information(
                            "[LogsPIXLActivate]IsFrom {0}", Parameters.Instance.IsFrom(paramName));
                        filter = "ERROR";
                    }
                    break;
                case "error":
                    filter = "ERROR";
                    break;
                case "warning":
                    filter = "ERROR WARNING";
                    break;
                case "info":
                    filter = "ERROR WARNING INFO";
                    break;
                case "all":
                    filter = "ALL";
                    break;
                case "dump":
                    filter = "ALL MF_DUMP";
                    break;
                default:
                    Logger.Instance.Warning("Unexpected value [" + activated + "] for pixl log");
                    filter = "ERROR";
                    break;
            }
            Logger.Instance.Trace("pixl log [rdmc:" + activated + "] -> filter=[" + filter + "]");
            return filter;
        }

        /// <summary>
        /// Accepts only "0"-"3" unchanged. Anything else, blank included, becomes "0" with a
        /// warning.
        /// </summary>
        private string LogsPerfStatActivate(string paramName, string activated)
        {
            string fltr = string.Empty;
            activated = activated.ToLower();
            switch (activated)
            {
                case "0":
                    fltr = "0";
                    break;
                case "1":
                    fltr = "1";
                    break;
                case "2":
                    fltr = "2";
                    break;
                case "3":
                    fltr = "3";
                    break;
                default:
                    fltr = "0";
                    Logger.Instance.Warning("Unexpected value [" + activated + "] for performance log. Setting it to [" + fltr + "]");
                    break;
            }
            Logger.Instance.Trace("pixl log [rdmc:" + activated + "] -> filter=[" + fltr + "]");
            return fltr;
        }
        #endregion
        #region DBU
        /// <summary>
        /// Used from ConfigureRealtime - Feb2017
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureDBU()
        {
            // Copies six DBU parameters and the IDN feed name into LocalOverride keys verbatim,
            // without validation. SetValue results are ignored, so the step always returns 0.
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name ))
            {
                int retCode = 0;
                string myData = Parameters.Instance.GetValue("DBU_HOSTNAME");
                SettingProvider.Instance.SetValue("LocalOverride", @"TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/HOST_NAME", myData);
                myData = Parameters.Instance.GetValue("DBU_FAILOVER");
                SettingProvider.Instance.SetValue("LocalOverride", @"TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/HOST_NAME_2", myData);
                myData = Parameters.Instance.GetValue("DBU_PORT");
                SettingProvider.Instance.SetValue("LocalOverride", @"TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/SERVICE_NAME", myData);
                myData = Parameters.Instance.GetValue("DBU_CLIENTID");
                SettingProvider.Instance.SetValue("LocalOverride", @"TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/CLIENT_ID", myData);
                myData = Parameters.Instance.GetValue("DBU_NUMSOURCES");
                SettingProvider.Instance.SetValue("LocalOverride", @"TIMESERIES/TSI/DBU_CONNECTIONS/DBU/MERGE_INFO/NUM_SOURCES", myData);
                myData = Parameters.Instance.GetValue("DBU_SOURCEIDSTART");
                SettingProvider.Instance.SetValue("LocalOverride", @"TIMESERIES/TSI/DBU_CONNECTIONS/DBU/MERGE_INFO/SOURCE_ID_START", myData);

                myData = Parameters.Instance.GetValue("IDN_FEEDNAME");
                SettingProvider.Instance.SetValue("LocalOverride", @"TIMESERIES/TSI/TSI_FEEDS/IDN/SOURCE_NAME", myData);
                return retCode;
            }
        }
        #endregion
        #region Network
        /// <summary>
        /// Used from ConfigureRealtime - Feb2017
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureNetwork()
        {
            // Copies the update proxy password, user name and server, and CLIENTSSO_URL, into
            // Machine settings. Each read uses an empty default, SetValue results are ignored, and
            // the step returns 0.
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int retCode = 0;
                string myPWD = Parameters.Instance.GetValue("RUS_ProxyPassword", "");
                string myUSR = Parameters.Instance.GetValue("RUS_ProxyUserName", "");
                string myURL = Parameters.Instance.GetValue("RUS_ProxyServer", "");
                string transMethod = Parameters.Instance.GetValue("CLIENTSSO_URL", "");
                SettingProvider.Instance.SetValue("Machine", "RDMC.RDMCSCHEDULER.UPDATE.PROXYPASSWORD", myPWD);
                SettingProvider.Instance.SetValue("Machine", "RDMC.RDMCSCHEDULER.UPDATE.PROXYUSERNAME", myUSR);
                SettingProvider.Instance.SetValue("Machine", "RDMC.RDMCSCHEDULER.UPDATE.PROXYSERVER", myURL);
                SettingProvider.Instance.SetValue("Machine", "EIKON.SSO.CLIENT.URL", transMethod);
                return retCode;
            }
        }

        #endregion
        #region Feeds
        /// <summary>
        /// Used from ConfigureRealtime - Feb2017
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureFeeds()
        {
            // Builds a table of [name, keyletter, alias] rows from a reference IDN row, up to
            // eight built-in rows and the FEEDNAMES XML. It then writes two <ALIASES> documents:
            // one keyed by keyletter and one keyed by alias, both pointing at the row's first
            // column as realservice.
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name ))
            {
                // Forcing the IDN keyletter and alias to their defaults before they are read
                // guarantees the values that row 0 uses.
                CheckIDNKeyLetterAndALias(true);
                string IDN_feedname = Parameters.Instance.GetValue("IDN_FEEDNAME");
                string IDN_keyletter = Parameters.Instance.GetValue("IDN_KEYLETTER");
                string IDN_alias = Parameters.Instance.GetValue("IDN_ALIAS");

                string TSA_feedname = Parameters.Instance.GetValue("PLATFORM_FEEDNAME");
                string TSA_keyletter = Parameters.Instance.GetValue("PLATFORM_KEYLETTER");
                string TSA_alias = Parameters.Instance.GetValue("PLATFORM_ALIAS");

                string GFI_feedname = Parameters.Instance.GetValue("GFI_FEEDNAME");
                string GFI_keyletter = Parameters.Instance.GetValue("GFI_KEYLETTER");
                string GFI_alias = Parameters.Instance.GetValue("GFI_ALIAS");

                string REMATE_feedname = Parameters.Instance.GetValue("REMATE_FEEDNAME");
                string REMATE_keyletter = Parameters.Instance.GetValue("REMATE_KEYLETTER");
                string REMATE_alias = Parameters.Instance.GetValue("REMATE_ALIAS");

                string REMVAR_feedname = Parameters.Instance.GetValue("REMVAR_FEEDNAME");
                string REMVAR_keyletter = Parameters.Instance.GetValue("REMVAR_KEYLETTER");
                string REMVAR_alias = Parameters.Instance.GetValue("REMVAR_ALIAS");

                string HILL_feedname = Parameters.Instance.GetValue("HILL_FEEDNAME");
                string HILL_keyletter = Parameters.Instance.GetValue("HILL_KEYLETTER");
                string HILL_alias = Parameters.Instance.GetValue("HILL_ALIAS");

                string SIF_feedname = Parameters.Instance.GetValue("SIF_FEEDNAME");
                string SIF_keyletter = Parameters.Instance.GetValue("SIF_KEYLETTER");
                string SIF_alias = Parameters.Instance.GetValue("SIF_ALIAS");

                string ICAP_feedname = Parameters.Instance.GetValue("ICAP_FEEDNAME");
                string ICAP_keyletter = Parameters.Instance.GetValue("ICAP_KEYLETTER");
                string ICAP_alias = Parameters.Instance.GetValue("ICAP_ALIAS");
                
                string SUN_feedname = Parameters.Instance.GetValue("SUN_FEEDNAME");
                string SUN_keyletter = Parameters.Instance.GetValue("SUN_KEYLETTER");
                string SUN_alias = Parameters.Instance.GetValue("SUN_ALIAS");

                // With extended keyletters on, keyletter collisions are checked case-sensitively;
                // otherwise "a" and "A" count as the same keyletter.
                string extendedKeyletter = Parameters.Instance.GetValue("EXTENDED_KEYLETTERS").GetNotLocalizedBooleanValue("FALSE", "TRUE");
                Boolean isExtendedKeyletter = false;
                if (extendedKeyletter == "TRUE")
                    isExtendedKeyletter = true;

                //******
                // Feed names table
                //******
                //which contains a feedname section on the left
                //******
                // EIKON/Feednames section
                //******
                XmlDocument doc = Parameters.Instance.GetValueXML("FEEDNAMES");
                // Without FEEDNAMES the step returns 0 and writes nothing: no IDN row, no
                // extended-keyletter flag and no IDN feed-name key.
                if (doc == null)
                {
                    Logger.Instance.Information("No feed name configuration available.");
                    return 0;
                }

                XmlNodeList feedslist = doc.SelectNodes("/feeds/feed");

                // Create a tableau of feed names of size numfeedname + equivalents 
                int tableLength = feedslist.Count;

                // We take the IDN as reference, so all the relationship will be feednames <-> IDN_keyletter and IDN_Alias
                List<List<string>> tableaufeednames = null;

                // the IDN_feedname
                tableLength += 1;

                // the TSA_feedname will be added if declared
                if ((TSA_keyletter != "") && (TSA_alias != ""))
                    tableLength += 1;

                // the GFI_feedname will be added if declared
                if ((GFI_keyletter != "") && (GFI_alias != ""))
                    tableLength += 1;

                // the REMATE_feedname will be added if declared
                if ((REMATE_keyletter != "") && (REMATE_alias != ""))
                    tableLength += 1;

                // the REMVAR_feedname will be added if declared
                if ((REMVAR_keyletter != "") && (REMVAR_alias != ""))
                    tableLength += 1;

                // the HILL_feedname will be added if declared
                if ((HILL_keyletter != "") && (HILL_alias != ""))
                    tableLength += 1;

                // the SIF_feedname will be added if declared
                if ((SIF_keyletter != "") && (SIF_alias != ""))
                    tableLength += 1;

                // the ICAP_feedname will be added if declared
                if ((ICAP_keyletter != "") && (ICAP_alias != ""))
                    tableLength += 1;
                
                // the SUN_feedname will be added if declared
                if ((SUN_keyletter != "") && (SUN_alias != ""))
                    tableLength += 1;

                // The count only sets the list's initial capacity. Rows are appended with Add, and
                // the list grows past it as FEEDNAMES entries are accepted.
                tableaufeednames = new List<List<string>>(tableLength);

                // Always add {IDN, Q, IDN} in the 1st place
                tableaufeednames.Add(new List<string>());
                // Row 0 is always the IDN row. Every row holds, in order, the realservice (feed
                // name), the keyletter and the alias.
                tableaufeednames[0].Add(IDN_feedname);
                tableaufeednames[0].Add(IDN_keyletter);
                tableaufeednames[0].Add(IDN_alias);

                // Add the {TSA_feedname, TSA_keyletter, TSA_alias} just after the reference
                int addIndex = 1;
                // addIndex is both the next row position and the number of filled rows. A built-in
                // row is added only when its keyletter and alias are both non-empty, and its first
                // column is the fixed *_REALSERVICE constant rather than the configured feed name.
                // For example, with two built-ins declared, addIndex ends at 3.
                if ((TSA_keyletter != "") && (TSA_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(TULLET_REALSERVICE);
                    tableaufeednames[addIndex].Add(TSA_keyletter);
                    tableaufeednames[addIndex].Add(TSA_alias);
                    addIndex += 1;
                }

                // Add the {GFI_feedname, GFI_keyletter, GFI_alias} just after the reference
                if ((GFI_keyletter != "") && (GFI_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(GFI_REALSERVICE);
                    tableaufeednames[addIndex].Add(GFI_keyletter);
                    tableaufeednames[addIndex].Add(GFI_alias);
                    addIndex += 1;
                }

                // Add the {REMATE_feedname, REMATE_keyletter, REMATE_alias} just after the reference
                if ((REMATE_keyletter != "") && (REMATE_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(REMATE_REALSERVICE);
                    tableaufeednames[addIndex].Add(REMATE_keyletter);
                    tableaufeednames[addIndex].Add(REMATE_alias);
                    addIndex += 1;
                }

                // Add the {REMVAR_feedname, REMVAR_keyletter, REMVAR_alias} just after the reference
                if ((REMVAR_keyletter != "") && (REMVAR_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(REMVAR_REALSERVICE);
                    tableaufeednames[addIndex].Add(REMVAR_keyletter);
                    tableaufeednames[addIndex].Add(REMVAR_alias);
                    addIndex += 1;
                }

                // Add the {HILL_feedname, HILL_keyletter, HILL_alias} just after the reference
                if ((HILL_keyletter != "") && (HILL_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(HILL_REALSERVICE);
                    tableaufeednames[addIndex].Add(HILL_keyletter);
                    tableaufeednames[addIndex].Add(HILL_alias);
                    addIndex += 1;
                }

                // Add the {SIF_feedname, SIF_keyletter, SIF_alias} just after the reference
                if ((SIF_keyletter != "") && (SIF_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(SIF_REALSERVICE);
                    tableaufeednames[addIndex].Add(SIF_keyletter);
                    tableaufeednames[addIndex].Add(SIF_alias);
                    addIndex += 1;
                }

            	// Add the {ICAP_feedname, ICAP_keyletter, ICAP_alias} just after the reference
                if ((ICAP_keyletter != "") && (ICAP_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(ICAP_REALSERVICE);
                    tableaufeednames[addIndex].Add(ICAP_keyletter);
                    tableaufeednames[addIndex].Add(ICAP_alias);
                    addIndex += 1;
                }
                
                // Add the {SUN_feedname, SUN_keyletter, SUN_alias} just after the reference
                if ((SUN_keyletter != "") && (SUN_alias != ""))
                {
                    tableaufeednames.Add(new List<string>());
                    tableaufeednames[addIndex].Add(SUN_REALSERVICE);
                    tableaufeednames[addIndex].Add(SUN_keyletter);
                    tableaufeednames[addIndex].Add(SUN_alias);
                    addIndex += 1;
                }

                string myFeedname = string.Empty;
                string keyletter = string.Empty;
                string alias = string.Empty;
                
                // FEEDNAMES entries are processed in document order. Each entry is compared with
                // rows 0 to addIndex-2 on the first column, case-insensitively, and skipped when
                // it matches.
                for (int i = 0; i < feedslist.Count; i++)
                {
                    XmlNode elem = feedslist[i];
                    bool found = false;

                    // Missing child elements read as empty strings, and an entry with any empty
                    // field is dropped below.
                    myFeedname = elem.GetNodeChildText("feedname", "");
                    keyletter = elem.GetNodeChildText("keyletter", "");
                    alias = elem.GetNodeChildText("alias", "");

                    // test if feedname already defined in ref, TSA_keyletter, GFI_keyletter, REMATE_keyletter, REMVAR_keyletter, HILL_keyletter or SIF_keyletter
                    for (int j = 0; j < addIndex - 1; j++)
                        if (String.Compare(tableaufeednames[j][0], myFeedname, true) == 0)
                        {
                            found = true;
                            break;
                        }

                    if (!found)
                    {
                        if (myFeedname != "" && keyletter != "" && alias != "")
                        {
                            bool foundKeyletter = false;
                            bool foundAlias = false;
                            // An entry is rejected when its keyletter or its alias collides with
                            // any row so far, including rows accepted from earlier entries; the
                            // first collision ends the scan. Aliases always compare
                            // case-insensitively. For example, with extended keyletters off,
                            // keyletter "q" collides with the IDN row's "Q" and the entry is
                            // dropped.
                            for (int j = 0; j < addIndex; j++)
                            {
                                if (!foundKeyletter)
                                {
                                    if (isExtendedKeyletter)
                                    {
                                        if (tableaufeednames[j][1] == keyletter)
                                            foundKeyletter = true;
                                    }
                                    else
                                    {
                                        if (String.Compare(tableaufeednames[j][1], keyletter, true) == 0)
                                            foundKeyletter = true;
                                    }
                                }
                                if (!foundAlias)
                                    if (String.Compare(tableaufeednames[j][2], alias, true) == 0)
                                        foundAlias = true;

                                if (foundKeyletter || foundAlias)
                                    break;
                            }
                            // Accepted entries extend the table, so later FEEDNAMES entries are
                            // also checked against them.
                            if (!foundKeyletter && !foundAlias)
                            {
                                tableaufeednames.Add(new List<string>());
                                tableaufeednames[addIndex].Add(myFeedname);
                                tableaufeednames[addIndex].Add(keyletter);
                                tableaufeednames[addIndex].Add(alias);
                                addIndex += 1;
                            }
                        }
                    }
                }
                //******
                // The aliases table
                //->
                // which contains an alias table on the left (IDN alias names + hard coded feednames)
                // and contains a second table with, again the idn alias names (with BOND prefix) + the feedname coming from the feedname table
                //******
                string myResKobra = string.Empty;
                string myResPowerlink = string.Empty;

                // fill the table
                string feedname = string.Empty;
                string keylett = string.Empty;
                string aliase = string.Empty;
                // Each row yields one line in each document with the same realservice.
                // SecurityElement.Escape keeps quotes, ampersands and angle brackets from breaking
                // the single-quoted attributes. For example, row [F, Q, IDN] gives <ALIAS name='Q'
                // realservice='F'/> and <ALIAS name='IDN' realservice='F'/>.
                for (int i = 0; i < addIndex; i++)
                {
                    feedname = tableaufeednames[i][0];
                    keylett = tableaufeednames[i][1];
                    aliase = tableaufeednames[i][2];

                    feedname = SecurityElement.Escape(feedname);
                    keylett = SecurityElement.Escape(keylett);
                    aliase = SecurityElement.Escape(aliase);

                    myResKobra = myResKobra + "<ALIAS name='" + keylett + "' realservice='" + feedname + "'/>" + Environment.NewLine;
                    myResPowerlink = myResPowerlink + "<ALIAS name='" + aliase + "' realservice='" + feedname + "'/>" + Environment.NewLine;
                }

                // Both documents wrap their lines in an <ALIASES> root and replace the previous
                // value. The extended-keyletter flag is stored as the TRUE/FALSE literal derived
                // above.
                SettingProvider.Instance.SetValue("LocalOverride", KOBRA_ALIASES, "<ALIASES>" + Environment.NewLine + myResKobra + "</ALIASES>");
                SettingProvider.Instance.SetValue("LocalOverride", POWERLINK_ALIASES, "<ALIASES>" + Environment.NewLine + myResPowerlink + "</ALIASES>");
                SettingProvider.Instance.SetValue("LocalOverride", @"KOBRA/KERNEL/ENVIRONMENTS/EFFIXEXTKEY", extendedKeyletter);

                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.SERVICES.IDNFEEDNAME", IDN_feedname);

                // No error here
                return 0;
            }
        }
        /// <summary>
        /// Check if IDN_Keyletter value has really change
        /// IDN_KEYLETTER is Mandatory
        /// </summary>
        /// <param name="force"></param>
        private void CheckIDNKeyLetterAndALias(bool force)
        {
            // Compares IDN_KEYLETTER and IDN_ALIAS case-sensitively with the fixed defaults. A
            // mismatch is always logged and, when force is true, overwritten in Parameters.
            // ConfigureFeeds passes true, so no other value reaches the alias tables.
            Logger.Instance.Trace("Checking IDN keyletter and alias");
            string val = Parameters.Instance.GetValue("IDN_KEYLETTER");
            string check = DEFAULT_IDN_KEYLETTER;
            if (val != check)
            {
                Logger.Instance.Warning("IDN_KEYLETTER value (" + val + ") is supposed to be \"" + check + "\"!");
                if (force)
                {
                    Parameters.Instance.SetVariableValue("IDN_KEYLETTER", check, true);
                }
            }
            // Mandatory IDN_ALIAS
            val = Parameters.Instance.GetValue("IDN_ALIAS");
            check = DEFAULT_IDN_ALIAS;
            if (val != check)
            {
                Logger.Instance.Warning("IDN_ALIAS value (" + val + ") is supposed to be \"" + check + "\"!");
                if (force)
                {
                    Parameters.Instance.SetVariableValue("IDN_ALIAS", check, true);
                }
            }
            
            // check complete ! :-)
        }
        #endregion

        #region DACS
        /// <summary>
        /// Used from ConfigureRealtime - Feb2017
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureDACS()
        {
            // Writes the DACS permission and authentication settings to LocalOverride and updates
            // dacs.env only when the daemon executable is in ProgramFolder. It then points the
            // environment-file setting at the config folder. The result comes only from the
            // dacs.env part; the SetValue calls never affect it.
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // May warn the user that settings changed before anything is written; this does
                // not affect the result.
                CheckDacsDaemonSettings();
                // PERMISSION MODE
                long permissionMode = -1;
                // A missing or unparsable value leaves -1, and the range check turns it, and
                // anything above 2, into 0. For example, "5" logs an error and stores mode 0.
                try
                {
                    permissionMode = long.Parse(Parameters.Instance.GetValue("DACS_PERMISSIONMODE"));
                }
                catch (Exception)
                {
                    // Do nothing
                }
                if (permissionMode < 0 || permissionMode > 2)
                {
                    Logger.Instance.Error("Invalid value [" + permissionMode + "] found for DACS_PERMISSIONMODE");
                    permissionMode = 0;
                }

                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION", permissionMode.ToString());
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.DACS.PERMISSIONSERVICE", Parameters.Instance.GetValue("DACS_PERMISSIONSERVICE_SERVICESLIST"));
                string permissionPort = string.Empty;
                // The port key is written only when the chosen mode supplies a non-blank port.
                // Mode 2 writes no port and leaves any earlier value in place.
                switch (permissionMode)
                {
                    case 0:
                        // DACS Proxy
                        permissionPort = Parameters.Instance.GetValue("DACS_PERMISSIONPROXY_PORT");
                        break;
                    case 1:
                        // DACS Permission Service
                        permissionPort = Parameters.Instance.GetValue("DACS_PERMISSIONSERVICE_PORT");
                        break;
                    case 2:
                        // DACS Daemon
                        // Nothing to do: 
                        break;
                }
                if (!string.IsNullOrWhiteSpace(permissionPort))
                {
                    SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.DACS.PERMISSION_SERVICE_OR_PROXY_PORT", permissionPort);
                }

                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/AUTHENTICATION/STANDARD/USERNAME", Parameters.Instance.GetValue("DACS_USERNAME"));
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/AUTHENTICATION/STANDARD/POSITION", Parameters.Instance.GetValue("DACS_POSITION"));

                // Even if DACS daemon is not enabled -> dacs.env has to be configured
                int myres = 0;
                string dacsEnvFilePath;
                // dacs.env is touched only when dacs_snkd.exe exists in ProgramFolder. In that
                // case a missing dacs.env in ConfigFolder fails the step and shows an error;
                // otherwise the file is rewritten.
                if (FindDacsSnkd())
                {
                    dacsEnvFilePath = FindDacsEnv();
                    if (string.IsNullOrWhiteSpace(dacsEnvFilePath))
                    {
                        myres = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    }
                    else
                    {
                        myres= WriteToDacsEnv(dacsEnvFilePath);
                    }
                }
                else
                {
                    Logger.Instance.Trace("Skipping dacs.env configuration");
                    myres = 0;
                }
                // No matter what value is configured
                // Upgrade  : We probably need somewhere to backup the environment file
                // Slave: We don't trust local environment file (may be outdated)
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACSENVFILE", @"%RDE_INSTALL_PATH_CONFIG%\dacs.env");
                // The auto-start path may contain the current version folder.
                // UpdatePathVersionValue switches it to the target version folder during an
                // upgrade when the new file exists.
                string myData = Parameters.Instance.GetValue("DACS_AUTO_SNKD");
                myData = UpdatePathVersionValue(myData);
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_AUTO_SNKD", myData);
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_AUTO_TIMEOUT", Parameters.Instance.GetValue("DACS_AUTO_TIMEOUT"));
                // This flag uses the literal pair "False"/"True", unlike the lower-case pairs used
                // elsewhere in this class.
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_FORCE_LOWERCASE", Parameters.Instance.GetValue("DACS_FORCE_LOWERCASE").GetNotLocalizedBooleanValue("False", "True"));

                return myres;
            }
        }

        /// <summary>
        ///  Summary:
        /// When the product is upgraded, the value of  variables
        /// COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACSENVFILE 
        /// COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_AUTO_SNKD
        /// must must be updated to the version number of the target version.
        /// e.g. 3.0.18777 => 3.0.18956
        /// </summary>
        /// <param name="pathValue"></param>
        /// <returns></returns>
        /// pathValue
        private string UpdatePathVersionValue(string pathValue)
        {
            // If there is a version upgrade
            string rde_install_path = EikonDM.Instance.CurrentInstallFolder;
            // Rewrites pathValue only during an upgrade (CurrentVersion differs from
            // TargetVersion), only when it contains CurrentInstallFolder, and only if the
            // rewritten path names an existing file; otherwise the input is returned unchanged.
            // For example, with CurrentInstallFolder C:\P and version folders v1 to v2,
            // C:\P\v1\x.exe becomes C:\P\v2\x.exe if that file exists. Replace changes every
            // occurrence, and pathValue must not be null because Contains is called on it.
            string rde_install_path_config = EikonDM.Instance.InstallFolder;
            string currentVersionNumber = EikonDM.Instance.CurrentVersion; // 3.0.18777
            string targetVersionNumber = EikonDM.Instance.TargetVersion; // 3.0.18956
            string currentVersionFolder = EikonDM.Instance.CurrentVersionFolder;
            string targetVersionFolder = EikonDM.Instance.TargetVersionFolder;
            // Check Value Changed?
            string myDataValue = pathValue;
            string tmp = "";

            Logger.Instance.Trace("UpdatePathVersionValue:currentVersionNumber={0}", currentVersionNumber);
            Logger.Instance.Trace("UpdatePathVersionValue:targetVersionNumber={0}", targetVersionNumber);
            Logger.Instance.Trace("UpdatePathVersionValue:Input pathValue={0}", pathValue);
            
            // Upgrade Scenario
            if (currentVersionNumber != targetVersionNumber)
            {
                // it contains the mandatory "rde_install_path_config"
                if (myDataValue.Contains(rde_install_path))
                {
                    // replace 3.0.18777 => 3.0.18956
                    tmp = myDataValue.Replace(currentVersionFolder, targetVersionFolder);
                    // if the file exist after the replace => OK we take the var value now reflecting the new path
                    if (FileUtilities.FileExists(tmp))
                    {
                        myDataValue = tmp;
                        Logger.Instance.Trace("UpdatePathVersionValue: value updated to [{0}]",myDataValue);
                    }
                    else
                    // if the path doesnt exist do not change anything because it may come just the install - we should just trust the value we get.
                    {
                        Logger.Instance.Trace("UpdatePathVersionValue: value stays the same. New path does not exist. {0}",tmp);
                    }
                }
                else
                {
                    Logger.Instance.Trace("UpdatePathVersionValue: value stays as [{0}]", myDataValue);
                }
            }
            else
            {
                Logger.Instance.Trace("UpdatePathVersionValue: value stays as [{0}]", myDataValue);
            }
            return myDataValue;
        }

        /// <summary>
        /// Loads the file into a DacsEnvParser, sets three keys and saves. An Init failure returns
        /// CIP_BAD_INSTALL_NOT_SET before any change; otherwise Save's code is the result.
        /// </summary>
        private int WriteToDacsEnv(string dacsEnvFilePath)
        {
            using (BlocLog theBlocLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                DacsEnvParser dacsEnvParser = new DacsEnvParser();
                int myres = dacsEnvParser.Init(dacsEnvFilePath);
                if (myres != ErrorCode.NO_REASON)
                {
                    // Something is wrong with this environment file
                    return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                dacsEnvParser.SetKey("DACS_SITE_ID", Parameters.Instance.GetValue("DACS_SITEID"));
                dacsEnvParser.SetKey("DACSSERVERS", Parameters.Instance.GetValue("DACS_SERVERS"));
                // DACS_RV_PROTO is the use-RV flag followed by service, network and daemon,
                // comma-separated; for example, "TRUE,svc,net,dmn". Blank parameters leave empty
                // fields between the commas.
                string myValue = Parameters.Instance.GetValue("DACS_USERV").GetNotLocalizedBooleanValue("FALSE", "TRUE");
                myValue = myValue + "," + Parameters.Instance.GetValue("DACS_SERVICE");
                myValue = myValue + "," + Parameters.Instance.GetValue("DACS_NETWORK");
                myValue = myValue + "," + Parameters.Instance.GetValue("DACS_DAEMON");
                dacsEnvParser.SetKey("DACS_RV_PROTO", myValue);
                myres = dacsEnvParser.Save();

                return myres;
            }
        }

        /// <summary>
        /// Remark: Either uses argument inputConfigFolder or EikonDM.Instance.Find...()
        /// </summary>
        /// <param name="inputConfigFolder">Where is the dacs.env - if empty it uses FNC</param>
        /// <returns>Path of env file or string.Empty</returns>
        public string FindDacsEnv(string inputConfigFolder = "#n/a") // default string is because string.IsNullOrWhiteSpace cannot be applied as default string
        {
            // The "#n/a" default is a sentinel for "no folder given", in which case ConfigFolder
            // is used. Any other string, even an empty one, is combined with dacs.env as given.
            // Returns the full path when the file exists; otherwise it reports an error to the UI
            // and returns an empty string.
            string myFilePath = string.Empty;
            
            // Either using FNC or using the argument
            if (inputConfigFolder == "#n/a")
            {
                myFilePath = FileUtilities.Combine(EikonDM.Instance.ConfigFolder, "dacs.env");
            }
            else
            {
                myFilePath = FileUtilities.Combine(inputConfigFolder, "dacs.env");
            }
            // This path must can be verified
            if (FileUtilities.FileExists(myFilePath))
            {
                return myFilePath;
            }
            // This message should appear if dacs.env not found inside program files program folder
            if (theUIObject != null)
            {
                theUIObject.Error("dacs.env not found in Config folder");
            }
            return string.Empty;
        }

        /// <summary>
        /// Remark: Either uses argument inputCurrentInstallFolder or EikonDM.Instance.Find...()
        /// </summary>
        /// <param name="inputCurrentInstallFolder">Where is the dacs.env - if empty it uses FNC</param>
        /// <returns>Path of env file or string.Empty</returns>
        public string FindCurrentDacsEnv(string inputCurrentInstallFolder = "#n/a") // default string is because string.IsNullOrWhiteSpace cannot be applied as default string
        {
            // Uses the same sentinel scheme as FindDacsEnv but looks in the Config subfolder of
            // the current install folder, for example <current>\Config\dacs.env.
            string myFilePath = string.Empty;

            // Either using FNC or using the argument
            if (inputCurrentInstallFolder == "#n/a")
            {
                myFilePath = FileUtilities.Combine(EikonDM.Instance.CurrentInstallFolder, @"Config\dacs.env");
            }
            else
            {
                myFilePath = FileUtilities.Combine(inputCurrentInstallFolder, @"Config\dacs.env");
            }
            // This path must can be verified
            if (FileUtilities.FileExists(myFilePath))
            {
                return myFilePath;
            }
            // This message should appear if dacs.env not found inside program files program folder
            if (theUIObject != null)
            {
                theUIObject.Error("dacs.env not found in Config folder");
            }
            return string.Empty;
        }

        /// <summary>
        /// Remark: Either uses argument inputProgramFolder or EikonDM.Instance.Find...()
        /// </summary>
        /// <param name="inputProgramFolder">Where is the dacs_snkd.exe - if empty it uses FNC</param>
        /// <returns>true if found</returns>
        public bool FindDacsSnkd(string inputProgramFolder = "#n/a") // default string is because string.IsNullOrWhiteSpace cannot be applied as default string
        {
            // Checks ProgramFolder, or the given folder, for dacs_snkd.exe. Unlike the dacs.env
            // lookups, it only logs and never reports to the UI.
            string myFilePath = string.Empty;
            
            // Either using FNC or using the argument
            if (inputProgramFolder == "#n/a")
            {
                myFilePath = FileUtilities.Combine(EikonDM.Instance.ProgramFolder, @"dacs_snkd.exe");
            }
            else
            {
                myFilePath = FileUtilities.Combine(inputProgramFolder, @"dacs_snkd.exe");
            }
            // This path must can be verified
            if (FileUtilities.FileExists(myFilePath))
            {
                Logger.Instance.Trace("{0} found in target folder {1}. Probably fresh install.", "dacs_snkd.exe",
                    myFilePath);
                return true;
            }
            Logger.Instance.Trace(
                "{0} not found in Program folder", "dacs_snkd.exe");
            return false;
        }

        /// <summary>
        /// Remark: Either uses argument inputCurrentInstallFolder or EikonDM.Instance.Find...()
        /// </summary>
        /// <param name="inputCurrentInstallFolder">Where is the dacs_snkd.exe - if empty it uses FNC</param>
        /// <returns>true if found</returns>
        public bool FindCurrentDacsSnkd(string inputCurrentInstallFolder = "#n/a") // default string is because string.IsNullOrWhiteSpace cannot be applied as default string
        {
            // Runs the same check against the Bin subfolder of the current install folder, or of
            // the given folder.
            string myFilePath = string.Empty;

            // Either using FNC or using the argument
            if (inputCurrentInstallFolder == "#n/a")
            {
                myFilePath = FileUtilities.Combine(EikonDM.Instance.CurrentInstallFolder, @"Bin\dacs_snkd.exe");
            }
            else
            {
                myFilePath = FileUtilities.Combine(inputCurrentInstallFolder, @"Bin\dacs_snkd.exe");
            }
            // This path must can be verified
            if (FileUtilities.FileExists(myFilePath))
            {
                Logger.Instance.Trace("{0} found in current folder {1}. Probably upgrade.", "dacs_snkd.exe",
                    myFilePath);
                return true;
            }
            Logger.Instance.Trace(
                "{0} not found in Program folder", "dacs_snkd.exe");
            return false;
        }

        /// <summary>
        /// Runs only in CMLF deployment. Builds a message listing each DACS variable's localized
        /// label and value, marking dirty ones with "*", and warns the user when any is dirty. A
        /// dirty daemon-environment variable selects the DACSENVIRONMENT_MODIFIED_WARNING text;
        /// otherwise, for dirty RV variables only, the DACSENVFILE_MODIFIED_WARNING text is used.
        /// For example, a changed DACS_SERVERS alone gives the env-file warning. The
        /// permission-mode and running-process checks only add trace lines.
        /// </summary>
        private void CheckDacsDaemonSettings()
        {
            if (Parameters.Instance.GetValue("DEPLOYMENT_MODE") != "CMLF")
                return;

            long permissionMode = -1;
            try
            {
                permissionMode = long.Parse(Parameters.Instance.GetValue("DACS_PERMISSIONMODE"));
            }
            catch (Exception)
            {
                // Do nothing
            }
            if (permissionMode != 2)
            {
                Logger.Instance.Trace("CheckDacsDaemonSettings: Not using dacs daemon.");
            }

            string msgDACS = string.Empty;
            bool variableDirty = false;
            bool environmentDirty = false;
            // These six are the values WriteToDacsEnv writes into dacs.env, so a dirty one means
            // the file content will change.
            string[] DACsDaemonRVSettings = new[] { "DACS_SITEID", "DACS_SERVERS", 
                                                    "DACS_USERV", "DACS_SERVICE", "DACS_NETWORK","DACS_DAEMON" };
            string variableName = string.Empty;
            Variable var = null;
            string str = string.Empty;
            for (int i = 0; i < DACsDaemonRVSettings.Length; i++)
            {
                variableName = DACsDaemonRVSettings[i];
                var = Parameters.Instance.GetVariable(variableName);
                if (var != null)
                {
                    // Each line is the "<name>_MSG" label followed by the value in brackets, with
                    // "*" appended when dirty, such as "label[value]*". Variables not found are
                    // left out.
                    str = EikonDM.Instance.GetMessage(variableName + "_MSG") + "[" + var.Value + "]";
                    if (var.Dirty)
                    {
                        variableDirty = true;
                        str = str + '*';
                    }
                    msgDACS = msgDACS + Environment.NewLine + str;
                    var = null;
                }
            }
            // These three are written to LocalOverride settings by ConfigureDACS, not into
            // dacs.env.
            string[] DACsDaemonSettings = new[] { "DACS_AUTO_SNKD", "DACS_AUTO_TIMEOUT", "DACS_FORCE_LOWERCASE" };
            var = null;
            for (int i = 0; i < DACsDaemonSettings.Length; i++)
            {
                variableName = DACsDaemonSettings[i];
                var = Parameters.Instance.GetVariable(variableName);
                if (var != null)
                {
                    str = EikonDM.Instance.GetMessage(variableName + "_MSG") + "[" + var.Value + "]";
                    if (var.Dirty)
                    {
                        environmentDirty = true;
                        str = str + '*';
                    }
                    msgDACS = msgDACS + Environment.NewLine + str;
                    var = null;
                }
            }
            if (environmentDirty == false && variableDirty == false)
            {
                Logger.Instance.Trace(
                       "CheckDacsDaemonSettings: DACS settings not modified.");
                return; // have to save memory if there is no difference between component dirtyness
            }
            // Whether the daemon is running only adds a trace line; the warning is shown either
            // way.
            Process[] myProcess = Process.GetProcessesByName("dacs_snkd");
            if (myProcess.Length == 0)
            {
                Logger.Instance.Trace(
                    "CheckDacsDaemonSettings: DACS daemon is not running.");
            }

            if (environmentDirty == true)
                str = EikonDM.Instance.GetMessage1("DACSENVIRONMENT_MODIFIED_WARNING", msgDACS);
            else
                str = EikonDM.Instance.GetMessage1("DACSENVFILE_MODIFIED_WARNING", msgDACS);
            Logger.Instance.Trace("CheckDacsDaemonSettings: DACS settings modified, message displayed.");
            if (theUIObject != null)
                theUIObject.Warning(str);
        }
        #endregion

        #region RFA
        // RFA
        /// <summary>
        /// Used from ConfigureRealtime - Feb2017
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureRFA()
        {
            // Rebuilds the RFA configuration. It loads the file, works out the existing session
            // and connection names, sets the OMM and MarketFeed connection lists from SESSION_OMM
            // and SESSION_MF, writes all four connection kinds, the entitlement flags and the news
            // RIC, then saves. Only a load or save returning CIP_BAD_INSTALL_NOT_SET fails the
            // step.
            using (BlocLog theBlocLog = new BlocLog("ConfigurationManager.ConfigureRFA()"))
            {
                string myData = string.Empty;
                // A fresh RFAFile on every run, so nothing from an earlier call is kept in memory.
                theRFAFile = new RFAFile();
                if (theRFAFile.LoadFile() == ErrorCode.CIP_BAD_INSTALL_NOT_SET)
                {
                    int tempres = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name +
                                          " -> " + tempres + " (file not loaded)");
                    return tempres;
                }

                // Retrieve the correct connection names, based on configuration
                string OMMSessionName = string.Empty;
                string MFSessionName = string.Empty;
                string OMMConnectionName = string.Empty;
                string MFConnectionName = string.Empty;
                string OMMConnectionType = string.Empty;
                string MFConnectionType = string.Empty;
                string SSLEDConnectionName = string.Empty;
                string SASS3ConnectionName = string.Empty;
                string RSSLConnectionName = string.Empty;
                string SSLEDConnectionNameFull = string.Empty;
                string SASS3ConnectionNameFull = string.Empty;
                string RSSLConnectionNameFull = string.Empty;
                string RSSLMCASTConnectionName = string.Empty;
                string RSSLMCASTConnectionNameFull = string.Empty;
                // Names are read from the loaded file before any change, so a session's current
                // connection list is reused. The defaults apply when a session has none or has an
                // unknown type.
                RetrieveNames(ref OMMSessionName,
                    ref MFSessionName,
                    ref OMMConnectionName,
                    ref MFConnectionName,
                    ref OMMConnectionType,
                    ref MFConnectionType,
                    ref SSLEDConnectionName,
                    ref SASS3ConnectionName,
                    ref RSSLConnectionName,
                    ref SSLEDConnectionNameFull,
                    ref SASS3ConnectionNameFull,
                    ref RSSLConnectionNameFull,
                    ref RSSLMCASTConnectionName,
                    ref RSSLMCASTConnectionNameFull);

                myData = Parameters.Instance.GetValue("SESSION_OMM");
                Logger.Instance.Trace("SESSION_OMM={0}", myData);
                string OMMConnectionList = string.Empty;
                // SESSION_OMM picks which full connection list the OMM session gets. For example,
                // "RSSL" with an existing list "A, B" reuses "A, B" exactly. NONE or an unknown
                // value gives an empty list, which deletes the connectionList key below.
                switch (myData)
                {
                    case "NONE":
                        OMMConnectionList = "";
                        break;
                    case "RSSL":
                        OMMConnectionList = RSSLConnectionNameFull;
                        break;
                    case "RSSL_CONS_MCAST":
                        OMMConnectionList = RSSLMCASTConnectionNameFull;
                        break;
                    default:
                        Logger.Instance.Error("Invalid OMM connection type: \"" + myData + "\"");
                        OMMConnectionList = "";
                        break;
                }
                Logger.Instance.Trace("OMM_ConnectionName={0}", OMMConnectionList);
                myData = Parameters.Instance.GetValue("SESSION_MF");

                Logger.Instance.Trace("SESSION_MF={0}", myData);
                string MFConnectionList = string.Empty;
                // The MarketFeed session is chosen the same way between SSLED and SASS3, and an
                // empty result again deletes its list.
                switch (myData)
                {
                    case "NONE":
                        MFConnectionList = "";
                        break;
                    case "SSLED":
                        MFConnectionList = SSLEDConnectionNameFull;
                        break;
                    case "SASS3":
                        MFConnectionList = SASS3ConnectionNameFull;
                        break;
                    default:
                        Logger.Instance.Error("Invalid MarketFeed connection type: \"" + myData + "\"");
                        MFConnectionList = "";
                        break;
                }
                Logger.Instance.Trace("MF_ConnectionName={0}", MFConnectionList);
                // Now configure connections in RFA file
                if (OMMConnectionList != "")
                    theRFAFile.SetValue(@"\Sessions\" + OMMSessionName + @"\connectionList", "String", OMMConnectionList);
                if (MFConnectionList != "")
                    theRFAFile.SetValue(@"\Sessions\" + MFSessionName + @"\connectionList", "String", MFConnectionList);
                // An empty list removes the key rather than storing an empty string.
                if (OMMConnectionList == "")
                    theRFAFile.RemoveValue(@"\Sessions\" + OMMSessionName + @"\connectionList");
                if (MFConnectionList == "")
                    theRFAFile.RemoveValue(@"\Sessions\" + MFSessionName + @"\connectionList");
                
                //>>>> create connection in the RFA file
                WriteRSSL(RSSLConnectionName);
                // All four connection sections are written on every run, whichever types the two
                // sessions actually use.
                WriteRSSLMCAST(RSSLMCASTConnectionName);
                WriteSSLED(SSLEDConnectionName);
                WriteSASS3(SASS3ConnectionName);
                //>>>> general RFA connection parameters
                //
                // PIC-154355
                // PIC-151635
                myData = Parameters.Instance.GetValue("P2PS_LOADBALANCING").GetNotLocalizedBooleanValue("False","True");
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/P2PSLOADBALANCINGACTIVATED", myData);

                // Entitlement parameters for SASS3
                myData = string.Empty;
                // The DACS flag applies only when the MarketFeed session is SASS3. In every other
                // case the three entitlement keys are written with an empty string.
                if (Parameters.Instance.GetValue("SESSION_MF") == "SASS3")
                {
                    myData = Parameters.Instance.GetValue("DACS_ENABLED");
                    myData = myData.GetNotLocalizedBooleanValue("False", "True");
                }
                theRFAFile.SetValue("\\Control\\Entitlements\\dacs_CbeEnabled", "Boolean", myData); // 5.x old key name: connect does not use it
                theRFAFile.SetValue("\\Control\\Entitlements\\dacs_SbeEnabled", "Boolean", myData); // 5.x old key name: subscribe does not use it

                // Snapshot recorder - Using RFA5 parameter
                theRFAFile.SetValue("\\Control\\Entitlements\\dacs_NewsCbeEnabled", "Boolean", myData);
                string IDN = Parameters.Instance.GetValue("IDN_FEEDNAME");
                // The key goes under the service named by IDN_FEEDNAME, so changing the feed name
                // writes a new service section.
                theRFAFile.SetValue(@"\Services\"+IDN+@"\NewsRic", "String", @"N2_UBMS NFCP_UBMS");

                if (theRFAFile.SaveFile() == ErrorCode.CIP_BAD_INSTALL_NOT_SET)
                {
                    int tempres = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name +
                                          " -> " + tempres + " (file not saved)");
                    return tempres;
                }

                int myres = 0;
                Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> 0");
                return myres;
            }
        }

        /// <summary>
        /// Write the RSSL_CONS_MCAST connection
        /// </summary>
        /// <param name="connectionName">Name of the connection</param>
        private void WriteRSSLMCAST(string connectionName)
        {
            // Writes the multicast connection section: its type, five address and port values
            // copied from parameters through the map, an empty interfaceName only when none
            // exists, and the data-dictionary access mode. Parameters come from ObjectProvider
            // here rather than from the Parameters singleton.
            using (new BlocLog(string.Format("ConfigurationManager.WriteRSSLMCAST({0})", connectionName)))
            {
                string connectionSection = @"\Connections\" + connectionName;
                IParameters parameters = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IParameters>();
                theRFAFile.SetValue(connectionSection + @"\connectionType", "String", "RSSL_CONS_MCAST");

                var configMap = new Dictionary<string, string>
                {
                    {"RSSL_CONS_MCAST_UNICAST_PORT", @"\unicastPort"},
                    {"RSSL_CONS_MCAST_RECV_ADDRESS", @"\recvAddress"},
                    {"RSSL_CONS_MCAST_RECV_PORT", @"\recvPort"},
                    {"RSSL_CONS_MCAST_SEND_ADDRESS", @"\sendAddress"},
                    {"RSSL_CONS_MCAST_SEND_PORT", @"\sendPort"}
                };

                // Every mapped value is written even when blank, which replaces whatever the file
                // held.
                foreach (var key in configMap.Keys)
                {
                    string setting = parameters.GetValue(key);
                    theRFAFile.SetValue(connectionSection + configMap[key], "String", setting);
                }

                // interfaceName can be parameterize if necessary
                string interfaceNameValue = theRFAFile.GetValue(connectionSection + @"\interfaceName", "String", string.Empty);
                if (string.IsNullOrEmpty(interfaceNameValue))
                {
                    theRFAFile.SetValue(connectionSection + @"\interfaceName", "String", "");
                }

                // WriteRSSL, called just before, writes the same key from the same parameter name,
                // so this later write is the one that stays.
                string myData = parameters.GetValue("RSSL_DOWNLOAD_DATA_DICT");
                myData = myData.GetNotLocalizedBooleanValue("false", "true");
                // KFF Rename
                theRFAFile.SetValue(@"\XTRA\Common\RDMFDataDictAccess", "String", myData == "true" ? "DOWNLOAD" : "LOAD");
            }
        }

        /// <summary>
        /// Used from ConfigureRFA - Feb2017
        /// </summary>
        private void WriteSASS3(string connectionName)
        {
            // Builds the SASS3 connection from four RV sub-connections. The subscriber always gets
            // its own RV connection (its separate-flag name is empty), while listener, publisher
            // and contributor are linked only when their *_SEPARATE flag reads true.
            // CheckSASS3Connections then folds empty or duplicate links before the adapter flag is
            // set.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                theRFAFile.SetValue(@"\Connections\" + connectionName + @"\connectionType", "String", "SASS3");

                // that part of code is tricky
                // Entitlement: subscribed connection name is required
                WriteRV(connectionName, "subscriber", "SASS3_SUBSCRIBE", string.Empty);

                // For BBSUP-64: do not set the name a separate connection name when not needed
                // listener is required, can use subscriber name
                WriteRV(connectionName, "listener", "SASS3_UPDATE", "SASS3_UPDATE_SEPARATE");

                // publisher and contributor are not required and can use subscriber name
                WriteRV(connectionName, "publisher", "SASS3_PUBLISH", "SASS3_PUBLISH_SEPARATE");
                WriteRV(connectionName, "contributor", "SASS3_CONTRIB", "SASS3_CONTRIB_SEPARATE");

                CheckSASS3Connections(connectionName);

                theRFAFile.SetValue(@"\Adapters\SASS3_Adapter\downloadFullMarketFeedDataDict", "Boolean", @"true");
            }
        }

        /// <summary>
        /// Drops the listener link when it is empty or equivalent to the subscriber. Points
        /// publisher and contributor at the subscriber connection when they are empty or
        /// equivalent. Warnings are logged only for a CMLF deployment using SASS3, but the cleanup
        /// happens in every deployment. All four names are read up front, so each comparison sees
        /// the file as WriteRV left it.
        /// </summary>
        private void CheckSASS3Connections(string connectionName)
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string globalParam = Parameters.Instance.GetValue("SESSION_MF");
                string deploymentMode = Parameters.Instance.GetValue("DEPLOYMENT_MODE");
                bool isCmlfSass3Deployment = (globalParam == "SASS3") && (deploymentMode == "CMLF");

                string subscriberConnectionName = theRFAFile.GetValue(@"\Connections\" + connectionName + @"\subscriberRV_Connection", "String", "");
                string listenerConnectionName = theRFAFile.GetValue(@"\Connections\" + connectionName + @"\listenerRV_Connection", "String", "");
                string publisherConnectionName = theRFAFile.GetValue(@"\Connections\" + connectionName + @"\publisherRV_Connection", "String", "");
                string contributorConnectionName = theRFAFile.GetValue(@"\Connections\" + connectionName + @"\contributorRV_Connection", "String", "");

                bool needsCleaningListenerConnection = false;
                if (listenerConnectionName == "")
                {
                    if (isCmlfSass3Deployment)
                        Logger.Instance.Warning("No listener connection set, removing entry");
                    needsCleaningListenerConnection = true;
                }
                else if (SameRVConnection(subscriberConnectionName, listenerConnectionName))
                {
                    if (isCmlfSass3Deployment)
                        Logger.Instance.Warning("Subscriber and listener connections are the same, erasing listener");
                    needsCleaningListenerConnection = true;
                }
    
                bool needsCleaningPublisherConnection = false;
                if (publisherConnectionName == "")
                {
                    if (isCmlfSass3Deployment)
                        Logger.Instance.Warning("No publisher connection set, using subscriber");
                    needsCleaningPublisherConnection = true;
                }
                else if (SameRVConnection(subscriberConnectionName, publisherConnectionName))
                {
                    if (isCmlfSass3Deployment)
                        Logger.Instance.Warning("Subscriber and publisher connections are the same, using subscriber name");
                    needsCleaningPublisherConnection = true;
                }

                bool needsCleaningContributorConnection = false;
                if (contributorConnectionName == "")
                {
                    if (isCmlfSass3Deployment)
                        Logger.Instance.Warning("No contributor connection set, using subscriber");
                    needsCleaningContributorConnection = true;
                }
                else if (SameRVConnection(subscriberConnectionName, contributorConnectionName))
                {
                    if (isCmlfSass3Deployment)
                        Logger.Instance.Warning("Subscriber and contributor connections are the same, using subscriber name");
                    needsCleaningContributorConnection = true;
                }

                // Moved after all the previous checks, as they use the special behaviour of SetValue/GetValue and MarkUp extensions
                // which fetch into the configuration file for empty connections
                if (needsCleaningListenerConnection)
                {
                    theRFAFile.RemoveValue(@"\Connections\" + connectionName + @"\listenerRV_Connection");
                }
                if (needsCleaningPublisherConnection)
                {
                    // We can't remove the value because the generator will throw an exception as connection must not be empty for RV
                    theRFAFile.SetValue(@"\Connections\" + connectionName + @"\publisherRV_Connection", "String", subscriberConnectionName);
                }
                if (needsCleaningContributorConnection)
                {
                    // We can't remove the value because the generator will throw an exception as connection must not be empty for RV
                    theRFAFile.SetValue(@"\Connections\" + connectionName + @"\contributorRV_Connection", "String", subscriberConnectionName);
                }
            }
        }

        /// <summary>
        /// Two RV connections are equivalent when their names match case-insensitively, or when
        /// service, daemon and network all match case-insensitively, with a daemon of exactly
        /// "tcp:7500" compared as empty. For example, daemons "tcp:7500" and "" with equal service
        /// and network count as the same. Missing entries read as empty strings.
        /// </summary>
        private bool SameRVConnection(string rv_connection_name1, string rv_connection_name2)
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Optimize - Shortcircuit - If Same Name
                if (string.Compare(rv_connection_name1, rv_connection_name2, true) == 0)
                {
                    Logger.Instance.Trace(rv_connection_name1 + " = " + rv_connection_name2);
                    return true;
                }
                // Different name
                string rv_service1 = theRFAFile.GetValue(@"\Connections\" + rv_connection_name1 + @"\service", "String", "");
                string rv_daemon1 = theRFAFile.GetValue(@"\Connections\" + rv_connection_name1 + @"\daemon", "String", "");
                string rv_network1 = theRFAFile.GetValue(@"\Connections\" + rv_connection_name1 + @"\network", "String", "");

                string rv_service2 = theRFAFile.GetValue(@"\Connections\" + rv_connection_name2 + @"\service", "String", "");
                string rv_daemon2 = theRFAFile.GetValue(@"\Connections\" + rv_connection_name2 + @"\daemon", "String", "");
                string rv_network2 = theRFAFile.GetValue(@"\Connections\" + rv_connection_name2 + @"\network", "String", "");
                if (rv_daemon1 == @"tcp:7500")
                {
                    rv_daemon1 = string.Empty;
                }
                if (rv_daemon2 == @"tcp:7500")
                {
                    rv_daemon2 = string.Empty;
                }
                bool bok = true;
                if (string.Compare(rv_service1, rv_service2, true) != 0)
                {
                    bok = false;
                }
                if (string.Compare(rv_daemon1, rv_daemon2, true) != 0)
                {
                    bok = false;
                }
                if (string.Compare(rv_network1, rv_network2, true) != 0)
                {
                    bok = false;
                }
                return bok;
            }
        }

        /// <summary>
        /// Used from ConfigureRFA - Feb2017
        /// </summary>
        private void WriteRV(string connectionName, string connectionTag, string varNameBase, string separateVarName)
        {
            // Always writes an RV connection named Connection_XTRA_RV_<tag> from the
            // <base>_SERVICE, <base>_DAEMON and <base>_NETWORK parameters. For example, tag
            // "listener" with base SASS3_UPDATE fills Connection_XTRA_RV_listener from
            // SASS3_UPDATE_SERVICE, SASS3_UPDATE_DAEMON and SASS3_UPDATE_NETWORK. An empty
            // separateVarName always links the parent connection to it.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string currentRVConnectionName = @"Connection_XTRA_RV_" + connectionTag;
                theRFAFile.SetValue(@"\Connections\" + currentRVConnectionName + @"\connectionType", "String", "RV");
                
                // Default: separate RV connection requested
                bool hasSeparateConnection = false;
                string myData = string.Empty;
                if (separateVarName == "")
                {
                    hasSeparateConnection = true;
                }
                else
                {
                    myData = Parameters.Instance.GetValue(separateVarName).GetNotLocalizedBooleanValue("false", "true");
                    hasSeparateConnection = (myData == "true");
                }
                // If no other name provide to configuration, use default value
                if (hasSeparateConnection)
                {
                    theRFAFile.SetValue(@"\Connections\" + connectionName + @"\" + connectionTag + @"RV_Connection", "String",
                                       currentRVConnectionName);
                }
                else
                {
                    // CheckSASS3Connections treats this empty link as missing: it removes it for
                    // the listener and replaces it with the subscriber name for publisher and
                    // contributor.
                    theRFAFile.SetValue(@"\Connections\" + connectionName + @"\" + connectionTag + @"RV_Connection", "String",
                                       "");
                }

                // FR14644 (W8+ and various kinds of interfaces) Order Is Important
                string service = Parameters.Instance.GetValue(varNameBase + "_SERVICE");
                string daemon = Parameters.Instance.GetValue(varNameBase + "_DAEMON");
                string network = Parameters.Instance.GetValue(varNameBase + "_NETWORK");
                
                theRFAFile.SetValue(@"\Connections\" + currentRVConnectionName + @"\service", "String", service);
                theRFAFile.SetValue(@"\Connections\" + currentRVConnectionName + @"\daemon", "String", daemon);
                theRFAFile.SetValue(@"\Connections\" + currentRVConnectionName + @"\network", "String", network);
            }
        }

        /// <summary>
        /// Used from ConfigureRFA - Feb2017
        /// </summary>
        /// <param name="connectionName"></param>
        private void WriteSSLED(string connectionName)
        {
            // Writes the SSLED connection's type, port (typed Integer), server list and MarketFeed
            // dictionary access. The access is DOWNLOAD when SSLED_DOWNLOAD_DATA_DICT reads "true"
            // and LOAD otherwise. The adapter's full-dictionary flag is always true.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string myData = string.Empty;
                theRFAFile.SetValue(@"\Connections\" + connectionName + @"\connectionType", "String", "SSLED");
                myData = Parameters.Instance.GetValue("SSLED_PORTNUMBER");
                theRFAFile.SetValue(@"\Connections\" + connectionName + @"\PortNumber", "Integer", myData);
                myData = Parameters.Instance.GetValue("SSLED_HOSTNAMES");
                theRFAFile.SetValue(@"\Connections\" + connectionName + @"\serverList", "String", myData);
                myData = Parameters.Instance.GetValue("SSLED_DOWNLOAD_DATA_DICT").GetNotLocalizedBooleanValue("false", "true");
                // KFF Rename
                if (myData == "true")
                {
                    theRFAFile.SetValue(@"\XTRA\Common\MfeedDataDictAccess", "String", "DOWNLOAD");
                }
                else
                {
                    theRFAFile.SetValue(@"\XTRA\Common\MfeedDataDictAccess", "String", "LOAD");
                }
                theRFAFile.SetValue(@"\Adapters\SSLED_Adapter\downloadFullMarketFeedDataDict", "Boolean", @"true");
            }
        }

        /// <summary>
        /// Used from ConfigureRFA - Feb2017
        /// </summary>
        /// <param name="connectionName"></param>
        private void WriteRSSL(string connectionName)
        {
            // Writes the RSSL connection's type, port (typed String, unlike the SSLED port),
            // server list and RDMF dictionary access mode. WriteRSSLMCAST writes that access key
            // again afterwards.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string myData = string.Empty;
                
                theRFAFile.SetValue(@"\Connections\" + connectionName + @"\connectionType", "String", "RSSL");
                myData = Parameters.Instance.GetValue("RSSL_PORTNUMBER");
                theRFAFile.SetValue(@"\Connections\" + connectionName + @"\rsslPort", "String", myData);
                myData = Parameters.Instance.GetValue("RSSL_HOSTNAMES");
                theRFAFile.SetValue(@"\Connections\" + connectionName + @"\serverList", "String", myData);
                myData = Parameters.Instance.GetValue("RSSL_DOWNLOAD_DATA_DICT");
                myData = myData.GetNotLocalizedBooleanValue("false", "true");
                // KFF Rename
                if (myData == "true")
                {
                    theRFAFile.SetValue(@"\XTRA\Common\RDMFDataDictAccess", "String", "DOWNLOAD");
                }
                else
                {
                    theRFAFile.SetValue(@"\XTRA\Common\RDMFDataDictAccess", "String", "LOAD");
                }
            }
        }

        #endregion

        // RFA Exploitation utils

        /// <summary>
        /// Used from ConfigureRFA - Feb2017
        /// </summary>
        /// <param name="OMMSessionName"></param>
        /// <param name="MFSessionName"></param>
        /// <param name="OMMConnectionName"></param>
        /// <param name="MFConnectionName"></param>
        /// <param name="OMMConnectionType"></param>
        /// <param name="MFConnectionType"></param>
        /// <param name="SSLEDConnectionName"></param>
        /// <param name="SASS3ConnectionName"></param>
        /// <param name="RSSLConnectionName"></param>
        /// <param name="SSLEDConnectionNameFull"></param>
        /// <param name="SASS3ConnectionNameFull"></param>
        /// <param name="RSSLConnectionNameFull"></param>
        /// <param name="RSSLMCASTConnectionName"></param>
        /// <param name="RSSLMCASTConnectionNameFull"></param>
        private void RetrieveNames(ref string OMMSessionName,
            ref string MFSessionName,
            ref string OMMConnectionName,
            ref string MFConnectionName,
            ref string OMMConnectionType,
            ref string MFConnectionType,
            ref string SSLEDConnectionName,
            ref string SASS3ConnectionName,
            ref string RSSLConnectionName,
            ref string SSLEDConnectionNameFull,
            ref string SASS3ConnectionNameFull,
            ref string RSSLConnectionNameFull,
            ref string RSSLMCASTConnectionName,
            ref string RSSLMCASTConnectionNameFull)
        {
            // Starts from fixed default connection names. For each session, the default of the
            // matching type is replaced by the session's first connection and its full list. For
            // example, an OMM list "MyRssl,Backup" whose first entry has type RSSL gives
            // RSSLConnectionName "MyRssl" and RSSLConnectionNameFull "MyRssl,Backup". A missing or
            // unknown type keeps the defaults and reports NONE.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Default values
                SSLEDConnectionName = "Connection_XTRA_SSLED";
                SSLEDConnectionNameFull = SSLEDConnectionName;
                SASS3ConnectionName = "Connection_XTRA_SASS3";
                SASS3ConnectionNameFull = SASS3ConnectionName;
                RSSLConnectionName = "Connection_XTRA_RSSL";
                RSSLConnectionNameFull = RSSLConnectionName;
                RSSLMCASTConnectionName = "Connection_RSSL_CONS_MCAST";
                RSSLMCASTConnectionNameFull = RSSLMCASTConnectionName;

                // Main connection management:
                OMMSessionName = GetOMMSessionName();
                OMMConnectionName = GetFirstConnection(OMMSessionName);
                OMMConnectionType = GetConnectionType(OMMConnectionName);
                switch (OMMConnectionType)
                {
                    case "":
                        OMMConnectionType = "NONE";
                        break;
                    case "RSSL":
                        RSSLConnectionName = OMMConnectionName;
                        RSSLConnectionNameFull = GetAllConnection(OMMSessionName);
                        break;
                    case "RSSL_CONS_MCAST":
                        RSSLMCASTConnectionName = OMMConnectionName;
                        RSSLMCASTConnectionNameFull = GetAllConnection(OMMSessionName);
                        break;
                    default:
                        Logger.Instance.Error("Invalid OMM connection type: \"" + OMMConnectionName + "\"");
                        OMMConnectionType = "NONE";
                        break;
                }
                MFSessionName = GetMFSessionName();
                MFConnectionName = GetFirstConnection(MFSessionName);
                MFConnectionType = GetConnectionType(MFConnectionName);
                switch (MFConnectionType)
                {
                    case "":
                        MFConnectionType = "NONE";
                        break;
                    case "SSLED":
                        SSLEDConnectionName = MFConnectionName;
                        SSLEDConnectionNameFull = GetAllConnection(MFSessionName);
                        break;
                    case "SASS3":
                        SASS3ConnectionName = MFConnectionName;
                        SASS3ConnectionNameFull = GetAllConnection(MFSessionName);
                        break;
                    default:
                        Logger.Instance.Error("Invalid MarketFeed connection type: \"" + MFConnectionType + "\"");
                        MFConnectionType = "NONE";
                        break;
                }
            }
        }

        /// <summary>
        /// Private to ConfigureRFA - Feb2017
        /// </summary>
        /// <returns></returns>
        public string GetMFSessionName()
        {
            // With rfaConfig5x set, reads the session name from the registry and falls back to
            // XtraSession on a read error or an empty value. Otherwise it asks SettingProvider
            // with an empty source name and the same default.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string myValue = string.Empty;
                if (rfaConfig5x)
                {
                    int ret = 0;
                    ret = RegUtilities.ReadRegistry(@"HKLM\Software\Calleria\Common\Realtime\RFASessionName\DefaultXtraSession",
                                              ref myValue);
                    if (ret != 0 || myValue == "")
                    {
                        myValue = "XtraSession";
                    }
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " +
                                      myValue);
                    return myValue;
                }
                SettingProvider.Instance.GetValue("","COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/MARKETFEEDSESSIONNAME", ref myValue, "XtraSession");
                Logger.Instance.Trace(
                    this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> " + myValue);
                return myValue;
            }
        }

        /// <summary>
        /// Private to ConfigureRFA - Feb2017
        /// </summary>
        private string GetConnectionType(string connectionName)
        {
            // An empty name returns empty at once, so no "\Connections\\" path is queried.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                string myValue = "";
                if (connectionName != "")
                {
                    myValue = theRFAFile.GetValue(@"\Connections\" + connectionName + @"\connectionType", "String", "");
                }
                Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> [" + myValue +
                                      "]");
                return myValue;
            }
        }

        /// <summary>
        /// Private to ConfigureRFA - Feb2017
        /// </summary>
        private string GetFirstConnection(string sessionName)
        {
            // Returns the first comma-separated entry of the session's connectionList, trimmed;
            // for example, " A , B" gives "A". An empty session name or list gives an empty
            // string.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                if (sessionName == "")
                {
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name +
                                          " -> empty (empty session name)");
                    return "";
                }

                string connectionList = string.Empty;
                string outVal = string.Empty;
                connectionList = theRFAFile.GetValue(@"\Sessions\" + sessionName + @"\connectionList", "String", "");
                string[] RFAConnections;
                if (connectionList == "")
                {
                    outVal = "";
                }
                else
                {
                    RFAConnections = connectionList.Split(new[] {','});
                    outVal = RFAConnections[0].Trim();
                }
                return outVal;
            }
        }

        /// <summary>
        /// Private to ConfigureRFA - Feb2017
        /// </summary>
        /// <returns></returns>
        public string GetAllConnection(string sessionName)
        {
            // Returns the whole connectionList as stored, untrimmed, or an empty string. Like the
            // other lookups, it needs theRFAFile to be loaded.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                if (sessionName == "")
                {
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name +
                                          " -> empty (empty session name)");
                    return "";
                }

                string connectionList = string.Empty;
                string outVal = string.Empty;
                connectionList = theRFAFile.GetValue(@"\Sessions\" + sessionName + @"\connectionList", "String", "");
                if (connectionList == "")
                {
                    outVal = "";
                }
                else
                {
                    outVal = connectionList;
                }
                return outVal;
            }
        }
        /// <summary>
        /// Private to ConfigureRFA - Feb2017
        /// </summary>
        /// <returns></returns>
        public string GetOMMSessionName()
        {
            // With rfaConfig5x set, the empty name makes the connection lookups return empty, so
            // RetrieveNames reports the OMM type as NONE. Otherwise the name comes from settings
            // with the default XtraOMMSession.
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                if (rfaConfig5x)
                {
                    Logger.Instance.Trace(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name + " -> empty (5x)");
                    return "";
                }

                string myValue = string.Empty;
                SettingProvider.Instance.GetValue("", "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/OMMSESSIONNAME", ref myValue,
                                         "XtraOMMSession");
                return myValue;
            }
        }

        /// <summary>
        /// Used from ConfigureRealtime
        /// Sets the hosted, intranet override and local override configuration flags from the deployment mode
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        private int ConfigureConnectionType()
        {
            // Maps DEPLOYMENT_MODE to flags: CMLF enables local override, CMCP enables intranet
            // override, CMH sets only the hosted flag, and anything else turns all three off. For
            // example, CMCP writes hosted FALSE, intranet override true and local override false.
            // The intranet file and path keys are written in every mode.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int retCode = 0;
                string deploymentMode = Parameters.Instance.GetValue("DEPLOYMENT_MODE");
                string intranetUrl = Parameters.Instance.GetValue("INTRANET_URL");
                bool intranetOverrideEnabled = false;
                bool localOverrideEnabled = false;
                if (deploymentMode == "CMLF")
                {
                    intranetOverrideEnabled = false;
                    localOverrideEnabled = true;
                }
                else if (deploymentMode == "CMCP")
                {
                    intranetOverrideEnabled = true;
                    localOverrideEnabled = false;
                }
                else
                {
                    intranetOverrideEnabled = false;
                    localOverrideEnabled = false;
                }
                string hostedConfiguration = deploymentMode == "CMH" ? "TRUE" : "FALSE";
                SettingProvider.Instance.SetValue("Machine", "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.RFA.HOSTEDCONFIGURATIONACTIVATED", hostedConfiguration);
                SettingProvider.Instance.SetValue("LocalOverride", "COMMON.REALTIME.OPENNESS.OPEN_IN_ENABLED", "TRUE");
                // retCode is replaced by each SetValue and finally by SetSSOConnectionMode, so
                // only that last result decides the outcome. A negative value becomes
                // CIP_BAD_INSTALL_NOT_SET.
                retCode = SettingProvider.Instance.SetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FILE", intranetUrl);
                // The path is the URL cut at its last slash or backslash; a blank or
                // separator-less URL stores an empty path.
                retCode = SettingProvider.Instance.SetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.PATH", GetIntranetPath(intranetUrl));
                retCode = SettingProvider.Instance.SetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.ENABLED", intranetOverrideEnabled ? "true" : "false");
                retCode = SettingProvider.Instance.SetValue("Machine", "PROVIDERS.CONFIG.LOCAL_OVERRIDE.ENABLED", localOverrideEnabled ? "true" : "false");
                SettingProvider.Instance.SetValue("LocalOverride", @"COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/CONFIGURATIONFILES/MAINFILE", @"%RDE_INSTALL_PATH_CONFIG%\rfa.rfa-Configuration-File");
                retCode = SetSSOConnectionMode();
                if (retCode < 0)
                {
                    retCode = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                return retCode;
            }
        }

        #region SSO
        /// <summary>
        /// Configure SSO connection mode in Eikon\Config\Machine\Registry.xml
        /// - DEPLOYMENT_MODE CMH  => The variable BOOTSTRAP.SSO.CONNECTION_MODE has no affect
        /// - DEPLOYMENT_MODE CMLF => BOOTSTRAP.SSO.CONNECTION_MODE is automatically set to INTERNET (can't be changed)
        /// - DEPLOYMENT_MODE CMCP => BOOTSTRAP.SSO.CONNECTION_MODE is set from localoverride/custommanaged.xml, i.e. AUTO, INTERNET or MPLS
        /// </summary>
        /// Private to ConfigureRealtime - Feb2017
        /// <returns> 0 : OK, 1 : error</returns>
        private int SetSSOConnectionMode()
        {
            // Validates SSO_CONNECTIONMODE and stores it in Machine, returning SetValue's code.
            // ConfigureConnectionType and ApplyPlatform both call it with the same parameter.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int ret = 0;
                string connectionMode = Parameters.Instance.GetValue("SSO_CONNECTIONMODE");

                // Check connection mode setting
                CheckSSOConnectionMode(ref connectionMode);

                // Commit config to Machine/Registry.xml
                ret = SettingProvider.Instance.SetValue("Machine", @"BOOTSTRAP.SSO.CONNECTION_MODE", connectionMode);
                return ret;
            }
        }

        /// <summary>
        /// Accepts AUTO, INTERNET and MPLS in any case, and keeps the text as typed, so "mpls" is
        /// stored lower-case. Anything else, blank included, becomes AUTO. ToUpper requires
        /// connectionMode to be non-null.
        /// </summary>
        private void CheckSSOConnectionMode(ref string connectionMode)
        {
            switch (connectionMode.ToUpper())
            {
                case "AUTO":
                case "INTERNET":
                case "MPLS":
                    break;
                default:
                    Logger.Instance.Error("Unknown SSO connection mode \"{0}\", switching back to default AUTO mode.", connectionMode);
                    // set SSO connection mode to AUTO mode default value
                    connectionMode = "AUTO";
                    break;
            }
        }
        #endregion
        #endregion
        #endregion

        #region misc

        /// <summary>
        /// Converts intranetUrl into a valid folder
        /// (the part of the location before the last '/' or '\')
        /// </summary>
        /// <param name="intranetUrl"></param>
        /// <returns></returns>
        private string GetIntranetPath(string intranetUrl)
        {
            // Blank input returns empty without logging.
            if (string.IsNullOrWhiteSpace(intranetUrl)) return string.Empty;
            int ifs = intranetUrl.LastIndexOf('/');
            int ibs = intranetUrl.LastIndexOf('\\');
            int pos = ifs > ibs ? ifs : ibs;
            if (pos <= 0)
            {
                // No folder
                Logger.Instance.Error("Cannot deduce path from location [{0}]", intranetUrl);
                return string.Empty;
            }
            return intranetUrl.Substring(0, pos);
        }
        #endregion;

        /// <summary>
        /// Remove all Eikon3 registries
        /// </summary>
        /// <returns></returns>
        public int Remove3xRegistries()
        {
            // Deletes the per-module log keys, the legacy update-agent service key and two whole
            // HKCU\Software subtrees, and resets two values of the trace key when it exists. It
            // then deletes the file-association keys under HKLM for per-machine installs, or under
            // HKCU otherwise. Individual results are ignored and 0 is always returned.
            int res = 0;
            RegUtilities.RemoveRegistry(CalculatorLogsRegistryBase, true);
            RegUtilities.RemoveRegistry(ChartsLogsRegistryBase, true);
            RegUtilities.RemoveRegistry(TASLogsRegistryBase, true);
            RegUtilities.RemoveRegistry(RPLUSLogsRegistryBase, true);
            RegUtilities.RemoveRegistry(FNCServiceRegistryBase3X, true);
            RegUtilities.RemoveRegistry(@"HKCU\Software\Minerex Calleria", true);
            RegUtilities.RemoveRegistry(@"HKCU\Software\Calleria", true);
            if (RegUtilities.RegistryExist(FLEXNETConnectRegistryBase))
            {
                RegUtilities.WriteRegistry(FLEXNETConnectRegistryBase, "Class", "0", RegistryValueKind.DWord);
                RegUtilities.WriteRegistry(FLEXNETConnectRegistryBase, "Param", "", RegistryValueKind.String);
            }
            if (EikonDM.Instance.PerMachine)
            {                
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.kobx", true);
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.koex", true);
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.kofx", true);
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\.kowx", true);
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Book.6", true);
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Explorer.6", true);
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Flex.6", true);
                RegUtilities.RemoveRegistry(@"HKLM\SOFTWARE\Classes\Kobra.Workspace.6", true);
            }
            else
            {
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.kobx", true);
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.koex", true);
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.kofx", true);
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\.kowx", true);
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Book.6", true);
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Explorer.6", true);
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Flex.6", true);
                RegUtilities.RemoveRegistry(@"HKCU\SOFTWARE\Classes\Kobra.Workspace.6", true);
            }
            return res;
        }

        //just loading the input configuration, no loading the user wmplace/options
        public int LoadInputConfiguration()
        {
            // Loads _configFileName when set, either as an HTTP(S) URL or as an existing local
            // file. A missing file or a failed load only logs and keeps the defaults. Command-line
            // values are then loaded after the file in every case, and only their failure gives
            // -120.
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                int myres = 0;
                string filename = Parameters.Instance.GetValue("_configFileName");
                if (!string.IsNullOrWhiteSpace(filename))
                {
                    // Can be an URI
                    Uri inputConfigURI;
                    // Only absolute http or https URIs take the URL path. A "file:" URI is
                    // absolute but has another scheme, so it goes on to the file check as a plain
                    // string.
                    bool isURI = Uri.TryCreate(filename, UriKind.Absolute, out inputConfigURI) 
                                 && (inputConfigURI.Scheme == Uri.UriSchemeHttp || inputConfigURI.Scheme == Uri.UriSchemeHttps);
                    if (isURI)
                    {
                        // The URL load's code is ignored; a failure leaves the defaults and the
                        // command line still loads.
                        LoadConfigurationFromURL(inputConfigURI);
                    }
                    else if (FileUtilities.FileExists(filename))
                    {
                        if (!Parameters.Instance.LoadConfigFile(filename))
                        {
                            Logger.Instance.Warning("Failed to load configuration from [" + filename + "]. Use default parameters");
                        }
                    }
                    else
                    {
                        Logger.Instance.Information("Cannot find [" + filename + "]. Use default parameters");
                    }
                }
                if (!Parameters.Instance.CallLoadCommandLine())
                {
                    myres = -120;
                }
                return myres;
            }
        }
        /// <summary>
        /// From a given URI, return all values parameter
        /// On success the EikonConf.xml stored on the URL will be loaded.
        /// The command line and the data will overwrite the file.
        /// </summary>
        /// <param name="inputURI">URI (typically without the eikon://)</param>
        /// <returns></returns>
        private int LoadConfigurationFromURL(Uri inputURI)
        {
            using (BlocLog theBlockLog = new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Starts as failure and returns NO_REASON only when the HEAD request succeeds and
                // LoadConfigFile accepts the URL.
                int myres = ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                if (inputURI.Scheme == Uri.UriSchemeHttp || inputURI.Scheme == Uri.UriSchemeHttps)
                {
                    // Must first check that this URI exists (PIC-155109)
                    HttpWebResponse response = null;
                    try
                    {
                        // A HEAD request checks the URL before loading. An error status makes
                        // GetResponse throw WebException, which is logged as a warning and leaves
                        // the failure code; other exception types are not caught here.
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(inputURI.AbsoluteUri);
                        request.Method = "HEAD";
                        response = (HttpWebResponse)request.GetResponse();
                        Stream theStream = response.GetResponseStream();

                        Logger.Instance.Trace("Use parameters from configuration file on the given URL.");
                        if (Parameters.Instance.LoadConfigFile(inputURI.AbsoluteUri))
                        {
                            return ErrorCode.NO_REASON;
                        }
                    }
                    catch (WebException ex)
                    {
                        Logger.Instance.Warning(ex.Message);
                    }
                    finally
                    {
                        // The response is closed on every path, including the early success
                        // return.
                        if (response != null)
                        {
                            response.Close();
                        }
                    }
                }
                return myres;
            }
        }
        #region Public API support
        /// <summary>
        /// Registers or unregisters the public API, then mirrors that decision into the Features
        /// list of the XML file in CurrentBinFolder. Support needs both IsPublicApiSupported and a
        /// true INSTALL_3RDPARTIES_API. When supported, the registry entries are installed; when
        /// the product supports it but the parameter is off, they are removed; otherwise nothing
        /// happens. A non-zero registry result or a failed load returns before the XML is changed;
        /// otherwise the save code is returned.
        /// </summary>
        private int ConfigurePublicAPI()
        {
            using (new BlocLog(this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Condition: Support Public API ?
                bool supportsPublicApi = EikonDM.Instance.IsPublicApiSupported
                                         && StringUtilities.ConvertToBoolean(
                                             Parameters.Instance.GetValue("INSTALL_3RDPARTIES_API"));
                Logger.Instance.Information("INSTALL_3RDPARTIES_API bool value= {0}", supportsPublicApi);
                // Uninstall process will retrieve the DLL and how to execute this non public software
                var registryManager = new RegistryManager(EikonDM.Instance as IEikonDM, System.IO.Path.Combine(EikonDM.Instance.SetupCacheFolder,
                                                                                                         "Registration"),true);
                int res = supportsPublicApi ? registryManager.InstallPublicAPIReg() : EikonDM.Instance.IsPublicApiSupported ? registryManager.RemovePublicAPIReg() : 0;
                string supportValue = supportsPublicApi ? "true" : "false";
                if (res != 0)
                {
                    return res;
                }
                // Send data to Eikon.xml
                // Use XML to update parameter, IT IS NOT A VARIABLE at all
                var doc = new System.Xml.XmlDocument();
                string strPath = EikonDM.Instance.fileUtilities.Combine(EikonDM.Instance.CurrentBinFolder, "Eikon.xml");
                if (EikonDM.Instance.xmlUtilities.loadDocumentFromUrl(ref doc, strPath) != ErrorCode.NO_REASON)
                {
                    Logger.Instance.Warning("Cannot load xml document from [{0}]", strPath);
                    return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                var nodelist = doc.SelectNodes("//Features/Feature");
                if (nodelist == null)
                {
                    return ErrorCode.CIP_BAD_INSTALL_NOT_SET;
                }
                // Feature names are compared upper-cased. Only a PUBLICAPI feature with a Value
                // child is changed, to "true" or "false"; every other feature is left as is.
                for (int i = 0; i < nodelist.Count; i++)
                {
                    string name = nodelist[i].GetNodeChildText("Name", "<undefined>");
                    name = name.ToUpperInvariant();
                    switch (name)
                    {
                        case "UPDATESERVICE":
                            break;
                        // Not finish in 4.0
                        case "PUBLICAPI":
                            {
                                System.Xml.XmlNode tempNode = nodelist[i].SelectSingleNode("Value");
                                if (tempNode != null)
                                {
                                    tempNode.InnerText = supportValue;
                                }
                            }
                            break;
                    }
                }
                res = EikonDM.Instance.xmlUtilities.saveDocument(doc, strPath, true);
                return res;
            }
        }
        #endregion
        #region LoadDesktop and SaveDesktop
        /// <summary>
        /// Extracted from UI parts to centralize
        /// </summary>
        /// <returns>
        /// 0 => no worry
        /// !0 => Error
        /// </returns>
        public int LoadCurrentConfiguration()
        {
            // Passes the UI object last stored by ConfigureAll, which is still null if
            // ConfigureAll has not run.
            return LoadDesktop.Instance.LoadDesktopAll(EikonDM.Instance, theUIObject);
        }
        #endregion
    }
}
