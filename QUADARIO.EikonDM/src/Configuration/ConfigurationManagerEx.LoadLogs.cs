/*
 * Gathers the current product's install paths and a long series of machine-level logging settings
 * into the class's current configuration store through SetCurrentConfigDBValue, then copies the
 * entries of _currentConfigDatabase into IParameters. LoadCurrentConfiguration drives this in a
 * fixed order: it needs a current product and a successful RecoverSource, then runs the
 * install-option loader, then the realtime loaders (one of which is LoadLogsConfiguration), and
 * only then UpdateParameters. Almost every log loader follows one pattern: read a setting,
 * sometimes translate it, store it under a parameter name, and trace it on success. A read failure
 * is skipped and reported as success, while a store failure is returned. ConfigurePublicAPI
 * separately installs or removes the public API for older 4.x products and records the choice in
 * the product's XML file, and LoadConfigurationFromURL feeds a remote config file to IParameters.
 * All collaborators are obtained from ObjectProvider on each call.
 */
using System;
using System.IO;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.Download;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using System.Linq;
using QUADARIO.EikonDM.Controller.PublicAPI;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Tools.Extension;

namespace QUADARIO.EikonDM.Configuration
{
    partial class ConfigurationManagerEx : IConfigurationManager
    {
        #region Interface

        /// <summary>
        /// Returns ErrorCode.NONE even when loaders fail, because the two loaders return nothing
        /// and the UpdateParameters result is discarded. Only a RecoverSource failure reaches the
        /// caller.
        /// </summary>
        public int LoadCurrentConfiguration()
        {
            var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();

            if (currentProduct == null)
            {
                // With no current product nothing is loaded or pushed, and the call still reports
                // success.
                return ErrorCode.NONE;
            }

            // RecoverSource must succeed before anything is read. Otherwise its code is returned
            // unchanged and neither the store nor IParameters is touched.
            var getSourceErrCode = ObjectProvider.GetInstance<ISettingProvider>().RecoverSource();
            if (getSourceErrCode != ErrorCode.NONE)
            {
                return getSourceErrCode;
            }

            // handle Source type
            LoadInstallOptionsConfiguration();
            // Both loaders must run before UpdateParameters, because UpdateParameters only copies
            // what is already in _currentConfigDatabase at that moment.
            LoadRealtimeConfiguration();

            UpdateParameters();
            return ErrorCode.NONE;
        }
        #endregion

        #region Protected

        /// <summary>
        /// Accepts only http or https URIs and loads them only when the downloader reports the data
        /// as reachable. Any other case returns silently, so the caller never learns whether a
        /// config file was loaded.
        /// </summary>
        private static void LoadConfigurationFromURL(Uri inputURI)
        {
            using (BlocLog blocLog = new BlocLog("ConfigurationManagerEx.LoadConfigurationFromURL"))
            {
                if (!UriHelper.IsPathHttpOrHttps(inputURI))
                {
                    return;
                }

                var downloader = ObjectProvider.GetInstance<IDownloader>();
                var canGetData = downloader.CanGetData(inputURI.AbsoluteUri);
                if (!canGetData)
                {
                    return;
                }

                // The absolute form of the URI is passed both to the reachability check and to the
                // load, so both see the same string.
                ObjectProvider.GetInstance<IParameters>().LoadConfigFile(inputURI.AbsoluteUri);
            }
        }

        /// <summary>
        /// Returns -2 when the current product is not a Product4X or when the product's XML file
        /// cannot be loaded, updated or saved. Otherwise it returns ErrorCode.NONE, including for
        /// versions that are not supported, which are left untouched.
        /// </summary>
        protected virtual int ConfigurePublicAPI()
        {
            using (BlocLog blocLog = new BlocLog("ConfigurationManagerEx.ConfigurePublicAPI"))
            {
                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                if (product == null)
                {
                    return -2;
                }

                // Only versions strictly below this reference count as supported. For example,
                // 4.0.23999 passes, while 4.0.24000 and anything later take the early return
                // below. A MsiProductVersion the Version constructor cannot parse makes it throw.
                var referenceVersion = new Version("4.0.24000");
                var productVersion = new Version(product.EikonXml.MsiProductVersion);
                var isSupported = productVersion < referenceVersion;
                var logger = ObjectProvider.GetInstance<ILogger>();

                if (!isSupported)
                {
                    logger.Information("This version doesn't support PublicAPI: ", productVersion);
                    return ErrorCode.NONE;
                }

                // The INSTALL_3RDPARTIES_API parameter decides whether the API ends up installed.
                // Its string is turned into a bool by StringExtension.ToBoolean.
                var installThirdPartiesApi = StringExtension.ToBoolean(ObjectProvider.GetInstance<IParameters>().GetValue("INSTALL_3RDPARTIES_API"));
                logger.Information("INSTALL_3RDPARTIES_API bool value= {0}", installThirdPartiesApi);

                if (isSupported)
                {
                    var installer = new PublicAPIInstaller(product);
                    // Uninstall runs first in every supported case, so a true flag reinstalls from
                    // scratch and a false flag leaves the API removed.
                    installer.Uninstall();
                    if (installThirdPartiesApi)
                    {
                        installer.Install();
                    }
                }

                // The string written into the XML feature mirrors the install decision: "true"
                // only when the flag is set on a supported version.
                var publicApiValue = installThirdPartiesApi && isSupported ? "true" : "false";

                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonXml eikonXml;
                // The XML is reloaded from disk at EikonXmlFile rather than taken from
                // product.EikonXml. If the load fails, the installer has already run, so the
                // install state and the stored feature value can differ.
                if (!xmlSerializer.TryLoad<EikonXml>(product.ProductInfo.Paths.EikonXmlFile, out eikonXml))
                {
                    logger.Warning("Cannot load xml document from [{0}]", product.ProductInfo.Paths.EikonXmlFile);
                    return -2;
                }

                // The first feature whose Name equals "PublicAPI" exactly, case included, is
                // updated. A file without it returns -2 without saving.
                var publicApiFeature = eikonXml.Features.FirstOrDefault(item => item.Name == "PublicAPI");
                if (publicApiFeature == null)
                {
                    logger.Warning("Cannot read PublicAPI information");
                    return -2;
                }

                publicApiFeature.Value = publicApiValue;
                // The feature change reaches disk only through this Save. A false result means the
                // file keeps its previous PublicAPI value.
                if (xmlSerializer.Save<EikonXml>(product.ProductInfo.Paths.EikonXmlFile, eikonXml))
                {
                    return ErrorCode.NONE;
                }

                logger.Warning("Cannot update PublicAPI information.");
                return -2;
            }
        }

        /// <summary>
        /// Copies every entry of _currentConfigDatabase into IParameters and always returns
        /// ErrorCode.NONE. An empty store only logs an information message.
        /// </summary>
        protected virtual int UpdateParameters()
        {
                using (BlocLog blocLog = new BlocLog("ConfigurationManagerEx.UpdateParameters"))
                {
                    if (_currentConfigDatabase.Count <= 0)
                    {
                        ObjectProvider.GetInstance<ILogger>().Information("The parameter value was not set.");
                        return ErrorCode.NONE;
                    }
                    IParameters parameter = ObjectProvider.GetInstance<IParameters>();

                    // Entries are written in ascending key order, so the SetValue calls happen in
                    // the same sequence on every run whatever the store's own enumeration order
                    // is. Each value is written with "n/a" as the third argument, and no outcome
                    // of SetValue is checked.
                    foreach (var item in _currentConfigDatabase.OrderBy(i => i.Key))
                    {
                        string parameterName = item.Key;
                        string parameterValue = item.Value;
                        parameter.SetValue(parameterName, parameterValue, "n/a");
                    }

                    ObjectProvider.GetInstance<ILogger>().Trace("Complete to write configurations to parammeter.");

                    return ErrorCode.NONE;
                }

        }

        /// <summary>
		/// Local helper function, which loads data from configuration database.
		/// </summary>
		private void LoadInstallOptionsConfiguration()
		{
            // The three product paths go into the store under fixed names: InstallFolder as
            // INSTALLDIR, CacheFolder as LOCALCACHEFOLDER and SetupFolder as MSI_CACHE.
            string loadDIR, loadFOLDER, loadMSI;

            using (BlocLog blocLog = new BlocLog("ConfigurationManagerEx.LoadInstallOptionsConfiguration"))
            {
                var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                if (currentProduct == null)
                {
                    // Without a current product none of the three names is stored, and nothing is
                    // logged.
                    return;
                }

                var logger = ObjectProvider.GetInstance<ILogger>();

                loadDIR = currentProduct.ProductInfo.Paths.InstallFolder;
                loadFOLDER = currentProduct.ProductInfo.Paths.CacheFolder;
                loadMSI = currentProduct.ProductInfo.Paths.SetupFolder;
                // rc gathers the three store results through ErrorCode.AddErrorCode. Every value
                // is attempted even after an earlier one fails, and each trace line appears only
                // for a value that was stored.
                int rc = 0;
                int tempErrCode;

                //Load InstallDIR
                tempErrCode = SetCurrentConfigDBValue("INSTALLDIR", loadDIR);
                ErrorCode.AddErrorCode(ref rc, tempErrCode);

                if (tempErrCode == ErrorCode.NONE)
                {
                    logger.Trace("Load InstallOptions setting: INSTALLDIR = '{0}'", loadDIR);
                }

                tempErrCode = SetCurrentConfigDBValue("LOCALCACHEFOLDER", loadFOLDER);
                ErrorCode.AddErrorCode(ref rc, tempErrCode);
                if (tempErrCode == ErrorCode.NONE)
                {
                    logger.Trace("Load InstallOptions setting: LOCALCACHEFOLDER = '{0}'", loadFOLDER);
                }

                tempErrCode = SetCurrentConfigDBValue("MSI_CACHE", loadMSI);
                ErrorCode.AddErrorCode(ref rc, tempErrCode);
                if (tempErrCode == ErrorCode.NONE)
                {
                    logger.Trace("Load InstallOptions setting: MSI_CACHE = '{0}'", loadMSI);
                }

                // check that all settings was set successful
                if (rc != ErrorCode.NONE)
                {
                    // The method returns nothing, so this single error line is the only sign that
                    // one or more of the three values was not stored.
                    logger.Error("Cannot set InstallOptions setting to database.");
                }
            }
		}



        /// <summary>
        /// Local helper function, which loads realtime data from configuration database.
        /// </summary>
        protected virtual void LoadRealtimeConfiguration()
        {
            // Runs nine loaders in a fixed order. A failing loader does not stop the ones after
            // it. The combined code stays inside this method, so failures are visible only through
            // each loader's own logging.
            int errCode;

            using (BlocLog blocLog = new BlocLog("ConfigurationManagerEx.LoadRealtimeConfiguration"))
            {
                // variable to check that one of the subfunctions is unsuccessful
                errCode = ErrorCode.NONE;

                // load DBU settings
                var tempErrCode = LoadDBUConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load DACS settings
                tempErrCode = LoadDacsConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load Network settings
                tempErrCode = LoadNetworkConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load RFA settings
                tempErrCode = LoadRFAConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load Connection type settings
                tempErrCode = LoadConnectionTypeConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load Url's settings
                tempErrCode = LoadURLsConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load feeds settings
                tempErrCode = LoadFeedsConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load PlatformOptions settings
                tempErrCode = LoadPlatformConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

                // load ConfigureLogs settings
                tempErrCode = LoadLogsConfiguration();
                ErrorCode.AddErrorCode(ref errCode, tempErrCode);

            }
        }

        /// <summary>
        /// Local helper function, which loads data from configuration database.
        /// </summary>
        protected virtual int LoadLogsConfiguration()
        {
            // Calls eighteen log loaders in sequence and adds their codes with plain addition, not
            // AddErrorCode. The return value is only the result of LoadRDELogPath, not the sum.
            int errCode;
            ILogger logger;

            int locErrCode;
            int retErrCode;

            using (BlocLog blocLog = new BlocLog("ConfigurationManagerEx.LoadLogsConfiguration"))
            {
                // variable to check that one of the subfunctions is unsuccessful
                errCode = ErrorCode.NONE;

                logger = ObjectProvider.GetInstance<ILogger>();

                // Load ManageLogLocally
                errCode += LoadManageLogLocally();

                // Load KobraPIXLLog
                errCode += LoadKobraPIXLLog();

                // Load PlinkPIXLLog
                errCode += LoadPlinkPIXLLog();

                // Load RFAKobraLogEnabled
                errCode += LoadRFAKobraLogEnabled();

                // Load RFAPlinkLogEnabled
                errCode += LoadRFAPlinkLogEnabled();


                // Load PIXL Recorder launch
                errCode += LoadPIXLRecorderActivated();

                // Load TSILogLevel
                errCode += LoadTSILogLevel();


                // Load KobraTracesLevel
                errCode += LoadKobraTracesLevel();

                // Load KobraProviderDump
                errCode += LoadKobraProviderDump();

                // Load OfficeTracesLevel						
                errCode += LoadPLINKLogLevel();

                // Load ADFINXRTLogLevel
                errCode += LoadAdfinXrtLogLevel();

                // Load DesktopAgentLogEnabled
                errCode += LoadDesktopAgentLogEnabled();

                // Load KobraPerfStat LogLevel
                errCode += LoadKobraPerfStatLogLevel();

                // Load CalculatorsLog
                errCode += LoadCalculatorsLog();

                // Load ChartsLogLevel
                errCode += LoadChartsLog();

                // Load TASLogLevel
                errCode += LoadTASLog();

                // Load RPLUSLog
                errCode += LoadRPLUSLog();

                // Load RDE Log Path
                locErrCode = LoadRDELogPath();
                // The RDE log path result is kept apart in locErrCode because it alone becomes the
                // method's return value.
                errCode += locErrCode;

                // The error is logged only when the sum is negative, as the -2 codes used in this
                // class make it. For example, a -2 from LoadRDELogPath alone both logs here and is
                // returned, while a failure elsewhere only logs.
                if (errCode < 0)
                {
                    logger.Error("Cannot set some ConfigureLogs settings to database.");
                }
                // Any failure from the other seventeen loaders is dropped from the returned value.
                retErrCode = locErrCode;
            }

            return retErrCode;
        }

        /// <summary>
        /// Shows the pattern most loaders below share. A failed read from the "Machine" scope
        /// returns ErrorCode.NONE and stores nothing, while a failed store returns its own code.
        /// The fallback here is the parameter default for MANAGE_LOGS_LOCALLY, where most other
        /// loaders fall back to an empty string.
        /// </summary>
        protected virtual int LoadManageLogLocally()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            var parameter = ObjectProvider.GetInstance<IParameters>();
            string managedLogLocaly;
            var errCode = provider.GetValueEx("Machine", SettingName.RDMC_LOGS_MANAGE_LOGS_LOCALLY, out managedLogLocaly, parameter.GetVariableDefaultValue("MANAGE_LOGS_LOCALLY"));

            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("MANAGE_LOGS_LOCALLY", managedLogLocaly);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: MANAGE_LOGS_LOCALLY = '{0}'", managedLogLocaly);

                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// The raw filter read from the setting is translated by LoadPIXLActivateValue before it is
        /// stored. The trace shows the raw value, so "Error Warning" is stored as "warning" but
        /// traced as 'Error Warning'.
        /// </summary>
        protected virtual int LoadKobraPIXLLog()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadKOBRA;
            var errCode = provider.GetValueEx("Machine", SettingName.COMMON_PIXL_KOBRA_LOG_FILTER, out loadKOBRA, String.Empty);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("KOBRA_PIXL_LOG", LoadPIXLActivateValue(loadKOBRA));
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: KOBRA_PIXL_LOG = '{0}'", loadKOBRA);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Same translation as the Kobra loader, applied to the Powerlink filter and stored as
        /// PLINK_PIXL_LOG. The trace again shows the untranslated value.
        /// </summary>
        protected virtual int LoadPlinkPIXLLog()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadPlink;

            var errCode = provider.GetValueEx("Machine", SettingName.COMMON_PIXL_POWERLINK_LOG_FILTER, out loadPlink, String.Empty);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("PLINK_PIXL_LOG", LoadPIXLActivateValue(loadPlink));
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: PLINK_PIXL_LOG = '{0}'", loadPlink);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Stores the RFA activation value exactly as read, with no translation. An empty fallback
        /// is stored as an empty string.
        /// </summary>
        protected virtual int LoadRFAKobraLogEnabled()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadRFAKobraLogs;
            var errCode = provider.GetValueEx("Machine", SettingName.COMMON_PIXL_KOBRA_LOG_RFALOGACTIVATED, out loadRFAKobraLogs, String.Empty);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("RFA_KOBRA_LOG_ENABLED", loadRFAKobraLogs);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: RFA_KOBRA_LOG_ENABLED = '{0}'", loadRFAKobraLogs);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Same as the Kobra RFA loader, but for the Powerlink setting and the
        /// RFA_PLINK_LOG_ENABLED name.
        /// </summary>
        protected virtual int LoadRFAPlinkLogEnabled()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadRFAPlinkLogs;
            var errCode = provider.GetValueEx("Machine", SettingName.COMMON_PIXL_POWERLINK_LOG_RFALOGACTIVATED, out loadRFAPlinkLogs, String.Empty);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("RFA_PLINK_LOG_ENABLED", loadRFAPlinkLogs);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: RFA_PLINK_LOG_ENABLED = '{0}'", loadRFAPlinkLogs);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        protected virtual int LoadPIXLRecorderActivated()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string recorderActivated;
            // The setting is named by a literal string here instead of a SettingName constant, so
            // a rename in SettingName does not reach it.
            var errCode = provider.GetValueEx("Machine", "COMMON.PIXL.DEFAULT.RECORDER.ACTIVATED", out recorderActivated, String.Empty);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("PIXL_RECORDER_ACTIVATED", recorderActivated);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: {0} = '{1}'", "PIXL_RECORDER_ACTIVATED", recorderActivated);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Splits one TSI log-level string into three "true"/"false" values using case-sensitive
        /// substring checks. For example, "info error" gives INFO true, DATA false and ERROR true,
        /// and an empty fallback gives all three false. Any word containing "info", such as
        /// "information", also sets INFO.
        /// </summary>
        protected virtual int LoadTSILogLevel()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadTSI;
            var errCode = provider.GetValueEx("Machine", SettingName.TIMESERIES_TSI_LOGGER_LOG_LEVEL, out loadTSI, String.Empty);
            // init function return value
            int rc = 0;

            // All three values are stored even when one store fails. rc is the sum of the three
            // store codes, so any failure makes it differ from a clean result.
            if (errCode == ErrorCode.NONE)
            {
                // parse result from string
                string loadTSILogLevelInfo = loadTSI.Contains("info") ? "true" : "false";
                // save parsed value to dictionary
                errCode = SetCurrentConfigDBValue("TSI_LOG_LEVEL_INFO", loadTSILogLevelInfo);
                // check that setting was set successful
                rc += errCode;
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: TSI_LOG_LEVEL_INFO = '{0}'", loadTSILogLevelInfo);
                }

                string loadTSILogLevelData = loadTSI.Contains("data") ? "true" : "false";
                errCode = SetCurrentConfigDBValue("TSI_LOG_LEVEL_DATA", loadTSILogLevelData);
                rc += errCode;
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: TSI_LOG_LEVEL_DATA = '{0}'", loadTSILogLevelData);
                }

                string loadTSILogLevelError = loadTSI.Contains("error") ? "true" : "false";
                errCode = SetCurrentConfigDBValue("TSI_LOG_LEVEL_ERROR", loadTSILogLevelError);
                rc += errCode;
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: TSI_LOG_LEVEL_ERROR = '{0}'", loadTSILogLevelError);
                }
                return rc;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// The level comes from LoadKobraTraceLogLevel, not from a direct setting read. If that
        /// helper fails, nothing is stored and ErrorCode.NONE is returned.
        /// </summary>
        protected virtual int LoadKobraTracesLevel()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadKobraLogLevel;
            var errCode = LoadKobraTraceLogLevel(out loadKobraLogLevel);

            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("KOBRA_TRACES_LEVEL", loadKobraLogLevel);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: KOBRA_TRACES_LEVEL = '{0}'", loadKobraLogLevel);
                }
                
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Stores the startup-dump setting exactly as read, under KOBRA_PROVIDER_DUMP.
        /// </summary>
        protected virtual int LoadKobraProviderDump()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadKobraDump;
            var errCode = provider.GetValueEx("Machine", SettingName.KOBRA_TRACE_DUMPXMLCONFIGATSTARTUP, out loadKobraDump, String.Empty);

            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("KOBRA_PROVIDER_DUMP", loadKobraDump);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: KOBRA_PROVIDER_DUMP = '{0}'", loadKobraDump);
                }

                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// The Powerlink level is taken from LoadOfficeTraceLogLevel and stored as PLINK_LOG_LEVEL.
        /// A failure in that helper is treated like a skipped read.
        /// </summary>
        protected virtual int LoadPLINKLogLevel()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadOfficeLevel;
            var errCode = LoadOfficeTraceLogLevel(out loadOfficeLevel);

            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("PLINK_LOG_LEVEL", loadOfficeLevel);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: PLINK_LOG_LEVEL = '{0}'", loadOfficeLevel);
                }

                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Stores the real-time log level as read, under ADFINXRT_LOG_LEVEL.
        /// </summary>
        protected virtual int LoadAdfinXrtLogLevel()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadXrtLevel;
            var errCode = provider.GetValueEx("Machine", SettingName.COMMON_ADFINXREALTIME_LOG_LEVEL, out loadXrtLevel, String.Empty);

            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("ADFINXRT_LOG_LEVEL", loadXrtLevel);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: ADFINXRT_LOG_LEVEL = '{0}'", loadXrtLevel);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Stores the desktop agent log flag as read, under DESKTOPAGENT_LOG_ENABLED.
        /// </summary>
        protected virtual int LoadDesktopAgentLogEnabled()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadDesktopLogs;
            var errCode = provider.GetValueEx("Machine", SettingName.KOBRA_APPLICATION_TRADE_DESKTOPAGENT_LOGENABLED, out loadDesktopLogs, String.Empty);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("DESKTOPAGENT_LOG_ENABLED", loadDesktopLogs);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: DESKTOPAGENT_LOG_ENABLED = '{0}'", loadDesktopLogs);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        protected virtual int LoadKobraPerfStatLogLevel()
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            string PerfStatLevel;
            // Unlike its neighbours, this read falls back to "0" rather than an empty string. The
            // value is converted by LoadPerfStatLevel before storing, while the trace shows the
            // raw value.
            var errCode = provider.GetValueEx("Machine", SettingName.KOBRA_TRACE_PERFSTAT_LEVEL, out PerfStatLevel, "0");

            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("KOBRA_PERFSTAT_LOG_LEVEL", LoadPerfStatLevel(PerfStatLevel));
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: KOBRA_PERFSTAT_LOG_LEVEL = '{0}'", PerfStatLevel);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Gets the level from LoadCalculatorsLogLevel. A failure there stores nothing and reports
        /// success.
        /// </summary>
        protected virtual int LoadCalculatorsLog()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadCALCULATORSLevel;
            var errCode = LoadCalculatorsLogLevel(out loadCALCULATORSLevel);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("CALCULATORS_LOG", loadCALCULATORSLevel);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: CALCULATORS_LOG = '{0}'", loadCALCULATORSLevel);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Gets the level from LoadChartsLogLevel and stores it under CHARTS_LOG_LEVEL. A helper
        /// failure is skipped like a failed read.
        /// </summary>
        protected virtual int LoadChartsLog()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadCHARTSLevel;

            var errCode = LoadChartsLogLevel(out loadCHARTSLevel);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("CHARTS_LOG_LEVEL", loadCHARTSLevel);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: CHARTS_LOG_LEVEL = '{0}'", loadCHARTSLevel);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Gets the level from LoadTASLogLevel and stores it under TAS_LOG_LEVEL, using the same
        /// skip-on-read-failure rule.
        /// </summary>
        protected virtual int LoadTASLog()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadTASLevel;
            var errCode = LoadTASLogLevel(out loadTASLevel);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("TAS_LOG_LEVEL", loadTASLevel);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: TAS_LOG_LEVEL = '{0}'", loadTASLevel);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        protected virtual int LoadRPLUSLog()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            String loadRPLUSLevel;

            // When LoadRPLUSLogsLevel returns -2 for an unrecognised registry combination, nothing
            // is stored and ErrorCode.NONE is returned. The mismatch then shows only in that
            // helper's error log.
            var errCode = LoadRPLUSLogsLevel(out loadRPLUSLevel);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("RPLUS_LOG_LEVEL", loadRPLUSLevel);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: RPLUS_LOG_LEVEL = '{0}'", loadRPLUSLevel);
                }
                return errCode;
            }

            return ErrorCode.NONE;
        }

        /// <summary>
        /// Unlike the other loaders, a failure to find the log folder is returned, not swallowed.
        /// This is the code LoadLogsConfiguration hands back to its caller.
        /// </summary>
        protected virtual int LoadRDELogPath()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            string loadRDELogPath;

            var errCode = LoadLogFolder(out loadRDELogPath);
            if (errCode == ErrorCode.NONE)
            {
                errCode = SetCurrentConfigDBValue("RDE_LOG_PATH", loadRDELogPath);
                if (errCode == ErrorCode.NONE)
                {
                    logger.Trace("Load ConfigureLogs setting: RDE_LOG_PATH = '{0}'", loadRDELogPath);
                }
            }
            return errCode;
        }

        /// <summary>
        /// Upper-cases the filter and matches it against fixed word sequences, so both word order
        /// and single spacing matter. For example, "error warning info" gives "info", "" gives
        /// "none", and "WARNING ERROR" hits the default branch, which logs an error and returns
        /// "none". levelValue must not be null because ToUpper is called on it.
        /// </summary>
        protected virtual string LoadPIXLActivateValue(string levelValue)
        {
            var upperlevelValue = levelValue.ToUpper();
            var pixlActivateValue = "none";

            switch (upperlevelValue)
            {
                case "":
                    pixlActivateValue = "none";
                    break;
                case "ERROR":
                    pixlActivateValue = "error";
                    break;
                case "ERROR WARNING":
                    pixlActivateValue = "warning";
                    break;
                case "ERROR WARNING INFO":
                    pixlActivateValue = "info";
                    break;
                case "ALL":
                    pixlActivateValue = "all";
                    break;
                case "ALL MF_DUMP":
                    pixlActivateValue = "dump";
                    break;
                default:
                    ObjectProvider.GetInstance<ILogger>().Error("[PIXLActivate Log Setting] Found unexpected PIXLActivate Log setting [" + levelValue + "]");
                    break;
            }

            return pixlActivateValue;
        }

        /// <summary>
        /// Returns -2 with an empty folder when there is no current product, or when a Product4X's
        /// XML file cannot be loaded. Otherwise the folder is returned with ErrorCode.NONE.
        /// </summary>
        protected virtual int LoadLogFolder(out string logFolder)
        {
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (product == null)
            {
                logFolder = String.Empty;
                return -2;
            }

            var logger = ObjectProvider.GetInstance<ILogger>();

            if (!(product is Product4X))
            {
                // For products that are not Product4X, the comparison folder is built by applying
                // GetParentDirectory to ConfigMachineFolder and combining the result with "Logs".
                var installFolder = product.ProductInfo.Paths.ConfigMachineFolder;
                var installRootFolder = Factory.ObjectProvider.GetInstance<Tools.IO.IDirectory>().GetParentDirectory(installFolder);
                var defaultLogFolder = Factory.ObjectProvider.GetInstance<Tools.IO.IPath>().Combine(installRootFolder, "Logs");

                var currentLog = product.ProductInfo.Paths.LogsFolder;
                // Both branches return LogsFolder unchanged. The comparison only decides whether
                // the custom-folder trace is written, using a case-sensitive StartsWith.
                if (!currentLog.StartsWith(defaultLogFolder))
                {
                    logger.Trace("Use custom 'LogFolder' setting from Eikon 3.x.");
                    logFolder = currentLog;
                }
                else
                {
                    logFolder = currentLog;
                }

                return ErrorCode.NONE;
            }
            else
            {
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonXml report;
                if (!xmlSerializer.TryLoad<EikonXml>(product.ProductInfo.Paths.EikonXmlFile, out report))
                {
                    logFolder = String.Empty;
                    return -2;
                }

                // For Product4X, the folder comes from the LogFolder value in the product's XML
                // file, not from ProductInfo.Paths.
                logFolder = report.LogFolder;

            }
            return ErrorCode.NONE;
        }



        /// <summary>
        /// Derives one RPLUS level name from five registry EnableLogging values. It starts from the
        /// RPLUS_LOG_LEVEL parameter, and that value is what remains whenever no rule below
        /// replaces it.
        /// </summary>
        protected virtual int LoadRPLUSLogsLevel(out string logValueReturn)
        {
            // Rplus configured setting (ORDERBK, IDXMOV, FLEXQUOTE, FLEXCHAIN, OTHERS)
            string orderBk;
            string idxMov = "0";
            string flexQuote = "0";
            string flexChain = "0";
            string others = "0";

            var retErrCode = ErrorCode.NONE;
            var regTool = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.Reg.IRegistryTool>();
            logValueReturn = ObjectProvider.GetInstance<IParameters>().GetValue("RPLUS_LOG_LEVEL");

            // A missing base key is not an error. It yields "custom" with ErrorCode.NONE, and no
            // subkey is read.
            if (!regTool.ExistKey(RPLUSLogsRegistryBase))
            {
                logValueReturn = "custom";
                return retErrCode;
            }

            // Each subkey path is the base string with the subkey name appended directly. The &&
            // chain stops reading after the first failed read, and any failed read ends in -2.
            var isReadInfo = regTool.ReadValue(RPLUSLogsRegistryBase + "OrderBk", "EnableLogging", out orderBk, openSubKeyWritable: false);
            isReadInfo = isReadInfo && regTool.ReadValue(RPLUSLogsRegistryBase + "IdxMov", "EnableLogging", out idxMov, openSubKeyWritable: false);
            isReadInfo = isReadInfo && regTool.ReadValue(RPLUSLogsRegistryBase + "FlexQuote", "EnableLogging", out flexQuote, openSubKeyWritable: false);
            isReadInfo = isReadInfo && regTool.ReadValue(RPLUSLogsRegistryBase + "FlexChain", "EnableLogging", out flexChain, openSubKeyWritable: false);
            isReadInfo = isReadInfo && regTool.ReadValue(RPLUSLogsRegistryBase + "Others", "EnableLogging", out others, openSubKeyWritable: false);

            if (isReadInfo)
            {
                // The five values must match a whole row exactly, read in the order
                // OrderBk/IdxMov/FlexQuote/FlexChain/Others. For example, "3/823/3/3/3" gives
                // "information" and "255/1847/4/4/4" gives "all", while a partial match such as
                // "3/3/3/3/3" falls through to the error branch.
                if (orderBk == "0" && idxMov == "0" && flexQuote == "0" && flexChain == "0" && others == "0")
                {
                    logValueReturn = "none";
                }
                else if (orderBk == "1" && idxMov == "1" && flexQuote == "1" && flexChain == "1" && others == "1")
                {
                    logValueReturn = "error";
                }
                else if (orderBk == "2" && idxMov == "275" && flexQuote == "2" && flexChain == "2" && others == "2")
                {
                    logValueReturn = "warning";
                }
                else if (orderBk == "3" && idxMov == "823" && flexQuote == "3" && flexChain == "3" && others == "3")
                {
                    logValueReturn = "information";
                }
                else if (orderBk == "255" && idxMov == "1847" && flexQuote == "4" && flexChain == "4" && others == "4")
                {
                    logValueReturn = "all";
                }
                // If all are empty (which we consider as blank)
                else if (orderBk == "" && idxMov == "" && flexQuote == "" && flexChain == "" && others == "")
                {
                    // When all five values are empty, the result is the RPLUS_LOG_LEVEL parameter
                    // again, which is the same value it started with.
                    logValueReturn = ObjectProvider.GetInstance<IParameters>().GetValue("RPLUS_LOG_LEVEL");
                }
                // RPLUS value doesn't match the check in RPLUS product
                else
                {
                    ObjectProvider.GetInstance<ILogger>().Error("[Rplus Logs Level] Found unexpected enable logging setting: OrderBk/IdxMov/FlexQuote/FlexChain/Others => [{0}/{1}/{2}/{3}/{4}]", orderBk, idxMov, flexQuote, flexChain, others);
                    // An unmatched combination keeps the parameter value in logValueReturn but
                    // returns -2. LoadRPLUSLog then stores nothing.
                    retErrCode = -2;
                }
            }
            else
            {
                retErrCode = -2;
            }


            return retErrCode;
        }
        #endregion
    }
}
