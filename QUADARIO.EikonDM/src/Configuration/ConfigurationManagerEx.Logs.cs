/*
 * Reads logging options from the installer parameters and writes them to machine settings, to a
 * traces XML file in the machine config folder, to the EikonXml file and to registry values.
 * ConfigureLogs runs the whole sequence. It resolves the current Product4X and writes the PIXL
 * filters and the recorder, RFA and TSI flags. It then sets the Kobra and Powerlink trace levels,
 * the AdfinXRT, DesktopAgent and PerfStat values and the log folder. Last come the calculator,
 * Charts, TAS and RPlus registry levels. The shown helpers fetch their services from
 * ObjectProvider on each call rather than sharing fields, and report failure with a negative
 * return. Level words are mapped to numbers or filter strings by switch tables, and "custom"
 * leaves the registry-based levels untouched.
 */
using System;
using System.Security;
using Microsoft.Win32;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Tools.Xml;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    ///  Class that allows to configure Eikon logs
    /// </summary>
    internal partial class ConfigurationManagerEx : IConfigurationManager
    {
        #region ConfigurationManagerEx
        /// <summary>
        /// Configure all the logs
        /// </summary>
        /// <returns>0 if success, negative otherwise</returns>
        protected virtual int ConfigureLogs()
        {
            // Returns 0 on success, otherwise -2. A missing Product4X, a failed Kobra or Powerlink
            // trace write, or a log folder that cannot be set stops the run at once. Failures in
            // the last four registry steps only set the result to -2 and let the remaining steps
            // run.
            using (new BlocLog("ConfigurationManagerEx.ConfigureLogs"))
            {
                // -------------------
                // Sanity Checks
                // -------------------
                var product4X = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                // ConfigureLogs and most helpers below need a Product4X; with any other product
                // type nothing is configured here.
                if (product4X == null)
                {
                    return -2;
                }

                // -------------------
                // Initializations
                // -------------------
                var output = 0;
                var parameters = ObjectProvider.GetInstance<IParameters>();
                parameters.SaveOptions();

                // -------------------
                // Logs Managed
                // -------------------
                var manageLogsLocally = parameters.GetValue("MANAGE_LOGS_LOCALLY").GetNotLocalizedBooleanValue("false", "true");
                // isLogsDisabled is true when the normalized MANAGE_LOGS_LOCALLY value equals
                // "false" in any letter case. It is passed to SetOrRemoveValue for the recorder,
                // RFA, TSI, dump, AdfinXRT and DesktopAgent settings. The PIXL filters and the
                // PerfStat level always pass false instead.
                var isLogsDisabled = manageLogsLocally.ToLower() == "false";
                var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
                // The value stored here is read back from the machine settings further down to
                // decide whether the trace files are managed.
                settingProvider.SetValue("Machine", SettingName.RDMC_LOGS_MANAGE_LOGS_LOCALLY, manageLogsLocally);

                // -------------------
                // Log Filters 
                // -------------------
                var logFilter = parameters.GetValue("KOBRA_PIXL_LOG");
                // LogsPIXLActivate turns the level word into a filter string; for example
                // "warning" becomes "ERROR WARNING".
                logFilter = LogsPIXLActivate("KOBRA_PIXL_LOG", logFilter);
                SetOrRemoveValue("Machine", SettingName.COMMON_PIXL_KOBRA_LOG_FILTER, logFilter, false);

                // The Powerlink filter uses the same mapping under its own parameter name, so a
                // "none" value is judged by where PLINK_PIXL_LOG itself was set.
                logFilter = parameters.GetValue("PLINK_PIXL_LOG");
                logFilter = LogsPIXLActivate("PLINK_PIXL_LOG", logFilter);
                SetOrRemoveValue("Machine", SettingName.COMMON_PIXL_POWERLINK_LOG_FILTER, logFilter, false);

                // -------------------
                // Activate Recorder
                // -------------------
                var activateRecorder = parameters.GetValue("PIXL_RECORDER_ACTIVATED").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue("Machine", "COMMON.PIXL.DEFAULT.RECORDER.ACTIVATED", activateRecorder, isLogsDisabled);

                // -------------------
                // Activate RFA Log
                // -------------------
                var rfaLog = parameters.GetValue("RFA_KOBRA_LOG_ENABLED").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue("Machine", SettingName.COMMON_PIXL_KOBRA_LOG_RFALOGACTIVATED, rfaLog, isLogsDisabled);

                rfaLog = parameters.GetValue("RFA_PLINK_LOG_ENABLED").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue("Machine", SettingName.COMMON_PIXL_POWERLINK_LOG_RFALOGACTIVATED, rfaLog, isLogsDisabled);

                // -------------------
                // Activate TSI Log
                // -------------------
                var tsiLogInfo = parameters.GetValue("TSI_LOG_LEVEL_INFO").GetNotLocalizedBooleanValue("false", "true");
                var tsiLogData = parameters.GetValue("TSI_LOG_LEVEL_DATA").GetNotLocalizedBooleanValue("false", "true");
                var tsiLogError = parameters.GetValue("TSI_LOG_LEVEL_ERROR").GetNotLocalizedBooleanValue("false", "true");
                // Builds a comma-separated list of the enabled TSI levels in info, data, error
                // order. With info and error set, tsiLog ends as "info,error"; with none set it
                // stays empty.
                var tsiLog = string.Empty;
                if (tsiLogInfo == "true")
                {
                    Concat(ref tsiLog, ",", "info");
                }
                if (tsiLogData == "true")
                {
                    Concat(ref tsiLog, ",", "data");
                }
                if (tsiLogError == "true")
                {
                    Concat(ref tsiLog, ",", "error");
                }
                SetOrRemoveValue("Machine", SettingName.TIMESERIES_TSI_LOGGER_LOG_LEVEL, tsiLog, isLogsDisabled);

                // The enable flag is written in upper case: "TRUE" when at least one of the three
                // TSI levels is on, otherwise "FALSE".
                var tsiLogEnable = tsiLogInfo == "true" || tsiLogData == "true" || tsiLogError == "true";
                SetOrRemoveValue("Machine", SettingName.TIMESERIES_TSI_LOGGER_LOG_ENABLE, tsiLogEnable ? "TRUE" : "FALSE", isLogsDisabled);

                // -------------------
                // Specific applications
                // -------------------
                settingProvider.GetValueEx("Machine", SettingName.RDMC_LOGS_MANAGE_LOGS_LOCALLY, out manageLogsLocally, parameters.GetVariableDefaultValue("MANAGE_LOGS_LOCALLY"));
                var file = ObjectProvider.GetInstance<IFile>();
                var path = ObjectProvider.GetInstance<IPath>();
                var startVersionAgent = new Version("4.0.25000");
                var productVersion = new Version(product4X.EikonXml.MsiProductVersion);
                // Traces are switched off only when local management is false and the product
                // version is strictly above 4.0.25000. For example, 4.0.25001 with management off
                // deletes the traces file, while 4.0.25000 still goes through the Kobra branch.
                var isTraceDisabled = !Convert.ToBoolean(manageLogsLocally) && productVersion > startVersionAgent;
                if (isTraceDisabled)
                {
                    var traceFile = path.Combine(product4X.ProductInfo.Paths.ConfigMachineFolder, Filename.TracesXml);
                    file.Delete(traceFile);
                }
                else
                {
                    // --> KOBRA :
                    var level = parameters.GetValue("KOBRA_TRACES_LEVEL");
                    // KobraTraceSetLevel loads and saves the traces file before
                    // OfficeTraceSetLevel does the same further down, so the Powerlink step reads
                    // a file that already carries the Kobra levels.
                    output = KobraTraceSetLevel(level);
                    if (output < 0)
                    {
                        return -2;
                    }
                }
                var activeDump = parameters.GetValue("KOBRA_PROVIDER_DUMP").GetNotLocalizedBooleanValue("false", "true");
                // The fixed dump format string is written together with the dump flag and follows
                // the same isLogsDisabled flag.
                SetOrRemoveValue("Machine", SettingName.KOBRA_TRACE_DUMPXMLCONFIGATSTARTUP, activeDump, isLogsDisabled);
                SetOrRemoveValue("Machine", SettingName.KOBRA_TRACE_DUMPFORMAT, "EXPANDEDVALUEATTRIBUTE-USEXMLNAMEATTRIBUTE-ALLOWFLATXML-EXPANDVALUE-CPURLTOHTTP-USEXMLATTRIBUTES", isLogsDisabled);
                
                // --> Powerlink :
                var plinkLogLevel = parameters.GetValue("PLINK_LOG_LEVEL");
                // Both Powerlink machine settings are removed whatever the trace state; when
                // traces stay enabled, the Powerlink level is written only into the traces file.
                settingProvider.RemoveValue("Machine", SettingName.POWERLINK_LOGS_LEVEL);
                settingProvider.RemoveValue("Machine", SettingName.POWERLINK_LOGS_ACTIVATED);
                if (!isTraceDisabled)
                {
                    output = OfficeTraceSetLevel(plinkLogLevel);
                    if (output < 0)
                    {
                        return -2;
                    }
                }

                // --> AdfinXRT :
                var adfinXrtLogLevel = parameters.GetValue("ADFINXRT_LOG_LEVEL");
                // The AdfinXRT level is passed through as read, with no mapping or validation
                // here.
                SetOrRemoveValue(
                    "Machine",
                    SettingName.COMMON_ADFINXREALTIME_LOG_LEVEL,
                    adfinXrtLogLevel,
                    isLogsDisabled);

                // --> DesktopAgent :
                var desktopAgentLogLevel = parameters.GetValue("DESKTOPAGENT_LOG_ENABLED").GetNotLocalizedBooleanValue("false", "true");
                SetOrRemoveValue(
                    "Machine",
                    SettingName.KOBRA_APPLICATION_TRADE_DESKTOPAGENT_LOGENABLED,
                    desktopAgentLogLevel,
                    isLogsDisabled);

                // --> Kobra PerfStat :
                var perfStatLevel = parameters.GetValue("KOBRA_PERFSTAT_LOG_LEVEL");
                // Any value other than "0" to "3" falls back to "0".
                perfStatLevel = LogsPerfStatActivate(perfStatLevel);
                SetOrRemoveValue("Machine", SettingName.KOBRA_TRACE_PERFSTAT_LEVEL, perfStatLevel, false);

                // --> Log Folder :
                var logFolder = this.GetNextLogFolder();
                // A failed folder write aborts before the calculator, Charts, TAS and RPlus levels
                // are set; the error message is shown only when a UI object is available.
                if (SetLogFolder(logFolder) < 0)
                {
                    var ui = ObjectProvider.GetInstance<IUIObject>();
                    if (ui != null)
                    {
                        ui.Error("Cannot set the log folder to " + '"' + logFolder + '"');
                    }
                    return -2;
                }
                // EikonXml receives the folder in its unexpanded form, while the calculators
                // receive the expanded one as their Location.
                logFolder = parameters.ExpandValue(logFolder);

                // -------------------
                // Calculators Logs
                // All Logs For framework
                // Engine Only for Business (No Engine Logs)
                // -------------------
                if (ConfigureCalculatorsLog(logFolder) < 0)
                {
                    output = -2;
                }

                // --> Charts :
                if (ConfigureChartsLogLevel() < 0)
                {
                    output = -2;
                }

                // --> TAS :
                if (ConfigureTASLogLevel() < 0)
                {
                    output = -2;
                }

                // --> RPlus :
                if (ConfigureRplusLogLevel() < 0)
                {
                    output = -2;
                }

                return output;
            }
        }

        /// <summary>
        /// Get the new log folder to set in EikonXML
        /// </summary>
        /// <returns>Log folder to set</returns>
        protected virtual string GetNextLogFolder()
        {
            // Returns an empty string without a Product4X, and the product's LogsFolder when
            // RDE_LOG_PATH is null, empty or whitespace. Otherwise it returns the user path
            // resolved against that default folder without expansion, with any trailing slash
            // removed.
            var product4X = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product4X == null)
            {
                return string.Empty;
            }

            var defaultValue = product4X.ProductInfo.Paths.LogsFolder;
            var userValue = ObjectProvider.GetInstance<IParameters>().GetValue("RDE_LOG_PATH");

            if (string.IsNullOrWhiteSpace(userValue))
            {
                return defaultValue;
            }

            var path = ObjectProvider.GetInstance<IPath>();
            userValue = path.GetFullFilenameNoExpand(defaultValue, userValue);
            userValue = path.RemoveTrailingSlash(userValue);
            return userValue;
        }

        /// <summary>
        /// Set the log folder in EikonXML
        /// </summary>
        /// <param name="value">New log folder to set</param>
        /// <returns>Negative if error, 0 otherwise</returns>
        protected virtual int SetLogFolder(string value)
        {
            // Returns 0 on success and also when there is nothing to update: a development
            // install, no EikonXml file, or a file that fails to load. -2 means no product, a
            // folder that could not be created or found, or a failed save.
            var product4X = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product4X == null)
            {
                return -2;
            }

            // Development installs keep their existing log folder; the message is logged at error
            // level, but the method still reports success.
            if (product4X.EikonXml.InstallType.ToLower() == "development")
            {
                ObjectProvider.GetInstance<ILogger>().Error("=== [DEV] DEVELOPMENT installation detected - Log folder not set ===");
                return 0;
            }

            var parameters = ObjectProvider.GetInstance<IParameters>();
            var directory = ObjectProvider.GetInstance<IDirectory>();

            // Only expandable values get their directory created and checked here; a plain path is
            // written to EikonXml without touching the disk.
            if (parameters.IsExpandable(value))
            {
                var expandValue = parameters.ExpandValue(value);

                if (!directory.CreateDirectory(expandValue))
                {
                    return -2;
                }

                if (!directory.Exists(expandValue))
                {
                    return -2;
                }
            }

            var eikonXMLFile = product4X.ProductInfo.Paths.EikonXmlFile;
            var f = ObjectProvider.GetInstance<IFile>();
            // A missing EikonXml file is not treated as an error, even though the directory work
            // above has already been done.
            if (!f.Exists(eikonXMLFile))
            {
                return 0;
            }

            var ser = ObjectProvider.GetInstance<IXmlSerializer>();
            EikonXml eikonXml;
            if (!ser.TryLoad(eikonXMLFile, out eikonXml))
            {
                return 0;
            }

            // SecurityElement.Escape replaces <, >, &, " and ' with XML entities before the folder
            // is stored.
            eikonXml.LogFolder = SecurityElement.Escape(value);
            return ser.Save(eikonXMLFile, eikonXml) ? 0 : -2;
        }

        /// <summary>
        /// Configure the log level for the rplus application (orderbk, idxmov, ...)
        /// </summary>
        /// <returns>Negative if error, 0 otherwise</returns>
        protected virtual int ConfigureRplusLogLevel()
        {
            // Maps RPLUS_LOG_LEVEL to one DWORD per RPlus component under the current user's hive.
            // "custom" returns 0 without writing, and an unknown level logs an error and returns
            // -2 without writing.
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            var level = parameters.GetValue("RPLUS_LOG_LEVEL");
            var output = 0;

            uint orderBkValue = 0;
            uint idxMovValue = 0;
            uint flexQuoteValue = 0;
            uint flexChainValue = 0;
            uint othersValue = 0;

            // With "custom", no level is mapped and the registry is left untouched, as for
            // Charts, TAS and Calculators.
            if (level != "custom")
            {
                // OrderBk, FlexQuote, FlexChain and Others share the values 0 to 3 for none to
                // information. For "all", OrderBk gets 0xFF and the other three get 0x04. IdxMov
                // uses its own combined values.
                switch (level)
                {
                    case "none":
                        orderBkValue = 0x00;
                        idxMovValue = 0x00;
                        flexQuoteValue = 0x00;
                        flexChainValue = 0x00;
                        othersValue = 0x00;
                        break;

                    case "error":
                        orderBkValue = 0x01;
                        idxMovValue = 0x01;
                        flexQuoteValue = 0x01;
                        flexChainValue = 0x01;
                        othersValue = 0x01;
                        break;

                    case "warning":
                        orderBkValue = 0x02;
                        idxMovValue = 0x113;      // Warning + Default
                        flexQuoteValue = 0x02;
                        flexChainValue = 0x02;
                        othersValue = 0x02;
                        break;

                    case "information":
                        orderBkValue = 0x03;
                        idxMovValue = 0x337;      // Information + Default
                        flexQuoteValue = 0x03;
                        flexChainValue = 0x03;
                        othersValue = 0x03;
                        break;

                    case "all":
                        orderBkValue = 0xFF;
                        idxMovValue = 0x737;	  // All + Default
                        flexQuoteValue = 0x04;
                        flexChainValue = 0x04;
                        othersValue = 0x04;
                        break;

                    default:
                        logger.Error("[Rplus Logs Level] Unexpected value: " + level);
                        return -2;
                }
            }

            if (level == "custom")
            {
                return output;
            }

            var registryTool = ObjectProvider.GetInstance<IRegistryTool>();
            // Each write is attempted even if an earlier one failed, so one failing key leaves the
            // others updated and only turns the result into -2.
            if (!registryTool.WriteValue(@"HKEY_CURRENT_USER\Software\CyvaVio\Rplus\OrderBk", "EnableLogging", orderBkValue, RegistryValueKind.DWord, false))
            {
                output = -2;
            }

            if (!registryTool.WriteValue(@"HKEY_CURRENT_USER\Software\CyvaVio\Rplus\IdxMov", "EnableLogging", idxMovValue, RegistryValueKind.DWord, false))
            {
                output = -2;
            }

            if (!registryTool.WriteValue(@"HKEY_CURRENT_USER\Software\CyvaVio\Rplus\FlexQuote", "EnableLogging", flexQuoteValue, RegistryValueKind.DWord, false))
            {
                output = -2;
            }

            if (!registryTool.WriteValue(@"HKEY_CURRENT_USER\Software\CyvaVio\Rplus\FlexChain", "EnableLogging", flexChainValue, RegistryValueKind.DWord, false))
            {
                output = -2;
            }

            if (!registryTool.WriteValue(@"HKEY_CURRENT_USER\Software\CyvaVio\Rplus\Others", "EnableLogging", othersValue, RegistryValueKind.DWord, false))
            {
                output = -2;
            }

            // The trace prints the DWORD values in decimal, so for example the IdxMov value 0x113
            // appears as 275.
            logger.Trace("[Rplus Logs Level] Change configuration to ["
                            + level + "] => OrderBk\\EnableLogging=[" + orderBkValue + "], IdxMov\\EnableLogging=[" + idxMovValue + "], FlexQuote\\EnableLogging=["
                            + flexQuoteValue + "], FlexChain\\EnableLogging=[" + flexChainValue + "], Others\\EnableLogging=[" + othersValue + "]");
            return output;
        }

        /// <summary>
        /// Configure the log level for the tas application (Time &amp; Sales)
        /// </summary>
        /// <returns>Negative if error, 0 otherwise</returns>
        protected virtual int ConfigureTASLogLevel()
        {
            // Maps TAS_LOG_LEVEL none, error, warning, information and all to 0 through 4 and
            // writes it as EnableLogging under TASLogsRegistryBase. "custom" skips the write, and
            // an unknown word logs an error and returns -2 before any write.
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            var level = parameters.GetValue("TAS_LOG_LEVEL");
            var output = 0;

            uint TASLogValue = 0;

            if (level != "custom")
            {
                switch (level)
                {
                    case "none":
                        TASLogValue = 0x00;
                        break;
                    case "error":
                        TASLogValue = 0x01;
                        break;
                    case "warning":
                        TASLogValue = 0x02;
                        break;
                    case "information":
                        TASLogValue = 0x03;
                        break;
                    case "all":
                        TASLogValue = 0x04;
                        break;
                    default:
                        logger.Error("[Time&Sales (TSA) Logs Level] Unexpected value: " + level);
                        return -2;
                }

                var registryTool = ObjectProvider.GetInstance<IRegistryTool>();
                if (!registryTool.WriteValue(TASLogsRegistryBase, "EnableLogging", TASLogValue, RegistryValueKind.DWord, false))
                {
                    output = -2;
                }
            }

            // The trace also runs for "custom" and then shows EnableLogging=[0], although nothing
            // was written.
            logger.Trace("[Time&Sales (TSA) Logs Level] Change configuration to [" + level + "] => EnableLogging=[" + TASLogValue + "]");
            return output;
        }

        /// <summary>
        /// Configure log level for Charts
        /// </summary>
        /// <returns>Negative if error, 0 otherwise</returns>
        protected virtual int ConfigureChartsLogLevel()
        {
            // Same mapping and rules as the TAS level, read from CHARTS_LOG_LEVEL and written
            // under ChartsLogsRegistryBase.
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            var level = parameters.GetValue("CHARTS_LOG_LEVEL");
            var output = 0;

            uint ChartsLogValue = 0;

            if (level != "custom")
            {
                switch (level)
                {
                    case "none":
                        ChartsLogValue = 0x00;
                        break;
                    case "error":
                        ChartsLogValue = 0x01;
                        break;
                    case "warning":
                        ChartsLogValue = 0x02;
                        break;
                    case "information":
                        ChartsLogValue = 0x03;
                        break;
                    case "all":
                        ChartsLogValue = 0x04;
                        break;
                    default:
                        logger.Error("[Charts Logs Level] Unexpected value: " + level);
                        return -2;
                }

                var registryTool = ObjectProvider.GetInstance<IRegistryTool>();
                if (!registryTool.WriteValue(ChartsLogsRegistryBase, "EnableLogging", ChartsLogValue, RegistryValueKind.DWord, false))
                {
                    output = -2;
                }
            }

            logger.Trace("[Charts Logs Level] Change configuration to [" + level + "] => EnableLogging=[" + ChartsLogValue + "]");
            return output;
        }

        /// <summary>
        /// Configure log level, severity and log location of calculator
        /// </summary>
        /// <param name="logPath">Log path</param>
        /// <returns>Negative if error, 0 otherwise</returns>
        protected virtual int ConfigureCalculatorsLog(string logPath)
        {
            // Maps CALCULATORS_LOG to a severity and a module list. "none" gives 0 and an empty
            // list, "business" gives 4 and "Engine", and "framework" gives 5 and "All". Any other
            // word except "custom" logs an error and returns -2.
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            var level = parameters.GetValue("CALCULATORS_LOG");
            var output = 0;

            var calculatorLogValue = 0U;
            var calculatorModuleValue = "?";

            if (level != "custom")
            {
                switch (level)
                {
                    case "none":
                        calculatorLogValue = 0x00;
                        calculatorModuleValue = "";
                        break;
                    case "business":
                        calculatorLogValue = 0x04;
                        calculatorModuleValue = "Engine";
                        break;
                    case "framework":
                        calculatorLogValue = 0x05;
                        calculatorModuleValue = "All";
                        break;
                    default:
                        logger.Error("[Calculator Logs] Unexpected value: " + level);
                        return -2;
                }

                // Severity, LogModules and Location are written independently, so one failure does
                // not block the other two; logPath is the expanded log folder from ConfigureLogs.
                var registryTool = ObjectProvider.GetInstance<IRegistryTool>();
                if (!registryTool.WriteValue(CalculatorLogsRegistryBase, "Severity", calculatorLogValue, RegistryValueKind.DWord, false))
                {
                    output = -2;
                }

                if (!registryTool.WriteValue(CalculatorLogsRegistryBase, "LogModules", calculatorModuleValue, RegistryValueKind.String, false))
                {
                    output = -2;
                }

                if (!registryTool.WriteValue(CalculatorLogsRegistryBase, "Location", logPath, RegistryValueKind.String, false))
                {
                    output = -2;
                }
            }

            // For "custom" nothing is written, and the trace shows Severity=[0] and
            // LogModules=[?].
            logger.Trace("[Calculator Logs] Change configuration to ["
                            + level + "] => Severity=[" + calculatorLogValue + "], LogModules=[" + calculatorModuleValue + "]; logPath=[" + logPath + "]");

            return output;
        }

        /// <summary>
        /// Get the content of TracesXml for machineFolder
        /// </summary>
        protected virtual IXmlDocument GetTracesXmlDocument()
        {
            // Works with any current product, not only Product4X; returns null when there is no
            // product or when loading fails.
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (product == null)
            {
                return null;
            }

            var machineFolder = product.ProductInfo.Paths.ConfigMachineFolder;
            var doc = ObjectProvider.GetInstance<IXmlDocument>().Create();
            var tracesXml = ObjectProvider.GetInstance<IPath>().Combine(machineFolder, Filename.TracesXml);
            // An existing traces file keeps its earlier edits; otherwise the Traces.Light.xml
            // assembly resource is the starting document, and the caller saves the result into the
            // machine folder.
            var loadresult = ObjectProvider.GetInstance<IFile>().Exists(tracesXml) ? doc.Load(tracesXml) : doc.LoadFromAssemblyResource("QUADARIO.EikonDM.Configuration.ResourcesXML.Traces.Light.xml");
            if (loadresult < 0)
            {
                return null;
            }

            return doc;
        }

        /// <summary>
        /// Set the log level for Kobra trace
        /// </summary>
        /// <param name="level">Log level</param>
        /// <returns>Negative if error, 0 otherwise</returns>
        protected virtual int KobraTraceSetLevel(string level)
        {
            // Writes one normalized Kobra level into the default source filter and the trace
            // target filter, then saves the traces file and returns the save result.
            var product4X = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product4X == null)
            {
                return -2;
            }

            var machineFolder = product4X.ProductInfo.Paths.ConfigMachineFolder;
            var tracesXml = ObjectProvider.GetInstance<IPath>().Combine(machineFolder, Filename.TracesXml);

            var doc = GetTracesXmlDocument();
            if (doc == null)
            {
                return -2;
            }

            // With toFile true, an empty string, "-1", "disabled" and unknown levels all become
            // "-1" in the file, while "0" to "4" pass through.
            KobraTraceCheckLevel(ref level, true);
            // A negative result from either node update returns -2 before the save, so the file on
            // disk stays as it was.
            var output = doc.SetNodeChildText("TraceSourcesList/DefaultFilter/Level", level);
            if (output < 0)
            {
                return -2;
            }

            output = doc.SetNodeChildText("TraceTargetsList/TraceTarget/Filter/Level", level);
            if (output < 0)
            {
                return -2;
            }

            // The machine folder may not exist yet when the resource template was used, so it is
            // created before saving.
            var directory = ObjectProvider.GetInstance<IDirectory>();
            if (!directory.Exists(machineFolder))
            {
                directory.CreateDirectory(machineFolder);
            }

            return doc.Save(tracesXml, false);
        }

        /// <summary>
        /// Raises the level of the TraceTarget whose ClassName is TraceTargetFile, but only when
        /// the new number is higher; text that does not parse counts as 0. For example, a current
        /// "" with a new "3" writes 3, while a new "-1" leaves it unchanged. Returns 0 when nothing
        /// is written.
        /// </summary>
        private static int SetTraceTarget_TraceTargetFile(ref IXmlDocument doc, string newFilterKobraLevelStr)
        {
            var rtn = 0;
            var filterKobraLevel = doc.GetNodeChildText("TraceTargetsList/TraceTarget[ClassName='TraceTargetFile']/Filter/Level", "");
            int.TryParse(filterKobraLevel, out var filterKobraLevelNum);
            int.TryParse(newFilterKobraLevelStr, out var newFilterKobraLevelNum);
            if (newFilterKobraLevelNum > filterKobraLevelNum)
            {
                rtn = doc.SetNodeChildText("TraceTargetsList/TraceTarget[ClassName='TraceTargetFile']/Filter/Level", newFilterKobraLevelStr);
            }

            return rtn;
        }

        /// <summary>
        /// Set the log level for Powerlink trace
        /// </summary>
        /// <param name="level">Log level</param>
        /// <returns>Negative if error, 0 otherwise</returns>
        protected virtual int OfficeTraceSetLevel(string level)
        {
            // Normalizes the Powerlink level and makes sure an OFFICE_LOGGER trace source is
            // named. It writes the level to that source's filter, may raise the file target's
            // level, and saves the traces file.
            var product4X = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product4X == null)
            {
                return -2;
            }

            var machineFolder = product4X.ProductInfo.Paths.ConfigMachineFolder;
            var tracesXml = ObjectProvider.GetInstance<IPath>().Combine(machineFolder, Filename.TracesXml);

            var doc = GetTracesXmlDocument();
            if (doc == null)
            {
                return -2;
            }

            // After this call the level is a number string from "-1" to "4", except that an empty
            // input ends as "disabled".
            OfficeTraceConvertLevelToNum(ref level);

            int output;
            // When no source carries the OFFICE_LOGGER name, the name is written at the
            // TraceSource SourceName path so that the filtered path used below can match.
            var plinkNode = doc.SelectSingleNode("//TraceSourcesList/TraceSource[SourceName='OFFICE_LOGGER']");
            if (plinkNode == null)
            {
                output = doc.SetNodeChildText("TraceSourcesList/TraceSource/SourceName", "OFFICE_LOGGER");
                if (output < 0)
                {
                    return -2;
                }
            }

            var parameters = ObjectProvider.GetInstance<IParameters>();

            // Patch ids 121 quatuor_v72_0005 (EC_RM_Univers_et_integration)
            // The logs in trace files for powerlink are activited even we use the default value in install box (i.e we don't activate trace file in install box)
            // This a dirty hack to correct wrong value when the user doesn't change PLINK_LOG_LEVEL in install box -1 -> -2
            if (!parameters.IsFrom("PLINK_LOG_LEVEL").Equals(Variable.FROMCOMMANDLINE, StringComparison.OrdinalIgnoreCase) 
                && !parameters.IsFrom("PLINK_LOG_LEVEL").Equals(Variable.FROMCONFIGFILE, StringComparison.OrdinalIgnoreCase) 
                && level == "-1")
            {
                // For example, a "disabled" level that came from a default rather than the command
                // line or a config file becomes "-1" above and then "2" here.
                level = "2";
            }

            output = doc.SetNodeChildText("TraceSourcesList/TraceSource[SourceName='OFFICE_LOGGER']/Filter/Level", level);
            if (output < 0)
            {
                return -2;
            }

            // The file target only rises here; a Powerlink level lower than its current value
            // leaves it unchanged.
            output = SetTraceTarget_TraceTargetFile(ref doc, level);
            if (output < 0)
            {
                return -2;
            }

            var directory = ObjectProvider.GetInstance<IDirectory>();
            if (!directory.Exists(machineFolder))
            {
                directory.CreateDirectory(machineFolder);
            }

            return doc.Save(tracesXml, false);
        }

        /// <summary>
        /// Convert Office Trace level to number
        /// </summary>
        /// <param name="level">Log level</param>
        public void OfficeTraceConvertLevelToNum(ref string level)
        {
            // Each value is matched once and case-sensitively. "disabled" becomes "-1", the
            // letters E, W, I, V and D become "0" to "4", and "-1" to "4" pass unchanged. An empty
            // string becomes "disabled" with no further step, and anything else, including
            // lower-case letters, is logged and replaced by "2".
            switch (level)
            {
                case "": level = "disabled"; break;
                case "disabled": level = "-1"; break;
                case "E": level = "0"; break;
                case "W": level = "1"; break;
                case "I": level = "2"; break;
                case "V": level = "3"; break;
                case "D": level = "4"; break;

                // Must already be a number
                case "-1":
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                    break;

                default:
                    ObjectProvider.GetInstance<ILogger>().Error("Unexpected Office Trace level [" + level + "]");
                    level = "2";   // Warning
                    break;
            }
        }

        /// <summary>
        /// Check if Kobra trace level is valid
        /// If unvalid, set the disaled level
        /// Convert disabled to -1, if it is the file (not done if <paramref name="toFile"/> is false)
        /// </summary>
        /// <param name="level">Log level</param>
        /// <param name="toFile">Check level for file</param>
        private static void KobraTraceCheckLevel(ref string level, bool toFile)
        {
            // Matching is case-sensitive: any value outside "", "-1", "disabled" and "0" to "4" is
            // logged and treated as disabled.
            switch (level)
            {
                case "": 
                    level = "disabled"; 
                    break;
                case "-1": level = "disabled"; break;

                // Value already with disabled
                case "disabled": 
                    break;

                // Must already be a number
                case "0": 
                case "1": 
                case "2": 
                case "3": 
                case "4": 
                    break;

                default:
                    ObjectProvider.GetInstance<ILogger>().Error("Unexpected Kobra Trace level [" + level + "]");
                    level = "disabled";
                    break;
            }

            // Only callers that write to the file get "-1"; with toFile false the word "disabled"
            // is kept.
            if (toFile && level == "disabled")
            {
                level = "-1";
            }
        }
        #endregion

        #region Private
        private static void Concat(ref string data, string separator, string toAdd)
        {
            // A null, empty or whitespace-only start is replaced by toAdd, so the first item gets
            // no leading separator; for example, "" then "data" then "error" gives "data,error".
            if (string.IsNullOrWhiteSpace(data))
            {
                data = toAdd;
                return;
            }

            data = data + separator + toAdd;
        }
        #endregion

        #region LOGS HELPERS
        /// <summary>
        /// Configure PIXL Logs SoftwareActivation (none, info, warning, error, dump, all)
        /// </summary>
        /// <param name="paramName">Name of the parameter we want to modify</param>
        /// <param name="activated">Value of log filter to be set</param>
        /// <returns>String with the desired log filter and log level</returns>
        protected virtual string LogsPIXLActivate(string paramName, string activated)
        {
            string filter;
            var logger = ObjectProvider.GetInstance<ILogger>();
            var parameters = ObjectProvider.GetInstance<IParameters>();

            // Levels are compared in lower case, so "Info" and "INFO" both give "ERROR WARNING
            // INFO".
            activated = activated.ToLower();
            switch (activated)
            {
                // PIXL Filter: ERROR
                case "none":
                    // "none" yields an empty filter only when the parameter was set on the command
                    // line or in a config file; a default "none" still gives "ERROR".
                    if (parameters.IsFrom(paramName).Equals(Variable.FROMCOMMANDLINE, StringComparison.OrdinalIgnoreCase) || 
                        parameters.IsFrom(paramName).Equals(Variable.FROMCONFIGFILE, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.Information("[LogsPIXLActivate]IsFrom {0}", parameters.IsFrom(paramName));
                        filter = string.Empty;
                    }
                    else
                    {
                        logger.Information("[LogsPIXLActivate]IsFrom {0}", parameters.IsFrom(paramName));
                        filter = "ERROR";
                    }
                    break;
                // PIXL Filter: ERROR
                case "error":
                    filter = "ERROR";
                    break;
                // PIXL Filter: ERROR WARNING
                case "warning":
                    filter = "ERROR WARNING";
                    break;
                // PIXL Filter: ERROR WARNING INFO
                case "info":
                    filter = "ERROR WARNING INFO";
                    break;
                // PIXL Filter: ALL
                case "all":
                    filter = "ALL";
                    break;
                // PIXL Filter: ALL MF_DUMP
                case "dump":
                    filter = "ALL MF_DUMP";
                    break;
                // Unknown words fall back to the ERROR-only filter, with a warning logged.
                default:
                    logger.Warning("Unexpected value [" + activated + "] for pixl log");
                    filter = "ERROR";
                    break;
            }

            logger.Trace("pixl log [rdmc:" + activated + "] -> filter=[" + filter + "]");
            return filter;
        }

        /// <summary>
        /// Configure Kobra Performance Stats Logs level (0, 1, 2, 3)
        /// </summary>
        /// <param name="activated">Value of log filter to be set</param>
        /// <returns>String with the desired log filter</returns>
        protected virtual string LogsPerfStatActivate(string activated)
        {
            string filter;
            var logger = ObjectProvider.GetInstance<ILogger>();

            activated = activated.ToLower();
            switch (activated)
            {
                // No log sent to perfstat sink
                case "0":
                    filter = "0";
                    break;
                // Sent values to perfstat sink with basic logging
                case "1":
                    filter = "1";
                    break;
                // Sent values to perfstat sink with advanced logging
                case "2":
                    filter = "2";
                    break;
                // Send valued to perfstat sink with internal(everything) logging
                case "3":
                    filter = "3";
                    break;
                default:
                    filter = "0";
                    logger.Warning("Unexpected value [" + activated + "] for performance log. Setting it to ["+ filter + "]");
                    break;
            }

            logger.Trace("pixl log [rdmc:" + activated + "] -> filter=[" + filter + "]");
            return filter;
        }
        #endregion
    }
}
