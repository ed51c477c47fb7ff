/*
 * Reads the current machine's desktop configuration and turns it into named parameter values.
 * Sources are settings-provider scopes, an RFA file, registry keys, a Traces.xml document and a
 * dacs.env file. Values reach the parameter store by two routes: some go straight into
 * Parameters.Instance through SetVariableValue, and others are buffered in currentConfigDatabase
 * by SetCurrentConfigDBValue and only written out by DumpDBtoParam at the end of LoadDesktopAll.
 * LoadDesktopAll first copies its collaborators from the IEikonDM argument and then picks the
 * folder source in InitLoadDesktop. Install-option and realtime loading run only when that
 * succeeds and SettingProvider.RecoverSource returns 0. Because the class is a singleton, its
 * fields and buffer outlive each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// Singleton reached through Instance; all work starts at LoadDesktopAll, and every private
    /// method relies on the fields that call sets up.
    /// </summary>
    internal class LoadDesktop : ILoadDesktop
    {
        #region Class Members
        /// <summary>
        /// These collaborators are copied from the IEikonDM passed to LoadDesktopAll and stay null
        /// until that call, so no private method below can run before it.
        /// </summary>
        private ILogger logger;
        private IEikonDM theEikonDM;
        private IXmlUtilities xmlUtilities;
        private IFileUtilities fileUtilities;
        private ISystemUtilities systemUtilities;
        private IPreEikon4Configuration preEikon4Config;

        /// <summary>
        /// Folder paths are filled by InitLoadDesktop, either from preEikon4Config or from
        /// theEikonDM, and stay empty strings until then; the install-option, log-folder and DACS
        /// loaders compare or search against them.
        /// </summary>
        private string _configMachineFolder = string.Empty;
        private string _currentInstallFolder = string.Empty;
        private string _configFolder = string.Empty;
        private string _binFolder = string.Empty;
        private string _defaultLogFolder = string.Empty;
        private string _currentLoaclCacheFolder = string.Empty;
        private string _setupCacheFolder = string.Empty;

        /// <summary>
        /// Single shared instance created on first read of Instance; the state below therefore
        /// persists between calls to LoadDesktopAll.
        /// </summary>
        private static LoadDesktop _Instance = null;
        /// <summary>
        /// Buffer of parameter name to value; SetCurrentConfigDBValue overwrites on duplicate
        /// names, so the last write wins. Nothing in this class removes entries, so values stored
        /// by an earlier LoadDesktopAll call are written again by the next DumpDBtoParam.
        /// </summary>
        private Dictionary<string, string> currentConfigDatabase;

        /// <summary>
        /// Registry key read only by NetworkLoadDesktopE3, when preEikon4Config reports the earlier
        /// product as installed.
        /// </summary>
        private readonly string NETWORK_REG_PARAMETERS_E3 = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\CyvaVio Update Agent\Parameters\";

        /// <summary>
        /// Assigned only in ConfigureConnectionTypeLoadDesktopE4, where the INTERNET
        /// connection-mode branch sets it to false; nothing in this class sets it to true.
        /// </summary>
        public bool configurationMisMatch;
        /// <summary>
        /// Flags set by ConfigureConnectionTypeLoadDesktopE4 from the delivery-mode code. Only
        /// RDE_DELIVERY_MODE_SET is ever reset to false (for an unknown code), so the others keep a
        /// true value on the singleton across later calls.
        /// </summary>
        public bool RDE_DELIVERY_MODE_TRM_MPLS, RDE_DELIVERY_MODE_Internet, RDE_DELIVERY_MODE_Elektron, RDE_DELIVERY_MODE_SET;
        #endregion

        #region Constructor
        /// <summary>
        /// Private so that the only way to obtain an object is the Instance property.
        /// </summary>
        private LoadDesktop()
        {
            currentConfigDatabase = new Dictionary<string, string>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Creates the object on the first read and returns the same object on every later read.
        /// </summary>
        public static LoadDesktop Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new LoadDesktop();

                return _Instance;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Interprete "current" desktop configuration (Eikon version and configuration) and import it
        /// in Eikon Desktop manager configuration
        /// </summary>
        public Int32 LoadDesktopAll(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // The BlocLog is labelled with the class and method name and disposed when the using
            // block ends; most methods below repeat this pattern.
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // The -2 start value is always replaced, first by InitLoadDesktop's code and then
                // by DumpDBtoParam's.
                Int32 result = -2;

                // Collaborators must be stored before InitLoadDesktop runs, because it reads
                // preEikon4Config and theEikonDM directly.
                logger = theEikonDM.logger;
                this.theEikonDM = theEikonDM;
                fileUtilities = theEikonDM.fileUtilities;
                systemUtilities = theEikonDM.systemUtilities;
                xmlUtilities = theEikonDM.xmlUtilities;
                preEikon4Config = theEikonDM.PreEikon4Config;
                // Some basic initialization
                result = InitLoadDesktop();

                // Loading runs only when InitLoadDesktop returned 0; on -2 the folder fields may
                // be only partly set, so no loader runs.
                if (result == 0)
                    LoadDesktopE4();

                // DumpDBtoParam runs even when initialisation failed, flushing whatever the buffer
                // already holds. Its code becomes the return value, so a failed InitLoadDesktop
                // alone does not make LoadDesktopAll return non-zero.
                result = DumpDBtoParam();

                return result;
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Gate for all the loaders: they run only when SettingProvider.RecoverSource returns 0.
        /// Otherwise the method returns quietly and LoadDesktopAll still flushes the buffer.
        /// </summary>
        private void LoadDesktopE4()
        {
            Int32 result = SettingProvider.Instance.RecoverSource();
            // Install options are loaded before the realtime group; neither method returns a
            // status, so failures inside them show only in the log.
            if (result == 0)
            {
                InstallOptionsLoadDesktopE4();
                RealtimeLoadDesktopE4();
            }
        }

        private Int32 InitLoadDesktop()
        {
            // Stays 0 unless one of the property reads below throws.
            Int32 result = 0;

            try
            {
                // Folder source selection: when preEikon4Config reports the earlier product as
                // installed, every path comes from it and the program folder is built as the
                // install folder plus "Program"; otherwise all paths come from theEikonDM.
                if (preEikon4Config.IsProductInstalled)
                {
                    _configMachineFolder = preEikon4Config.ConfigMachineFolder;
                    _currentInstallFolder = preEikon4Config.InstallFolder;
                    _configFolder = preEikon4Config.ConfigFolder;
                    _binFolder = FileUtilities.Combine(_currentInstallFolder, "Program");
                    _defaultLogFolder = preEikon4Config.LogFolder;
                    _currentLoaclCacheFolder = preEikon4Config.LocalCacheFolder;
                    _setupCacheFolder = preEikon4Config.SetupCacheFolder;
                    Logger.Instance.Trace("Initializing variables from Eikon 3.x.");
                }
                else
                {
                    // In this branch the program folder is taken as given from
                    // theEikonDM.ProgramFolder instead of being derived from the install folder.
                    _configMachineFolder = theEikonDM.ConfigMachineFolder;
                    _currentInstallFolder = theEikonDM.CurrentInstallFolder;
                    _configFolder = theEikonDM.ConfigFolder;
                    _binFolder = theEikonDM.ProgramFolder;
                    _defaultLogFolder = theEikonDM.DefaultLogFolder;
                    _currentLoaclCacheFolder = theEikonDM.LocalCacheFolder;
                    _setupCacheFolder = theEikonDM.SetupCacheFolder;
                    Logger.Instance.Trace("Initializing variables from Eikon.");
                }
            }
            catch (Exception e)
            {
                // A throwing property leaves the fields assigned before it with their new values
                // and the rest with their old ones; LoadDesktopAll then skips loading because of
                // the -2.
                Logger.Instance.Error("Cannot initial LoadDesktop properly. [{0}]", e.Message);
                result = -2;
            }

            return result;
        }

        /// <summary>
        /// Writes INSTALLDIR, LOCALCACHEFOLDER and MSI_CACHE to the buffer. Each is an empty string
        /// when the current folder sits in the expected default place, and the custom path when it
        /// does not. The outcome is only logged, because the method returns nothing.
        /// </summary>
        private void InstallOptionsLoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                String installdir_value = string.Empty;
                String localCache_value = string.Empty;
                String msi_cache_value = string.Empty;
                Int32 res = 0;
                Int32 result = 0;
                String inRef = string.Empty;

                // recovering installdir
                inRef = fileUtilities.GetParentFolder(EikonDM.Instance.DefaultInstallFolder());
                // Case-sensitive prefix test against the parent of the default install folder. For
                // example, with a default install folder under C:\P\App the reference is C:\P, so
                // a current folder C:\P\App\x leaves INSTALLDIR empty, while D:\Apps\x is treated
                // as custom.
                if (!_currentInstallFolder.StartsWith(inRef))
                {
                    installdir_value = _currentInstallFolder;
                    // When theEikonDM reports itself installed, the stored value moves up one
                    // level to the parent of the current install folder, e.g. D:\Apps\x becomes
                    // D:\Apps.
                    if (theEikonDM.IsInstalled)
                    {
                        installdir_value = fileUtilities.GetParentFolder(installdir_value);
                    }
                }
                // Written even when empty, so an empty INSTALLDIR in the buffer means the default
                // location.
                res = SetCurrentConfigDBValue("INSTALLDIR", installdir_value);
                ErrorCode.AddErrorCode(ref result, res);
                
                if (0 == res) {
                    Logger.Instance.Trace("Load InstallOptions setting: INSTALLDIR = '{0}'", installdir_value);
                }


                // recovering localCache
                if (string.Compare(theEikonDM.DefaultLocalCacheFolder, _currentLoaclCacheFolder) != 0)
                {
                    // Set only when string.Compare (case-sensitive) finds the current local cache
                    // differs from theEikonDM's default; an exact match leaves LOCALCACHEFOLDER
                    // empty.
                    localCache_value = _currentLoaclCacheFolder;
                }
                res = SetCurrentConfigDBValue("LOCALCACHEFOLDER", localCache_value);
                ErrorCode.AddErrorCode(ref result, res);
                if (0 == res)
                {
                    Logger.Instance.Trace("Load InstallOptions setting: LOCALCACHEFOLDER = '{0}'", localCache_value);
                }

                // recovering msi cache
                inRef = fileUtilities.Combine(fileUtilities.GetParentFolder(_configMachineFolder), "Setup");
                // The reference is a "Setup" folder beside the configuration machine folder. For
                // example, a config machine folder C:\D\Config gives C:\D\Setup, so a setup cache
                // under C:\D\Setup stores an empty MSI_CACHE and any other location stores the
                // full path.
                if (!_setupCacheFolder.StartsWith(inRef))
                {
                    msi_cache_value = _setupCacheFolder;
                }
                res = SetCurrentConfigDBValue("MSI_CACHE", msi_cache_value);
                ErrorCode.AddErrorCode(ref result, res);
                if (0 == res)
                {
                    Logger.Instance.Trace("Load InstallOptions setting: MSI_CACHE = '{0}'", msi_cache_value);
                }
                // The combined code reaches only this log line; no caller learns about the
                // failure.
                if (0 != result)
                {
                    Logger.Instance.Error("Cannot set InstallOptions setting to database.");
                }
            }
        }

        private void RealtimeLoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // res holds each loader's own code; result collects them through
                // ErrorCode.AddErrorCode, and every loader runs whatever the earlier ones
                // returned.
                Int32 res = 0;
                Int32 result = 0;

                // DBU values are written before FeedsLoadDesktopE4 runs, so an IDN_FEEDNAME found
                // there through the default IDN keyletter replaces the one set here.
                res = DbuLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                res = DacsLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                res = NetworkLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                // Inside this step MfSsledSass3Setting2EikonDM buffers SESSION_MF before
                // DACS_ENABLED is derived from it, so the two must stay in that order within
                // ConfigureRFALoadDesktopE4.
                res = ConfigureRFALoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                res = ConfigureConnectionTypeLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                res = ConfigureURLsLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                // Feeds are loaded after DBU so that FeedsLoadDesktopE4 has the final word on
                // IDN_FEEDNAME.
                res = FeedsLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                res = ConfigurePlatformLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);

                res = ConfigureLogsLoadDesktopE4();
                ErrorCode.AddErrorCode(ref result, res);
            }
        }

        /// <summary>
        /// Picks the deployment mode (TRH, TRM, CMH, CMCP, CMLF or empty) and buffers it with
        /// INTRANET_URL and SSO_CONNECTIONMODE. A non-empty RDE_DELIVERY_MODE_CODE property decides
        /// first; otherwise the Machine-scope settings decide. A signed-off session may then
        /// override either choice with the configured provider mode. Any exception returns -2, and
        /// if it happens before the writes, nothing is buffered.
        /// </summary>
        private Int32 ConfigureConnectionTypeLoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    string providersConfig = String.Empty;
                    // Returns "CMCP", "CMLF", "both" or "none"; only the first two values steer
                    // the choices below.
                    providersConfig = GetProvidersConfiguration();
                    Int32 result = 0;
                    string connectionMode = String.Empty, newValue = String.Empty, intranetUrl = String.Empty, enableIntranet = "FALSE",
                        enableLocal = "FALSE", hostedConfig = String.Empty, localRMDSModeActivated = String.Empty,
                        deliveryModeCode = String.Empty;

                    // enableIntranet and enableLocal are read here for the log lines; the provider
                    // decision itself comes from GetProvidersConfiguration, which reads the same
                    // two settings.
                    SettingProvider.Instance.GetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.ENABLED", ref enableIntranet, "FALSE");
                    SettingProvider.Instance.GetValue("Machine", "PROVIDERS.CONFIG.LOCAL_OVERRIDE.ENABLED", ref enableLocal, "FALSE");
                    SettingProvider.Instance.GetValue("Machine", "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.RFA.HOSTEDCONFIGURATIONACTIVATED", ref hostedConfig, "FALSE");
                    SettingProvider.Instance.GetValue("Machine", "Common/PIXL/CustomerManaged/Default/LOCALRMDSMODEACTIVATED", ref localRMDSModeActivated, "FALSE");
                    SettingProvider.Instance.GetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FILE", ref intranetUrl, String.Empty);
                    SettingProvider.Instance.GetValue("Machine", "BOOTSTRAP.SSO.CONNECTION_MODE", ref connectionMode, String.Empty);
                    // This property outranks all the settings read above whenever it is non-empty.
                    deliveryModeCode = Eikon.GetProperty("RDE_DELIVERY_MODE_CODE");

                    logger.Information("providersConfig={0}", providersConfig);
                    logger.Information("hostedConfig={0}", hostedConfig);
                    logger.Information("localRMDSModeActivated={0}", localRMDSModeActivated);
                    logger.Information("connectionMode={0}", connectionMode);
                    logger.Information("enableIntranet={0}", enableIntranet);
                    logger.Information("enableLocal={0}", enableLocal);
                    logger.Information("intranetUrl={0}", intranetUrl);
                    logger.Information("deliveryModeCode={0}", deliveryModeCode);

                    /*
                     * PIXL settings:
                     * COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/HOSTEDCONFIGURATIONACTIVATED = TRUE/FALSE
                     * BOOTSTRAP/SSO/CONNECTION_MODE = TRH/INTERNET
                     * COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/LOCALRMDSMODEACTIVATED = TRUE/FALSE
                     * 
                     * Usage: Eikon.GetProperty("RDE_DELIVERY_MODE_CODE");
                     * CM-PN - Customer Managed - Public Network
                     * CM-I - Customer Managed - Internet
                     * TRH-PN - Hosted Single Sign On - Public Network
                     * TRH-I - Hosted Single Sign On - Internet
                     * TRM-PN - Managed Single Sign On - MPLS
                     * ELEKTRON-PN - Elektron mode
                     */

                    bool hostedConfigActive = false, localRMDSModeIsActive = false;
                    // Both flags are converted once and reused by both decision branches below.
                    hostedConfigActive = StringUtilities.ConvertToBoolean(hostedConfig);
                    localRMDSModeIsActive = StringUtilities.ConvertToBoolean(localRMDSModeActivated);

                    // current settings have precedence over the above configuration:
                    if (!string.IsNullOrEmpty(deliveryModeCode))
                    {
                        // Marked as set before the switch; the default case undoes this for an
                        // unrecognised code.
                        RDE_DELIVERY_MODE_SET = true;
                        // Matching is case-insensitive through ToUpperInvariant. Each known code
                        // maps to a base mode and may raise one flag: CM-I and TRH-I raise the
                        // Internet flag, TRM-PN the TRM flag and ELEKTRON-PN the Elektron flag.
                        // ELEKTRON-PN shares the CM base mode with both CM codes.
                        switch (deliveryModeCode.ToUpperInvariant())
                        {
                            case "CM-PN":
                                newValue = "CM";
                                break;
                            case "CM-I":
                                newValue = "CM";
                                RDE_DELIVERY_MODE_Internet = true;
                                break;
                            case "TRH-PN":
                                newValue = "TRH";
                                break;
                            case "TRH-I":
                                newValue = "TRH";
                                RDE_DELIVERY_MODE_Internet = true;
                                break;
                            case "TRM-PN":
                                newValue = "TRM";
                                RDE_DELIVERY_MODE_TRM_MPLS = true;
                                break;
                            case "ELEKTRON-PN":
                                newValue = "CM";
                                RDE_DELIVERY_MODE_Elektron = true;
                                break;
                            default:
                                logger.Information("Unexpected RDE_DELIVERY_MODE_CODE {0} found.", deliveryModeCode);
                                newValue = "";
                                RDE_DELIVERY_MODE_SET = false;
                                break;
                        }
                        // A CM base mode is refined: hosted configuration gives CMH, providers
                        // "CMCP" gives CMCP, and anything else gives CMLF, including "both" and
                        // "none". For example, code "cm-i" with hosted FALSE and providers "both"
                        // yields CMLF with the Internet flag set.
                        if (newValue == "CM")
                        {
                            if (hostedConfigActive)
                            {
                                newValue = "CMH";
                            }
                            else if (providersConfig == "CMCP")
                            {
                                newValue = "CMCP";
                            }
                            else
                            {
                                newValue = "CMLF";
                            }
                        }
                    }
                    else
                    if (string.IsNullOrEmpty(deliveryModeCode))
                    {
                        // no ADS settings; use PIXL settings::
                        // Definition for each connection mode is a bit tricky.
                        if (connectionMode == "INTERNET") // Local RMDS settings are considered irrelevant in this scenario.
                        {
                            // Exact, case-sensitive match on INTERNET; in this case hosted and
                            // local RMDS settings are not consulted at all.
                            newValue = "TRH";
                            configurationMisMatch = false;
                        }
                        else
                            if (hostedConfigActive)
                                // hosted configuration activated gives precedence over local RMDS setting
                                newValue = "CMH";
                            else
                                if (localRMDSModeIsActive)
                                {
                                    // CMLF / CMCP considerations are relevant
                                    if (providersConfig == "CMCP")
                                    {
                                        // Example: connection mode TRH, hosted FALSE, local RMDS
                                        // TRUE and both provider overrides enabled gives "both",
                                        // which is not "CMCP", so CMLF is chosen on the next
                                        // branch.
                                        newValue = "CMCP";
                                    }
                                    else
                                    {
                                        // Any providers value other than "CMCP" ("CMLF", "both" or
                                        // "none") lands here once local RMDS mode is active.
                                        newValue = "CMLF";
                                    }
                                }
                                else
                                    newValue = "TRH";
                    }
                    // In case of disconnected (can be offline or connected but not signed On), we should fallback to Customer Manage mode
                    // and use the configured providers.
                    bool signedOn = false;
                    // Sign-on state is read after the mode has been chosen, so this override
                    // applies on top of both branches above.
                    signedOn = EikonDM.Instance.IsSignedOn;
                    if (!signedOn)
                    {
                        // Only the two single-provider results replace the mode. When signed off,
                        // an earlier TRM, CMH or TRH becomes CMLF or CMCP, while "both" or "none"
                        // leaves the chosen mode unchanged.
                        if ((providersConfig == "CMLF") || (providersConfig == "CMCP"))
                        {
                            logger.Trace("Disconnected mode, choosing a Customer managed mode: {0}", providersConfig);
                            newValue = providersConfig;
                        }
                    }

                    // All three values go into the buffer, not straight into Parameters;
                    // SetCurrentConfigDBValue returns -2 only when the dictionary operation
                    // throws.
                    result = SetCurrentConfigDBValue("DEPLOYMENT_MODE", newValue);
                    result = SetCurrentConfigDBValue("INTRANET_URL", intranetUrl);
                    result = SetCurrentConfigDBValue("SSO_CONNECTIONMODE", connectionMode);
                    if (result == 0)
                    {
                        Logger.Instance.Trace("Load ConnectionType setting: DEPLOYMENT_MODE = '{0}'", newValue);
                        Logger.Instance.Trace("Load ConnectionType setting: INTRANET_URL = '{0}'", intranetUrl);
                        Logger.Instance.Trace("Load ConnectionType setting: SSO_CONNECTIONMODE = '{0}'", connectionMode);
                    }
                    else
                    {
                        Logger.Instance.Error("Cannot set ConnectionType setting to database.");
                        Logger.Instance.Trace("Load ConnectionType setting: DEPLOYMENT_MODE = '{0}'", newValue);
                        Logger.Instance.Trace("Load ConnectionType setting: INTRANET_URL = '{0}'", intranetUrl);
                        Logger.Instance.Trace("Load ConnectionType setting: SSO_CONNECTIONMODE = '{0}'", connectionMode);
                    }
                    return result;

                }
                catch (Exception e)
                {
                    // The method name is looked up inside the catch, so the log names this method.
                    Logger.Instance.Error("Exception found in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.Message);
                    return -2;
                }
            }
        }


        /// <summary>
        /// Evaluate the status of intranet and local providers configuration (PIXL settings)
        /// </summary>
        /// <returns>"CMCP", "CMLF", "both" or "none"</returns>
        private String GetProvidersConfiguration()
        {
            // The first match wins: intranet enabled gives "both" when local is also enabled, else
            // "CMCP"; local only gives "CMLF"; neither gives "none". For example, intranet TRUE
            // and local FALSE returns "CMCP".
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                String enableIntranet = "FALSE";
                String enableLocal = "FALSE";

                // Both reads pass "FALSE" as the default, and the summed status codes play no part
                // in the returned value.
                result = SettingProvider.Instance.GetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.ENABLED",
                    ref enableIntranet, "FALSE");
                result += SettingProvider.Instance.GetValue("Machine", "PROVIDERS.CONFIG.LOCAL_OVERRIDE.ENABLED",
                    ref enableLocal, "FALSE");

                Boolean useIntranetProvider = StringUtilities.ConvertToBoolean(enableIntranet);
                Boolean useLocalProvider = StringUtilities.ConvertToBoolean(enableLocal);

                if (useIntranetProvider)
                {
                    if (useLocalProvider)
                        return "both";
                    return "CMCP";
                }

                if (useLocalProvider)
                    return "CMLF";

                return "none";
            }
        }

        private Int32 ConfigureRFALoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                Int32 res = 0;
                String refString = String.Empty;
                // A fresh RFAFile is loaded on every call; only a LoadFile result of exactly -2
                // stops the method, and other codes carry on with whatever the file holds.
                RFAFile theRFAFile = new RFAFile();
                if (-2 == theRFAFile.LoadFile(false))
                {
                    Logger.Instance.Trace("{0} -> {1} (file not loaded)", GetType().Name + "." +
                        MethodBase.GetCurrentMethod().Name, -2);
                    return -2;
                }

                // OMM/RSSL values and then MF values are buffered; their codes start the running
                // total returned at the end.
                res = OmmRsslSetting2EikonDM(theRFAFile);
                // This call buffers SESSION_MF, which the DACS_ENABLED step below reads back from
                // the buffer.
                res += MfSsledSass3Setting2EikonDM(theRFAFile);

                // Read from the LocalOverride scope rather than Machine; nothing is buffered when
                // the read returns non-zero.
                result = SettingProvider.Instance.GetValue("LocalOverride",
                    "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/P2PSLOADBALANCINGACTIVATED",
                    ref refString, String.Empty);
                if (result == 0)
                {
                    // Normalises the stored text to the literal "false" or "true" through
                    // StringUtilities.GetNotLocalizedBooleanValue before buffering.
                    refString = StringUtilities.GetNotLocalizedBooleanValue(refString, "false", "true");
                    result = SetCurrentConfigDBValue("P2PS_LOADBALANCING", refString);
                    res += result;
                    if (result == 0)
                    {
                        Logger.Instance.Trace("Load ConfigureRFA setting: P2PS_LOADBALANCING = '{0}'", refString);
                    }
                }

                // A missing SESSION_MF still returns 0, with refString set to "#n/a", so the else
                // branch below is reached only when the lookup throws.
                result = GetCurrentConfigValueFromDB("SESSION_MF", ref refString, "#n/a");
                if (result == 0)
                {
                    // DACS_ENABLED can be true only for a SASS3 session; SSLED, NONE or the "#n/a"
                    // default all give "false".
                    if (refString == "SASS3")
                    {
                        Boolean dacs_CbeEnabled = StringUtilities.ConvertToBoolean(theRFAFile.GetValue("\\Control\\Entitlements\\dacs_CbeEnabled", "Boolean", "False"));
                        Boolean dacs_SbeEnabled = StringUtilities.ConvertToBoolean(theRFAFile.GetValue("\\Control\\Entitlements\\dacs_SbeEnabled", "Boolean", "False"));
                        Boolean dacs_NewsCbeEnabled = StringUtilities.ConvertToBoolean(theRFAFile.GetValue("\\Control\\Entitlements\\dacs_NewsCbeEnabled", "Boolean", "False"));
                        // True when any one of the three entitlement flags is true. For example,
                        // Cbe true with Sbe and NewsCbe false gives "true", and the checks below
                        // then log warnings for Sbe and NewsCbe.
                        refString = dacs_CbeEnabled || dacs_SbeEnabled || dacs_NewsCbeEnabled ? "true" : "false";
                        // Each warning marks a flag that disagrees with the combined result, so
                        // mixed flags are logged; all-true or all-false produce no warnings.
                        if (dacs_CbeEnabled != StringUtilities.ConvertToBoolean(refString))
                        {
                            Logger.Instance.Warning("dacs_CbeEnabled is " + dacs_CbeEnabled);
                        }
                        if (dacs_SbeEnabled != StringUtilities.ConvertToBoolean(refString))
                        {
                            Logger.Instance.Warning("dacs_SbeEnabled is " + dacs_SbeEnabled);
                        }
                        if (dacs_NewsCbeEnabled != StringUtilities.ConvertToBoolean(refString))
                        {
                            Logger.Instance.Warning("dacs_NewsCbeEnabled is " + dacs_NewsCbeEnabled);
                        }
                    }
                    else
                    {
                        refString = "false";
                    }
                    result = SetCurrentConfigDBValue("DACS_ENABLED", refString);
                    res += result;
                }
                else
                {
                    // Reached only when the buffer lookup threw; the failure code is added to the
                    // total and DACS_ENABLED is not written.
                    Logger.Instance.Error("Cannot recover 'DACS_ENABLED' setting because EikonDM cannot recover 'SESSION_MF' setting.");
                    res += result;
                }

                return res;
            }
        }

        private Int32 ConfigureURLsLoadDesktopE4()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                String fallbackFile = String.Empty;
                // When the read returns non-zero nothing is buffered and that code is returned.
                result = SettingProvider.Instance.GetValue("Machine", "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FALLBACKFILE",
                   ref fallbackFile, String.Empty);
                if (result == 0)
                {
                    // Only the value after FileUtilities.GetDirectoryName is buffered, not the
                    // setting as read.
                    fallbackFile = FileUtilities.GetDirectoryName(fallbackFile);
                    result = SetCurrentConfigDBValue("INTRANET_OVERRIDE_FALLBACKFILE", fallbackFile);
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureURLs setting: INTRANET_OVERRIDE_FALLBACKFILE = '{0}'", fallbackFile);
                    }
                    else
                    {
                        Logger.Instance.Error("Cannot set ConfigureURLs settings to database.");
                    }
                }
                return result;
            }
        }

        private Int32 ConfigurePlatformLoadDesktopE4()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                String refString = String.Empty;
                String refString2 = String.Empty;
                // "??" is passed as the default; ThisPlatformKnown is asked about whatever value
                // results.
                result = SettingProvider.Instance.GetValue("Machine", "RDMC.PLATFORMCONFIG",
                    ref refString, "??");

                if (result == 0)
                {
                    // Uppercased before the known-platform check and before storage, so both
                    // buffered keys hold the uppercase form.
                    refString = refString.ToUpper();
                    // An unknown platform is only warned about; it is still buffered below.
                    if (!EikonDM.Instance.ThisPlatformKnown(refString))
                    {
                        Logger.Instance.Warning("Found unknown platform config parameter => " + refString);
                    }
                    // The same platform value is buffered under two names, _platformConfig and
                    // PLATFORM.
                    result = SetCurrentConfigDBValue("_platformConfig", refString);
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureURLs setting: _platformConfig = '{0}'", refString);
                    }
                    else
                    {
                        Logger.Instance.Error("Cannot set PlatformConfig settings to database.");
                    }

                    result = SetCurrentConfigDBValue("PLATFORM", refString);
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureURLs setting: PLATFORM = '{0}'", refString);
                    }
                    else
                    {
                        Logger.Instance.Error("Cannot set PLATFORM settings to database.");
                    }
                }
                // The PVIE server value is read and buffered independently of the platform step
                // above, whether that step succeeded or not.
                result = SettingProvider.Instance.GetValue("Machine", "RDMC.PVIESERVER",
                    ref refString2, "??");

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("_PVIEServer", refString2);
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureURLs setting: _PVIEServer = '{0}'", refString2);
                    }
                    else
                    {
                        Logger.Instance.Error("Cannot set PlatformConfig settings to database.");
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Runs a fixed sequence of log-setting steps. Each step reads a setting or registry value,
        /// maps it when needed and buffers the result. Each buffer write's code is added to
        /// my_result, and a negative total triggers one error line at the end. refString is shared
        /// by all steps, so each step works on the value its own read or converter leaves in it.
        /// </summary>
        private Int32 ConfigureLogsLoadDesktopE4()
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                Int32 my_result = 0;
                String refString = String.Empty;
                String refString1 = String.Empty;

                // The default for a missing setting comes from Parameters' registered default for
                // MANAGE_LOGS_LOCALLY.
                result = SettingProvider.Instance.GetValue("Machine", "RDMC.LOGS.MANAGE_LOGS_LOCALLY", ref refString,
                    Parameters.Instance.GetVariableDefaultValue("MANAGE_LOGS_LOCALLY"));

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("MANAGE_LOGS_LOCALLY", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: MANAGE_LOGS_LOCALLY = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "COMMON.PIXL.KOBRA.LOG.FILTER", ref refString, String.Empty);

                if (result == 0)
                {
                    // The buffered value is the level mapped by LogsPIXLActivate2EikonDM, while
                    // the trace line below shows the raw filter text as read.
                    result = SetCurrentConfigDBValue("KOBRA_PIXL_LOG", LogsPIXLActivate2EikonDM(refString));
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: KOBRA_PIXL_LOG = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "COMMON.PIXL.POWERLINK.LOG.FILTER", ref refString, String.Empty);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("PLINK_PIXL_LOG", LogsPIXLActivate2EikonDM(refString));
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: PLINK_PIXL_LOG = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "COMMON.PIXL.KOBRA.LOG.RFALOGACTIVATED", ref refString, String.Empty);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("RFA_KOBRA_LOG_ENABLED", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: RFA_KOBRA_LOG_ENABLED = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "COMMON.PIXL.POWERLINK.LOG.RFALOGACTIVATED", ref refString, String.Empty);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("RFA_PLINK_LOG_ENABLED", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: RFA_PLINK_LOG_ENABLED = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "COMMON.PIXL.DEFAULT.RECORDER.ACTIVATED", ref refString, String.Empty);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("PIXL_RECORDER_ACTIVATED", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: {0} = '{1}'", "PIXL_RECORDER_ACTIVATED", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "TIMESERIES.TSI.LOGGER.LOG_LEVEL", ref refString, String.Empty);

                if (result == 0)
                {
                    // Three flags come from case-sensitive substring checks on one level string.
                    // For example, "info,error" gives INFO "true", DATA "false" and ERROR "true";
                    // "INFO" in capitals gives "false".
                    refString1 = refString.Contains("info") ? "true" : "false";
                    result = SetCurrentConfigDBValue("TSI_LOG_LEVEL_INFO", refString1);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: TSI_LOG_LEVEL_INFO = '{0}'", refString1);
                    }

                    refString1 = refString.Contains("data") ? "true" : "false";
                    result = SetCurrentConfigDBValue("TSI_LOG_LEVEL_DATA", refString1);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: TSI_LOG_LEVEL_DATA = '{0}'", refString1);
                    }

                    refString1 = refString.Contains("error") ? "true" : "false";
                    result = SetCurrentConfigDBValue("TSI_LOG_LEVEL_ERROR", refString1);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: TSI_LOG_LEVEL_ERROR = '{0}'", refString1);
                    }
                }

                // The Kobra trace level comes from Traces.xml, not the settings provider; on -2
                // refString keeps the previous step's text and nothing is buffered.
                result = KobraTraceLogLevel2EikonDM(ref refString);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("KOBRA_TRACES_LEVEL", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: KOBRA_TRACES_LEVEL = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "KOBRA.TRACE.DUMPXMLCONFIGATSTARTUP", ref refString, String.Empty);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("KOBRA_PROVIDER_DUMP", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: KOBRA_PROVIDER_DUMP = '{0}'", refString);
                    }
                }

                // The office level combines a Machine setting with Traces.xml; the out parameter
                // is always assigned, but it is buffered only when the call returns 0.
                result = OfficeTraceLogLevel2EikonDM(out refString);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("PLINK_LOG_LEVEL", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: PLINK_LOG_LEVEL = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "COMMON.ADFINXREALTIME.LOG.LEVEL", ref refString, String.Empty);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("ADFINXRT_LOG_LEVEL", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: ADFINXRT_LOG_LEVEL = '{0}'", refString);
                    }
                }

                result = SettingProvider.Instance.GetValue("Machine", "KOBRA.APPLICATION.TRADE.DESKTOPAGENT.LOGENABLED", ref refString, String.Empty);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("DESKTOPAGENT_LOG_ENABLED", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: DESKTOPAGENT_LOG_ENABLED = '{0}'", refString);
                    }
                }

                // Default "0" for a missing setting; the value is then restricted to "0".."3" by
                // LogsPerfStatLevel2EikonDM.
                result = SettingProvider.Instance.GetValue("Machine", "KOBRA.TRACE.PERFSTAT.LEVEL", ref refString, "0");

                if (result == 0)
                {
                    // As with the PIXL filters, the stored level is the mapped one, while the
                    // trace line shows the raw value.
                    result = SetCurrentConfigDBValue("KOBRA_PERFSTAT_LOG_LEVEL", LogsPerfStatLevel2EikonDM(refString));
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: KOBRA_PERFSTAT_LOG_LEVEL = '{0}'", refString);
                    }
                }

                // The calculators, charts, TAS and RPLUS steps all read the registry through
                // ConfigurationManager registry bases; a non-zero return leaves refString
                // unchanged and skips buffering.
                result = CalculatorsLog2EikonDM(ref refString);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("CALCULATORS_LOG", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: CALCULATORS_LOG = '{0}'", refString);
                    }
                }
                
                result = ChartsLogLevel2EikonDM(ref refString);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("CHARTS_LOG_LEVEL", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: CHARTS_LOG_LEVEL = '{0}'", refString);
                    }
                }

                result = TASLogLevel2EikonDM(ref refString);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("TAS_LOG_LEVEL", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: TAS_LOG_LEVEL = '{0}'", refString);
                    }
                }

                result = RPLUSLogsLevel2EikonDM(ref refString);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("RPLUS_LOG_LEVEL", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: RPLUS_LOG_LEVEL = '{0}'", refString);
                    }
                }

                // RDE_LOG_PATH may legitimately be an empty string, meaning the default log folder
                // under the earlier product layout.
                result = LogFolder2EikonDM(ref refString);

                if (result == 0)
                {
                    result = SetCurrentConfigDBValue("RDE_LOG_PATH", refString);
                    my_result += result;
                    if (0 == result)
                    {
                        Logger.Instance.Trace("Load ConfigureLogs setting: RDE_LOG_PATH = '{0}'", refString);
                    }
                }

                // Only this summary line reflects the accumulated failures.
                if (my_result < 0)
                {
                    Logger.Instance.Error("Cannot set some ConfigureLogs settings to database.");
                }

                return result;
            }
        }

        /// <summary>
        /// convert Eikon 3.X settings for LogsPIXLActivate to Eikon 4.X settings
        /// </summary>
        /// <param name="levelValue"> Eikon 3.X logs level</param>
        /// <returns> Eikon 4.X logs level</returns>
        private String LogsPIXLActivate2EikonDM(String levelValue)
        {
            // The match is case-insensitive because of ToUpper, but each case needs the whole
            // string with single spaces. For example, "error warning" gives "warning", while
            // "ERROR,WARNING" falls to the default and stays "none".
            String value = levelValue.ToUpper();
            String levelReturn = "none";
            switch (value)
            {
                // KOBRA_LOGS.PIXL_ACTIVATE - Enables/disables Logging for Kobra providers
                case "": levelReturn = "none"; break;
                case "ERROR": levelReturn = "error"; break;
                case "ERROR WARNING": levelReturn = "warning"; break;
                case "ERROR WARNING INFO": levelReturn = "info"; break;

                // HISTO_LOG.PIXL_ACTIVATE - Enables/disables Logging for History Server
                case "ALL": levelReturn = "all"; break;

                // HISTO_LOG.PIXL_ACTIVATE - Enables/disables Logging for History Server
                case "ALL MF_DUMP": levelReturn = "dump"; break;

                // Unrecognised input is logged and "none" is returned, so the caller still buffers
                // a value.
                default: Logger.Instance.Error("[PIXLActivate Log Setting] Found unexpected PIXLActivate Log setting [" + levelValue + "]");
                    break;
            }
            return levelReturn;
        }

        /// <summary>
        /// convert Eikon 3.X settings for KobraTraceLog to Eikon 4.X settings
        /// </summary>
        /// <param name="levelValue"> Eikon 4.X logs level</param>
        /// <returns> error code</returns>
        private Int32 KobraTraceLogLevel2EikonDM(ref String levelValue)
        {
            // The Traces.xml file in the configuration machine folder is preferred; the embedded
            // Traces.Light.xml resource is used only when that file does not exist.
            String TracesXmlFile = FileUtilities.Combine(_configMachineFolder, "Traces.xml");
            XmlDocument confDoc = new XmlDocument();

            if (FileUtilities.FileExists(TracesXmlFile))
            {
                //load Traces.xml file from config/machine folder.
                int nRet = XmlUtilities.loadDocumentFromUrl(ref confDoc, TracesXmlFile);
                // A file that exists but fails to load returns -2 without falling back to the
                // embedded resource; levelValue is left untouched.
                if (nRet < 0)
                {
                    return -2;
                }
            }
            else
            {
                //load Default settings from default resource.
                try
                {
                    // If the resource name does not resolve, the exception this raises is caught
                    // below and the method returns -2.
                    using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML.Traces.Light.xml")))
                    {
                        confDoc.LoadXml(sr.ReadToEnd());
                    }
                }
                catch (Exception)
                {
                    return -2;
                }
            }

            // Only the default filter level under TraceSourcesList is read; "n/a" marks a missing
            // node and leads to -2 with levelValue unchanged.
            String levelElectedValue = XmlUtilities.GetNodeChildText(confDoc.DocumentElement, "TraceSourcesList/DefaultFilter/Level", "n/a");
            if (levelElectedValue == "n/a")
            {
                Logger.Instance.Error("[KobraTrace Log Setting] Not found KobraTrace log level setting in Traces.xml.");
                return -2;
            }

            // use Eikon 4.X setting. 
            switch (levelElectedValue)
            {
                // Empty and "-1" both mean disabled; "0" to "4" are passed through as given;
                // anything else, e.g. "5" or " 3", becomes "disabled" with a warning. The return
                // is 0 in all three cases.
                case "": case "-1":
                    levelValue = "disabled";
                    break;
                case "0": case "1": case "2": case "3": case "4":
                    levelValue = levelElectedValue;
                    break;
                default:
                    Logger.Instance.Warning("Found unexpected Kobra Trace level [" + levelElectedValue + "]. Set new value to 'disabled'.");
                    levelValue = "disabled";
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Convert Eikon 3.X settings for OfficeTraceLog to Eikon 4.X settings. It is combination of
        /// Traces.xml and Machine-Settings.reg/mcf.
        /// </summary>
        /// <param name="levelValue">Eikon 4.x log level</param>
        /// <returns>Error code</returns>
        private Int32 OfficeTraceLogLevel2EikonDM(out String levelValue)
        {
            // Traces.xml is loaded first even when the Machine setting will decide the level, so a
            // load failure returns -2 with levelValue already set to "2".
            String TracesXmlFile = FileUtilities.Combine(_configMachineFolder, "Traces.xml");
            XmlDocument confDoc = new XmlDocument();

            // Assigned before any early return so the out parameter always holds a value.
            levelValue = "2"; // default is warning.
            if (FileUtilities.FileExists(TracesXmlFile))
            {
                //load Traces.xml file from config/machine folder.
                int nRet = XmlUtilities.loadDocumentFromUrl(ref confDoc, TracesXmlFile);
                if (nRet < 0)
                {
                    return -2;
                }
            }
            else
            {
                //load Default settings from default resource.
                try
                {
                    using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML.Traces.Light.xml")))
                    {
                        confDoc.LoadXml(sr.ReadToEnd());
                    }
                }
                catch (Exception)
                {
                    return -2;
                }
            }

            // Note: Eikon 3.X settings for office trace exists in both Machine-scope settings and Traces.xml
            // To manage it, we have to recover one from traces.xml. 
            // In addition, settings format itself is differnt from Eikon 4.X, it must convert to match Eikon 4.x
            String levelElectedValue = String.Empty;
            {
                String tempValue = String.Empty;
                // check setting of Machine-Scope ('POWERLINK.LOGS.LEVEL')
                SettingProvider.Instance.GetValue("Machine", "POWERLINK.LOGS.LEVEL", ref tempValue, String.Empty);
                // A non-empty Machine value is converted to a letter level; LogsPlinkLevel2EikonDM
                // never returns an empty string, so once this runs the Traces.xml lookup below is
                // skipped.
                if (!String.IsNullOrEmpty(tempValue))
                {
                    // use Machine-Scope setting
                    tempValue = LogsPlinkLevel2EikonDM(tempValue);
                }

                // if POWERLINK not exists, check Traces.xml. it must be exists.
                levelElectedValue = (String.IsNullOrEmpty(tempValue)) ? XmlUtilities.GetNodeChildText(confDoc.DocumentElement, "TraceSourcesList/TraceSource[SourceName='OFFICE_LOGGER']/Filter/Level", "n/a") :
                    tempValue;

                // Only the Traces.xml path can yield "n/a"; it is replaced by "2" with a warning.
                if (levelElectedValue == "n/a")
                {
                    Logger.Instance.Warning("[KobraTrace Log Setting] Not found Office Trace log level setting in Traces.xml.");
                    levelElectedValue = "2";   // set defalut to warning
                }

                // convert level to its numeric form
                ConfigurationManager.Instance.OfficeTraceConvertLevelToNum(ref levelElectedValue);
                // assign to return
                levelValue = levelElectedValue;
                
                // Returns 0 on every path past the document load. For example,
                // POWERLINK.LOGS.LEVEL "6" becomes "W" and is then handed to
                // OfficeTraceConvertLevelToNum before being returned.
                return 0;
            }
        }

        /// <summary>
        /// convert Eikon 3.X settings for PerfStat to Eikon 4.X settings
        /// </summary>
        /// <param name="levelValue">Eikon 3.X logs level</param>
        /// <returns> Eikon 4.X logs level</returns>
        private String LogsPerfStatLevel2EikonDM(String levelValue)
        {
            String levelReturn = "0";
            // Exact string match: "0" to "3" are kept, and any other text, including " 1" or an
            // empty string, becomes "0" with an error logged.
            switch (levelValue)
            {
                case "0": levelReturn = "0"; break;
                case "1": levelReturn = "1"; break;
                case "2": levelReturn = "2"; break;
                case "3": levelReturn = "3"; break;
                default:
                    levelReturn = "0";
                    Logger.Instance.Error("[Performance Log Setting] Found unexpected Performance Log Level [" + levelValue + "]. Setting it to [" + levelReturn + "]");
                    break;
            }
            return levelReturn;
        }

        /// <summary>
        /// convert Eikon 3.X settings for OfficeTraceLog to Eikon 4.X settings
        /// </summary>
        /// <param name="levelValue"> Eikon 3.X logs level</param>
        /// <returns> Kobra style log level</returns>
        private String LogsPlinkLevel2EikonDM(String levelValue)
        {
            // levelValue that is not a decimal integer within Int16 range is treated as 0. Only
            // 4, 6, 7, 15 and 31 are recognised; any other value is logged and maps to "I".
            Int16 levelNumValue;
            Int16.TryParse(levelValue, out levelNumValue);
            String levelReturn = "I";

            switch (levelNumValue)
            {
                case 4: levelReturn = "E"; break;   //error only
                case 6: levelReturn = "W"; break;   //warning
                case 7: levelReturn = "I"; break;   //Information
                case 15: levelReturn = "D"; break;  //debug
                case 31: levelReturn = "V"; break;  //verbose
                default: Logger.Instance.Error("[Plink Log Setting] Found unexpected PowerLink Log Level [" + levelValue + "]"); break;
            }
            return levelReturn;
        }

        /// <summary>
        /// convert Eikon 3.X settings for CalculatorLog to Eikon 4.X settings
        /// </summary>
        /// <param name="logValueReturn"> Eikon 4.X logs level</param>
        /// <returns> error code</returns>
        private Int32 CalculatorsLog2EikonDM(ref String logValueReturn)
        {
            // Both registry values must read successfully, because the second read is skipped by
            // && once the first fails. The outcome depends on the exact pair: "0"/"" gives none,
            // "4"/"Engine" business, "5"/"All" framework, and ""/"" the CALCULATORS_LOG default.
            // Any other pair, e.g. "4"/"All", logs an error and returns -2 with logValueReturn
            // unchanged.
            String logModulesValue = "?";
            String severityValue = String.Empty;
            Int32 result = 0;
            Boolean ret = false;

            ret = RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.CalculatorLogsRegistryBase, "Severity", ref severityValue);
            ret = ret && RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.CalculatorLogsRegistryBase, "LogModules", ref logModulesValue);
            // A failed read returns -2 without logging; the caller then buffers nothing for
            // CALCULATORS_LOG.
            if (!ret)
            {
                // Failed to recover logs from Eikon 3.X.
                result = -2;
            }
            else if (severityValue == "0" && logModulesValue == "")
            {
                // use Eikon 4.X setting. 
                logValueReturn = "none";
            }
            else if (severityValue == "4" && logModulesValue == "Engine")
            {
                // use Eikon 4.X setting. 
                logValueReturn = "business";
            }
            else if (severityValue == "5" && logModulesValue == "All")
            {
                logValueReturn = "framework";
            }
            else if (severityValue == "" && logModulesValue == "")
            {
                // default missing - apply default value
                logValueReturn = theEikonDM.parameters.GetValue("CALCULATORS_LOG");
            }
            else
            {
                Logger.Instance.Error("[Calculators Log Setting] Found unexpected setting: severity ='{0}' / logModules = '{1}", severityValue, logModulesValue);
                result = -2;
            }
            return result;
        }

        private Int32 ChartsLogLevel2EikonDM(ref String logValueReturn)
        {
            String severityValue = String.Empty;
            Int32 result = 0;
            Boolean ret = false;

            // Three outcomes come from one read. A readable value is mapped below. An unreadable
            // value under a missing key gives "custom" with result 0. An unreadable value under an
            // existing key gives -2 and leaves logValueReturn unchanged.
            ret = RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.ChartsLogsRegistryBase, "EnableLogging", ref severityValue);
            if (!ret)
            {
                if (!RegUtilities.RegistryExist(ConfigurationManager.Instance.ChartsLogsRegistryBase))
                {
                    // Failed to recover logs from Eikon 3.X.
                    logValueReturn = "custom";
                }
                else
                {
                    result = -2;
                }
            }
            else
            {
                // use Eikon 4.X setting. 
                switch (severityValue)
                {
                    // Numeric levels "0" to "4" map to none, error, warning, information and all;
                    // an empty value takes the CHARTS_LOG_LEVEL default from
                    // theEikonDM.parameters.
                    case "0":
                        logValueReturn = "none";
                        break;
                    case "1":
                        logValueReturn = "error";
                        break;
                    case "2":
                        logValueReturn = "warning";
                        break;
                    case "3":
                        logValueReturn = "information";
                        break;
                    case "4":
                        logValueReturn = "all";
                        break;
                    case "":
                        // default missing 
                        logValueReturn = theEikonDM.parameters.GetValue("CHARTS_LOG_LEVEL");
                        break;
                    // Any other text, e.g. "5", is logged and returns -2 with logValueReturn
                    // unchanged, so the caller buffers nothing.
                    default:
                        Logger.Instance.Error("[Charts Log Level] Found unexpected setting: EnableLogging ='{0}'", severityValue);
                        result = -2;
                        break;
                }
            }
            return result;
        }

        private Int32 TASLogLevel2EikonDM(ref String logValueReturn)
        {
            String severityValue = String.Empty;
            Int32 result = 0;
            Boolean ret = false;

            // Same three-outcome pattern and level mapping as ChartsLogLevel2EikonDM, applied to
            // the TAS registry base, with TAS_LOG_LEVEL as the default for an empty value.
            ret = RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.TASLogsRegistryBase, "EnableLogging", ref severityValue);
            if (!ret)
            {
                if (!RegUtilities.RegistryExist(ConfigurationManager.Instance.TASLogsRegistryBase))
                {
                    // Failed to recover logs from Eikon 3.X.
                    logValueReturn = "custom";
                }
                else
                {
                    result = -2;
                }
            }
            else
            {
                // use Eikon 4.X setting. 
                switch (severityValue)
                {
                    case "0":
                        logValueReturn = "none";
                        break;
                    case "1":
                        logValueReturn = "error";
                        break;
                    case "2":
                        logValueReturn = "warning";
                        break;
                    case "3":
                        logValueReturn = "information";
                        break;
                    case "4":
                        logValueReturn = "all";
                        break;
                    case "":
                        // default missing 
                        logValueReturn = theEikonDM.parameters.GetValue("TAS_LOG_LEVEL");
                        break;
                    default:
                        Logger.Instance.Error("[Time&Sales (TSA) Logs Level] Found unexpected setting: EnableLogging ='{0}'", severityValue);
                        result = -2;
                        break;
                }
            }
            return result;
        }

        private Int32 RPLUSLogsLevel2EikonDM(ref String logValueReturn)
        {
            // All five values start as "0" but are overwritten by the registry reads; the && chain
            // stops at the first failed read, leaving later ones at "0".
            String orglevelValue = "0";
            String idxlevelValue = "0";
            String flexQlevelValue = "0";
            String flexClevelValue = "0";
            String otherlevelValue = "0";
            Int32 result = 0;
            Boolean ret = false;

            // The five subkeys are formed by appending OrderBk, IdxMov, FlexQuote, FlexChain and
            // Others to RPLUSLogsRegistryBase; for the RPLUS_LOG_LEVEL result all five must read
            // successfully.
            ret = RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.RPLUSLogsRegistryBase + "OrderBk", "EnableLogging", ref orglevelValue);
            ret = ret && RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.RPLUSLogsRegistryBase + "IdxMov", "EnableLogging", ref idxlevelValue);
            ret = ret && RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.RPLUSLogsRegistryBase + "FlexQuote", "EnableLogging", ref flexQlevelValue);
            ret = ret && RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.RPLUSLogsRegistryBase + "FlexChain", "EnableLogging", ref flexClevelValue);
            ret = ret && RegUtilities.ReadRegistryValue(ConfigurationManager.Instance.RPLUSLogsRegistryBase + "Others", "EnableLogging", ref otherlevelValue);

            // As with charts and TAS, a missing base key gives "custom", and an existing key with
            // any unreadable subkey value gives -2.
            if (!ret)
            {
                if (!RegUtilities.RegistryExist(ConfigurationManager.Instance.RPLUSLogsRegistryBase))
                {
                    // Failed to recover logs from Eikon 3.X.
                    logValueReturn = "custom";
                }
                else
                {
                    result = -2;
                }
            }
            else if ((orglevelValue == "0") && (idxlevelValue == "0") && (flexQlevelValue == "0") && (flexClevelValue == "0") && (otherlevelValue == "0"))
            {
                // Each level requires the exact five-value combination tested in its condition,
                // with no partial matches. For example, all five equal to "1" gives "error", while
                // OrderBk "2" with IdxMov "2" and the rest "2" matches nothing and ends with -2.
                logValueReturn = "none";
            }
            else if ((orglevelValue == "1") && (idxlevelValue == "1") && (flexQlevelValue == "1") && (flexClevelValue == "1") && (otherlevelValue == "1"))
            {
                logValueReturn = "error";
            }
            else if ((orglevelValue == "2") && (idxlevelValue == "275") && (flexQlevelValue == "2") && (flexClevelValue == "2") && (otherlevelValue == "2"))
            {
                logValueReturn = "warning";
            }
            else if ((orglevelValue == "3") && (idxlevelValue == "823") && (flexQlevelValue == "3") && (flexClevelValue == "3") && (otherlevelValue == "3"))
            {
                logValueReturn = "information";
            }
            else if ((orglevelValue == "255") && (idxlevelValue == "1847") && (flexQlevelValue == "4") && (flexClevelValue == "4") && (otherlevelValue == "4"))
            {
                logValueReturn = "all";
            }
            else if ((orglevelValue == "") && (idxlevelValue == "") && (flexQlevelValue == "") && (flexClevelValue == "") && (otherlevelValue == ""))
            {
                // default value. use deifinition of PXL.mcf
                logValueReturn = theEikonDM.parameters.GetValue("RPLUS_LOG_LEVEL");
            }
            else
            {
                // Unmatched combinations are logged in subkey order and leave logValueReturn
                // unchanged.
                Logger.Instance.Error("[Rplus Logs Level] Found unexpected enable logging setting: OrderBk/IdxMov/FlexQuote/FlexChain/Others => [{0}/{1}/{2}/{3}/{4}]",
                    orglevelValue, idxlevelValue, flexQlevelValue, flexClevelValue, otherlevelValue);
                result = -2;
            }
            return result;
        }

        /// <summary>
        /// convert Eikon 3.X settings for LogFolder to Eikon 4.X settings
        /// </summary>
        /// <param name="logFolderReturn"> log folder</param>
        /// <returns> error code</returns>
        private Int32 LogFolder2EikonDM(ref String logFolderReturn)
        {
            Int32 result = 0;
            String refString = _defaultLogFolder;
            // With the earlier product installed, the folder is reported only when it is custom. A
            // path under the "Logs" folder beside that product's configuration machine folder
            // returns an empty string, and any other path is returned as is.
            if (preEikon4Config.IsProductInstalled)
            {
                String inRef = fileUtilities.Combine(fileUtilities.GetParentFolder(preEikon4Config.ConfigMachineFolder), "Logs");
                // Case-sensitive prefix test; for example, with a config machine folder
                // C:\D\Config the reference is C:\D\Logs, so C:\D\Logs\x returns "" and E:\Logs
                // returns E:\Logs.
                if (!_defaultLogFolder.StartsWith(inRef))
                {
                    Logger.Instance.Trace("Use custom 'LogFolder' setting from Eikon 3.x.");
                    logFolderReturn = refString;
                }
                else
                {
                    logFolderReturn = String.Empty;
                }
            }
            else
            {
                // In the other case EikonDM supplies the folder, and a non-zero code leaves
                // logFolderReturn untouched, so the caller skips RDE_LOG_PATH.
                result = EikonDM.Instance.GetLogFolder(ref refString);
               
                if (0 == result) {
                    logFolderReturn = refString;
                }
            }
            return result;
        }

        private Int32 OmmRsslSetting2EikonDM(RFAFile theRFAFile)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // Logging and session-name lookup use instances from ObjectProvider rather than
                // the fields set by LoadDesktopAll; the local logger hides the field of the same
                // name.
                IConfigurationManager configurationManager = ObjectProvider.GetInstance<IConfigurationManager>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                Int32 result = 0;

                /* A '[Session_RSSL]' is generated automatically when the RTO (Real Time Object) is generated even if RSSL is not in use.
                   A '[Session_OMM]' is also generated automatically when the RTO is generated.
                */

                String OMMSessionName = configurationManager.GetOMMSessionName();
                // Only the first entry of the session's comma-separated connection list is used,
                // trimmed; for example, "Conn_A, Conn_B" selects "Conn_A". A missing list yields
                // "#n/a", which splits into itself.
                String OMMConnectionList = theRFAFile.GetValue("\\Sessions\\" + OMMSessionName + "\\connectionList",
                        "String", "#n/a");
                String[] connectionNames = OMMConnectionList.Split(',');
                String OMMConnectionName = connectionNames[0].Trim();
                logger.Trace("OMMSessionName={0}", OMMSessionName);
                logger.Trace("OMM_ConnectionName={0}", OMMConnectionName);

                // RSSL is the assumed type when the connection names no connectionType of its own.
                String ommConnectionType = "RSSL";
                // Without a connection, a fixed connection name is still used for the lookups
                // below, and SESSION_OMM becomes NONE.
                if (OMMConnectionName == "#n/a")
                {
                    OMMConnectionName = "Connection_XTRA_RSSL";
                    ommConnectionType = "NONE";
                }
                else
                {
                    String ommConnectionTypeTemp = theRFAFile.GetValue("\\Connections\\" + OMMConnectionName + "\\connectionType",
                        "String", "#n/a");
                    if (ommConnectionTypeTemp != "#n/a")
                    {
                        ommConnectionType = ommConnectionTypeTemp;
                    }
                }


                // Port and server list are buffered only when present; a missing key leaves any
                // earlier buffered value in place.
                String ommConnectionInfo = theRFAFile.GetValue("\\Connections\\" + OMMConnectionName + "\\rsslPort",
                        "String", "#n/a");
                if (ommConnectionInfo != "#n/a")
                {
                    result += SetCurrentConfigDBValue("RSSL_PORTNUMBER", ommConnectionInfo);
                }
                ommConnectionInfo = theRFAFile.GetValue("\\Connections\\" + OMMConnectionName + "\\serverList",
                        "String", "#n/a");
                if (ommConnectionInfo != "#n/a")
                {
                    result += SetCurrentConfigDBValue("RSSL_HOSTNAMES", ommConnectionInfo);
                }
                // DOWNLOAD gives "true", LOAD gives "false", and anything else, including a
                // missing key read as "#n/a", logs an error and gives "true".
                ommConnectionInfo = theRFAFile.GetValue("\\XTRA\\Common\\RDMFDataDictAccess",
                        "String", "#n/a");
                if (ommConnectionInfo == "DOWNLOAD")
                {
                    result += SetCurrentConfigDBValue("RSSL_DOWNLOAD_DATA_DICT", "true");
                }
                else if (ommConnectionInfo == "LOAD")
                {
                    result += SetCurrentConfigDBValue("RSSL_DOWNLOAD_DATA_DICT", "false");
                }
                else
                {
                    logger.Error("Found unexpected '\\XTRA\\Common\\RDMFDataDictAccess' setting [" + ommConnectionInfo
                        + "] in RFA.RFA-configuration-file. Set new value to 'true'.");
                    result += SetCurrentConfigDBValue("RSSL_DOWNLOAD_DATA_DICT", "true");
                }

                // Multicast settings come from the selected connection when it is itself of type
                // RSSL_CONS_MCAST; otherwise they come from a fixed connection name.
                String ommCons6MCastConnName = ommConnectionType == "RSSL_CONS_MCAST" ? OMMConnectionName : "Connection_RSSL_CONS_MCAST";
                Dictionary<String, String> m_cList = new Dictionary<String, String> {
                    {"\\unicastPort", "RSSL_CONS_MCAST_UNICAST_PORT"},
                    {"\\recvAddress", "RSSL_CONS_MCAST_RECV_ADDRESS"},
                    {"\\recvPort", "RSSL_CONS_MCAST_RECV_PORT"},
                    {"\\sendAddress", "RSSL_CONS_MCAST_SEND_ADDRESS"},
                    {"\\sendPort", "RSSL_CONS_MCAST_SEND_PORT"},
                    };
                // The dictionary maps each RFA key suffix to its parameter name; only keys present
                // in the file are buffered.
                foreach (String setting in m_cList.Keys)
                {
                    ommConnectionInfo = theRFAFile.GetValue("\\Connections\\" + ommCons6MCastConnName + setting,
                            "String", "#n/a");
                    if (ommConnectionInfo != "#n/a")
                    {
                        result += SetCurrentConfigDBValue(m_cList[setting], ommConnectionInfo);
                    }
                }

                // SESSION_OMM is always buffered, as RSSL, NONE or the connection's own type.
                result += SetCurrentConfigDBValue("SESSION_OMM", ommConnectionType);


                if (result == 0)
                {
                    logger.Trace("Completely load OMM and RSSL setting");
                }
                else
                {
                    logger.Warning("Load OMM and RSSL setting have some unexpected.");
                }

                return result;
            }
        }

        private Int32 MfSsledSass3Setting2EikonDM(RFAFile theRFAFile)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                String parameterValue = String.Empty;

                /* A '[Session_MF]' is generated automatically when the RTO is generated even if MF is not in use.
                   The RTO is not problematic because MFSessionName is 'NONE' when MF is not being used.
                   '[Session_SSLED]' and '[Session_SASS3]' are generated automatically.
                */

                String MFConnectionName = String.Empty;
                // As for OMM, the MF connection is the first, trimmed entry of the session's
                // connection list.
                String MFSessionName = ConfigurationManager.Instance.GetMFSessionName();
                String MFConnectionList = theRFAFile.GetValue("\\Sessions\\" + MFSessionName + "\\connectionList",
                        "String", "#n/a");
                String[] connectionNames = MFConnectionList.Split(',');
                MFConnectionName = connectionNames[0].Trim();
                Logger.Instance.Trace("MF_ConnectionName={0}", MFConnectionName);
                // Exact, case-sensitive match of the connection name: "#n/a" gives NONE, the two
                // known connection names give SSLED or SASS3, and any other name logs an error and
                // gives NONE. ConfigureRFALoadDesktopE4 later reads this value back for
                // DACS_ENABLED.
                if (MFConnectionName == "#n/a")
                {
                    result += SetCurrentConfigDBValue("SESSION_MF", "NONE");
                }
                else if (MFConnectionName == "Connection_XTRA_SSLED")
                {
                    result += SetCurrentConfigDBValue("SESSION_MF", "SSLED");
                }
                else if (MFConnectionName == "Connection_XTRA_SASS3")
                {
                    result += SetCurrentConfigDBValue("SESSION_MF", "SASS3");
                }
                else
                {
                    Logger.Instance.Error("Found unexpected '\\Sessions\\" + MFSessionName + "\\connectionList' setting [" + MFConnectionName
                        + "] in RFA.RFA-configuration-file. Set new value to 'NONE'.");
                    result += SetCurrentConfigDBValue("SESSION_MF", "NONE");
                }

                // SSLED and SASS3 details are always read, whichever session type was chosen
                // above, using fixed connection names.
                ReadSSLED(theRFAFile, "Connection_XTRA_SSLED");
                ReadSASS3(theRFAFile, "Connection_XTRA_SASS3");

                if (result == 0)
                {
                    Logger.Instance.Trace("Completely load MF, SSLED and SASS3 setting");
                }
                else
                {
                    Logger.Instance.Warning("Load load MF, SSLED and SASS3 setting have some unexpected.");
                }

                return result;
            }
        }

        private Int32 ReadSSLED(RFAFile theRFAFile, String SSLEDConnectionName)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                String connValue = String.Empty;

                //\Connections\Connection_XTRA_SSLED\PortNumber"
                connValue = theRFAFile.GetValue("\\Connections\\" + SSLEDConnectionName + "\\PortNumber", "Integer", "#n/a");
                // The port is read with the "Integer" type while the other keys use "String"; each
                // value is buffered only when the key exists.
                if (connValue != "#n/a")
                {
                    result += SetCurrentConfigDBValue("SSLED_PORTNUMBER", connValue);
                }
                connValue = theRFAFile.GetValue("\\Connections\\" + SSLEDConnectionName + "\\serverList", "String", "#n/a");
                if (connValue != "#n/a")
                {
                    result += SetCurrentConfigDBValue("SSLED_HOSTNAMES", connValue);
                }
                // Same DOWNLOAD/LOAD/other rule as the RSSL data dictionary, written to
                // SSLED_DOWNLOAD_DATA_DICT.
                connValue = theRFAFile.GetValue("\\XTRA\\Common\\MfeedDataDictAccess", "String", "#n/a");
                if (connValue == "DOWNLOAD")
                {
                    result += SetCurrentConfigDBValue("SSLED_DOWNLOAD_DATA_DICT", "true");
                }
                else if (connValue == "LOAD")
                {
                    result += SetCurrentConfigDBValue("SSLED_DOWNLOAD_DATA_DICT", "false");
                }
                else {
                    Logger.Instance.Error("Found unexpected '\\XTRA\\Common\\MfeedDataDictAccess' setting [" + connValue
                        + "] in RFA.RFA-configuration-file. Set new value to 'true'.");
                    result += SetCurrentConfigDBValue("SSLED_DOWNLOAD_DATA_DICT", "true");
                }

                return result;
            }
        }

        private Int32 ReadSASS3(RFAFile theRFAFile, String SASS3ConnectionName)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                String connValue = String.Empty;

                // The subscriber role passes an empty separate-variable name, so ReadRV skips the
                // separate-connection flag for it; the other three roles have one.
                Int32 res = ReadRV(theRFAFile, SASS3ConnectionName, "subscriber", "SASS3_SUBSCRIBE", "");
                if (res != 0)
                {
                    Logger.Instance.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, "subscriber", "SASS3_SUBSCRIBE", "");
                    result += res;
                }

                // Each failing role is logged with its arguments and its code added to the total;
                // the remaining roles are still read.
                res = ReadRV(theRFAFile, SASS3ConnectionName, "listener", "SASS3_UPDATE", "SASS3_UPDATE_SEPARATE");
                if (res != 0)
                {
                    Logger.Instance.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, "listener", "SASS3_UPDATE", "SASS3_UPDATE_SEPARATE");
                    result += res;
                }

                res = ReadRV(theRFAFile, SASS3ConnectionName, "publisher", "SASS3_PUBLISH", "SASS3_PUBLISH_SEPARATE");
                if (res != 0)
                {
                    Logger.Instance.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, "publisher", "SASS3_PUBLISH", "SASS3_PUBLISH_SEPARATE");
                    result += res;
                }

                res = ReadRV(theRFAFile, SASS3ConnectionName, "contributor", "SASS3_CONTRIB", "SASS3_CONTRIB_SEPARATE");
                if (res != 0)
                {
                    Logger.Instance.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, "contributor", "SASS3_CONTRIB", "SASS3_CONTRIB_SEPARATE");
                    result += res;
                }

                return result;
            }
        }

        private Int32 ReadRV(RFAFile theRFAFile, String connectionName, String connectionTag, String varNameBase, String separateVarName)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                Int32 result = 0;
                String connValue = String.Empty;
                // Per-role service connection name. For example, tag "listener" gives
                // Connection_XTRA_RV_listener, whose service, daemon and network keys become
                // SASS3_UPDATE_SERVICE, _DAEMON and _NETWORK.
                String serviceConnectName = "Connection_XTRA_RV_" + connectionTag;

                // reading separating connection (__SEPARATE)
                if (separateVarName != "") {
                    // The flag key is the tag followed by "RV_Connection" under the SASS3
                    // connection, e.g. listenerRV_Connection.
                    connValue = theRFAFile.GetValue("\\Connections\\" + connectionName + "\\" + connectionTag + "RV_Connection", "String", "#n/a");

                    // Three outcomes: a value naming the role's service connection stores "true",
                    // an empty value stores "false", and a missing key ("#n/a") or any other text
                    // stores nothing.
                    if (connValue == serviceConnectName)
                        result += SetCurrentConfigDBValue(separateVarName, "true");
                    else
                    if (connValue == "")
                        result += SetCurrentConfigDBValue(separateVarName, "false");
                }

                // Each of the three values is buffered only when its key exists.
                connValue = theRFAFile.GetValue("\\Connections\\" + serviceConnectName + "\\service", "String", "#n/a");
                if (connValue != "#n/a") {
                    result += SetCurrentConfigDBValue(varNameBase + "_SERVICE", connValue);
                }
                connValue = theRFAFile.GetValue("\\Connections\\" + serviceConnectName + "\\daemon", "String", "#n/a");
                if (connValue != "#n/a") {
                    result += SetCurrentConfigDBValue(varNameBase + "_DAEMON", connValue);
                }
                connValue = theRFAFile.GetValue("\\Connections\\" + serviceConnectName + "\\network", "String", "#n/a");
                if (connValue != "#n/a") {
                    result += SetCurrentConfigDBValue(varNameBase + "_NETWORK", connValue);
                }

                return result;
            }
        }

        private Int32 SetCurrentConfigDBValue(String name, String value)
        {
            try
            {
                // Insert or overwrite by name; the dictionary uses default string equality, so
                // names differing only in case are kept as separate entries.
                if (currentConfigDatabase.ContainsKey(name))
                {
                    currentConfigDatabase[name] = value;
                }
                else
                {
                    currentConfigDatabase.Add(name, value);
                }

                return 0;
            }
            catch (System.Exception)
            {
                // The only failure path is an exception from the dictionary, e.g. a null name.
                return -2;
            }
        }


        private Int32 GetCurrentConfigValueFromDB(String name, ref String value, String defaultvalue)
        {
            try
            {
                // A missing name is not an error: the supplied default is returned with code 0,
                // and -2 comes only from an exception such as a null name.
                if (currentConfigDatabase.ContainsKey(name))
                {
                    value = currentConfigDatabase[name];
                }
                else
                {
                    value = defaultvalue;
                }

                return 0;
            }
            catch (System.Exception)
            {
                return -2;
            }
        }

        private Int32 DumpDBtoParam()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    // An empty buffer is logged and still counts as success.
                    if (currentConfigDatabase.Count > 0)
                    {
                        // write new parameter values from currentConfigDatabase to imported Variants object

                        String  keyName = String.Empty;
                        String  keyValue = String.Empty;
                        // Entries are written in ascending key order using the default string
                        // comparer, not in insertion order.
                        foreach(var setting in currentConfigDatabase.OrderBy(i => i.Key)) 
                        {
                            keyName = setting.Key;
                            keyValue = setting.Value;

                            // Every buffered value goes through SetValue with "n/a" as the third
                            // argument, unlike the SetVariableValue calls made directly by the
                            // other loaders.
                            Parameters.Instance.SetValue(keyName, keyValue, "n/a");
                        }
                        Logger.Instance.Trace("Complete to write configurations to parammeter.");
                        
                        return 0;
                    }
                    else
                    {
                        Logger.Instance.Information("The parameter value was not set.");
                        return 0;
                    }
                }
                catch (Exception e)
                {
                    // An exception part-way through leaves the entries already written in
                    // Parameters and returns -2.
                    Logger.Instance.Warning(e.Message);
                    return -2;
                }
            }
            
        }

        /// <summary>
        /// Writes DACS parameters directly to Parameters instead of the buffer. Most come from
        /// LocalOverride settings; site, servers and RV parts come from dacs.env when one is found.
        /// The returned code reflects only the dacs.env step, and every later setting is still
        /// written whatever that step returned.
        /// </summary>
        private Int32 DacsLoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    Int32 result = 0;
                    Int32 mode = 0;
                    String value = "";

                    // "0" is passed as the default; the existing comment below explains why the
                    // parameter is set only when a value is in range.
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION", ref value, "0");
                    Logger.Instance.Trace("COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION={0}", value);

                    // Normally the default value for DACS_PERMISSIONMODE parameter should be 0 (PROXY), however there are some cases, most notably,
                    // in "Eikon Core" environment where this is not true and we must take the value as it is and not try
                    // to fix it automatically.  In this case, if COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION is missing, we want
                    // to keep the default value.  There are also other processes, especially in toolkit-based applications like
                    // Eikon mobile which require this value to be present and to be equal to 1 (SERVICE).
                    int.TryParse(value, out mode);
                    // A failed parse leaves mode at 0, so non-numeric text is handled like mode 0
                    // in the port and service-list choices below.
                    Logger.Instance.Trace("integer COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION={0}", mode);

                    // detect invalid values
                    if ((mode < 0) || (mode > 2)) {
                        // Outside 0..2 (e.g. "3" or "-1") the error is logged and
                        // DACS_PERMISSIONMODE is left with its existing value; within range the
                        // original text, not the parsed integer, is stored.
                        Logger.Instance.Error("Invalid value [{0}] retrieved from COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION", value);
                    }
                    else {
                        Parameters.Instance.SetVariableValue("DACS_PERMISSIONMODE", value, true);
                    }

                    // DACS_PERMISSIONSERVICE_SERVICESLIST
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON.DACS.PERMISSIONSERVICE", ref value, "");
                    // The service list is written when non-empty, or always in mode 1, where an
                    // empty list is written too.
                    if ((value != "") || (mode==1)) // need to set in case of mode 'service' 
                    {
                        Parameters.Instance.SetVariableValue("DACS_PERMISSIONSERVICE_SERVICESLIST", value, true);
                    }

                    // set PROXY or SERVICE port
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON.DACS.PERMISSION_SERVICE_OR_PROXY_PORT", ref value, "");
                    // Mode 0 stores a non-empty port as the proxy port, mode 1 as the service
                    // port; mode 2 stores no port.
                    if (mode == 0) {
                        if (value != "") {
                            Parameters.Instance.SetVariableValue("DACS_PERMISSIONPROXY_PORT", value, true);
                        }
                    }
                    else if ((mode==1) && (value != "")) {
                        Parameters.Instance.SetVariableValue("DACS_PERMISSIONSERVICE_PORT", value, true);
                    }

                    // DACS_USERNAME, DACS_POSITION
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/AUTHENTICATION/STANDARD/USERNAME", ref value, "");
                    // Username and position are written unconditionally, so an absent setting
                    // stores an empty string.
                    Parameters.Instance.SetVariableValue("DACS_USERNAME", value, true);
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/AUTHENTICATION/STANDARD/POSITION", ref value, "");
                    Parameters.Instance.SetVariableValue("DACS_POSITION", value, true);

                    // variables provided by dacs.snkd
                    String dacsEnv = "";
                    // The dacs.snkd found beside the current install folder takes precedence. Only
                    // when it is absent is the program folder checked, and then dacs.env is looked
                    // for in the configuration folder. When neither is found the step is skipped
                    // with 0.
                    if (ConfigurationManager.Instance.FindCurrentDacsSnkd(_currentInstallFolder))
                    {
                        dacsEnv = ConfigurationManager.Instance.FindCurrentDacsEnv(_currentInstallFolder);
                        if (String.IsNullOrEmpty(dacsEnv))
                        {
                            result = -2;
                        }
                        else
                        {
                            result = ReadFromDacsEnv(dacsEnv);
                        }
                    }
                    else if (ConfigurationManager.Instance.FindDacsSnkd(_binFolder))
                    {
                        // An empty path from either lookup returns -2 without reading anything.
                        dacsEnv = ConfigurationManager.Instance.FindDacsEnv(_configFolder);
                        if (String.IsNullOrEmpty(dacsEnv))
                        {
                            result = -2;
                        }
                        else
                        {
                            result = ReadFromDacsEnv(dacsEnv);
                        }
                    }
                    else
                    {
                        Logger.Instance.Trace("Skipping dacs.env configuration");
                        result = 0;
                    }

                    // DACS_AUTO_SNKD
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_AUTO_SNKD", ref value, "%RDE_INSTALL_PATH_PROGRAM%\\dacs_snkd.exe");
                    // The default keeps the %RDE_INSTALL_PATH_PROGRAM% placeholder as literal
                    // text; nothing here expands it.
                    Parameters.Instance.SetVariableValue("DACS_AUTO_SNKD", value, true);

                    // DACS_AUTO_TIMEOUT
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_AUTO_TIMEOUT", ref value, "15000");
                    Parameters.Instance.SetVariableValue("DACS_AUTO_TIMEOUT", value, true);

                    // DACS_FORCE_LOWERCASE
                    SettingProvider.Instance.GetValue("LocalOverride", "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_FORCE_LOWERCASE", ref value, "False");
                    Parameters.Instance.SetVariableValue("DACS_FORCE_LOWERCASE", value, true);

                    // The DACS_AUTO_* and DACS_FORCE_LOWERCASE values above have already been
                    // written by this point, whatever result says.
                    return result;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(e.Message);
                    return -2;
                }
            }
        }

        private Int32 ReadFromDacsEnv(String dacsEnvFilePath)
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    // A non-zero Init returns -2 before any parameter is written.
                    DacsEnvParser thisDacsEnv = new DacsEnvParser();
                    Int32 ret = thisDacsEnv.Init(dacsEnvFilePath);
                    if (ret != 0)
                    {
                        return -2;
                    }

                    // DACS_RV_PROTO is a comma-separated list, possibly quoted; quotes are removed
                    // before splitting. For example, "u,s,n1,n2,d" gives five tokens with last
                    // index 4: USERV=u, SERVICE=s, NETWORK=n1,n2 and DAEMON=d.
                    String valueTmp = thisDacsEnv.GetKey("DACS_RV_PROTO");
                    Logger.Instance.Trace("DACS_RV_PROTO={0}", valueTmp);
                    //remove "
                    valueTmp = valueTmp.Replace("\"", "");
                    Logger.Instance.Trace("DACS_RV_PROTO={0}", valueTmp);
                    String[] token = valueTmp.Split(',');
                    // Index of the last token; with fewer than four tokens the network and daemon
                    // ranges fail in GetArrayParts and empty strings are stored.
                    Int32 token_last = token.GetUpperBound(0);

                    // DACS_SITEID
                    String row = thisDacsEnv.GetKey("DACS_SITE_ID");
                    // Site id and server list are copied from their keys as read.
                    Parameters.Instance.SetVariableValue("DACS_SITEID", row, true);
                    // DACS_SERVERS
                    row = thisDacsEnv.GetKey("DACSSERVERS");
                    Parameters.Instance.SetVariableValue("DACS_SERVERS", row, true);

                    // DACS_USERV
                    row = GetArrayParts(valueTmp, token, token_last, "DACS_USERV", 0, 0, 0);
                    // The first token alone; this range succeeds whenever at least one token
                    // exists.
                    Parameters.Instance.SetVariableValue("DACS_USERV", row, true);
                    // DACS_SERVICE
                    row = GetArrayParts(valueTmp, token, token_last, "DACS_SERVICE", 1, 1, 1);
                    Parameters.Instance.SetVariableValue("DACS_SERVICE", row, true);
                    // DACS_NETWORK
                    row = GetArrayParts(valueTmp, token, token_last, "DACS_NETWORK", 2, 2, token_last - 1);
                    // Everything between the service token and the last token, joined back with
                    // commas. For example, with three tokens the range 2..1 is empty, so "" is
                    // stored with a warning.
                    Parameters.Instance.SetVariableValue("DACS_NETWORK", row, true);
                    // DACS_DAEMON
                    row = GetArrayParts(valueTmp, token, token_last, "DACS_DAEMON", 3, token_last, token_last);
                    // The last token, provided at least four tokens exist (min 3).
                    Parameters.Instance.SetVariableValue("DACS_DAEMON", row, true);

                    return 0;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(e.Message);
                    return -2;
                }
            }
        }

        /// <summary>
        /// Pairs each Kobra alias with the Powerlink alias that has the same realservice. The
        /// default IDN keyletter and eight *_REALSERVICE constants go to dedicated keyletter/alias
        /// parameters, and every other pair becomes a feed element in the FEEDNAMES XML. Default
        /// feed names for the eight services are then always written. Unparsable alias text returns
        /// -120; other exceptions return -2.
        /// </summary>
        private Int32 FeedsLoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    Int32 result = 0;
                    XmlDocument docForAlias = XmlUtilities.CreateXmlDocument();
                    // Root element for the generic feeds; it is attached to the document only
                    // after the loop, so the stored XML is a single feeds element holding zero or
                    // more feed children.
                    XmlNode nodeForAlias = docForAlias.CreateNode(XmlNodeType.Element, "feeds", null);

                    // function assumes that Setting Provider has done already and all settings are already loaded to current settings (local override - is this right?)
                    String kobraAliasesText = "";
                    String powerlinkAliasesText = "";
                    // An absent setting defaults to an empty ALIASES element, which yields no
                    // aliases rather than a parse failure.
                    SettingProvider.Instance.GetValue("LocalOverride", ConfigurationManager.Instance.KOBRA_ALIASES, ref kobraAliasesText, "<ALIASES></ALIASES>");
                    SettingProvider.Instance.GetValue("LocalOverride", ConfigurationManager.Instance.POWERLINK_ALIASES, ref powerlinkAliasesText, "<ALIASES></ALIASES>");
                    Logger.Instance.Trace("kobraAliasesText={0}", kobraAliasesText);
                    Logger.Instance.Trace("powerlinkAliasesText={0}", powerlinkAliasesText);

                    // document for each settings
                    XmlDocument docForKobraAliases = new XmlDocument();
                    XmlDocument docForPowerlinkAliases = new XmlDocument();

                    // loading to each document
                    result = XmlUtilities.loadDocumentFromString(ref docForKobraAliases, kobraAliasesText);
                    if (result != 0)
                    {
                        return -120;   // PARAMS_XMLSETTING
                    }
                    result = XmlUtilities.loadDocumentFromString(ref docForPowerlinkAliases, powerlinkAliasesText);
                    if (result != 0)
                    {
                        return -120;   // PARAMS_XMLSETTING
                    }

                    // create list of kobra aliases
                    XmlNodeList kobraAliases = docForKobraAliases.DocumentElement.SelectNodes("./ALIAS");

                    //get alias by searching powerlink aliases.
                    foreach (XmlNode kobraAlias in kobraAliases)
                    {
                        // Aliases with an empty name or realservice, or with no Powerlink match,
                        // are logged and skipped without affecting the return code.
                        String name, realServiceName, powerlinkAlias;
                        XmlNode thisNode;

                        name = XmlUtilities.GetNodeAttribute(kobraAlias, "name", "");
                        realServiceName = XmlUtilities.GetNodeAttribute(kobraAlias, "realservice", "");

                        Logger.Instance.Trace("Kobra keyletter [{0}] found for [{1}]", name, realServiceName);

                        if (String.IsNullOrEmpty(name))
                        {
                            Logger.Instance.Error("Empty keyLetter found in {0}", ConfigurationManager.Instance.KOBRA_ALIASES);
                            continue;
                        }
                        if (String.IsNullOrEmpty(realServiceName))
                        {
                            Logger.Instance.Error("Empty feedName found in {0}", ConfigurationManager.Instance.KOBRA_ALIASES);
                            continue;
                        }

                        // search POWERLINK alias for the realserviceName
                        thisNode = docForPowerlinkAliases.DocumentElement.SelectSingleNode("./ALIAS[@realservice='" + realServiceName + "']");
                        // The realservice value is placed inside single quotes in the XPath above,
                        // so a value containing an apostrophe makes the expression invalid; the
                        // resulting exception ends the method with -2.
                        if (thisNode == null)
                        {
                            Logger.Instance.Error("Service '{0}' not found in {1}", realServiceName, ConfigurationManager.Instance.POWERLINK_ALIASES);
                            continue;
                        }

                        powerlinkAlias = XmlUtilities.GetNodeAttribute(thisNode, "name", "");
                        Logger.Instance.Trace("Powerlink alias [{0}] found for [{1}]", powerlinkAlias, realServiceName);

                        // record the keyletter/feedname association.
                        if (name == ConfigurationManager.Instance.DEFAULT_IDN_KEYLETTER)
                        {
                            // Matched on the keyletter rather than the service; this replaces the
                            // IDN_FEEDNAME written earlier by DbuLoadDesktopE4.
                            Logger.Instance.Trace("-> Default IDN keyletter");
                            Parameters.Instance.SetVariableValue("IDN_FEEDNAME", realServiceName, true);
                        }
                        else
                        {
                            // The remaining checks compare the real service name against the eight
                            // constants in turn; a later alias for the same service overwrites the
                            // earlier keyletter and alias.
                            if (realServiceName == ConfigurationManager.Instance.TULLET_REALSERVICE)
                            {
                                Logger.Instance.Trace("-> Tullet feed information");
                                Parameters.Instance.SetVariableValue("PLATFORM_KEYLETTER", name, true);
                                Parameters.Instance.SetVariableValue("PLATFORM_ALIAS", powerlinkAlias, true);
                            }
                            else
                            {
                                if (realServiceName == ConfigurationManager.Instance.GFI_REALSERVICE)
                                {
                                    Logger.Instance.Trace("-> GFI feed information");
                                    Parameters.Instance.SetVariableValue("GFI_KEYLETTER", name, true);
                                    Parameters.Instance.SetVariableValue("GFI_ALIAS", powerlinkAlias, true);
                                }
                                else
                                {
                                    if (realServiceName == ConfigurationManager.Instance.REMATE_REALSERVICE)
                                    {
                                        Logger.Instance.Trace("-> REMATE feed information");
                                        Parameters.Instance.SetVariableValue("REMATE_KEYLETTER", name, true);
                                        Parameters.Instance.SetVariableValue("REMATE_ALIAS", powerlinkAlias, true);
                                    }
                                    else
                                    {
                                        if (realServiceName == ConfigurationManager.Instance.REMVAR_REALSERVICE)
                                        {
                                            Logger.Instance.Trace("-> REMVAR feed information");
                                            Parameters.Instance.SetVariableValue("REMVAR_KEYLETTER", name, true);
                                            Parameters.Instance.SetVariableValue("REMVAR_ALIAS", powerlinkAlias, true);
                                        }
                                        else
                                        {
                                            if (realServiceName == ConfigurationManager.Instance.HILL_REALSERVICE)
                                            {
                                                Logger.Instance.Trace("-> HILL feed information");
                                                Parameters.Instance.SetVariableValue("HILL_KEYLETTER", name, true);
                                                Parameters.Instance.SetVariableValue("HILL_ALIAS", powerlinkAlias, true);
                                            }
                                            else
                                            {
                                                if (realServiceName == ConfigurationManager.Instance.SIF_REALSERVICE)
                                                {
                                                    Logger.Instance.Trace("-> SIF feed information");
                                                    Parameters.Instance.SetVariableValue("SIF_KEYLETTER", name, true);
                                                    Parameters.Instance.SetVariableValue("SIF_ALIAS", powerlinkAlias, true);
                                                }
                                                else
                                                {
                                                    if (realServiceName == ConfigurationManager.Instance.ICAP_REALSERVICE)
                                                    {
                                                        Logger.Instance.Trace("-> ICAP feed information");
                                                        Parameters.Instance.SetVariableValue("ICAP_KEYLETTER", name, true);
                                                        Parameters.Instance.SetVariableValue("ICAP_ALIAS", powerlinkAlias, true);
                                                    }
                                                    else
                                                    {
                                                        if (realServiceName == ConfigurationManager.Instance.SUN_REALSERVICE)
                                                        {
                                                            Logger.Instance.Trace("-> SUN feed information");
                                                            Parameters.Instance.SetVariableValue("SUN_KEYLETTER", name, true);
                                                            Parameters.Instance.SetVariableValue("SUN_ALIAS", powerlinkAlias, true);
                                                        }
                                                        else
                                                        {
                                                            // Example: Kobra ALIAS name="X" realservice="R" with
                                                            // Powerlink ALIAS name="P" realservice="R", where R
                                                            // is none of the named services, adds a feed element
                                                            // with feedname R, keyletter X and alias P.
                                                            Logger.Instance.Trace("-> Adding feed");
                                                            XmlNode feednode = docForAlias.CreateNode(XmlNodeType.Element, "feed", null);
                                                            XmlNode feednameNode = docForAlias.CreateNode(XmlNodeType.Element, "feedname", null);
                                                            feednameNode.InnerText = realServiceName;
                                                            XmlNode keyletterNode = docForAlias.CreateNode(XmlNodeType.Element, "keyletter", null);
                                                            keyletterNode.InnerText = name;
                                                            XmlNode aliasNode = docForAlias.CreateNode(XmlNodeType.Element, "alias", null);
                                                            aliasNode.InnerText = powerlinkAlias;
                                                            feednode.AppendChild(feednameNode);
                                                            feednode.AppendChild(keyletterNode);
                                                            feednode.AppendChild(aliasNode);
                                                            nodeForAlias.AppendChild(feednode);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    docForAlias.AppendChild(nodeForAlias);

                    //variable 'FEEDNAMES' is written all aliases.
                    Logger.Instance.Trace("FEEDNAMES will be set to [{0}]", docForAlias.InnerXml);
                    // Written through SetValueXML even when no feed was added, giving an empty
                    // feeds element.
                    Parameters.Instance.SetValueXML("FEEDNAMES", docForAlias, "n/a");

                    // set default value (real feednames)
                    String textVariant = "";
                    // "?" marks an absent setting, in which case EXTENDED_KEYLETTERS is left
                    // unchanged; any other text is stored as read.
                    SettingProvider.Instance.GetValue("LocalOverride", "KOBRA.KERNEL.ENVIRONMENTS.EFFIXEXTKEY", ref textVariant, "?");
                    Logger.Instance.Trace("KOBRA/KERNEL/ENVIRONMENTS/EFFIXEXTKEY={0}", textVariant);
                    if (textVariant != "?")
                    {
                        Boolean extended_keyletter = StringUtilities.ConvertToBoolean(textVariant);
                        Parameters.Instance.SetVariableValue("EXTENDED_KEYLETTERS", textVariant, true);
                    }

                    // Default feed names are set on every run regardless of which aliases were
                    // found above.
                    Parameters.Instance.SetVariableValue("PLATFORM_FEEDNAME", ConfigurationManager.Instance.DEFAULT_TULLET_FEEDNAME, true);
                    Parameters.Instance.SetVariableValue("GFI_FEEDNAME", ConfigurationManager.Instance.DEFAULT_GFI_FEEDNAME, true);
                    Parameters.Instance.SetVariableValue("REMATE_FEEDNAME", ConfigurationManager.Instance.DEFAULT_REMATE_FEEDNAME, true);
                    Parameters.Instance.SetVariableValue("REMVAR_FEEDNAME", ConfigurationManager.Instance.DEFAULT_REMVAR_FEEDNAME, true);
                    Parameters.Instance.SetVariableValue("HILL_FEEDNAME", ConfigurationManager.Instance.DEFAULT_HILL_FEEDNAME, true);
                    Parameters.Instance.SetVariableValue("SIF_FEEDNAME", ConfigurationManager.Instance.DEFAULT_SIF_FEEDNAME, true);
                    Parameters.Instance.SetVariableValue("ICAP_FEEDNAME", ConfigurationManager.Instance.DEFAULT_ICAP_FEEDNAME, true);
                    Parameters.Instance.SetVariableValue("SUN_FEEDNAME", ConfigurationManager.Instance.DEFAULT_SUN_FEEDNAME, true);

                    return result;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(e.Message);
                    return -2;
                }
            }
        }

        private Int32 DbuLoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    Int32 result = 0;
                    Int32 totalResult = 0;
                    String textVariant = "";

                    // Each LocalOverride value is written to Parameters even when its read
                    // returned non-zero, in which case the "" default or whatever the read left is
                    // stored.
                    result = SettingProvider.Instance.GetValue("LocalOverride",
                        "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/HOST_NAME", ref textVariant, "");
                    ErrorCode.AddErrorCode(ref totalResult, result);
                    Parameters.Instance.SetVariableValue("DBU_HOSTNAME", textVariant, true);

                    result = SettingProvider.Instance.GetValue("LocalOverride",
                        "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/HOST_NAME_2", ref textVariant, "");
                    ErrorCode.AddErrorCode(ref totalResult, result);
                    Parameters.Instance.SetVariableValue("DBU_FAILOVER", textVariant, true);

                    result = SettingProvider.Instance.GetValue("LocalOverride",
                        "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/SERVICE_NAME", ref textVariant, "");
                    // DBU_PORT is filled from the SERVICE_NAME setting.
                    Parameters.Instance.SetVariableValue("DBU_PORT", textVariant, true);

                    result = SettingProvider.Instance.GetValue("LocalOverride",
                        "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/CLIENT_ID", ref textVariant, "");
                    ErrorCode.AddErrorCode(ref totalResult, result);
                    Parameters.Instance.SetVariableValue("DBU_CLIENTID", textVariant, true);

                    result = SettingProvider.Instance.GetValue("LocalOverride",
                        "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/MERGE_INFO/NUM_SOURCES", ref textVariant, "");
                    ErrorCode.AddErrorCode(ref totalResult, result);
                    Parameters.Instance.SetVariableValue("DBU_NUMSOURCES", textVariant, true);

                    result = SettingProvider.Instance.GetValue("LocalOverride",
                        "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/MERGE_INFO/SOURCE_ID_START", ref textVariant, "");
                    ErrorCode.AddErrorCode(ref totalResult, result);
                    Parameters.Instance.SetVariableValue("DBU_SOURCEIDSTART", textVariant, true);

                    result = SettingProvider.Instance.GetValue("LocalOverride",
                        "TIMESERIES/TSI/TSI_FEEDS/IDN/SOURCE_NAME", ref textVariant, "");
                    ErrorCode.AddErrorCode(ref totalResult, result);
                    // Provisional: FeedsLoadDesktopE4 runs later and overwrites this when the
                    // default IDN keyletter is present.
                    Parameters.Instance.SetVariableValue("IDN_FEEDNAME", textVariant, true);

                    // totalResult holds the read codes combined through ErrorCode.AddErrorCode;
                    // the parameters above are set either way.
                    return totalResult;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(e.Message);
                    return -2;
                }
            }
        }

        private Int32 NetworkLoadDesktopE4()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    Int32 result = 0;
                    Int32 allRes = 0;
                    String networkValue = "";

                    // With the earlier product installed, proxy values come from the registry
                    // instead; CLIENTSSO_URL is then not written by this method.
                    if (preEikon4Config.IsProductInstalled)
                    {
                        result = NetworkLoadDesktopE3();
                    }
                    else {
                        // Each Machine value is written even if its read fails; the read codes are
                        // combined into allRes, which is what the method returns.
                        result = SettingProvider.Instance.GetValue("Machine", "RDMC.RDMCSCHEDULER.UPDATE.PROXYPASSWORD",
                            ref networkValue, "");
                        ErrorCode.AddErrorCode(ref allRes, result);
                        Parameters.Instance.SetVariableValue("RUS_ProxyPassword", networkValue, true);

                        result = SettingProvider.Instance.GetValue("Machine", "RDMC.RDMCSCHEDULER.UPDATE.PROXYUSERNAME",
                            ref networkValue, "");
                        ErrorCode.AddErrorCode(ref allRes, result);
                        Parameters.Instance.SetVariableValue("RUS_ProxyUserName", networkValue, true);

                        result = SettingProvider.Instance.GetValue("Machine", "RDMC.RDMCSCHEDULER.UPDATE.PROXYSERVER",
                            ref networkValue, "");
                        ErrorCode.AddErrorCode(ref allRes, result);
                        Parameters.Instance.SetVariableValue("RUS_ProxyServer", networkValue, true);

                        result = SettingProvider.Instance.GetValue("Machine", "EIKON.SSO.CLIENT.URL",
                            ref networkValue, "");
                        ErrorCode.AddErrorCode(ref allRes, result);
                        Parameters.Instance.SetVariableValue("CLIENTSSO_URL", networkValue, true);

                    }

                    return allRes;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(e.Message);
                    return -2;
                }
            }
        }

        private Int32 NetworkLoadDesktopE3()
        {
            using (BlocLog myBloc = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    Int32 pos = 0;
                    String refString = "";
                    // These names double as registry value names and as parameter suffixes,
                    // producing the same RUS_ProxyUserName, RUS_ProxyPassword and RUS_ProxyServer
                    // names the other branch writes.
                    String[] elements = new String[3] { "ProxyUserName", "ProxyPassword", "ProxyServer" };

                    for (pos = 0; pos < elements.Length; ++pos)
                    {
                        // Only values read successfully are written; an unreadable value leaves
                        // its parameter unchanged, and the method still returns 0.
                        if (RegUtilities.ReadRegistryValue(NETWORK_REG_PARAMETERS_E3, elements[pos], ref refString))
                        {
                            Parameters.Instance.SetVariableValue("RUS_" + elements[pos], refString, true);
                        }
                    }

                    return 0;
                }
                catch (Exception e)
                {
                    Logger.Instance.Warning(e.Message);
                    return -2;
                }
            }
        }

        private String GetArrayParts(String full, String[] splitted, Int32 last, String name, Int32 min, Int32 fromIndex, Int32 toIndex)
        {
            // Returns the tokens fromIndex..toIndex inclusive, joined with commas, or "" with a
            // warning when the range runs past the last index, is reversed or starts below zero.
            // full is used only in the warning text.
            if ((toIndex > last) || (toIndex < fromIndex) || (fromIndex<0))
            {
                Logger.Instance.Warning("Could not get parameter {0} (# {1}..{2}) from [{3}]", name, fromIndex, toIndex, full);
                return "";
            }
            // The min check adds a lower bound on the start index; for example, DAEMON passes min
            // 3 with fromIndex equal to the last index, so fewer than four tokens yields "".
            if (fromIndex < min)
            {
                Logger.Instance.Warning("Could not get parameter {0} (# {1}..{2}) from [{3}] : Not enough data", name, fromIndex, toIndex, full);
                return "";
            }
            String row = "";
            // Tokens are rejoined without trimming, so spaces around commas in the source string
            // are kept.
            for (int i = fromIndex; i <= toIndex; i++)
            {
                if (row != "")
                {
                    row += ",";
                }
                row += splitted[i];
            }
            return row;
        }

        #endregion
    }
}
