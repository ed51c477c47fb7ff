namespace QUADARIO.SystemTest.Messages {
    public partial class Messages {

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_WRONGDATA
        {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_WRONGDATA", resourceCulture);
            }
        }
       
        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_TIME_SERIES_DATAREQUEST {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_TIME-SERIES_DATAREQUEST", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_TIME_SERIES_INIT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_TIME-SERIES_INIT", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_TIME_SERIES_TIMEOUT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_TIME-SERIES_TIMEOUT", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_COMPLETE_TEST {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_COMPLETE_TEST", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_MSI_2_0_2600_1106 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_MSI_2_0_2600_1106", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_RSTPLUGIN_PROVIDER_PROPERTY_NOT_FOUND {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_RSTPLUGIN_PROVIDER_PROPERTY-NOT-FOUND", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_RUS_SERVICE_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_RUS-SERVICE_INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_RUS_SERVICE_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_RUS-SERVICE_NOT-INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SCRIPT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SCRIPT", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SCRIPT_CANNOTOPENURL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SCRIPT_CANNOTOPENURL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_ACTIVEX_CANNOT_CREATE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_ACTIVEX_CANNOT_CREATE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_EXCEPTION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_EXCEPTION", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_FILE_PATH_TOO_LONG {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_FILE_PATH_TOO_LONG", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_INITIALIZATION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_INITIALIZATION", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_NOT_FOUND {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_NOT_IMPLEMENTED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_NOT_IMPLEMENTED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_REALTIME_FAILURE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_REALTIME_FAILURE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_REQUIRED_VERSION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_PLUGIN_REQUIRED_VERSION", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_REGISTRY_INVALID_KEY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_REGISTRY_INVALID_KEY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_REGISTRY_UNSUPPORTED_DATATYPE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_REGISTRY_UNSUPPORTED_DATATYPE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_UNKNOWN_HOST {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_UNKNOWN_HOST", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_WMI_EMPTY_VALUE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_SYSTEM_WMI_EMPTY-VALUE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_TEST_NETWORK_FDMHTTPGET_FAIL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_TEST_NETWORK_FDMHTTPGET_FAIL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_TEST_NETWORK_FDMHTTPGET_OTHER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_TEST_NETWORK_FDMHTTPGET_OTHER", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_TEST_NETWORK_FDMHTTPGET_PASS {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_TEST_NETWORK_FDMHTTPGET_PASS", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_UNKNOWN_REFERENCE_VALUE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_UNKNOWN-REFERENCE-VALUE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_UPDATE_SCHEDULE_DAILY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_UPDATE-SCHEDULE_DAILY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_UPDATE_SCHEDULE_MANUAL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_UPDATE-SCHEDULE_MANUAL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_UPDATE_SCHEDULE_MONTHLY_DAYOFMONTH {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_UPDATE-SCHEDULE_MONTHLY_DAYOFMONTH", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_UPDATE_SCHEDULE_MONTHLY_DAYSINTERVAL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_UPDATE-SCHEDULE_MONTHLY_DAYSINTERVAL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_UPDATE_SCHEDULE_WEEKLY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_UPDATE-SCHEDULE_WEEKLY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_VERSION_110 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_VERSION_110", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_100_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_100_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_100_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_100_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_101_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_101_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_101_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_101_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_102_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_102_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_102_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_102_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_103_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_103_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_103_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_103_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_104_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_104_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_104_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_104_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_105_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_105_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_105_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_105_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_106_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_106_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_106_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_106_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_107_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_107_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_107_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_107_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_113_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_113_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_113_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_113_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_114_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_114_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_114_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_114_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_115_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_115_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_115_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_115_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_116_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_116_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_116_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_116_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1160_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1160_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1160_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1160_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1162_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1162_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1162_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1162_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1163_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1163_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_1164_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_1164_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_129 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_129", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_2_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_2_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_2_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_2_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_48_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_48_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_48_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_48_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_84_0_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_84_0_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TR_84_1_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TR_84_1_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_RECOMMENDED_SPACE_TEST_39 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_RECOMMENDED_SPACE_TEST_39", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TEST_1004_WARNING {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TEST_1004_WARNING", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL_WIN10 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL_WIN10", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2007 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2007", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X64 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X64", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X86 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X86", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TEST_139_ENABLE_VCOM {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TEST_139_ENABLE_VCOM", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_111_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_111_3", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_133_DISABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_133_DISABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_133_ENABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_133_ENABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_134_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_134_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_134_OK {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_134_OK", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_17_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_17_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_17_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_17_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_17_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_17_3", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_PRODUCT_DETECTION", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_RECOMMENDATION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_SP1_KB3033929_RECOMMENDATION_TEST_10 {
            get {
                return ResourceManager.GetString("TESTMSG_SP1_KB3033929_RECOMMENDATION_TEST_10", resourceCulture);
            }
        }
        
        public static string TESTMSG_TITLE_FXT_INDIVIDUAL_SCREEN_DESCRIPTION {
            get {
                return ResourceManager.GetString("TESTMSG_TITLE_FXT_INDIVIDUAL_SCREEN_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string TESTMSG_TITLE_FXT_INDIVIDUAL_SCREEN_RESOLUTION {
            get {
                return ResourceManager.GetString("TESTMSG_TITLE_FXT_INDIVIDUAL_SCREEN_RESOLUTION", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYFRIDAY {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYFRIDAY", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYFRIDAY_68 {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYFRIDAY_68", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYMONDAY {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYMONDAY", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYMONDAY_68 {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYMONDAY_68", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYSATURDAY {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYSATURDAY", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYSATURDAY_68 {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYSATURDAY_68", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYSUNDAY {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYSUNDAY", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYSUNDAY_68 {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYSUNDAY_68", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYTHURSDAY {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYTHURSDAY", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYTHURSDAY_68 {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYTHURSDAY_68", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYTUESDAY {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYTUESDAY", resourceCulture);
            }
        }
        
        public static string TESTMSG_WEEKDAYTUESDAY_68 {
            get {
                return ResourceManager.GetString("TESTMSG_WEEKDAYTUESDAY_68", resourceCulture);
            }
        }
    }
}
