using System;

namespace QUADARIO.EikonDM.Data
{
    /// <summary>
    /// This class contains EikonDM constants value
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// The is X64 view for product registration
        /// </summary>
        public const bool IsX64ViewForProductRegistration = false;

        /// <summary>
        /// The architecture string of x64 platform
        /// </summary>
        public const string X64 = "x64";
        /// <summary>
        /// The architecture string of x86 platform
        /// </summary>
        public const string X86 = "x86";
        /// <summary>
        /// The string indicate that require x86 and x64 support
        /// </summary>
        public const string Any = "ANY";

        /// <summary>
        /// The true string.
        /// </summary>
        public const string True = "true";

        /// <summary>
        /// The false string.
        /// </summary>
        public const string False = "false";

        /// <summary>
        /// Upper-case spelling of True. A case-sensitive comparison such as string.Equals with
        /// ordinal rules treats "TRUE" and "true" as different values, so a check against only one
        /// of these constants misses input written in the other case unless the comparison ignores
        /// case.
        /// </summary>
        public const string TRUE = "TRUE";
        /// <summary>
        /// Upper-case counterpart of False; the same case rule applies as for TRUE. Changing the
        /// text of either pair alters which stored or passed values compare equal.
        /// </summary>
        public const string FALSE = "FALSE";

        /// <summary>
        /// The machine string.
        /// </summary>
        public const string Machine = "MACHINE";

        /// <summary>
        /// The user string.
        /// </summary>
        public const string User = "USER";

        /// <summary>
        /// The yes.
        /// </summary>
        public const string Yes = "yes";

        /// <summary>
        /// The no
        /// </summary>
        public const string No = "no";

        /// <summary>
        /// The Eikon string.
        /// </summary>
        public const string Eikon = "Eikon";

        /// <summary>
        /// The eikon update service.
        /// </summary>
        public const string EikonUpdateService = "EikonUpdateService";

        /// <summary>
        /// A string specifying that the elevation mechanism should be used to start a process with elevated privileges.
        /// </summary>
        public const string StringRunAs = "runas";
        
        /// <summary>
        /// this  string contant is used skip prompt updateservice window
        /// </summary>
        public const string Skippendingupdate = " -skippendingupdate";

        /// <summary>
        /// The setting name.
        /// </summary>
        public static class SettingName
        {
            /// <summary>
            /// The comma. pixl. default activated.
            /// </summary>
            public const string COMMON_PIXL_DEFAULT_RECORDER_ACTIVATED = "COMMON.PIXL.DEFAULT.RECORDER.ACTIVATED";
            /// <summary>
            /// The common pixl powerlink log filter.
            /// </summary>
            public static string COMMON_PIXL_POWERLINK_LOG_FILTER = "COMMON.PIXL.POWERLINK.LOG.FILTER";

            /// <summary>
            /// The common pixl kobra log filter.
            /// </summary>
            public static string COMMON_PIXL_KOBRA_LOG_FILTER = "COMMON.PIXL.KOBRA.LOG.FILTER";

            /// <summary>
            /// The Manage logs locally.
            /// </summary>
            public static string RDMC_LOGS_MANAGE_LOGS_LOCALLY = "RDMC.LOGS.MANAGE_LOGS_LOCALLY";

            /// <summary>
            /// The common pixl kobra log rfa log activated.
            /// </summary>
            public static string COMMON_PIXL_KOBRA_LOG_RFALOGACTIVATED = "COMMON.PIXL.KOBRA.LOG.RFALOGACTIVATED";

            /// <summary>
            /// The common pixl powerlink log rfa log activated.
            /// </summary>
            public static string COMMON_PIXL_POWERLINK_LOG_RFALOGACTIVATED = "COMMON.PIXL.POWERLINK.LOG.RFALOGACTIVATED";

            /// <summary>
            /// The TSI logger log level.
            /// </summary>
            public static string TIMESERIES_TSI_LOGGER_LOG_LEVEL = "TIMESERIES.TSI.LOGGER.LOG_LEVEL";

            /// <summary>
            /// The TSI logger log enable.
            /// </summary>
            public static string TIMESERIES_TSI_LOGGER_LOG_ENABLE = "TIMESERIES.TSI.LOGGER.LOG_ENABLE";

            /// <summary>
            /// The dump xml config at startup.
            /// </summary>
            public static string KOBRA_TRACE_DUMPXMLCONFIGATSTARTUP = "KOBRA.TRACE.DUMPXMLCONFIGATSTARTUP";

            /// <summary>
            /// The dump format.
            /// </summary>
            public static string KOBRA_TRACE_DUMPFORMAT = "KOBRA.TRACE.DUMPFORMAT";

            /// <summary>
            /// The powerlink logs level.
            /// </summary>
            public static string POWERLINK_LOGS_LEVEL = "POWERLINK.LOGS.LEVEL";

            /// <summary>
            /// The powerlink logs activated.
            /// </summary>
            public static string POWERLINK_LOGS_ACTIVATED = "POWERLINK.LOGS.ACTIVATED";

            /// <summary>
            /// The common ADFINXREALTIME log level.
            /// </summary>
            public static string COMMON_ADFINXREALTIME_LOG_LEVEL = "COMMON.ADFINXREALTIME.LOG.LEVEL";

            /// <summary>
            /// The kobra trade desktop agent log enable.
            /// </summary>
            public static string KOBRA_APPLICATION_TRADE_DESKTOPAGENT_LOGENABLED = "KOBRA.APPLICATION.TRADE.DESKTOPAGENT.LOGENABLED";

            /// <summary>
            /// The perf stat level.
            /// </summary>
            public static string KOBRA_TRACE_PERFSTAT_LEVEL = "KOBRA.TRACE.PERFSTAT.LEVEL";

            /// <summary>
            /// The tds host.
            /// </summary>
            public static string TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_HOST_NAME = "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/HOST_NAME";

            /// <summary>
            /// The tds host.
            /// </summary>
            public static string TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_HOST_NAME_2 = "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/HOST_NAME_2";

            /// <summary>
            /// The DBU rnet service name.
            /// </summary>
            public static string TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_SERVICE_NAME = "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/SERVICE_NAME";

            /// <summary>
            /// The client id.
            /// </summary>
            public static string TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_CLIENT_ID = "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/RNET/CLIENT_ID";

            /// <summary>
            /// The num sources.
            /// </summary>
            public static string TIMESERIES_TSI_DBU_CONNECTIONS_DBU_MERGE_INFO_NUM_SOURCES = "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/MERGE_INFO/NUM_SOURCES";

            /// <summary>
            /// The source id start.
            /// </summary>
            public static string TIMESERIES_TSI_DBU_CONNECTIONS_DBU_MERGE_INFO_SOURCE_ID_START =
                "TIMESERIES/TSI/DBU_CONNECTIONS/DBU/MERGE_INFO/SOURCE_ID_START";

            /// <summary>
            /// The IDN source name.
            /// </summary>
            public static string TIMESERIES_TSI_TSI_FEEDS_IDN_SOURCE_NAME = "TIMESERIES/TSI/TSI_FEEDS/IDN/SOURCE_NAME";

            /// <summary>
            /// The RDMC scheduler update proxy password.
            /// </summary>
            public static string RDMC_RDMCSCHEDULER_UPDATE_PROXYPASSWORD = "RDMC.RDMCSCHEDULER.UPDATE.PROXYPASSWORD";

            /// <summary>
            /// The RDMC scheduler update proxy username.
            /// </summary>
            public static string RDMC_RDMCSCHEDULER_UPDATE_PROXYUSERNAME = "RDMC.RDMCSCHEDULER.UPDATE.PROXYUSERNAME";

            /// <summary>
            /// The RDMC scheduler update proxy server.
            /// </summary>
            public static string RDMC_RDMCSCHEDULER_UPDATE_PROXYSERVER = "RDMC.RDMCSCHEDULER.UPDATE.PROXYSERVER";

            /// <summary>
            /// The eikon sso client url.
            /// </summary>
            public static string EIKON_SSO_CLIENT_URL = "EIKON.SSO.CLIENT.URL";

            /// <summary>
            /// The effix ext key.
            /// </summary>
            public static string KOBRA_KERNEL_ENVIRONMENTS_EFFIXEXTKEY = "KOBRA/KERNEL/ENVIRONMENTS/EFFIXEXTKEY";

            /// <summary>
            /// The idn feed name.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_SERVICES_IDNFEEDNAME =
                "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.SERVICES.IDNFEEDNAME";

            /// <summary>
            /// The mode to retrieve permission.
            /// </summary>
            public static string COMMON_DACS_MODE_TO_RETRIEVE_PERMISSION = "COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION";

            /// <summary>
            /// The permission service.
            /// </summary>
            public static string COMMON_DACS_PERMISSIONSERVICE = "COMMON.DACS.PERMISSIONSERVICE";

            /// <summary>
            /// The permission service or proxy port.
            /// </summary>
            public static string COMMON_DACS_PERMISSION_SERVICE_OR_PROXY_PORT = "COMMON.DACS.PERMISSION_SERVICE_OR_PROXY_PORT";

            /// <summary>
            /// The username.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_AUTHENTICATION_STANDARD_USERNAME =
                "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/AUTHENTICATION/STANDARD/USERNAME";

            /// <summary>
            /// The position.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_AUTHENTICATION_STANDARD_POSITION =
                "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/AUTHENTICATION/STANDARD/POSITION";

            /// <summary>
            /// The DACS env file.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACSENVFILE =
                "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACSENVFILE";

            /// <summary>
            /// The dac sauto snkd.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_AUTO_SNKD =
                "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_AUTO_SNKD";

            /// <summary>
            /// The DACS auto timeout.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_AUTO_TIMEOUT =
                "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_AUTO_TIMEOUT";

            /// <summary>
            /// The DACS force lowercase.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_FORCE_LOWERCASE =
                "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.DACS.DACS_FORCE_LOWERCASE";

            /// <summary>
            /// The connection mode.
            /// </summary>
            public static string BOOTSTRAP_SSO_CONNECTION_MODE = "BOOTSTRAP.SSO.CONNECTION_MODE";

            /// <summary>
            /// The omm session.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_OMMSESSIONNAME =
                "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/OMMSESSIONNAME";

            /// <summary>
            /// The hosted configuration activated.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_HOSTEDCONFIGURATIONACTIVATED =
                "COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.RFA.HOSTEDCONFIGURATIONACTIVATED";

            /// <summary>
            /// The open in enabled.
            /// </summary>
            public static string COMMON_REALTIME_OPENNESS_OPEN_IN_ENABLED = "COMMON.REALTIME.OPENNESS.OPEN_IN_ENABLED";

            /// <summary>
            /// The eikon file override.
            /// </summary>
            public static string PROVIDERS_CONFIG_INTRANET_OVERRIDE_FILE = "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FILE";

            /// <summary>
            /// The eikon path override.
            /// </summary>
            public static string PROVIDERS_CONFIG_INTRANET_OVERRIDE_PATH = "PROVIDERS.CONFIG.INTRANET_OVERRIDE.PATH";

            /// <summary>
            /// The intranet override enabled.
            /// </summary>
            public static string PROVIDERS_CONFIG_INTRANET_OVERRIDE_ENABLED =
                "PROVIDERS.CONFIG.INTRANET_OVERRIDE.ENABLED";

            /// <summary>
            /// The db eikon config over ride enabled.
            /// </summary>
            public static string PROVIDERS_CONFIG_LOCAL_OVERRIDE_ENABLED =
                "PROVIDERS.CONFIG.LOCAL_OVERRIDE.ENABLED";

            /// <summary>
            /// The configuration file for RFA. 
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_CONFIGURATIONFILES_MAINFILE =
                "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/CONFIGURATIONFILES/MAINFILE";

            /// <summary>
            /// The feed session.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_MARKETFEEDSESSIONNAME =
                 "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/MARKETFEEDSESSIONNAME";

            /// <summary>
            /// The p2p sload balancing activated.
            /// </summary>
            public static string COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_P2PSLOADBALANCINGACTIVATED =
                 "COMMON/PIXL/CUSTOMERMANAGED/DEFAULT/RFA/P2PSLOADBALANCINGACTIVATED";

            /// <summary>
            /// The fallback file path.
            /// </summary>
            public static string PROVIDERS_CONFIG_INTRANET_OVERRIDE_FALLBACKFILE = "PROVIDERS.CONFIG.INTRANET_OVERRIDE.FALLBACKFILE";

            /// <summary>
            /// The RDMC platformconfig.
            /// </summary>
            public static string RDMC_PLATFORMCONFIG = "RDMC.PLATFORMCONFIG";

            /// <summary>
            /// The RDMC pviserver.
            /// </summary>
            public static string RDMC_PVIESERVER = "RDMC.PVIESERVER";

            /// <summary>
            /// The local mode enabled.
            /// </summary>
            public static string Common_PIXL_CustomerManaged_Default_LOCALRMDSMODEACTIVATED = "Common/PIXL/CustomerManaged/Default/LOCALRMDSMODEACTIVATED";
            /// <summary>
            /// The Skype 2016 registry path for add-in registration.
            /// </summary>
            public static string EIKONDM_FIXREGKEY_SKYPE2016 = "EIKONDM_FIXREGKEY_SKYPE2016";
            /// <summary>
            /// The Temporary ops log path.
            /// </summary>
            public static string EIKONDM_TEMP_OPS_LOG_PATH = "EIKONDM_TEMP_OPS_LOG_PATH";
        }

        /// <summary>
        /// The parameter name.
        /// </summary>
        public static class ParamName
        {

            /// <summary>
            /// The deployment mode.
            /// </summary>
            public const string DEPLOYMENT_MODE = "DEPLOYMENT_MODE";

            /// <summary>
            /// The intranet fallback file path.
            /// </summary>
            public const string INTRANET_OVERRIDE_FALLBACKFILE = "INTRANET_OVERRIDE_FALLBACKFILE";

            /// <summary>
            /// The intranet url.
            /// </summary>
            public const string INTRANET_URL = "INTRANET_URL";

            /// <summary>
            /// The connection type.
            /// </summary>
            public const string CONNECTION_TYPE = "CONNECTION_TYPE";

            /// <summary>
            /// The failover mode.
            /// </summary>
            public const string FAILOVER_MODE = "FAILOVER_MODE";

            /// <summary>
            /// The SSO connection mode.
            /// </summary>
            public const string SSO_CONNECTIONMODE = "SSO_CONNECTIONMODE";

            /// <summary>
            /// The platform.
            /// </summary>
            public const string PLATFORM = "PLATFORM";

            /// <summary>
            /// The fallback file path.
            /// </summary>
            public const string _fallbackFilePath = "_fallbackFilePath";

            /// <summary>
            /// The config proxy url.
            /// </summary>
            public const string _configProxyURL = "_configProxyURL";

            /// <summary>
            /// The update method.
            /// </summary>
            public const string _updateMethod = "_updateMethod";

            /// <summary>
            /// The permission mode.
            /// </summary>
            public const string DACS_PERMISSIONMODE = "DACS_PERMISSIONMODE";

            /// <summary>
            /// The proxy port.
            /// </summary>
            public const string DACS_PERMISSIONPROXY_PORT = "DACS_PERMISSIONPROXY_PORT";

            /// <summary>
            /// The permission services list.
            /// </summary>
            public const string DACS_PERMISSIONSERVICE_SERVICESLIST = "DACS_PERMISSIONSERVICE_SERVICESLIST";

            /// <summary>
            /// The permission port.
            /// </summary>
            public const string DACS_PERMISSIONSERVICE_PORT = "DACS_PERMISSIONSERVICE_PORT";

            /// <summary>
            /// The dacs enable.
            /// </summary>
            public const string DACS_ENABLED = "DACS_ENABLED";

            /// <summary>
            /// The dacs username.
            /// </summary>
            public const string DACS_USERNAME = "DACS_USERNAME";

            /// <summary>
            /// The dacs position
            /// </summary>
            public const string DACS_POSITION = "DACS_POSITION";

            /// <summary>
            /// The dacs site id
            /// </summary>
            public const string DACS_SITEID = "DACS_SITEID";

            /// <summary>
            /// The dacs servers
            /// </summary>
            public const string DACS_SERVERS = "DACS_SERVERS";

            /// <summary>
            /// The service paramter.
            /// </summary>
            public const string DACS_USERV = "DACS_USERV";

            /// <summary>
            /// The daemon paramter.
            /// </summary>
            public const string DACS_DAEMON = "DACS_DAEMON";

            /// <summary>
            /// The network paramter.
            /// </summary>
            public const string DACS_NETWORK = "DACS_NETWORK";

            /// <summary>
            /// The DACS service
            /// </summary>
            public const string DACS_SERVICE = "DACS_SERVICE";

            /// <summary>
            /// The DACS Auto snkd
            /// </summary>
            public const string DACS_AUTO_SNKD = "DACS_AUTO_SNKD";

            /// <summary>
            /// The DACS auto timeout
            /// </summary>
            public const string DACS_AUTO_TIMEOUT = "DACS_AUTO_TIMEOUT";

            /// <summary>
            /// The dacs force lower case.
            /// </summary>
            public const string DACS_FORCE_LOWERCASE = "DACS_FORCE_LOWERCASE";

            /// <summary>
            /// Determine if the host name.
            /// </summary>
            public const string DBU_HOSTNAME = "DBU_HOSTNAME";

            /// <summary>
            /// Determine if host name is failover.
            /// </summary>
            public const string DBU_FAILOVER = "DBU_FAILOVER";

            /// <summary>
            /// Determine the DBU client port
            /// </summary>
            public const string DBU_PORT = "DBU_PORT";

            /// <summary>
            /// The client id.
            /// </summary>
            public const string DBU_CLIENTID = "DBU_CLIENTID";

            /// <summary>
            /// The source id start.
            /// </summary>
            public const string DBU_SOURCEIDSTART = "DBU_SOURCEIDSTART";

            /// <summary>
            /// The num sources.
            /// </summary>
            public const string DBU_NUMSOURCES = "DBU_NUMSOURCES";

            /// <summary>
            /// Feed Name
            /// </summary>
            public const string FEEDNAMES = "FEEDNAMES";

            /// <summary>
            /// The IDN feed name.
            /// </summary>
            public const string IDN_FEEDNAME = "IDN_FEEDNAME";

            /// <summary>
            /// The IDN alias.
            /// </summary>
            public const string IDN_ALIAS = "IDN_ALIAS";

            /// <summary>
            /// The IDN key letter.
            /// </summary>
            public const string IDN_KEYLETTER = "IDN_KEYLETTER";

            /// <summary>
            /// The extended key letters.
            /// </summary>
            public const string EXTENDED_KEYLETTERS = "EXTENDED_KEYLETTERS";

            /// <summary>
            /// The platform feed name.
            /// </summary>
            public const string PLATFORM_FEEDNAME = "PLATFORM_FEEDNAME";

            /// <summary>
            /// The platform alias.
            /// </summary>
            public const string PLATFORM_ALIAS = "PLATFORM_ALIAS";

            /// <summary>
            /// The platform key letter.
            /// </summary>
            public const string PLATFORM_KEYLETTER = "PLATFORM_KEYLETTER";

            /// <summary>
            /// The gfi feed name.
            /// </summary>
            public const string GFI_FEEDNAME = "GFI_FEEDNAME";

            /// <summary>
            /// The gfi key letter.
            /// </summary>
            public const string GFI_KEYLETTER = "GFI_KEYLETTER";

            /// <summary>
            /// The gfi alias.
            /// </summary>
            public const string GFI_ALIAS = "GFI_ALIAS";

            /// <summary>
            /// The remate feedname.
            /// </summary>
            public const string REMATE_FEEDNAME = "REMATE_FEEDNAME";

            /// <summary>
            /// The remate keyletter.
            /// </summary>
            public const string REMATE_KEYLETTER = "REMATE_KEYLETTER";

            /// <summary>
            /// The remate alias.
            /// </summary>
            public const string REMATE_ALIAS = "REMATE_ALIAS";

            /// <summary>
            /// The remvar feedname.
            /// </summary>
            public const string REMVAR_FEEDNAME = "REMVAR_FEEDNAME";

            /// <summary>
            /// The remvar keyletter.
            /// </summary>
            public const string REMVAR_KEYLETTER = "REMVAR_KEYLETTER";

            /// <summary>
            /// The remvar alias.
            /// </summary>
            public const string REMVAR_ALIAS = "REMVAR_ALIAS";

            /// <summary>
            /// The hill feedname.
            /// </summary>
            public const string HILL_FEEDNAME = "HILL_FEEDNAME";

            /// <summary>
            /// The hill keyletter.
            /// </summary>
            public const string HILL_KEYLETTER = "HILL_KEYLETTER";

            /// <summary>
            /// The hill alias.
            /// </summary>
            public const string HILL_ALIAS = "HILL_ALIAS";

            /// <summary>
            /// The sif feedname.
            /// </summary>
            public const string SIF_FEEDNAME = "SIF_FEEDNAME";

            /// <summary>
            /// The sif keyletter.
            /// </summary>
            public const string SIF_KEYLETTER = "SIF_KEYLETTER";

            /// <summary>
            /// The sif alias.
            /// </summary>
            public const string SIF_ALIAS = "SIF_ALIAS";

            /// <summary>
            /// The icap feedname.
            /// </summary>
            public const string ICAP_FEEDNAME = "ICAP_FEEDNAME";

            /// <summary>
            /// The icap keyletter.
            /// </summary>
            public const string ICAP_KEYLETTER = "ICAP_KEYLETTER";

            /// <summary>
            /// The icap alias.
            /// </summary>
            public const string ICAP_ALIAS = "ICAP_ALIAS";

            /// <summary>
            /// The sun feedname.
            /// </summary>
            public const string SUN_FEEDNAME = "SUN_FEEDNAME";

            /// <summary>
            /// The sun keyletter.
            /// </summary>
            public const string SUN_KEYLETTER = "SUN_KEYLETTER";

            /// <summary>
            /// The sun alias.
            /// </summary>
            public const string SUN_ALIAS = "SUN_ALIAS";

            /// <summary>
            /// The install dir.
            /// </summary>
            public const string INSTALLDIR = "INSTALLDIR";

            /// <summary>
            /// The ops console location.
            /// </summary>
            public const string _opsConsoleLocation = "_opsConsoleLocation";

            /// <summary>
            /// The user config folder.
            /// </summary>
            public const string USERCONFIGFOLDER = "USERCONFIGFOLDER";

            /// <summary>
            /// The local cache folder.
            /// </summary>
            public const string LOCALCACHEFOLDER = "LOCALCACHEFOLDER";

            /// <summary>
            /// The use service.
            /// </summary>
            public const string _useService = "_useService";

            /// <summary>
            /// The run by service.
            /// </summary>
            public const string _runByService = "_runByService";

            /// <summary>
            /// The force install.
            /// </summary>
            public const string _forceInstall = "_forceInstall";

            /// <summary>
            /// The force uninstall.
            /// </summary>
            public const string _forceUninstall = "_forceUninstall";

            /// <summary>
            /// The install workflow.
            /// </summary>
            public const string _InstallWorkflow = "_InstallWorkflow";

            /// <summary>
            /// The install workflow.
            /// </summary>
            public const string _installWorkflow = "_installWorkflow";

            /// <summary>
            /// The keep user folders
            /// </summary>
            public const string _keepEikonUserFolders = "_keepEikonUserFolders";

            /// <summary>
            /// The pipe name.
            /// </summary>
            public const string _pipename = "_pipename";

            /// <summary>
            /// The msi extra parameters
            /// </summary>
            public const string MSI_PARAMETERS = "MSI_PARAMETERS";

            /// <summary>
            /// The msi log
            /// </summary>
            public const string MSI_LOG = "MSI_LOG";

            /// <summary>
            /// The install r uss service.
            /// </summary>
            public const string INSTALL_RUSS_SERVICE = "INSTALL_RUSS_SERVICE";

            /// <summary>
            /// The install 3 rd parties api.
            /// </summary>
            public const string INSTALL_3RDPARTIES_API = "INSTALL_3RDPARTIES_API";

            /// <summary>
            /// The eik path.
            /// </summary>
            public const string _eikPath = "_eikPath";

            /// <summary>
            /// The force log flush.
            /// </summary>
            public const string _forceLogFlush = "_forceLogFlush";

            /// <summary>
            /// The kill dependent processes.
            /// </summary>
            public const string _killDependentProcesses = "_killDependentProcesses";

            /// <summary>
            /// The set citrix mode.
            /// </summary>
            public const string _setCitrixMode = "_setCitrixMode";

            /// <summary>
            /// The update title.
            /// </summary>
            public const string _updateTitle = "_updateTitle";

            /// <summary>
            /// The region.
            /// </summary>
            public const string _region = "_region";

            /// <summary>
            /// The argument.
            /// </summary>
            public const string _startupArgument = "_startupArgument";

            /// <summary>
            /// The processes.
            /// </summary>
            public const string _processes = "_processes";

            /// <summary>
            /// The timeout.
            /// </summary>
            public const string _timeout = "_timeout";

            /// <summary>
            /// The use msi.
            /// </summary>
            public const string _useMSI = "_useMSI";

            /// <summary>
            /// The force fixing registry key
            /// </summary>
            public const string _forceFixRegKey = "_forceFixRegKey";

            /// <summary>
            /// The Manage logs locally.
            /// </summary>
            public const string MANAGE_LOGS_LOCALLY = "MANAGE_LOGS_LOCALLY";

            /// <summary>
            /// The pixl kobra log.
            /// </summary>
            public const string KOBRA_PIXL_LOG = "KOBRA_PIXL_LOG";

            /// <summary>
            /// The pixl plink log.
            /// </summary>
            public const string PLINK_PIXL_LOG = "PLINK_PIXL_LOG";

            /// <summary>
            /// The pixl recorder activated.
            /// </summary>
            public const string PIXL_RECORDER_ACTIVATED = "PIXL_RECORDER_ACTIVATED";

            /// <summary>
            /// The rfa kobra log activated.
            /// </summary>
            public const string RFA_KOBRA_LOG_ENABLED = "RFA_KOBRA_LOG_ENABLED";

            /// <summary>
            /// The rfa plink log activated.
            /// </summary>
            public const string RFA_PLINK_LOG_ENABLED = "RFA_PLINK_LOG_ENABLED";

            /// <summary>
            /// The TSI log level info.
            /// </summary>
            public const string TSI_LOG_LEVEL_INFO = "TSI_LOG_LEVEL_INFO";

            /// <summary>
            /// The TSI log level data.
            /// </summary>
            public const string TSI_LOG_LEVEL_DATA = "TSI_LOG_LEVEL_DATA";

            /// <summary>
            /// The TSI log level error.
            /// </summary>
            public const string TSI_LOG_LEVEL_ERROR = "TSI_LOG_LEVEL_ERROR";

            /// <summary>
            /// The kobra traces level.
            /// </summary>
            public const string KOBRA_TRACES_LEVEL = "KOBRA_TRACES_LEVEL";

            /// <summary>
            /// The kobra provider dump.
            /// </summary>
            public const string KOBRA_PROVIDER_DUMP = "KOBRA_PROVIDER_DUMP";

            /// <summary>
            /// The plink log level.
            /// </summary>
            public const string PLINK_LOG_LEVEL = "PLINK_LOG_LEVEL";

            /// <summary>
            /// The adfinxrt log level.
            /// </summary>
            public const string ADFINXRT_LOG_LEVEL = "ADFINXRT_LOG_LEVEL";

            /// <summary>
            /// The desktopagent log enabled.
            /// </summary>
            public const string DESKTOPAGENT_LOG_ENABLED = "DESKTOPAGENT_LOG_ENABLED";

            /// <summary>
            /// The kobra perfstat log level.
            /// </summary>
            public const string KOBRA_PERFSTAT_LOG_LEVEL = "KOBRA_PERFSTAT_LOG_LEVEL";

            /// <summary>
            /// The rde log path.
            /// </summary>
            public const string RDE_LOG_PATH = "RDE_LOG_PATH";

            /// <summary>
            /// The calculators log.
            /// </summary>
            public const string CALCULATORS_LOG = "CALCULATORS_LOG";

            /// <summary>
            /// The chart log level.
            /// </summary>
            public const string CHARTS_LOG_LEVEL = "CHARTS_LOG_LEVEL";

            /// <summary>
            /// The TAS log level.
            /// </summary>
            public const string TAS_LOG_LEVEL = "TAS_LOG_LEVEL";

            /// <summary>
            /// The Rplus log level.
            /// </summary>
            public const string RPLUS_LOG_LEVEL = "RPLUS_LOG_LEVEL";


            /// <summary>
            /// The defaults file name.
            /// </summary>
            public const string _defaultsFileName = "_defaultsFileName";

            /// <summary>
            /// The start page.
            /// </summary>
            public const string _startPage = "_startPage";

            /// <summary>
            /// The name.
            /// </summary>
            public const string _title = "_title";

            /// <summary>
            /// The exclude list.
            /// </summary>
            public const string _excludeProcesses = "_excludeProcesses";

            /// <summary>
            /// The config file path.
            /// </summary>
            public const string _configFilePath = "_configFilePath";

            /// <summary>
            /// The config file name.
            /// </summary>
            public const string _configFileName = "_configFileName";

            /// <summary>
            /// The exe path.
            /// </summary>
            public const string _exePath = "_exePath";

            /// <summary>
            /// The per input path.
            /// </summary>
            public const string _inputPath = "_inputPath";

            /// <summary>
            /// The log file path.
            /// </summary>
            public const string _logFilePath = "_logFilePath";

            /// <summary>
            /// The log file name.
            /// </summary>
            public const string _logFileName = "_logFileName";

            /// <summary>
            /// The log history.
            /// </summary>
            public const string _logHistory = "_logHistory";

            /// <summary>
            /// The container log level.
            /// </summary>
            public const string _containerLogLevel = "_containerLogLevel";

            /// <summary>
            /// The script log level.
            /// </summary>
            public const string _scriptLogLevel = "_scriptLogLevel";

            /// <summary>
            /// The log level.
            /// </summary>
            public const string _logLevel = "_logLevel";

            /// <summary>
            /// The excel target.
            /// </summary>
            public const string _excelTarget = "_excelTarget";

            /// <summary>
            /// The dbg trace.
            /// </summary>
            public const string _dbgTrace = "_dbgTrace";

            /// <summary>
            /// The silent mode.
            /// </summary>
            public const string _silentMode = "_silentMode";

            /// <summary>
            /// The switch not dependent office.
            /// </summary>
            public const string _switchNotDependOffice = "_switchNotDependOffice";

            /// <summary>
            /// The web Start path.
            /// </summary>
            public const string _webStartPath = "_webStartPath";

            /// <summary>
            /// The execute.
            /// </summary>
            public const string _execute = "_execute";

            /// <summary>
            /// The shortcuts.
            /// </summary>
            public const string _shortcuts = "_shortcuts";

            /// <summary>
            /// The delete self.
            /// </summary>
            public const string _deleteSelf = "_deleteSelf";

            /// <summary>
            /// The Is called mean Is called by MSI.
            /// </summary>
            public const string _calledByMSI = "_calledByMSI";

            /// <summary>
            /// The Is called by installer.
            /// </summary>
            public const string _calledByInstaller = "_calledByInstaller";

            /// <summary>
            /// The Is called by RUSS.
            /// </summary>
            public const string _calledByRuss = "_calledByRuss";

            /// <summary>
            /// The is called by check update.
            /// </summary>
            public const string _calledByCheckUpdate = "_calledByCheckUpdate";

            /// <summary>
            /// The use rdmc.
            /// </summary>
            public const string _useRDMC = "_useRDMC";

            /// <summary>
            /// The config machine path.
            /// </summary>
            public const string _configMachinePath = "_configMachinePath";

            /// <summary>
            /// The sso.
            /// </summary>
            public const string _sso = "_sso";

            /// <summary>
            /// The same log.
            /// </summary>
            public const string _sameLog = "_sameLog";

            /// <summary>
            /// The wait pid.
            /// </summary>
            public const string _waitPid = "_waitPid";

            /// <summary>
            /// The platform config.
            /// </summary>
            public const string _platformConfig = "_platformConfig";

            /// <summary>
            /// The rerun.
            /// </summary>
            public const string _rerun = "_rerun";

            /// <summary>
            /// The rerun pid.
            /// </summary>
            public const string _rerunPID = "_rerunPID";

            /// <summary>
            /// The prerequisites.
            /// </summary>
            public const string _prerequisites = "_prerequisites";

            /// <summary>
            /// The product.
            /// </summary>
            public const string _product = "_product";

            /// <summary>
            /// The action.
            /// </summary>
            public const string _waitAndPerformAction = "_waitAndPerformAction";

            /// <summary>
            /// The side by side.
            /// </summary>
            public const string _sideBySide = "_sideBySide";

            /// <summary>
            /// The qvie server.
            /// </summary>
            public const string _PVIEServer = "_PVIEServer";

            /// <summary>
            /// The string id.
            /// </summary>
            public const string _stringId = "_stringId";

            /// <summary>
            /// The add on Id.
            /// </summary>
            public const string ADDONID = "ADDONID";

            /// <summary>
            /// The register information.
            /// </summary>
            public const string _registerInformation = "_registerInformation";


            /// <summary>
            /// The add on Id list.
            /// </summary>
            public const string _addonIdList = "_addonIdList";

            /// <summary>
            /// The user uuid.
            /// </summary>
            public const string _userUuid = "_userUuid";

            /// <summary>
            /// The update server URL.
            /// </summary>
            public const string _updateServerURL = "_updateServerURL";

            /// <summary>
            /// The proxy server.
            /// </summary>
            public const string _proxyServer = "_proxyServer";

            /// <summary>
            /// The proxy user name.
            /// </summary>
            public const string _proxyUsername = "_proxyUsername";

            /// <summary>
            /// The proxy password.
            /// </summary>
            public const string _proxyPassword = "_proxyPassword";


            /// <summary>
            /// The use update proxy for web install.
            /// </summary>
            public const string _useUpdateProxy = "_useUpdateProxy";

            /// <summary>
            /// The is xtra 5.
            /// </summary>
            public const string IsUninstallXTra5 = "IsUninstallXTra5";

            /// <summary>
            /// The property to control return code.
            /// </summary>
            public const string _returnCodes = "_returnCodes";

            /// <summary>
            /// The property embedded core version.
            /// </summary>
            public const string _embeddedCoreVersion = "_embeddedCoreVersion";

            /// <summary>
            /// The property embedded core path.
            /// </summary>
            public const string _embeddedCorePath = "_embeddedCorePath";

            /// <summary>
            /// The property embedded product guid.
            /// </summary>
            public const string _embeddedProductGUID = "_embeddedProductGUID";

            /// <summary>
            /// The ui language.
            /// </summary>
            public const string _uiLanguage = "_uiLanguage";

            /// <summary>
            /// The sender.
            /// </summary>
            public const string _sender = "_sender";

            /// <summary>
            /// The path of Env.Var file.
            /// </summary>
            public const string _envVarFilePath = "_envVarFilePath";

            /// <summary>
            /// The _standaloneProduct property.
            /// </summary>
            public const string _standaloneProduct = "_standaloneProduct";

            /// <summary>
            /// The _keepBackup property.
            /// </summary>
            public const string _keepBackup = "_keepBackup";

            /// <summary>
            /// The setting file path.
            /// </summary>
            public const string _installProperties = "_installProperties";

            /// <summary>
            /// The _updateRegistry.
            /// </summary>
            public const string _updateRegistry = "_updateRegistry";

            /// <summary>
            /// The _updateServiceAccount.
            /// </summary>
            public const string _updateServiceAccount = "_updateServiceAccount";

            /// <summary>
            /// The _updateServicePwd.
            /// </summary>
            public const string _updateServicePwd = "_updateServicePwd";

            /// <summary>
            /// The OMM Session to update proxy setting.
            /// </summary>
            public const string SESSION_OMM = "SESSION_OMM";

            /// <summary>
            /// The marketfeed Session for updating proxy setting.
            /// </summary>
            public const string SESSION_MF = "SESSION_MF";

            /// <summary>
            /// The OMM Session name for updating proxy setting.
            /// </summary>
            public const string SESSION_OMM_DEFAULT = "SESSION_OMM_DEFAULT";

            /// <summary>
            /// The marketfeed Session name for updating proxy setting.
            /// </summary>
            public const string SESSION_MF_DEFAULT = "SESSION_MF_DEFAULT";
            #region Update configuration
            /// <summary>
            /// The SSLED Port number
            /// </summary>
            public const string SSLED_PORTNUMBER = "SSLED_PORTNUMBER";

            /// <summary>
            /// The SSLED list ip addresses
            /// </summary>
            public const string SSLED_HOSTNAMES = "SSLED_HOSTNAMES";

            /// <summary>
            /// The SSLED downloaded data list
            /// </summary>
            public const string SSLED_DOWNLOAD_DATA_DICT = "SSLED_DOWNLOAD_DATA_DICT";

            /// <summary>
            /// The RSSL port number
            /// </summary>
            public const string RSSL_PORTNUMBER = "RSSL_PORTNUMBER";

            /// <summary>
            /// The RSSL list ip addresses
            /// </summary>
            public const string RSSL_HOSTNAMES = "RSSL_HOSTNAMES";

            /// <summary>
            /// The RSSL downloaded data list
            /// </summary>
            public const string RSSL_DOWNLOAD_DATA_DICT = "RSSL_DOWNLOAD_DATA_DICT";

            /// <summary>
            /// The RSSL RSSL_CONS_MCAST uncast port number
            /// </summary>
            public const string RSSL_CONS_MCAST_UNICAST_PORT = "RSSL_CONS_MCAST_UNICAST_PORT";

            /// <summary>
            /// The RSSL RSSL_CONS_MCAST receive address
            /// </summary>
            public const string RSSL_CONS_MCAST_RECV_ADDRESS = "RSSL_CONS_MCAST_RECV_ADDRESS";

            /// <summary>
            /// The RSSL RSSL_CONS_MCAST receive port number
            /// </summary>
            public const string RSSL_CONS_MCAST_RECV_PORT = "RSSL_CONS_MCAST_RECV_PORT";

            /// <summary>
            /// The RSSL RSSL_CONS_MCAST send address
            /// </summary>
            public const string RSSL_CONS_MCAST_SEND_ADDRESS = "RSSL_CONS_MCAST_SEND_ADDRESS";

            /// <summary>
            /// The RSSL RSSL_CONS_MCAST send port number
            /// </summary>
            public const string RSSL_CONS_MCAST_SEND_PORT = "RSSL_CONS_MCAST_SEND_PORT";

            /// <summary>
            /// The P2PS load balancing
            /// </summary>
            public const string P2PS_LOADBALANCING = "P2PS_LOADBALANCING";

	    /// <summary>
            /// The SASS3 subscribe daemon
            /// </summary>
            public const string SASS3_SUBSCRIBE_DAEMON = "SASS3_SUBSCRIBE_DAEMON";

            /// <summary>
            /// The SASS3 subscribe network
            /// </summary>
            public const string SASS3_SUBSCRIBE_NETWORK = "SASS3_SUBSCRIBE_NETWORK";

            /// <summary>
            /// The SASS3 subscribe service
            /// </summary>
            public const string SASS3_SUBSCRIBE_SERVICE = "SASS3_SUBSCRIBE_SERVICE";

            /// <summary>
            /// The SASS3 update seperate
            /// </summary>
            public const string SASS3_UPDATE_SEPARATE = "SASS3_UPDATE_SEPARATE";

            /// <summary>
            /// The SASS3 update daemon
            /// </summary>
            public const string SASS3_UPDATE_DAEMON = "SASS3_UPDATE_DAEMON";

            /// <summary>
            /// The SASS3 update network
            /// </summary>
            public const string SASS3_UPDATE_NETWORK = "SASS3_UPDATE_NETWORK";

            /// <summary>
            /// The SASS3 update service
            /// </summary>
            public const string SASS3_UPDATE_SERVICE = "SASS3_UPDATE_SERVICE";

            /// <summary>
            /// The SASS3 publish seperate
            /// </summary>
            public const string SASS3_PUBLISH_SEPARATE = "SASS3_PUBLISH_SEPARATE";
            /// <summary>
            /// The SASS3 publish daemon
            /// </summary>
            public const string SASS3_PUBLISH_DAEMON = "SASS3_PUBLISH_DAEMON";

            /// <summary>
            /// The SASS3 publish network
            /// </summary>
            public const string SASS3_PUBLISH_NETWORK = "SASS3_PUBLISH_NETWORK";

            /// <summary>
            /// The SASS3 publish service
            /// </summary>
            public const string SASS3_PUBLISH_SERVICE = "SASS3_PUBLISH_SERVICE";

            /// <summary>
            /// The SASS3 contrib seperate
            /// </summary>
            public const string SASS3_CONTRIB_SEPARATE = "SASS3_CONTRIB_SEPARATE";

            /// <summary>
            /// The SASS3 contrib daemon
            /// </summary>
            public const string SASS3_CONTRIB_DAEMON = "SASS3_CONTRIB_DAEMON";

            /// <summary>
            /// The SASS3 contrib network
            /// </summary>
            public const string SASS3_CONTRIB_NETWORK = "SASS3_CONTRIB_NETWORK";

            /// <summary>
            /// The SASS3 contrib service
            /// </summary>
            public const string SASS3_CONTRIB_SERVICE = "SASS3_CONTRIB_SERVICE";


            /// <summary>
            /// The SASS3 downloaded data list
            /// </summary>
            public const string SASS3_DOWNLOAD_DATA_DICT = "SASS3_DOWNLOAD_DATA_DICT";

            /// <summary>
            ///The RUS Proxy user name
            /// </summary>
            public const string RUS_ProxyUserName = "RUS_ProxyUserName";

            /// <summary>
            ///The RUS Proxy user password
            /// </summary>
            public const string RUS_ProxyPassword = "RUS_ProxyPassword";

            /// <summary>
            ///The RUS Proxy server
            /// </summary>
            public const string RUS_ProxyServer = "RUS_ProxyServer";
            /// <summary>
            /// The CLIENTSSO_URL
            /// </summary>
            public const string ClientSsoUrl = "CLIENTSSO_URL";

            /// <summary>
            /// The used url for getting updates.
            /// </summary>
            public const string GetUpdatesUsedURL = "GetUpdatesUsedURL";
            #endregion

            #region SystemTest arguments

            /// <summary>
            /// The diagnostics page
            /// </summary>
            public const string _diagnosticsPage = "_diagnosticsPage";

            /// <summary>
            /// argument to run system test
            /// </summary>
            public const string _runTest = "_runTest";

            /// <summary>
            /// The run system test standalone mode.
            /// </summary>
            public const string _systemTestStandAlone = "_systemTestStandAlone";

            /// <summary>
            /// The test result page
            /// </summary>
            public const string _testResultFolder = "_testResultFolder";

            /// <summary>
            /// The proxy user
            /// </summary>
            public const string _proxyUser = "_proxyUser";

            /// <summary>
            /// the proxy password
            /// </summary>
            public const string _proxyPwd = "_proxyPwd";

            /// <summary>
            /// The watchdog argument
            /// </summary>
            public const string _watchdog = "_watchdog";

            /// <summary>
            /// The Diagnostics with Menu bar
            /// </summary>
            public const string _withMenuBar = "_withMenuBar";

            /// <summary>
            /// The system test process ID
            /// </summary>
            public const string _systemtestPID = "_systemtestPID";

            /// <summary>
            /// The test result watchdog file
            /// </summary>
            public const string _testResultWatchdogFile = "_testResultWatchdogFile";

            /// <summary>
            /// The TRR Url 
            /// </summary>
            public const string _trrUrl = "_trrUrl";

            /// <summary>
            /// The second stage input
            /// </summary>
            public const string _param1 = "_param1";

            /// <summary>
            /// The check-time out
            /// </summary>
            public const string _chekctimeout = "_chekctimeout";

            /// <summary>
            /// Common object for start arguments
            /// </summary>
            public const string _opsconsole = "_opsconsole";

            /// <summary>
            /// Files to compare
            /// </summary>
            public const string _input = "_input";
            #endregion

            #region Web Install

            /// <summary>
            /// Product code of Pre-Requisites
            /// </summary>
            public const string _productCode = "_productCode";

            /// <summary>
            /// Destination directory for extracting Downloaded Product Package
            /// </summary>
            public static string _toInstallFolder = "_toInstallFolder";

            /// <summary>
            /// GUID-Add-on TempId Pairs
            /// </summary>
            public static string _targetAddonList = "_targetAddonList";

            /// <summary>
            /// CookieURL For Custom Server
            /// </summary>
            public static string _cookieURL = "_cookieURL";
            #endregion
        }

        /// <summary>
        /// The System Test Results
        /// </summary>
        public static class SystemTestResult
        {
            /// <summary>
            /// The pass string
            /// </summary>
            public static string PassString = "Pass";

            /// <summary>
            /// The fail string
            /// </summary>
            public static string FailString = "Fail";

            /// <summary>
            /// The warning string
            /// </summary>
            public static string WarningString = "Warning";

            /// <summary>
            /// The alert string
            /// </summary>
            public static string AlertString = "Alert";
        }

        /// <summary>
        /// The file name value
        /// </summary>
        public static class Filename
        {
            /// <summary>
            /// The trd8xml.
            /// </summary>
            public const string Trd8Xml = "TRD_8.xml";

            /// <summary>
            /// The TRD location XML.
            /// </summary>
            public const string TrdLocationXml = "TRD_location.xml";

            /// <summary>
            /// The updates history XML.
            /// </summary>
            public const string UpdatesHistoryXml = "UpdatesHistory.xml";

            /// <summary>
            /// The Tr d8msi.
            /// </summary>
            public const string Trd8Msi = "TRD8.msi";

            /// <summary>
            /// The eikon exe.
            /// </summary>
            public const string EikonExe = "Eikon.exe";

            /// <summary>
            /// The eikon dm exe.
            /// </summary>
            public const string EikonDMExe = "EikonDM.exe";
            
            /// <summary>
            /// The eikon exe config.
            /// </summary>
            public const string EikonExeConfig = "Eikon.exe.config";

            /// <summary>
            /// The eikon exe manifest.
            /// </summary>
            public const string EikonExeManifest = "Eikon.exe.manifest";

            /// <summary>
            /// The eikon exe xml.
            /// </summary>
            public const string EikonExeXml = "Eikon.exe.xml";

            /// <summary>
            /// The eikon root xml.
            /// </summary>
            public const string EikonRootXml = "EikonRoot.xml";

            /// <summary>
            /// The root XML location XML.
            /// </summary>
            public const string EikonRootXmlLocationXml = "EikonRootXMLLocation.xml";

            /// <summary>
            /// The eikon xml.
            /// </summary>
            public const string EikonXml = "Eikon.xml";

            /// <summary>
            /// The override eikon exe xml.
            /// </summary>
            public const string OverrideEikonExeXml = "OverrideEikon.exe.xml";

            /// <summary>
            /// The pending install workflow xml.
            /// </summary>
            public const string PendingInstallWorkflowXml = "PendingInstallWorkflow.xml";

            /// <summary>
            /// The pending updates xml.
            /// </summary>
            public const string PendingUpdatesXml = "PendingUpdates.xml";

            /// <summary>
            /// The to be removed xml.
            /// </summary>
            public const string ToBeRemovedXml = "ToBeRemoved.xml";

            /// <summary>
            /// The update list JSON.
            /// </summary>
            public const string UpdateListJson = "UpdatesList.json";

            /// <summary>
            /// The direct workflow xml.
            /// </summary>
            public const string DirectWorkflowXml = "DirectWorkflow.xml";

            /// <summary>
            /// The updates result.
            /// </summary>
            public const string UpdateDataLocalFileName = "UpdatesResult.xml";

            /// <summary>
            /// The patch w 32 dll.
            /// </summary>
            public const string Patchw32FileName = "patchw32.dll";

            /// <summary>
            /// The Eikon install properties default xml.
            /// </summary>
            public const string EikonInstallPropertiesDefaultXml = "EikonInstallPropertiesDefault.xml";

            /// <summary>
            /// The Eikon install properties custom xml.
            /// </summary>
            public const string EikonInstallPropertiesCustomXml = "EikonInstallPropertiesCustom.xml";

            /// <summary>
            /// The Add-on install properties custom xml.
            /// </summary>
            public const string AddOnInstallPropertiesCustomXml = "InstallPropertiesCustom.xml";

            /// <summary>
            /// The files diff xml.
            /// </summary>
            public const string FilesDiffXml = "FilesDiff.xml";

            /// <summary>
            /// The files diff x86 xml.
            /// </summary>
            public const string FilesDiffXml_x86 = "FilesDiff_x86.xml";

            /// <summary>
            /// The files diff x64 xml.
            /// </summary>
            public const string FilesDiffXml_x64 = "FilesDiff_x64.xml";

            /// <summary>
            /// The msvcp 120 dll.
            /// </summary>
            public const string Msvcp120Dll = "msvcp120.dll";

            /// <summary>
            /// The msvcr 120 dll.
            /// </summary>
            public const string Msvcr120Dll = "msvcr120.dll";

            /// <summary>
            /// The eikon resources dll.
            /// </summary>
            public const string EikonResourcesDll = "EikonResources.dll";

            /// <summary>
            /// The eikon desktop data API dll.
            /// </summary>
            public const string EikonDesktopDataAPIDll = "EikonDesktopDataAPI.dll";

            /// <summary>
            /// The needed files for eikondm.
            /// </summary>
            public const string NeededFilesForEikonDM = "NeededFilesForEikonDM.xml";

            /// <summary>
            /// The install workflow xml.
            /// </summary>
            public const string InstallWorkflowXml = "InstallWorkflow.xml";

            /// <summary>
            /// The EikonDM assembly configuration xml.
            /// </summary>
            public const string EikonDMAssemblyConfigurationXml = "EikonDMAssemblyConfiguration.xml";

            /// <summary>
            /// The export environment variables xml.
            /// </summary>
            public const string ExportEnvironmentVariablesXml = "ExportEnvironmentVariables.xml";

            /// <summary>
            /// The dacs env.
            /// </summary>
            public const string DacsEnv = "dacs.env";

            /// <summary>
            /// The dacs_snkd.exe
            /// </summary>
            public const string Dacs_snkdExe = "dacs_snkd.exe";

            /// <summary>
            /// The registration delta file name
            /// </summary>
            public const string RegistryDeltaFileName = "Registration_Delta.reg";

            /// <summary>
            /// The registration active setup delta file name
            /// </summary>
            public const string RegistryActiveSetupDeltaFileName = "Registration_Active_Setup_Delta.reg";

            /// <summary>
            /// The registration eikon office shim dll file name
            /// </summary>
            public const string EikonOfficeShimDllFileName = "EikonOfficeShim.dll";

            /// <summary>
            /// The SAP rules XML.
            /// </summary>
            public static string SAPRulesXml = "SAPRules.xml";

            /// <summary>
            /// The SSO config XML.
            /// </summary>
            public static string SSOConfigXml = "SSOConfig.xml";

            /// <summary>
            /// The traces XML
            /// </summary>
            public static string TracesXml = "Traces.xml";

            /// <summary>
            /// The RFA configuration file
            /// </summary>
            public static string RFAConfigurationFile = "RFA.RFA-Configuration-File";

            /// <summary>
            /// The RFA character map file
            /// </summary>
            public static string CharMapFileCnf = "charMapFile.cnf";

            /// <summary>
            /// The publication config file rfa configuration file
            /// </summary>
            public static string PublicationConfigFileRfaConfigurationFile = "PublicationConfigFile.rfa-configuration-file";

            /// <summary>
            /// The RFA sector guessing RFA configuration file
            /// </summary>
            public static string RFASectorGuessingRFAConfigurationFile = "RFASectorGuessing.RFA-Configuration-file";

            /// <summary>
            /// The switch install location tool tree structure
            /// </summary>
            public static string SwitchToolExe = "CyvaVioOfficeSwitchTool.exe";

            /// <summary>
            /// The Override configuration XML
            /// </summary>
            public static string OverrideConfigurationXml = "OverrideConfiguration.xml";

            /// <summary>
            /// The machine configuration XML
            /// </summary>
            public static string MachineConfigurationXml = "MachineConfiguration.xml";

            /// <summary>
            /// The Files hash XML
            /// </summary>
            public static string FilesHashXml = "FilesHash.xml";
        }

        /// <summary>
        /// The display mode value name
        /// </summary>
        public static class DisplayMode
        {
            /// <summary>
            /// The install.
            /// </summary>
            public const string Install = "install";

            /// <summary>
            /// The reconfigure.
            /// </summary>
            public const string Reconfigure = "reconfigure";

            /// <summary>
            /// The disabled.
            /// </summary>
            public const string Disabled = "disabled";

            /// <summary>
            /// The upgrade.
            /// </summary>
            public const string Upgrade = "upgrade";

            /// <summary>
            /// Gets the side by side value
            /// </summary>
            public static string SideBySide = "side-by-side";
        }

        /// <summary>
        /// The OpsConsole message
        /// </summary>
        public class CheckupdateOpsConsoleMsg
        {
            /// <summary>
            /// The success.
            /// </summary>
            public const string Success = "OK (Update available on server)";

            /// <summary>
            /// The baseline checksum failed.
            /// </summary>
            public const string BaselineChecksumFailed = "Error";

            /// <summary>
            /// The no update.
            /// </summary>
            public const string NoUpdate = "OK (Product is up to date)";

            /// <summary>
            /// The pending switch.
            /// </summary>
            public const string PendingSwitch = "OK (Update requires restart)";

            /// <summary>
            /// The backup.
            /// </summary>
            public const string Backup = "OK (Update exists as backup)";

            /// <summary>
            /// The url empty.
            /// </summary>
            public const string UrlEmpty = "Error (URL Empty)";

            /// <summary>
            /// The cannot read stream.
            /// </summary>
            public const string CannotReadStream = "Error (Stream)";

            /// <summary>
            /// The web exception 100
            /// </summary>
            public const string WebException100 = "Error (Web Exception 100)";

            /// <summary>
            /// The web exception 200
            /// </summary>
            public const string WebException200 = "Error (Web Exception 200)";

            /// <summary>
            /// The web exception 300
            /// </summary>
            public const string WebException300 = "Error (Web Exception 300)";

            /// <summary>
            /// The web exception 400.
            /// </summary>
            public const string WebException400 = "Error (Web Exception 400)";

            /// <summary>
            /// The web exception 500.
            /// </summary>
            public const string WebException500 = "Error (Web Exception 500)";

            /// <summary>
            /// The unexpected error.
            /// </summary>
            public const string UnexpectedError = "Error (Unknown)";

            /// <summary>
            /// The FailedMD5
            /// </summary>
            public const string FailedMD5 = "Error (.eik Checksum)";

            /// <summary>
            /// The FailedSHA        
            /// </summary>
            public const string FailedSHA = "Error (.eik FailedSHA)";

            /// <summary>
            /// The Service is not installed
            /// </summary>
            public const string ServiceNotInstalled = "Error (Service Not Installed)";
        }

        /// <summary>
        /// The Check Download message
        /// </summary>
        public class CheckDownloadOpsConsoleMsg
        {
            /// <summary>
            /// The success.
            /// </summary>
            public const string Success = "OK";

            /// <summary>
            /// The baseline checksum failed.
            /// </summary>
            public const string BaselineChecksumFailed = "Error";

            /// <summary>
            /// The pending switch.
            /// </summary>
            public const string PendingSwitch = "OK (Update requires restart)";

            /// <summary>
            /// The url empty.
            /// </summary>
            public const string UrlEmpty = "Error (URL Empty)";

            /// <summary>
            /// The cannot read stream.
            /// </summary>
            public const string CannotReadStream = "Error (Stream)";

            /// <summary>
            /// The unexpected error.
            /// </summary>
            public const string UnexpectedError = "Error (Unknown)";

            /// <summary>
            /// The FailedMD5
            /// </summary>
            public const string FailedMD5 = "Error (.eik Checksum)";

            /// <summary>
            /// The FailedSHA        
            /// </summary>
            public const string FailedSHA = "Error (.eik FailedSHA)";
        }

        /// <summary>
        /// The OpsConsole install message
        /// </summary>
        public class OpsConsoleInstallMsg
        {
            /// <summary>
            /// The success.
            /// </summary>
            public const string Success = "OK";

            /// <summary>
            /// The preparation succeeded.
            /// </summary>
            public const string PreparationSucceeded = "OK";

            /// <summary>
            /// The failed to prepare switch element
            /// </summary>
            public const string FailedToPrepareSwitchElement = "Error (Switch Elements Failed)";

            /// <summary>
            /// The Preparation of the workflow Failed because of folder locked
            /// </summary>
            public const string PreparationFailedFolderLocked = "Error (Folder Locked)";

            /// <summary>
            /// The Preparation of the workflow Failed while extracting the product pakage
            /// </summary>
            public const string PreparationFailedExtraction = "Error (Extraction Failed)";

            /// <summary>
            /// The Preparation of the workflow Failed while dowloading the product pakage
            /// </summary>
            public const string PreparationFailedDownload = "Error (Download Failed)";

            /// <summary>
            /// The Preparation of the workflow Failed because of the update service
            /// </summary>
            public const string PreparationFailedUpdateService = "Error (UpdateService Failed)";

            /// <summary>
            /// The PreparationFailedChecksum
            /// </summary>
            public const string PreparationFailedChecksum = "Error (Prepared Files Corrupted)";
            /// <summary>
            /// The PreparationFailedInsufficientPrivileges
            /// </summary>
            public const string PreparationFailedInsufficientPrivileges = "Error (Insufficient Privileges)";
            /// <summary>
            /// The PreparationFailedPatchFile
            /// </summary>
            public const string PreparationFailedPatchFile = "Error (Apply Patch Failed)";

            /// <summary>
            /// The Preparation of the workflow Failed because of add-on mismatched
            /// </summary>
            public const string PreparationFailedAddonMismatched = "Error (Add-on Mismatch)";

            /// <summary>
            /// The Preparation of the workflow Failed
            /// </summary>
            public const string PreparationFailedCopyFile = "Error (File Copy Failed)";

            /// <summary>
            /// The Install Pending Update from Direct Workflow is Invalid
            /// </summary>
            public const string PreparationInvalidDirectWorkflow = "Error (Invalid DirectWorkflow)";

            /// <summary>
            /// The Preparation of the workflow Failed
            /// </summary>
            public const string PreparationFailOthers = "Error (Others)";

            /// <summary>
            /// The App temp folder is Invalid
            /// </summary>
            public const string PreparationInvalidAppTempFolder = "Error (Invalid AppTempFolder)";

            /// <summary>
            /// The switch succeeded.
            /// </summary>
            public const string SwitchSucceeded = "OK";

            /// <summary>
            /// The switch later.
            /// </summary>
            public const string SwitchLater = "OK (Switch Later)";

            /// <summary>
            /// The switch failed to copy root exe to install directory
            /// </summary>
            public const string SwitchFailedToCopyRootExeToInstallDir = "Error (Root Files Copy Failed)";

            /// <summary>
            /// The switch failed to remove add ons.
            /// </summary>
            public const string SwitchFailedToRemoveAddOns = "Error (Remove Add-ons Failed)";

            /// <summary>
            /// The switch failed to remove current product.
            /// </summary>
            public const string SwitchFailedToRemoveCurrentProduct = "Error (Remove Current Product Failed)";

            /// <summary>
            /// The switch failed to install msi.
            /// </summary>
            public const string SwitchFailedToInstallMsi = "Error (MSI Failed)";

            /// <summary>
            /// The Switch failed because of insufficient privileges.
            /// </summary>
            public const string SwitchFailedInsufficientPrivileges = "Error (Insufficient Privileges)";

            /// <summary>
            /// The switch failed to Install RegistryKey.
            /// </summary>
            public const string SwitchFailedToInstallRegistryKey = "Error (Registration Failed)";

            /// <summary>
            /// The switch failed to update eikon root xml.
            /// </summary>
            public const string SwitchFailedToUpdateEikonRootXml = "Error (EikonRoot File Failed)";

            /// <summary>
            /// The switch failed to update eikon exe xml.
            /// </summary>
            public const string SwitchFailedToUpdateEikonExeXml = "Error (Eikon.exe.xml File Failed)";


            /// <summary>
            /// The switch failed to set shortcuts.
            /// </summary>
            public const string SwitchFailedToSetShortcuts = "Error (Shortcuts Failed)";

            /// <summary>
            /// The switch failed to set control panel.
            /// </summary>
            public const string SwitchFailedToSetControlPanel = "Error (Control Panel Failed)";

            /// <summary>
            /// The switch failed to set the service.
            /// </summary>
            public const string SwitchFailedToSetUpdateService = "Error (Update Service Failed)";

            /// <summary>
            /// The switch failed because of others reasons.
            /// </summary>
            public const string SwitchFailedOthers = "Error (Others)";
        }

        /// <summary>
        /// The External launcher
        /// </summary>
		public class ExternalLauncher
		{
			/// <summary>
			/// For launchconfig running mode, args[0] is "_launchconfig".
			/// </summary>
			public const string ArgumentLaunchConfig = "_launchconfig";

			/// <summary>
			/// Assembly path key in ini file.
			/// </summary>
            public const string IniKeyAssembyPath = "AssembyPath";

			/// <summary>
			/// Launcher name key in ini file.
			/// </summary>
            public const string IniKeyLauncherName = "LauncherName";
        }

        /// <summary>
        /// The const values using in EikonDMLogReport
        /// </summary>
        public static class CollectOpsConsoleSteps
        {
            /// <summary>
            /// The preparation time in seconds.
            /// </summary>
            public const string PreparationTime = "EKNUPGPRT";
            
            /// <summary>
            /// The preparation status.
            /// </summary>
            public const string PreparationStatus = "EKNUPGPRST";

            /// <summary>
            /// The switch status.
            /// </summary>
            public const string SwitchStatus = "EKNUPGSWST";

            /// <summary>
            /// The switch time in seconds.
            /// </summary>
            public const string SwitchTime = "EKNUPGSWT";
            
            /// <summary>
            /// The time for check processes in seconds.
            /// </summary>
            public const string TimeToCheckProcesses = "EKNCHKPROC";

            /// <summary>
            /// The time to install windows registry.
            /// </summary>
            public const string TimeToInstallRegistry = "EKNINSTREG";

            /// <summary>
            /// The time to copy root files.
            /// </summary>
            public const string TimeToCopyRootFiles = "EKNCOPROOT";

            /// <summary>
            /// The time to install MSI.
            /// </summary>
            public const string TimeToInstallMSI = "EKNINSTMSI";

            /// <summary>
            /// The time to install the left files.
            /// </summary>
            public const string TimeToInstallLessMSI = "EKNINSLESS";
            
            /// <summary>
            /// The time to remove old version.
            /// </summary>
            public const string TimeToRemoveOldVersion = "EKNDELDIR";

            /// <summary>
            /// The time to reconfigure by FIS.
            /// </summary>
            public const string TimeToReconfigure = "EKNRECONF";

            /// <summary>
            /// The time to migrate shortcuts.
            /// </summary>
            public const string TimeToMigrateShortcuts = "EKNMIGSHT";

            /// <summary>
            /// The time to adjust directory with full access.
            /// </summary>
            public const string TimeToAdjustFolderPermission = "EKNDIRPER";

            /// <summary>
            /// The time to download the installation package.
            /// </summary>
            public const string EikonDownloadTimeTestCaseName = "EKNDLPKG";

            /// <summary>
            /// The download package type test case name.
            /// </summary>
            public const string EikonDownloadPkgTypeTestCaseName = "EKNPKGTP";

            /// <summary>
            /// The check update result test case name.
            /// </summary>
            public const string EikonCheckupdateResultTestCaseName = "EKNCHKUPD";

            /// <summary>
            /// The download download status test case name.
            /// </summary>
            public const string EikonDownloadStatusTestCaseName = "EKNDLSTAT";

            /// <summary>
            /// if download resume is enabled
            /// </summary>
            public const string EikonDownloadResumeEnabledTestCaseName = "EKNDLRES";
            
            /// <summary>
            /// The packge check result test case name.
            /// </summary>
            public const string EikonPrerequisiteTestCaseName = "EKNPREREQ";

            /// <summary>
            /// The checskum validation result for EIK file
            /// </summary>
            public const string EikonCheckupdateValidateCheckSumTestCaseName = "EKNBASECHK";

            /// <summary>
            /// The value whether register Excel Add-in.
            /// </summary>
            public const string EikonExcelRegistryValue = "EKNEXCEL";

            /// <summary>
            /// The value whether register Office Power Point Add-in.
            /// </summary>
            public const string EikonPowerRegistryValue = "EKNPOWER";

            /// <summary>
            /// The value whether register Office Word Add-in.
            /// </summary>
            public const string EikonWordRegistryValue = "EKNWORD";

            /// <summary>
            /// The value whether register Shim Add-in.
            /// </summary>
            public const string EikonShimPath = "EKNSHIM";

        }

        /// <summary>
        /// The command value
        /// </summary>
        public static class Command
        {
            /// <summary>
            /// Gets addons list
            /// </summary>
            public const string GET_ADDON_LIST = "GET_ADDON_LIST";

            /// <summary>
            /// The ClearSignIn command value
            /// </summary>
            public const string CLEARSIGNIN = "CLEARSIGNIN";

            /// <summary>
            /// The RestartProduct command value
            /// </summary>
            public const string RESTARTPRODUCT = "RESTARTPRODUCT";

            /// <summary>
            /// The Install command value
            /// </summary>
            public const string INSTALL = "INSTALL";

            /// <summary>
            /// The INSTALL_LOCALIZATION_ADDON command value
            /// </summary>
            public const string INSTALL_LOCALIZATION_ADDON = "INSTALL_LOCALIZATION_ADDON";

            /// <summary>
            /// The Rollback command value
            /// </summary>
            public const string ROLLBACK = "ROLLBACK";

            /// <summary>
            /// The uninstall command value
            /// </summary>
            public const string UNINSTALL = "UNINSTALL";

            /// <summary>
            /// The config command value
            /// </summary>
            public const string CONFIG = "CONFIG";

            /// <summary>
            /// The uninstall addon command value
            /// </summary>
            public const string UNINSTALLADDON = "UNINSTALLADDON";

            /// <summary>
            /// The removing DFO command value
            /// </summary>
            public const string UNINSTALLDFO = "UNINSTALLDFO";

            /// <summary>
            /// The install update command value
            /// </summary>
            public const string INSTALLUPDATE = "INSTALLUPDATE";

            /// <summary>
            /// The REGISTER EIKON OFFICE command value
            /// </summary>
            public const string REGISTEREIKONOFFICE = "REGISTEREIKONOFFICE";

            /// <summary>
            /// The Help command value
            /// </summary>
            public const string HELP = "HELP";

            /// <summary>
            /// The Process viewer
            /// </summary>
            public const string PROCESSVIEWER = "PROCESSVIEWER";

            /// <summary>
            /// Set short cuts
            /// </summary>
            public const string SETSHORTCUTS = "SETSHORTCUTS";

            /// <summary>
            /// Process viewer no close opsconsole
            /// </summary>
            public const string PROCESSVIEWERNOCLOSE = "PROCESSVIEWERNOCLOSE";

            /// <summary>
            /// Check if any viewer is running
            /// </summary>
            public const string CHECKRUNNINGPROCESSES = "CHECKRUNNINGPROCESSES";
        }

        /// <summary>
        /// The const value of connection name.
        /// </summary>
        public static class ConnectionName
        {
            /// <summary>
            /// The desktop configuration for encrypted sockets losed delivery protocol connection name
            /// </summary>
            public const string Connection_XTRA_SSLED = "Connection_XTRA_SSLED";

            /// <summary>
            /// The desktop configuration for subscribe-and-distribution 3 (SASS3) protocol connection name
            /// </summary>
            public const string Connection_XTRA_SASS3 = "Connection_XTRA_SASS3";

            /// <summary>
            /// The desktop configuration for real-time streams svcs protocol connection name
            /// </summary>
            public const string Connection_XTRA_RSSL = "Connection_XTRA_RSSL";

            /// <summary>
            /// The desktop configuration for RSSL_CONS_MCAST protocol connection name
            /// </summary>
            public const string Connection_RSSL_CONS_MCAST = "Connection_RSSL_CONS_MCAST";
        }

        /// <summary>
        /// The const value of connection server type.
        /// </summary>
        public static class ConnectionType
        {
            /// <summary>
            /// The direct connection none
            /// </summary>
            public const string NONE = "NONE";
            
            /// <summary>
            /// The desktop configuration for real-time streams svcs protocol type
            /// </summary>
            public const string RSSL = "RSSL";

            /// <summary>
            /// The desktop configuration for Multicast protocol type
            /// </summary>
            public const string RSSL_CONS_MCAST = "RSSL_CONS_MCAST";

            /// <summary>
            /// The desktop configuration for encrypted sockets losed delivery protocol type
            /// </summary>
            public const string SSLED = "SSLED";

            /// <summary>
            /// The desktop configuration for subscribe-and-distribution 3 (SASS3) protocol type
            /// </summary>
            public const string SASS3 = "SASS3";
        }

        /// <summary>
        /// The culture name.
        /// </summary>
        public static class Culture
        {
            /// <summary>
            /// The English.
            /// </summary>
            public const string English = "en-US";

            /// <summary>
            /// The Japanese.
            /// </summary>
            public const string Japanese = "ja-JP";

            /// <summary>
            /// The Chinese.
            /// </summary>
            public const string Chinese = "zh-CN";
        }
        
        /// <summary>
        /// The EIK file name values.
        /// </summary>
        public static class EikFileName
        {
            /// <summary>
            /// The core eik file name.
            /// </summary>
            public const string Core = "Core";

            /// <summary>
            /// The excel eik file name.
            /// </summary>
            public const string Excel = "Excel";
        }

        /// <summary>
        /// The EIKON 4.x data setter.
        /// </summary>
        public static class Eikon4X
        {
            /// <summary>
            /// The et of result 1.
            /// </summary>
            public const string String1 = "1";

            /// <summary>
            /// The Cyvavio.
            /// </summary>
            public const string CyvaVio = "CyvaVio";


            /// <summary>
            /// The Cyvavio eikon.
            /// </summary>
            public const string CyvaVioEikon = "Solneto Eikon";


            /// <summary>
            /// The Cyvavio eikon for office.
            /// </summary>
            public const string CyvaVioEikonForOffice = "Solneto Eikon for Office";

            /// <summary>
            /// The eikon 4 version keyword.
            /// </summary>
            public const string Eikon4VersionKeyword = "4.0.";

            /// <summary>
            /// The eikon version 400.
            /// </summary>
            public const string EikonVersion400 = "4.0.0";

            /// <summary>
            /// The eikon version 4.02300
            /// </summary>
            public const string EikonVersion4023 = "4.0.23000";

            /// <summary>
            /// The eikon version 4.02400.
            /// </summary>
            public const string EikonVersion4024 = "4.0.24000";

            /// <summary>
            /// The eikon version 4.0.27000.
            /// </summary>
            public const string EikonVersion4027 = "4.0.27000";

            /// <summary>
            /// The eikon version 4.0.29000.
            /// </summary>
            public const string EikonVersion4029 = "4.0.29000";

            /// <summary>
            /// The eikon version 4.0.30000.
            /// </summary>
            public const string EikonVersion4030 = "4.0.30000";

            /// <summary>
            /// The eikon version 4.0.36000.
            /// </summary>
            public const string EikonVersion4036 = "4.0.36000";

            /// <summary>
            /// The eikon version 4.0.37000.
            /// </summary>
            public const string EikonVersion4037 = "4.0.37000";

            /// <summary>
            /// The eikon version 4.0.41000
            /// </summary>
            public const string EikonVersion4041 = "4.0.41000";

            /// <summary>
            /// The eikon public API
            /// </summary>
            public const string PublicApi = "PublicAPI";

            /// <summary>
            /// The eikon update service
            /// </summary>
            public const string UpdateService = "UpdateService";

            /// <summary>
            /// The eikon process in dependence
            /// </summary>
            public const string DefaultEikonDependentProcessList = "eikon.exe|eikonbox.exe|eikonboxnet.exe";

            /// <summary>
            /// The desktop entity string
            /// </summary>
            public const string StringDesktop = "DESKTOP";

            /// <summary>
            /// The desktop string
            /// </summary>
            public const string Desktop = "Desktop";

            /// <summary>
            /// The add-on file name values.
            /// </summary>
            public static class AddOnName
            {
                /// <summary>
                /// Prefix for DataStream add-on names, kept in the same AddOnName group as the
                /// other add-on prefixes. Prefixes can overlap: "MSP" below is also the start of
                /// "MSPINS" and "MSPRET", so a StartsWith test on "MSP" matches all three. Test the
                /// longer prefixes first when they must be told apart. Renaming a prefix changes
                /// which add-on names match it.
                /// </summary>
                public const string DataStreamPrefix = "DFO";
                /// <summary>
                /// The insert link prefix.
                /// </summary>
                public const string InsertlinkPrefix = "INSL";

                /// <summary>
                /// The japanese pack prefix.
                /// </summary>
                public const string JapanesePackPrefix = "LPja-JP";

                /// <summary>
                /// The chinese prefix.
                /// </summary>
                public const string ChinesePrefix = "LPzh-CN";

                /// <summary>
                /// The metastock pro institutional prefix - MSP INS.
                /// </summary>
                public const string MetaStockProInitutionalPrefix = "MSPINS";

                /// <summary>
                /// The metastock pro retail prefix - MSP RET.
                /// </summary>
                public const string MetaStockProRetailPrefix = "MSPRET";

                /// <summary>
                /// The regional models prefix - MODASIA.
                /// </summary>
                public const string RegionalModelsPrefix = "MODASIA";

                /// <summary>
                /// The trading prefix - trading.
                /// </summary>
                public const string TradingPrefix = "TRADING";

                /// <summary>
                /// The metastock prefix - MSP_.
                /// </summary>
                public const string MetaStockPrefixForAllVersion = "MSP";
            }

            /// <summary>
            /// The component name.
            /// </summary>
            public static class ComponentName
            {
                /// <summary>
                /// The product.
                /// </summary>
                public const string Product = "Product";

                /// <summary>
                /// The desktop.
                /// </summary>
                public const string Desktop = "DESKTOP";
            }

            /// <summary>
            /// The core.
            /// </summary>
            public static class Core
            {
                /// <summary>
                /// The OEM registry for per machine file name.
                /// </summary>
                public const string RegistryPerMachineFileName = "Eikon_Registration_PerMachine_full.reg";

                /// <summary>
                /// The OEM registry for per user file name.
                /// </summary>
                public const string RegistryPerUserFileName = "Eikon_Registration_PerUser_full.reg";

                /// <summary>
                /// The OEM registry for PublicAPI per machine file name.
                /// </summary>
                public const string RegistryPublicApiFileName = "Eikon_PublicAPI_Registration_full.reg";

                /// <summary>
                /// The OEM registry for office active setup file name.
                /// </summary>
                public const string RegistryOfficeActiveSetupFileName = "Eikon_CommonOffice_ActiveSetup_full.reg";

				/// <summary>
                /// The OEM registry for ARP file name.
                /// </summary>
                public const string RegistryArpFileName = "Eikon_ControlPanelDeclaration_full.reg";

            }

            /// <summary>
            /// The DATANAME.
            /// </summary>
            public static class DATANAME
            {
                /// <summary>
                /// The dataname HIDE_PROCESS_RUNNING.
                /// </summary>
                public const string HIDE_PROCESS_RUNNING = "HIDE_PROCESS_RUNNING";

                /// <summary>
                /// The dataname SHOW_ADS.
                /// </summary>
                public const string SHOW_ADS = "SHOW_ADS";

                /// <summary>
                /// The dataname START_RANDOM_IMAGE.
                /// </summary>
                public const string START_RANDOM_IMAGE = "START_RANDOM_IMAGE";

                /// <summary>
                /// The dataname OTHER_INSTALL_INSTANCES.
                /// </summary>
                public const string OTHER_INSTALL_INSTANCES = "OTHER_INSTALL_INSTANCES";

                /// <summary>
                /// The dataname PREREQUISTIES_RESULT.
                /// </summary>
                public const string PREREQUISTIES_RESULT = "PREREQUISTIES_RESULT";

                /// <summary>
                /// The dataname PROCESS_RUNNING.
                /// </summary>
                public const string PROCESS_RUNNING = "PROCESS_RUNNING";

                /// <summary>
                /// The dataname SWITCHLATER.
                /// </summary>
                public const string SWITCHLATER = "SWITCHLATER";

                /// <summary>
                /// The dataname CONTINUE.
                /// </summary>
                public const string CONTINUE = "CONTINUE";

                /// <summary>
                /// The dataname LEGACY_PRODUCTS.
                /// </summary>
                public const string LEGACY_PRODUCTS = "LEGACY_PRODUCTS";

                /// <summary>
                /// The dataname CLOSE_UI.
                /// </summary>
                public const string CLOSE_UI = "CLOSE_UI";
            }

            /// <summary>
            /// The DataStream add-on.
            /// </summary>
            public static class DataStreamAddon
            {
                /// <summary>
                /// The OEM registry for per machine file name.
                /// </summary>
                public const string RegistryPerMachineFileName = "DatastreamForOffice_Registration_PerMachine_full.reg";

                /// <summary>
                /// The OEM registry for per user file name.
                /// </summary>
                public const string RegistryPerUserFileName = "DatastreamForOffice_Registration_PerUser_full.reg";

                /// <summary>
                /// The uninstall registry per machine full file name.
                /// </summary>
                public const string RegistryUninstallFileName = "Uninstall_DatastreamForOffice_Registration_full.reg";
            }

            /// <summary>
            /// The eikon exe xml content.
            /// </summary>
            public static class EikonExeXmlContent
            {
                /// <summary>
                /// The deployment manager.
                /// </summary>
                public const string DeploymentManager = "Deployment Manager";

                /// <summary>
                /// The switch arg - "-dmswitch".
                /// </summary>
                public const string SwitchArg = "-dmswitch";

                /// <summary>
                /// The EXE.
                /// </summary>
                public const string EXE = "EXE";
            }

            /// <summary>
            /// The insert link add-on.
            /// </summary>
            public static class InsertlinkAddon
            {
                /// <summary>
                /// The OEM registry for per machine file name.
                /// </summary>
                public const string RegistryPerMachineFileName = "Insertlink_Registration_PerMachine_full.reg";

                /// <summary>
                /// The OEM registry for per user file name.
                /// </summary>
                public const string RegistryPerUserFileName = "Insertlink_Registration_PerUser_full.reg";

                /// <summary>
                /// The OEM registry for active setup file name.
                /// </summary>
                public const string RegistryActiveSetupFileName = "Insertlink_Registration_ActiveSetup_full.reg";

                /// <summary>
                /// The OEM registry for control panel declaration file name.
                /// </summary>
                public const string RegistryControlPanelDeclarationFileName = "Insertlink_ControlPanelDeclaration_full.reg";
            }

            /// <summary>
            /// The install folder name.
            /// </summary>
            public static class InstallFolderName
            {
                /// <summary>
                /// The X install folder.
                /// </summary>
                public const string X = "X";

                /// <summary>
                /// The Y install folder.
                /// </summary>
                public const string Y = "Y";

                /// <summary>
                /// The Z install folder.
                /// </summary>
                public const string Z = "Z";
            }

            /// <summary>
            /// The metastock pro retail add-on.
            /// </summary>
            public static class MetastockProRetailAddon
            {
                /// <summary>
                /// The registration.
                /// </summary>
                public const string RegistryControlPanelDeclarationFileName = "MetaStockProRetail_ControlPanelDeclaration_full.reg";
            }

            /// <summary>
            /// The pipe parameters
            /// </summary>
            public static class Pipe
            {
                /// <summary>
                /// The default name of Pipe
                /// </summary>
                public const string DefaultEikonDMPipename = @"\\.\pipe\EikonDM";

                /// <summary>
                /// The product start data field name in Pipe
                /// </summary>
                public const string StartProductData = "startProduct";
            }

            /// <summary>
            /// The STEP name for OPS console output
            /// </summary>
            public static class STEP
            {
                /// <summary>
                /// Prerequisites Check
                /// </summary>
                public const string PREREQUISITES_CHECK = "PREREQUISITES_CHECK";

                /// <summary>
                /// Download Package
                /// </summary>
                public const string DOWNLOAD_PACKAGE = "DOWNLOAD_PACKAGE";

                /// <summary>
                /// Process Check
                /// </summary>
                public const string PROCESS_CHECK = "PROCESS_CHECK";

                /// <summary>
                /// Restart Application
                /// </summary>
                public const string START_RANDOM_IMAGE = "START_RANDOM_IMAGE";
            }

            /// <summary>
            /// The shortcuts values
            /// </summary>
            public static class Shortcuts
            {
                /// <summary>
                /// The Shortcuts folder name.
                /// </summary>
                public const string ShortcutsFolder = "Shortcuts";

                /// <summary>
                /// The default folder name under Shortcuts folder.
                /// </summary>
                public const string DefaultFolder = "Default";

                /// <summary>
                /// The custom folder name under Shortcuts folder.
                /// </summary>
                public const string CustomFolder = "Custom";

                /// <summary>
                /// The default shortcuts file name.
                /// </summary>
                public const string DefaultFileName = "ShortcutsDefault.xml";

                /// <summary>
                /// The custom shortcuts file name.
                /// </summary>
                public const string CustomFileName = "ShortcutsCustom.xml";

                /// <summary>
                /// The setup cache directory tag name.
                /// </summary>
                public const string SetupCacheDirTag = "[SETUPCACHEDIR]";

                /// <summary>
                /// The install directory tag name.
                /// </summary>
                public const string InstallDirTag = "[INSTALLDIR]";

                /// <summary>
                /// The default text for change XML.
                /// </summary>
                public const string DefaultText = "default";

                /// <summary>
                /// The hide text for change XML.
                /// </summary>
                public const string HideText = "hide";

				/// <summary>
				/// the prefix for Eikon shortcut
				/// </summary>
                
                public const string PrefixFileName_Eikon = "Eikon";

                /// <summary>
                /// The default name for eikon shortcut file name
                /// </summary>
                public const string EikonDefaultFileName = "EikonShortcutsDefault.xml";

            }
        }

        /// <summary>
        /// The EnvironmentName
        /// </summary>
        public static class EnvironmentName
        {
            /// <summary>
            /// The temp folder variable
            /// </summary>
            public const string Temp = "%TEMP%";

            /// <summary>
            /// Get Path from Environment
            /// </summary>
            public const string Path = "PATH";

            /// <summary>
            /// environment variable to call the new live installer code for EIKONDM
            /// </summary>
            public const string USE_NEW_EIKONDM_CODE = "USE_NEW_EIKONDM_CODE";

            /// <summary>
            /// environment variable to tell if EIKONDM is in unit test mode
            /// </summary>
            public const string EIKONDM_UNITTEST_MODE = "EIKONDM_UNITTEST_MODE";
        }

        /// <summary>
        /// The EnvironmentVariable
        /// </summary>
        public static class EnvironmentVariable
        {
            /// <summary>
            /// The local AppData folder variable
            /// </summary>
            public const string LocalAppData = "%LOCALAPPDATA%";

			/// <summary>
			/// The environment variable to enable or not S Proxy Agent
			/// </summary>
			public const string ENABLE_PROXY_AGENT_ENVVAR = "EnableProxyAgentEnvVar";
		}

        /// <summary>
        /// The Extension value
        /// </summary>
        public static class Extension
        {
            /// <summary>
            /// The bk.
            /// </summary>
            public const string DotBk = ".bk";

            /// <summary>
            /// The exe.
            /// </summary>
            public const string DotExe = ".exe";

            /// <summary>
            /// The xml.
            /// </summary>
            public const string DotXml = ".xml";

            /// <summary>
            /// .eik
            /// </summary>
            public const string DotEik = ".eik";

            /// <summary>
            /// .msi
            /// </summary>
            public const string DotMsi = ".msi";

            /// <summary>
            /// The bat
            /// </summary>
            public const string DotBat = ".bat";

            /// <summary>
            /// The cmd
            /// </summary>
            public const string DotCmd = ".cmd";

            /// <summary>
            /// The .vbs
            /// </summary>
            public const string DotVbs = ".vbs";

            /// <summary>
            /// The lnk
            /// </summary>
            public const string DotLnk = ".lnk";

            /// <summary>
            /// The RTP
            /// </summary>
            public const string DotRtp = ".RTP";
        }

        /// <summary>
        /// The folder name value
        /// </summary>
        public static class Foldername
        {
            /// <summary>
            /// The to install.
            /// </summary>
            public const string ToInstall = "ToInstall";

            /// <summary>
            /// Bin folder name
            /// </summary>
            public const string Bin = "Bin";

            /// <summary>
            /// Bin folder for 64-bit
            /// </summary>
            public const string BinX64 = "Bin (x64)";

            /// <summary>
            /// cache folder name under EIKONDM_DATAPATH
            /// </summary>
            public const string Cache = "Cache";

            /// <summary>
            /// The config.
            /// </summary>
            public const string Config = "Config";

            /// <summary>
            /// The machine config folder.
            /// </summary>
            public const string ConfigMachine = "ConfigMachine";

            /// <summary>
            /// The Eikon folder.
            /// </summary>
            public const string Eikon = "Eikon";

            /// <summary>
            /// The Eikon Data folder.
            /// </summary>
            public const string EikonData = "Eikon Data";

            /// <summary>
            /// The Eikon User folder.
            /// </summary>
            public const string EikonUser = "Eikon User";

            /// <summary>
            /// The Logs folder.
            /// </summary>
            public const string Logs = "Logs";

            /// <summary>
            /// The msi.
            /// </summary>
            public const string MSI = "MSI";

            /// <summary>
            /// The msp.
            /// </summary>
            public const string MSP = "MSP";

            /// <summary>
            /// The registration folder name.
            /// </summary>
            public const string Registration = "Registration";

            /// <summary>
            /// The root exe folder name.
            /// </summary>
            public const string RootExe = "Root.EXE";

            /// <summary>
            /// The root exe folder name X64.
            /// </summary>
            public const string RootExe_x64 = "Root.EXE_x64";

            /// <summary>
            /// The root exe folder name X86.
            /// </summary>
            public const string RootExe_x86 = "Root.EXE_x86";

            /// <summary>
            /// The root xml folder name.
            /// </summary>
            public const string RootXml = "Root.XML";

            /// <summary>
            /// The setup.
            /// </summary>
            public const string Setup = "Setup";

            /// <summary>
            /// The setup_x86
            /// </summary>
            public const string Setup_x86 = "Setup_x86";

            /// <summary>
            /// The setup_x64
            /// </summary>
            public const string Setup_x64 = "Setup_x64";

            /// <summary>
            /// The program.
            /// </summary>
            public const string Program = "Program";

            /// <summary>
            /// Venus data path under %PROGRAMDATA%
            /// </summary>
            public const string CyvaVio = "CyvaVio";

            /// <summary>
            /// The TRD 6 folder name.
            /// </summary>
            public const string Trd6 = "TRD 6";

            /// <summary>
            /// Updates folder name.
            /// </summary>
            public const string Updates = "Updates";

            /// <summary>
            /// Programs folder name.
            /// </summary>
            public const string Programs = "Programs";

            /// <summary>
            /// The MST folder name.
            /// </summary>
            public const string MST = "MST";

            /// <summary>
            /// The EikonDM folder name prefix.
            /// </summary>
            public const string EikonDM_Prefix = "EikonDM_";

            /// <summary>
            /// The EikonSetup folder name.
            /// </summary>
            public const string EikonSetup = "EikonSetup";

            /// <summary>
            /// The files folder name
            /// </summary>
            public const string Files = "Files";

            /// <summary>
            /// The files folder name for 64 bit
            /// </summary>
            public const string Files_x64 = "Files_x64";

            /// <summary>
            /// The files folder name.
            /// </summary>
            public const string FilesLAS = "Files.LAS";

            /// <summary>
            /// The evenDM folder name.
            /// </summary>
            public const string EikonDM = "EikonDM";

            /// <summary>
            /// The switchover tool
            /// </summary>
            public const string SwitchoverTool = "CyvaVio Office Switchover Tool";

            /// <summary>
            /// The shortcuts
            /// </summary>
            public const string Shortcuts = "Shortcuts";
        }

        /// <summary>
        /// The major version for major Eikon.
        /// </summary>
        public static class MajorVersion
        {
            /// <summary>
            /// The core version number 3.
            /// </summary>
            public const string Three = "3";

            /// <summary>
            /// The core version number 4.
            /// </summary>
            public const string Four = "4";

            /// <summary>
            /// THe core version number 8.
            /// </summary>
            public const string Eight = "8";
        }


        /// <summary>
        /// The properties key names value
        /// </summary>
        public static class MsiProductInfoProperties
        {
            /// <summary>
            /// The version string.
            /// </summary>
            public const string VersionString = "VersionString";

            /// <summary>
            /// The product name.
            /// </summary>
            public const string Productname = "ProductName";

            /// <summary>
            /// The transforms
            /// </summary>
            public const string Transforms = "Transforms";
        }

        /// <summary>
        /// The MSI properties value
        /// </summary>
        public static class MsiProperties
        {
            /// <summary>
            /// The product code.
            /// </summary>
            public const string ProductCode = "ProductCode";

            /// <summary>
            /// The product name.
            /// </summary>
            public const string ProductName = "ProductName";

            /// <summary>
            /// The product version.
            /// </summary>
            public const string ProductVersion = "ProductVersion";

            /// <summary>
            /// The eikon string id.
            /// </summary>
            public const string EikonStringID = "EikonStringID";

            /// <summary>
            /// The eikon friendly version name
            /// </summary>
            public const string FriendlyVersionName = "FriendlyVersionName";

            /// <summary>
            /// The excel target
            /// </summary>
            public const string ExcelTarget = "ExcelTarget";
        }

        /// <summary>
        /// The NumberInString value
        /// </summary>
        public static class NumberInString
        {
            /// <summary>
            /// The 1.
            /// </summary>
            public const string One = "1";

            /// <summary>
            /// The 2.
            /// </summary>
            public const string Two = "2";

            /// <summary>
            /// The 3.
            /// </summary>
            public const string Three = "3";

            /// <summary>
            /// The 4.
            /// </summary>
            public const string Four = "4";

            /// <summary>
            /// The 32.
            /// </summary>
            public const string ThirtyTwo = "32";

            /// <summary>
            /// The 64.
            /// </summary>
            public const string SixtyFour = "64";

            /// <summary>
            /// The 0.
            /// </summary>
            public const string Zero = "0";

            /// <summary>
            /// The five.
            /// </summary>
            public const string Five = "5";

            /// <summary>
            /// The 8.
            /// </summary>
            public const string Eight = "8";
        }

        /// <summary>
        /// The PackageType value
        /// </summary>
        public static class PackageBinaryType
        {
            /// <summary>
            /// The full.
            /// </summary>
            public const string Full = "Full";

            /// <summary>
            /// The diff.
            /// </summary>
            public const string Diff = "Diff";
        }

        /// <summary>
        /// The PackageType value
        /// </summary>
        public static class PackageType
        {
            /// <summary>
            /// The product.
            /// </summary>
            public const string Product = "Product";

            /// <summary>
            /// The full package.
            /// </summary>
            public const string FullPackage = "Full Package";

            /// <summary>
            /// The product with DashAddon .
            /// </summary>
            public const string Addon = "Add-on";

            /// <summary>
            /// The product with No Dash .
            /// </summary>
            public const string AddonNoDash = "Addon";
        }

        /// <summary>
        /// The parameter value
        /// </summary>
        public static class ParamValue
        {
            /// <summary>
            /// The INSTALL value.
            /// </summary>
            public const string Install = "INSTALL";

            /// <summary>
            /// The 1 value.
            /// </summary>
            public const string One = "1";

            /// <summary>
            /// The 5 value.
            /// </summary>
            public const string Five = "5";

            /// <summary>
            /// The _diagnosticsPage value.
            /// </summary>
            public const string Diagnostics_PAGE = "Diagnostics_PAGE";

            /// <summary>
            /// The Simple _diagnosticsPage value.
            /// </summary>
            public const string DiagnosticsSimple_PAGE = "DiagnosticsSimple_PAGE";

            /// <summary>
            /// The default string.
            /// </summary>
            public const string defaultText = "default";
        }

        /// <summary>
        /// The process value
        /// </summary>
        public static class Process
        {
            /// <summary>
            /// The MS Word process.
            /// </summary>
            public const string Word = "winword";

            /// <summary>
            /// The MS Excel process.
            /// </summary>
            public const string Excel = "excel";

            /// <summary>
            /// The MS PowerPoint process.
            /// </summary>
            public const string PowerPoint = "powerpnt";

            /// <summary>
            /// The DACS sncd process.
            /// </summary>
            public const string DacsSnkd = "dacs_snkd";

            /// <summary>
            /// The tr user service process.
            /// </summary>
            public const string TRUserService = "truserservice";
            
            /// <summary>
            /// The tr user service host V process.
            /// </summary>
            public const string TRUserServiceHostV4 = "truserservicehostv4";

            /// <summary>
            /// The Eikon process.
            /// </summary>
            public const string EikonExe = "eikon.exe";

            /// <summary>
            /// The EikonBox process.
            /// </summary>
            public const string EikonBoxExe = "eikonbox.exe";

            /// <summary>
            /// The windows explorer
            /// </summary>
            public const string Explorer = "explorer.exe";

            /// <summary>
            /// The Eikon Deployment Manager process.
            /// </summary>
            public const string EikonDm = "eikondm";

            /// <summary>
            /// The RUSS process.
            /// </summary>
            public const string Russ = "russ";

            /// <summary>
            /// The RDMC process.
            /// </summary>
            public const string RDMC = "rdmc";

            /// <summary>
            /// The IExplore process.
            /// </summary>
            public const string IExploreExe = "IExplore.exe";

            /// <summary>
            /// The Excel
            /// </summary>
            public const string ExcelExe = "Excel.exe";

            /// <summary>
            /// The MSI installer
            /// </summary>
            public const string MsiexecExe = "Msiexec.exe";

            /// <summary>
            /// The Rdmc EXE
            /// </summary>
            public const string RdmcExe = "RDMC.exe";

            /// <summary>
            /// The EikonDM EXE
            /// </summary>
            public const string EikonDMExe = "EikonDM.exe";

            /// <summary>
            /// The EikonDesktop EXE
            /// </summary>
            public const string EikonDesktopExe = "EikonDesktop.exe";
        }

        /// <summary>
        /// The Product name
        /// </summary>
        public static class ProductName
        {
            /// <summary>
            /// The Eikon product name
            /// </summary>
            public const string EIKON = "EIKON";

            /// <summary>
            /// Eikon Excel Services for Windows Eikon Excel
            /// </summary>
            public const string EEWM = "EEWM";
        }

        /// <summary>
        /// The Protocol
        /// </summary>
        public static class Protocol
        {
            /// <summary>
            /// The general http to download
            /// </summary>
            public const string Http = "http";
        }

        /// <summary>
        /// The RSSL_CONS_MCAST configuration name value
        /// </summary>
        public static class RSSL_CONS_MCAST_CONFIGURATION_NAME
        {
            /// <summary>
            /// The RSSL_CONS_MCAST configuration unicast port
            /// </summary>
            public const string unicastPort = "unicastPort";

            /// <summary>
            /// The RSSL_CONS_MCAST configuration recv address
            /// </summary>
            public const string recvAddress = "recvAddress";

            /// <summary>
            /// The RSSL_CONS_MCAST configuration recv port
            /// </summary>
            public const string recvPort = "recvPort";

            /// <summary>
            /// The RSSL_CONS_MCAST configuration send address
            /// </summary>
            public const string sendAddress = "sendAddress";

            /// <summary>
            /// The RSSL_CONS_MCAST configuration send port
            /// </summary>
            public const string sendPort = "sendPort";
        }

        /// <summary>
        /// The registry name
        /// </summary>
        public static class RegistryName
        {
            /// <summary>
            /// The HKEY_LOCAL_MACHINE/SYSTEM/CurrentControlSet/Control/FileSystem key registry path
            /// </summary>
            public const string HKLM_SYSTEM_CurrentControlSet_Control_FileSystem_Key = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\FileSystem";

            /// <summary>
            /// The NtfsDisable8dot3NameCreation key registry value
            /// </summary>
            public const string NtfsDisable8dot3NameCreation_ValueName = @"NtfsDisable8dot3NameCreation";
        }

        /// <summary>
        /// The search pattern vaule
        /// </summary>
        public static class SearchPattern
        {
            /// <summary>
            ///  The pattern to search the files that are under EikonDM_ folder.
            /// </summary>
            public const string EikonDM_SearchPattern = "EikonDM_*";

            /// <summary>
            /// The pattern to search the xml files with Trd_*.xml.
            /// </summary>
            public const string TRDXMLSearchPattern = "TRD_*.xml";

            /// <summary>
            /// The pattern to search the xml files with Trd_*.xml.bk.
            /// </summary>
            public const string TRDXMLBkSearchPattern = "TRD_*.xml.bk";

            /// <summary>
            /// The pattern to search the files with Add-on*.xml
            /// </summary>
            public const string AddOnXMLSearchPattern = "Add-on*.xml";

            /// <summary>
            /// The pattern to search the files with Add-on*Installation.xml
            /// </summary>
            public const string AddOnInstallationXMLSearchPattern = "Add-on*Installation.xml";

            /// <summary>
            /// The pattern to search the transform files with *.mst
            /// </summary>
            public const string AllMstFilesPattern = "*.mst";

            /// <summary>
            /// The pattern to search the package files with *.msi
            /// </summary>
            public const string AllMsiFilesPattern = "*.msi";

            /// <summary>
            /// The pattern to search the registry that are under '_ControlPanelDeclaration_full.reg'.
            /// </summary>
            public const string RegistryArpSearchPattern = "*_ControlPanelDeclaration_full.reg";

            /// <summary>
            /// The pattern to search the default properties files that are under '*PropertiesDefault.xml'.
            /// </summary>
            public const string DefaultPropertiesXmlSearchPattern = "*PropertiesDefault.xml";

            /// <summary>
            /// The pattern to search the custom properties files that are under '*PropertiesCustom.xml'
            /// </summary>
            public const string CustomPropertiesXmlSearchPattern = "*PropertiesCustom.xml";

            /// <summary>
            /// The pattern search the all file form a directory.
            /// </summary>
            public const string AllFiles = "*.*";

            /// <summary>
            /// The pattern search the all directory form a directory.
            /// </summary>
            public const string AllDirectories = "*";

            /// <summary>
            /// The pattern to search the OEM registry for per machine that are under '*PerMachine*.reg'.
            /// </summary>
            public const string RegistryPerMachineFiles = "*PerMachine*.reg";

            /// <summary>
            /// The pattern to search the OEM registry for per user that are under '*PerUser*.reg'.
            /// </summary>
            public const string RegistryPerUserFiles = "*PerUser*.reg";

            /// <summary>
            /// The pattern to search the OEM registry for office active setup that are under '*ActiveSetup*.reg'.
            /// </summary>
            public const string RegistryActiveSetupFiles = "*ActiveSetup*.reg";

            /// <summary>
            /// The pattern to search the OEM registry that are under '*.reg'.
            /// </summary>
            public const string RegistryFiles = "*.reg";

            /// <summary>
            /// The pattern to search the Shortcuts xml files '*ShortcutsCustom.xml'.
            /// </summary>
            public const string ShortcutsCustomXml = "*ShortcutsCustom.xml";

            /// <summary>
            /// The pattern to search the Shortcuts xml files '*ShortcutsDefault.xml'.
            /// </summary>
            public const string ShortcutsDefaultXml = "*ShortcutsDefault.xml";

            /// <summary>
            /// The Link Files
            /// </summary>
            public const string LinkFiles = "*.lnk";
			
			/// <summary>
            /// The EIK Files
            /// </summary>
            public const string AllEikFilesPattern = "*.eik";


        }

        /// <summary>
        /// The roll back general account for eikon
        /// </summary>
        public static class ServiceAccount
        {
            /// <summary>
            /// The local service
            /// </summary>
            public const string LocalService = "LocalService";

            /// <summary>
            /// The local string
            /// </summary>
            public const string LocalSystem = "LocalSystem";

            /// <summary>
            /// The network service
            /// </summary>
            public const string NetworkService = "NetworkService";

            /// <summary>
            /// The local service to lower
            /// </summary>
            public const string LocalServiceToLower = "localservice";

            /// <summary>
            /// The local string to lower
            /// </summary>
            public const string LocalSystemToLower = "localsystem";

            /// <summary>
            /// The network service to lower
            /// </summary>
            public const string NetworkServiceToLower = "networkservice";

            /// <summary>
            /// The authenticated user to lower
            /// </summary>
            public const string AuthenticatedUserToLower = "authenticateduser";

            /// <summary>
            /// Everyone to lower
            /// </summary>
            public const string EveryoneToLower = "everyone";
        }

        /// <summary>
        /// The setting source
        /// </summary>
        public static class SettingSourceName
        {
            /// <summary>
            /// The machine.
            /// </summary>
            public const string Machine = "Machine";

            /// <summary>
            /// The local override.
            /// </summary>
            public const string LocalOverride = "LocalOverride";
        }

        /// <summary>
        /// Updates history message value, key to this value is used in EikonDMUpdateHistory.xml
        /// </summary>
        public static class UpdatesHistoryMessage
        {
            /// <summary>
            /// Install.
            /// </summary>
            public const string ActionInstall = "Install";

            /// <summary>
            /// Uninstall.
            /// </summary>
            public const string ActionUninstall = "Uninstall";

            /// <summary>
            /// Direct install.
            /// </summary>
            public const string DirectInstall = "Direct Install";

            /// <summary>
            /// Web install.
            /// </summary>
            public const string WebInstall = "Web Install";

            /// <summary>
            /// Automatic update.
            /// </summary>
            public const string AutomaticUpdate = "Automatic Update";

            /// <summary>
            /// Rollback.
            /// </summary>
            public const string Rollback = "Rollback";

            /// <summary>
            /// Full package.
            /// </summary>
            public const string FullPackageType = "Full Package";

            /// <summary>
            /// Add-on package.
            /// </summary>
            public const string AddonPackageType = "Add-on";
        }
    }
}
