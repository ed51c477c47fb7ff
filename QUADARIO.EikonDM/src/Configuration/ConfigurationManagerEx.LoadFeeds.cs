/*
 * Reads logging levels, platform, feed, URL, connection-type and RFA settings from the registry,
 * the setting provider, IParameters, the traces XML document and an RFA file, and turns them into
 * normalized strings. The log-level loaders hand their string back through an out parameter. The
 * other loaders either store values in the shared _currentConfigDatabase dictionary through
 * SetCurrentConfigDBValue or set IParameters variables. Services are fetched from ObjectProvider
 * inside each method rather than held in fields. Most methods return 0 for success and -2 for
 * failure, and LoadFeedsConfiguration returns -120 when an alias list does not parse. Some steps
 * chain or depend on order: LoadPlatformConfiguration ends by calling LoadRDMCPVIServer,
 * LoadConnectionTypeConfiguration relies on GetProvidersConfiguration, and RecoverDacsEnabledValue
 * reads SESSION_MF back out of the same dictionary the earlier RFA steps write to.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Tools.Xml;
using QUADARIO.EikonDM.Utilities;
using System;
using System.Xml;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Configuration
{
    internal partial class ConfigurationManagerEx : IConfigurationManager
    {
        #region Protected Methods

        /// <summary>
        /// Maps the EnableLogging registry value under TASLogsRegistryBase to a named level,
        /// falling back to the TAS_LOG_LEVEL parameter. It returns 0 on success and -2 when the key
        /// exists without a usable value.
        /// </summary>
        protected virtual int LoadTASLogLevel(out string logValueReturn)
        {
            string logRawValueFromRegistry;
            int returnResult = 0;
            IRegistryTool registryTool = ObjectProvider.GetInstance<IRegistryTool>();

            // The parameter value is the starting result. It survives when EnableLogging is an
            // empty string, and it is also what the caller receives alongside a -2 return.
            logValueReturn = ObjectProvider.GetInstance<IParameters>().GetValue("TAS_LOG_LEVEL");

            //Check on the Registry
            //   TASLogsRegistryBase\EnableLogging
            Boolean keyExist = registryTool.ReadValue(TASLogsRegistryBase, "EnableLogging", out logRawValueFromRegistry);
            // When the value cannot be read, the code tells apart an absent key, which yields
            // "custom" and 0, from a present key that lacks the value, which yields -2.
            if (!keyExist)
            {
                if (!registryTool.ExistKey(TASLogsRegistryBase))
                    logValueReturn = "custom";
                else
                    returnResult = -2;
            }
            else
            {
                // Each digit maps to one name: for example, EnableLogging "3" gives "information"
                // and 0, and "4" gives "all".
                switch (logRawValueFromRegistry)
                {
                    // An empty registry value leaves the TAS_LOG_LEVEL parameter value untouched.
                    case "":
                        break;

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

                    // Any other value, such as "5", is logged and returns -2, while the output
                    // still holds the parameter value.
                    default:
                        ObjectProvider.GetInstance<ILogger>().Error("[Time&Sales (TSA) Logs Level] Found unexpected setting: EnableLogging ='{0}'", logRawValueFromRegistry);
                        returnResult = -2;
                        break;
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Uses the same rules as LoadTASLogLevel, but against ChartsLogsRegistryBase, the
        /// CHARTS_LOG_LEVEL parameter and its own error prefix, so a change to one usually belongs
        /// in both.
        /// </summary>
        protected virtual int LoadChartsLogLevel(out string logValueReturn)
        {
            string logRawValueFromRegistry;
            int returnResult = 0;
            IRegistryTool registryTool = ObjectProvider.GetInstance<IRegistryTool>();

            logValueReturn = ObjectProvider.GetInstance<IParameters>().GetValue("CHARTS_LOG_LEVEL");

            //Check on the Registry
            //   ChartsLogsRegistryBase\EnableLogging
            Boolean keyExist = registryTool.ReadValue(ChartsLogsRegistryBase, "EnableLogging", out logRawValueFromRegistry);
            // If the key is absent the result is "custom" with 0; if the key is present but
            // EnableLogging is missing, the result is -2 and the output keeps the parameter value.
            if (!keyExist)
            {
                if (!registryTool.ExistKey(ChartsLogsRegistryBase))
                    logValueReturn = "custom";
                else
                    returnResult = -2;
            }
            else
            {
                switch (logRawValueFromRegistry)
                {
                    case "":
                        break;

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

                    default:
                        ObjectProvider.GetInstance<ILogger>().Error("[Charts Log Level] Found unexpected setting: EnableLogging ='{0}'", logRawValueFromRegistry);
                        returnResult = -2;
                        break;
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Reads the Severity and LogModules values under CalculatorLogsRegistryBase and turns the
        /// pair into a level name. If both values are empty it defers to the CALCULATORS_LOG
        /// parameter. Any other pair, or a failed read, gives -2 with an empty output.
        /// </summary>
        protected virtual int LoadCalculatorsLogLevel(out string logValueReturn)
        {
            string severity;
            // This placeholder is what remains when the Severity read fails, because the
            // LogModules read is then skipped and found stays false.
            string logModulesName = "?";
            int returnResult = 0;
            // The output starts empty, so every -2 path returns an empty string.
            logValueReturn = string.Empty;
            IRegistryTool registryTool = ObjectProvider.GetInstance<IRegistryTool>();

            // The && short-circuits, so LogModules is only read once Severity has been found.
            var found = registryTool.ReadValue(CalculatorLogsRegistryBase, "Severity", out severity);
            found = found && registryTool.ReadValue(CalculatorLogsRegistryBase, "LogModules", out logModulesName);

            if (found)
            {
                //   CalculatorLogsRegistryBase\Severity
                //   CalculatorLogsRegistryBase\LogModules
                // 1) Check the Registry
                // 1.1) None
                if (severity == "0" && logModulesName == string.Empty)
                    logValueReturn = "none";
                else if (severity == "4" && logModulesName == "Engine")
                    logValueReturn = "business";
                else if (severity == "5" && logModulesName == "All")
                    logValueReturn = "framework";
                else if (severity == "" && logModulesName == "")
                    // 2) Check in the parameters.xml
                    logValueReturn = ObjectProvider.GetInstance<IParameters>().GetValue("CALCULATORS_LOG");
                else
                {
                    // A mismatched pair, for example severity "4" with logModules "All", lands
                    // here, is logged and returns -2.
                    ObjectProvider.GetInstance<ILogger>().Error("[Calculators Log Setting] Found unexpected setting: severity ='{0}' / logModules = '{1}",
                        severity, logModulesName);
                    returnResult = -2;
                }
            }
            else
                returnResult = -2;

            return returnResult;
        }

        /// <summary>
        /// Passes levels "0" to "3" through unchanged and maps anything else to "0" with an error
        /// log. A null input also reaches the default branch, because it matches no case label.
        /// </summary>
        protected virtual string LoadPerfStatLevel(string levelValue)
        {
            switch (levelValue)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                    return levelValue;                    
                default:
                    // Because this default is returned, the caller always receives one of the four
                    // accepted levels.
                    string levelValueDefault = "0";
                    ObjectProvider.GetInstance<ILogger>().Error("[Performance Log Setting] Found unexpected Performance Log Level [" + levelValue + "]. Setting it to [" + levelValueDefault + "]");
                    return levelValueDefault;
            }            
        }

        /// <summary>
        /// Get the current Office trace log level.
        /// </summary>
        /// <returns>0 success and -2 failed</returns>
        protected virtual int LoadOfficeTraceLogLevel(out string traceLogLevel)
        {
            // Without a current product there is no level at all: the output is empty and the
            // method returns -2.
            Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (currentProduct == null)
            {
                traceLogLevel = string.Empty;
                return -2;
            }

            // This warning level is the fallback. When the traces document is missing it is
            // returned as "2" with success, without passing through OfficeTraceConvertLevelToNum.
            traceLogLevel = "2";//Warning

            IXmlDocument tracesDocument = GetTracesXmlDocument();
            if (tracesDocument == null)
                return 0;
            string plink;
            
            string pangea = string.Empty;
            // A non-empty POWERLINK_LOGS_LEVEL machine setting takes precedence over Traces.xml.
            ObjectProvider.GetInstance<ISettingProvider>().GetValueEx("Machine", SettingName.POWERLINK_LOGS_LEVEL, out plink, string.Empty);
            if (!string.IsNullOrEmpty(plink))
                pangea = GetPlinkLogsLevelAlphabet(plink);
            // GetPlinkLogsLevelAlphabet always returns a single letter, so any non-empty PowerLink
            // setting bypasses the XML lookup. Otherwise the Filter/Level of the OFFICE_LOGGER
            // trace source is read.
            string level = string.IsNullOrEmpty(pangea) ? tracesDocument.GetNodeChildText("TraceSourcesList/TraceSource[SourceName='OFFICE_LOGGER']/Filter/Level", "n/a") : pangea;
            // "n/a" is the fallback given to GetNodeChildText, so here it marks a missing node
            // rather than a real level.
            if (level == "n/a")
            {
                ObjectProvider.GetInstance<ILogger>().Warning("[KobraTrace Log Setting] Not found Office Trace log level setting in Traces.xml.");
                level = "2"; //default is warning logs level
            }

            // The level can be a PowerLink letter, the raw XML text or the default "2". It is
            // rewritten in place before it becomes the output.
            OfficeTraceConvertLevelToNum(ref level);

            traceLogLevel = level;

            return 0;
        }

        /// <summary>
        /// Turns a numeric PowerLink severity string into one of the letters E, W, I, D or V, and
        /// returns "I" after logging an error for any unmatched number.
        /// </summary>
        protected virtual string GetPlinkLogsLevelAlphabet(string inputString)
        {
            short iPlink;
            // The TryParse result is ignored. Text that is not a number, or that lies outside the
            // short range, leaves iPlink at 0 and is then matched as the number 0.
            short.TryParse(inputString, out iPlink);
            // "I" is kept when no case matches, so the caller never receives an empty string.
            string returnString = "I";
            switch (iPlink)
            {
                case (short)PlinkLogSeverity.Error:
                    returnString = "E";
                    break;
                case (short)PlinkLogSeverity.Warning:
                    returnString = "W";
                    break;
                case (short)PlinkLogSeverity.Info:
                    returnString = "I";
                    break;
                case (short)PlinkLogSeverity.Debug:
                    returnString = "D";
                    break;
                case (short)PlinkLogSeverity.Verbose:
                    returnString = "V";
                    break;
                default:
                    ObjectProvider.GetInstance<ILogger>().Error("[Plink Log Setting] Found unexpected PowerLink Log Level [" + inputString + "]");
                    break;
            }
            return returnString;
        }

        /// <summary>
        /// Get the current Kobra trace log level.
        /// </summary>
        /// <returns>0 success and -2 failed</returns>
        protected virtual int LoadKobraTraceLogLevel(out string traceLogLevel)
        {
            // Unlike the Office loader, a missing product or a missing traces document both fail
            // with -2 and an empty output.
            Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (currentProduct == null)
            {
                traceLogLevel = string.Empty;
                return -2;
            }

            IXmlDocument tracesDocument = GetTracesXmlDocument();
            if (tracesDocument == null)
            {
                traceLogLevel = string.Empty;
                return -2;
            }

            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            // Only the DefaultFilter level counts here. When it is missing, the method logs an
            // error and returns -2.
            string level = tracesDocument.GetNodeChildText("TraceSourcesList/DefaultFilter/Level", "n/a");
            if (level == "n/a")
            {
                traceLogLevel = string.Empty;
                logger.Error("[KobraTrace Log Setting] Not found KobraTrace log level setting in Traces.xml.");
                return -2;
            }

            //Kobra trace "-1" = no permanent logging (can be activated by Console).
            // setting disabled
            switch (level)
            {
                // "-1" and an empty level both become "disabled", and "0" to "4" pass through
                // unchanged.
                case "-1":
                case "":
                    traceLogLevel = "disabled";
                    break;

                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                    traceLogLevel = level;
                    break;

                // An unexpected level such as "7" is logged as a warning and becomes "disabled",
                // but the method still reports success.
                default:
                    logger.Warning("Found unexpected Kobra Trace level [" + level + "]. Set new value to 'disabled'.");
                    traceLogLevel = "disabled";
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Update platformConfig 
        /// </summary>
        /// <returns>0 success, -2 failure</returns>
        protected virtual int LoadPlatformConfiguration()
        {
            // BlocLog wraps the whole load in a named logging scope that is disposed on every
            // return path.
            using (BlocLog bloc = new BlocLog("ConfigurationManagerEx.LoadPlatformConfiguration"))
            {
                string paramValue;

                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                ISettingProvider settingProvider = ObjectProvider.GetInstance<ISettingProvider>();

                //Load setting _platformConfig from env variable and persit it.
                int result = settingProvider.GetValueEx("Machine", SettingName.RDMC_PLATFORMCONFIG, out paramValue, "??");

                // The store steps run only when the provider returns 0 for RDMC_PLATFORMCONFIG.
                // "??" is the default passed for that read.
                if (result == 0)
                {
                    // The value is uppercased before both the known-platform check and the store,
                    // so lower-case input is kept in upper case.
                    paramValue = paramValue.ToUpper(); //ensure the value in uppercase.

                    // An unknown platform only produces a warning; the value is still stored.
                    if (!ThisPlatformKnown(paramValue))
                        logger.Warning("Found unknown platform config parameter => " + paramValue);

                    // The same value goes under two keys, _platformConfig and PLATFORM. Their
                    // result codes only decide whether the trace lines are written.
                    result = SetCurrentConfigDBValue("_platformConfig", paramValue);
                    if (result == 0)
                        logger.Trace("Load ConfigureURLs setting: _platformConfig = '{0}'", paramValue);

                    result = SetCurrentConfigDBValue("PLATFORM", paramValue);
                    if (result == 0)
                        logger.Trace("Load ConfigureURLs setting: PLATFORM = '{0}'", paramValue);
                }

                // The result is overwritten here, so the returned code reflects only the PVIE
                // server step; a failed platform read just skips the two stores.
                result = LoadRDMCPVIServer();

                return result;
            }
        }

        /// <summary>
        /// Reads the RDMC_PVIESERVER machine setting and stores it under _PVIEServer, returning the
        /// provider's code on failure or the store's code otherwise.
        /// </summary>
        protected virtual int LoadRDMCPVIServer()
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            //Load setting RDMC_PVIESERVER from env variable and persit it.
            ISettingProvider settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
            string paramValue;
            int result = settingProvider.GetValueEx("Machine", SettingName.RDMC_PVIESERVER, out paramValue, "??");

            // A non-zero provider code is returned as is, and the config database is left
            // unchanged.
            if (result != 0)
                return result;

            result = SetCurrentConfigDBValue("_PVIEServer", paramValue);
            if (result == 0)
                logger.Trace("Load ConfigureURLs setting: _PVIEServer = '{0}'", paramValue);

            return result;
        }


        /// <summary>
        /// Update feedsXML
        /// </summary>
        /// <returns>0 success, -120 failure</returns>
        protected virtual int LoadFeedsConfiguration()
        {
            // Pairs each Kobra alias with the PowerLink alias that has the same realservice. Eight
            // named services become pairs of IParameters variables, and all other services become
            // feed elements of a document stored as FEEDNAMES. The method then records extended
            // keyletters and fixed default feed names.
            using (BlocLog bloc = new BlocLog("ConfigurationManagerEx.LoadFeedsConfiguration"))
            {
                String paramValue, paramValue2;

                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                ISettingProvider settingProvider = ObjectProvider.GetInstance<ISettingProvider>();

                // A fresh document comes from the factory instance. The feeds root is built now
                // but attached only after the loop.
                IXmlDocument document = ObjectProvider.GetInstance<IXmlDocument>().Create();
                IXmlNode rootFeeds = document.CreateNode(XmlNodeType.Element, "feeds", null);

                // Here we want the local values, not the ones in Document Manager
                settingProvider.GetValueEx("LocalOverride", KOBRA_ALIASES, out paramValue, "<ALIASES></ALIASES>");
                // Both alias lists are read from the LocalOverride scope, with an empty ALIASES
                // element as the default.
                settingProvider.GetValueEx("LocalOverride", POWERLINK_ALIASES, out paramValue2, "<ALIASES></ALIASES>");

                logger.Trace("kobraAliasesText={0}", paramValue);
                logger.Trace("powerlinkAliasesText={0}", paramValue2);

                // If either text fails to parse to a document, the method returns -120 before any
                // parameter has been changed.
                var kobraAliases = ObjectProvider.GetInstance<IXmlDocument>().LoadXml(paramValue);
                var plinkAliases = ObjectProvider.GetInstance<IXmlDocument>().LoadXml(paramValue2);

                if (kobraAliases == null)
                    return -120;

                if (plinkAliases == null)
                    return -120;

                // Only ALIAS elements directly under the Kobra root element are visited.
                var aliases = kobraAliases.SelectNodes("./ALIAS");
                foreach (IXmlNode alias in aliases)
                {
                    // A missing name or realservice attribute reads as empty and is skipped with
                    // an error log, so a blank keyletter or feed name is never stored.
                    var keyletter = alias.GetAttributeValue("name", "");
                    var feedname = alias.GetAttributeValue("realservice", "");

                    logger.Trace("Kobra keyletter [{0}] found for [{1}]", keyletter, feedname);
                    if (string.IsNullOrEmpty(keyletter))
                    {
                        logger.Error("Empty keyLetter found in {0}", KOBRA_ALIASES);
                        continue;
                    }
                    if (string.IsNullOrEmpty(feedname))
                    {
                        logger.Error("Empty feedName found in {0}", KOBRA_ALIASES);
                        continue;
                    }

                    // The PowerLink entry is matched by realservice, and the first match wins. A
                    // service without a PowerLink entry is skipped entirely: it gets no feed
                    // element and sets no variables.
                    var plinkNode = plinkAliases.SelectSingleNode("./ALIAS[@realservice='" + feedname + "']");
                    if (plinkNode == null)
                    {
                        logger.Error("Service '{0}' not found in {1}", feedname, POWERLINK_ALIASES);
                        continue;
                    }

                    var alias2 = plinkNode.GetAttributeValue("name", string.Empty);
                    logger.Trace("Powerlink alias [{0}] found for [{1}]", alias2, feedname);


                    // Keyletter "Q" only sets IDN_FEEDNAME and bypasses the switch, so it never
                    // yields a feed element or named variables. It still needs a PowerLink match
                    // to get this far.
                    if (keyletter == "Q")
                    {
                        logger.Trace("-> Default IDN keyletter");
                        parameters.SetVariableValue("IDN_FEEDNAME", feedname, true);
                        continue;
                    }

                    // Each of these eight services writes its own KEYLETTER and ALIAS variables
                    // and is left out of the feeds document.
                    switch (feedname)
                    {
                        case TULLET_REALSERVICE:
                            logger.Trace("-> Tullet feed information");
                            parameters.SetVariableValue("PLATFORM_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("PLATFORM_ALIAS", alias2, true);

                            break;

                        case GFI_REALSERVICE:
                            logger.Trace("-> GFI feed information");
                            parameters.SetVariableValue("GFI_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("GFI_ALIAS", alias2, true);

                            break;

                        case REMATE_REALSERVICE:
                            logger.Trace("-> REMATE feed information");
                            parameters.SetVariableValue("REMATE_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("REMATE_ALIAS", alias2, true);


                            break;

                        case REMVAR_REALSERVICE:
                            logger.Trace("-> REMVAR feed information");
                            parameters.SetVariableValue("REMVAR_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("REMVAR_ALIAS", alias2, true);
                            break;

                        case HILL_REALSERVICE:
                            logger.Trace("-> HILL feed information");
                            parameters.SetVariableValue("HILL_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("HILL_ALIAS", alias2, true);
                            break;

                        case SIF_REALSERVICE:
                            logger.Trace("-> SIF feed information");
                            parameters.SetVariableValue("SIF_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("SIF_ALIAS", alias2, true);
                            break;

                        case ICAP_REALSERVICE:
                            logger.Trace("-> ICAP feed information");
                            parameters.SetVariableValue("ICAP_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("ICAP_ALIAS", alias2, true);
                            break;

                        case SUN_REALSERVICE:
                            logger.Trace("-> SUN feed information");
                            parameters.SetVariableValue("SUN_KEYLETTER", keyletter, true);
                            parameters.SetVariableValue("SUN_ALIAS", alias2, true);
                            break;

                        // Any other service is added as a feed element. For example, ALIAS name
                        // "X" realservice "SVC" with PowerLink name "P" gives feedname SVC,
                        // keyletter X and alias P.
                        default:
                            logger.Trace("-> Adding feed");
                            IXmlNode feed = document.CreateNode(XmlNodeType.Element, "feed", null);

                            IXmlNode feedName = document.CreateNode(XmlNodeType.Element, "feedname", null);
                            feedName.InnerText = feedname;
                            IXmlNode feedkeyLetter = document.CreateNode(XmlNodeType.Element, "keyletter", null);
                            feedkeyLetter.InnerText = keyletter;
                            IXmlNode feedalias = document.CreateNode(XmlNodeType.Element, "alias", null);
                            feedalias.InnerText = alias2;

                            feed.AppendChild(feedName);
                            feed.AppendChild(feedkeyLetter);
                            feed.AppendChild(feedalias);

                            rootFeeds.AppendChild(feed);
                            break;
                    }
                }

                // The root is appended after the loop, so empty alias lists still produce an empty
                // feeds element.
                document.AppendChild(rootFeeds);

                logger.Trace("FEEDNAMES will be set to [{0}]", document.InnerXml);
                // The whole document, including an empty feeds root, is handed to SetValueXML as
                // FEEDNAMES with "n/a" as the last argument.
                parameters.SetValueXML("FEEDNAMES", document.Instance, "n/a");

                //Extended Keyletters
                string extkeyletters;
                settingProvider.GetValueEx("LocalOverride", SettingName.KOBRA_KERNEL_ENVIRONMENTS_EFFIXEXTKEY, out extkeyletters, "?");
                logger.Trace("KOBRA/KERNEL/ENVIRONMENTS/EFFIXEXTKEY={0}", extkeyletters);
                // "?" is the default passed for the read, so EXTENDED_KEYLETTERS is only set when
                // the provider returned something else.
                if (extkeyletters != "?")
                    parameters.SetVariableValue("EXTENDED_KEYLETTERS", extkeyletters, true);

                // These eight FEEDNAME variables are always set to constant defaults, whatever the
                // alias lists contained; IDN_FEEDNAME is the only feed name taken from the
                // aliases.
                parameters.SetVariableValue("PLATFORM_FEEDNAME", DEFAULT_TULLET_FEEDNAME, true);
                parameters.SetVariableValue("GFI_FEEDNAME", DEFAULT_GFI_FEEDNAME, true);
                parameters.SetVariableValue("REMATE_FEEDNAME", DEFAULT_REMATE_FEEDNAME, true);
                parameters.SetVariableValue("REMVAR_FEEDNAME", DEFAULT_REMVAR_FEEDNAME, true);
                parameters.SetVariableValue("HILL_FEEDNAME", DEFAULT_HILL_FEEDNAME, true);
                parameters.SetVariableValue("SIF_FEEDNAME", DEFAULT_SIF_FEEDNAME, true);
                parameters.SetVariableValue("ICAP_FEEDNAME", DEFAULT_ICAP_FEEDNAME, true);
                parameters.SetVariableValue("SUN_FEEDNAME", DEFAULT_SUN_FEEDNAME, true);

                // Once both lists parse, the method returns 0 even if some aliases were skipped
                // with errors.
                return 0;
            }
        }

        /// <summary>
        /// Update INTRANET_OVERRIDE_FALLBACKFILE
        /// </summary>
        /// <returns>0 success, otherwise the setting provider's error</returns>
        protected virtual int LoadURLsConfiguration()
        {
            // Reads the intranet override fallback file setting and stores only its directory part
            // under INTRANET_OVERRIDE_FALLBACKFILE.
            using (BlocLog bloc = new BlocLog("ConfigurationManagerEx.LoadURLsConfiguration"))
            {
                // Load setting INTRANET_OVERRIDE_FALLBACKFILE for which we only keep the directory.
                string paramValue;
                int result =
                    ObjectProvider.GetInstance<ISettingProvider>().GetValueEx("Machine",
                        SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_FALLBACKFILE, out paramValue, string.Empty);
                // A provider failure is returned before anything is stored.
                if (result != 0)
                    return result;
                
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                // The directory part of the configured path is taken through the IPath service
                // before storing.
                paramValue = ObjectProvider.GetInstance<IPath>().GetDirectoryName(paramValue);
                // SetCurrentConfigDBValue always returns 0, so once the read succeeds this method
                // reports success.
                result = SetCurrentConfigDBValue("INTRANET_OVERRIDE_FALLBACKFILE", paramValue);

                logger.Trace("Load ConfigureURLs setting: INTRANET_OVERRIDE_FALLBACKFILE = '{0}'", paramValue);
                return result;
            }
        }

        /// <summary>
        /// Inserts the pair or replaces the existing value under the same key, so repeated loads
        /// never fail on duplicate keys. It always returns 0, so callers that check or add up its
        /// result always see 0.
        /// </summary>
        private int SetCurrentConfigDBValue(string name, string value)
        {
            if (_currentConfigDatabase.ContainsKey(name))
                _currentConfigDatabase[name] = value;
            else
                _currentConfigDatabase.Add(name, value);
            return 0;
        }

        /// <summary>
        /// Works out DEPLOYMENT_MODE from the RDE delivery code, the SSO connection mode, the
        /// hosted and local RMDS flags and GetProvidersConfiguration. It stores that mode together
        /// with the intranet URL and the SSO connection mode.
        /// </summary>
        protected virtual int LoadConnectionTypeConfiguration()
        {
            using (BlocLog bloc = new BlocLog("ConfigurationManagerEx.LoadConnectionTypeConfiguration"))
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                ISettingProvider settingProvider = ObjectProvider.GetInstance<ISettingProvider>();

                // Is the SSO's Providers_config = CMH/CMLF/CMCP...?
                string providersConfig = GetProvidersConfiguration();

                string rdeDeliveryCode = string.Empty;
                string enableIntranet;
                string enableLocal;
                string hostedConfigurationActivated;
                string localRMDSModeActivated;
                string moduleUrl; // since the dictionary keys are case insensitive, we can't name that variable intranetUrl anymore.
                String sSoConnectionMode;

                // enableIntranet and enableLocal are only logged here; they shape the result only
                // through providersConfig.
                settingProvider.GetValueEx("Machine", SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_ENABLED, out enableIntranet, "FALSE");
                settingProvider.GetValueEx("Machine", SettingName.PROVIDERS_CONFIG_LOCAL_OVERRIDE_ENABLED, out enableLocal, "FALSE");
                settingProvider.GetValueEx("Machine", SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_HOSTEDCONFIGURATIONACTIVATED, out hostedConfigurationActivated, "FALSE");
                settingProvider.GetValueEx("Machine", SettingName.Common_PIXL_CustomerManaged_Default_LOCALRMDSMODEACTIVATED, out localRMDSModeActivated, "FALSE");
                settingProvider.GetValueEx("Machine", SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_FILE, out moduleUrl, string.Empty);
                settingProvider.GetValueEx("Machine", SettingName.BOOTSTRAP_SSO_CONNECTION_MODE, out sSoConnectionMode, string.Empty);

                // A non-empty delivery code decides the mode through the switch below. Only an
                // empty code uses the connection-mode chain.
                rdeDeliveryCode = ObjectProvider.GetInstance<IEikon>().GetProperty("RDE_DELIVERY_MODE_CODE");

                logger.Information("providersConfig={0}", providersConfig);
                logger.Information("hostedConfig={0}", hostedConfigurationActivated);
                logger.Information("localRMDSModeActivated={0}", localRMDSModeActivated);
                logger.Information("connectionMode={0}", sSoConnectionMode);
                logger.Information("enableIntranet={0}", enableIntranet);
                logger.Information("enableLocal={0}", enableLocal);
                logger.Information("intranetUrl={0}", moduleUrl);
                logger.Information("deliveryModeCode={0}", rdeDeliveryCode);

                string deploymentMode = string.Empty;

                if (!string.IsNullOrEmpty(rdeDeliveryCode))
                {
                    // The code is compared in upper case, so "cm-i" maps like "CM-I". An unknown
                    // non-empty code leaves the mode empty, because the fallback chain below is
                    // skipped.
                    switch (rdeDeliveryCode.ToUpperInvariant())
                    {
                        case "CM-PN": deploymentMode = "CM"; break;
                        case "CM-I": deploymentMode = "CM"; break;
                        case "TRH-PN": deploymentMode = "TRH"; break;
                        case "TRH-I": deploymentMode = "TRH"; break;
                        case "TRM-PN": deploymentMode = "TRM"; break;
                        case "ELEKTRON-PN": deploymentMode = "CM"; break;
                        default: 
                            logger.Information("Unexpected RDE_DELIVERY_MODE_CODE {0} found.", rdeDeliveryCode);
                            deploymentMode = "";
                            break;
                    }

                    // for CM, decide whether cm:onsite or cm server-less:
                    if (deploymentMode == "CM")
                    {
                        // With hosted configuration on, the mode is CMH. Otherwise only
                        // providersConfig "CMCP" gives CMCP, and "both", "none" and "CMLF" all
                        // give CMLF.
                        deploymentMode = StringExtension.ToBoolean(hostedConfigurationActivated) ? "CMH" : (providersConfig == "CMCP") ? "CMCP" : "CMLF";
                    }
                }
                
                if (string.IsNullOrEmpty(rdeDeliveryCode))
                {
                    // Checks run in order. For example, mode "" with hosted FALSE, local RMDS TRUE
                    // and providersConfig "both" gives CMLF, while mode "INTERNET" gives TRH
                    // whatever the flags are.
                    deploymentMode = (sSoConnectionMode == "INTERNET") ? "TRH"
                        : StringExtension.ToBoolean(hostedConfigurationActivated) ? "CMH"
                        : StringExtension.ToBoolean(localRMDSModeActivated) ? (providersConfig == "CMCP") ? "CMCP" : "CMLF"
                        : "TRH";
                }

                // When not signed on and providersConfig is CMLF or CMCP, that value replaces any
                // mode chosen above, even TRH or CMH.
                bool isSignedOn = ObjectProvider.GetInstance<IEikon>().IsAlreadySignedOn();
                if (!isSignedOn)
                {
                    //when eikon is not detected running (eg: from CD)
                    //force install into customer managed mode:
                    if (providersConfig == "CMLF" || providersConfig == "CMCP")
                    {
                        logger.Trace("Disconnected mode, choosing a Customer managed mode: {0}", providersConfig);
                        deploymentMode = providersConfig;
                    }
                }

                // The stores' results are summed, and because each store returns 0 the trace block
                // always runs.
                int result = 0;
                result += SetCurrentConfigDBValue("DEPLOYMENT_MODE", deploymentMode);
                result += SetCurrentConfigDBValue("INTRANET_URL", moduleUrl);

                result += SetCurrentConfigDBValue("SSO_CONNECTIONMODE", sSoConnectionMode);

                //return only if no errors:
                if (result == 0)
                {
                    logger.Trace("Load ConnectionType setting: DEPLOYMENT_MODE = '{0}'", deploymentMode);
                    logger.Trace("Load ConnectionType setting: INTRANET_URL = '{0}'", moduleUrl);
                    logger.Trace("Load ConnectionType setting: SSO_CONNECTIONMODE = '{0}'", sSoConnectionMode);
                }
                return result;
            }
        }

        /// <summary>
        /// Determine if running in Customer-Managed or Local-File Environment.
        /// </summary>
        /// <returns>four possible values: CMCP, CMLF, both or none</returns>
        protected virtual string GetProvidersConfiguration()
        {
            // Combines two machine flags into one label: intranet and local give "both", intranet
            // alone gives "CMCP", local alone gives "CMLF" and neither gives "none".
            using (BlocLog bloc = new BlocLog("ConfigurationManagerEx.GetProvidersConfiguration"))
            {
                ISettingProvider settingProvider = ObjectProvider.GetInstance<ISettingProvider>();

                //When customer-managed, _providersConfig can be CMH or CMCP or CMLF
                //When delegated, the possible values of _providersCOnfig are : RDMS and RelaySetup

                string enableIntranet, enableLocal;

                settingProvider.GetValueEx("Machine", SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_ENABLED, out enableIntranet, "FALSE");
                settingProvider.GetValueEx("Machine", SettingName.PROVIDERS_CONFIG_LOCAL_OVERRIDE_ENABLED, out enableLocal, "FALSE");

                bool cmIntranetOverride = StringExtension.ToBoolean(enableIntranet);
                bool cmLocalOverride = StringExtension.ToBoolean(enableLocal);

                // For example, enableIntranet "FALSE" with enableLocal "TRUE" gives "CMLF".
                string providersConfig = (cmIntranetOverride) ?
                    ((cmLocalOverride) ? "both" : "CMCP") :
                    ((cmLocalOverride) ? "CMLF" : "none");

                return providersConfig;
            }
        }

        /// <summary>
        /// Update bootstrapAtOneHopConnectionString, P2PSLoadBalancing
        /// </summary>
        /// <returns>0 if file found, -2 otherwise</returns>
        protected virtual int LoadRFAConfiguration()
        {
            // Loads the RFA configuration file and then runs four recovery steps, whose result
            // codes are summed into the returned value.
            using (BlocLog bloc = new BlocLog("ConfigurationManagerEx.LoadRFAConfiguration"))
            {
                //  get the file RFA.xml and verify that the file exist.
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                string configFile = GetRFAConfigurationFilePath();

                var rfaFile = ObjectProvider.CreateInstance<IRFAFile>();
                // Only a -2 from LoadFromFile stops the load; any other return lets the steps
                // below run.
                if (rfaFile.LoadFromFile(configFile) == -2)
                {
                    logger.Trace("{0} -> {1} (file not loaded)", "ConfigurationManagerEx.LoadRFAConfiguration", -2);
                    return -2;
                }

                // The steps run in this order. RecoverDacsEnabledValue comes last and reads
                // SESSION_MF back from the config database, so it sees whatever the earlier steps
                // stored there.
                int result = LoadOmmRsslSetting(rfaFile);
                result += LoadSSLAndSASS3Setting(rfaFile);
                result += RecoverP2PsLoadBalanceing();
                result += RecoverDacsEnabledValue(rfaFile);

                return result;
            }
        }

        /// <summary>
        /// Reads the P2PS load-balancing flag from LocalOverride and stores it under
        /// P2PS_LOADBALANCING, returning the provider's code when that read fails.
        /// </summary>
        protected virtual int RecoverP2PsLoadBalanceing()
        {
            string enabled;
            int result =
                ObjectProvider.GetInstance<ISettingProvider>().GetValueEx("LocalOverride",
                    SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_P2PSLOADBALANCINGACTIVATED, out enabled,
                    string.Empty);
            if (result != 0)
                return result;

            // The raw setting goes through GetNotLocalizedBooleanValue with "false" and "true"
            // before being stored.
            enabled = enabled.GetNotLocalizedBooleanValue("false", "true");
            result = SetCurrentConfigDBValue("P2PS_LOADBALANCING", enabled);

            ObjectProvider.GetInstance<ILogger>().Trace("Load ConfigureRFA setting: P2PS_LOADBALANCING = '{0}'", enabled);
            return result;
        }

        /// <summary>
        /// Stores DACS_ENABLED as "true" only when the session is SASS3 and at least one of three
        /// entitlement flags in the RFA file is set. Otherwise it stores "false".
        /// </summary>
        protected virtual int RecoverDacsEnabledValue(IRFAFile rfaFile)
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();

            // determine if SASS3 is used
            string sessionType;
            // The lookup's return code is overwritten below, so a missing SESSION_MF only shows as
            // the "#n/a" default, which leads to "false".
            int result = GetCurrentConfigValueFromDB("SESSION_MF", out sessionType, "#n/a");
            // This Session_MF value has been set just previously, so it's source is existing.
            if (sessionType == "SASS3")
            {

                // Each flag is read as a Boolean, with "False" as the default when the RFA file
                // does not provide it.
                bool isCbeEnabled = StringExtension.ToBoolean(rfaFile.GetValue(@"\Control\Entitlements\dacs_CbeEnabled", "Boolean", "False"));
                bool isSbeEnabled = StringExtension.ToBoolean(rfaFile.GetValue(@"\Control\Entitlements\dacs_SbeEnabled", "Boolean", "False"));
                bool isNewsCbeEnabled = StringExtension.ToBoolean(rfaFile.GetValue(@"\Control\Entitlements\dacs_NewsCbeEnabled", "Boolean", "False"));

                // For example, Cbe true, Sbe false and NewsCbe false give "true", and warnings are
                // then logged for Sbe and NewsCbe.
                sessionType = (isCbeEnabled || isSbeEnabled || isNewsCbeEnabled) ? "true" : "false";

                // A warning can only occur when the combined value is "true", because a "false"
                // result means every flag was false.
                if (isCbeEnabled != StringExtension.ToBoolean(sessionType))
                    logger.Warning("dacs_CbeEnabled is " + isCbeEnabled);
                if (isSbeEnabled != StringExtension.ToBoolean(sessionType))
                    logger.Warning("dacs_SbeEnabled is " + isSbeEnabled);
                if (isNewsCbeEnabled != StringExtension.ToBoolean(sessionType))
                    logger.Warning("dacs_NewsCbeEnabled is " + isNewsCbeEnabled);
            }
            else
                sessionType = "false";

            // The returned code comes from this store, so the method always returns 0.
            result = SetCurrentConfigDBValue("DACS_ENABLED", sessionType);
            return result;
        }

        #endregion
    }
}
