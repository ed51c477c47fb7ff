namespace QUADARIO.SystemTest.Messages {
    public partial class Messages {

        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_SP7_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_SP7_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_SP8 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_SP8", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_SP8_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_SP8_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_SP9 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_SP9", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_SP9_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_SP9_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_UNKNOWN", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_VALID {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_VALID", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML3_WEB {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML3_WEB", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML6_EMPTY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML6_EMPTY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML6_INVALID {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML6_INVALID", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML6_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML6_UNKNOWN", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_MSXML6_VALID {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_MSXML6_VALID", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_NO_LOCAL_DISK_TEST_39 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_NO_LOCAL_DISK_TEST_39", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_PASS_ERROR_124 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_PASS_ERROR_124", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_PASS_TEST_124 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_PASS_TEST_124", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_PASS_WARNING_124 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_PASS_WARNING_124", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC_WCAUSE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC_WCAUSE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_RST_PASS_WRIC {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_RST_PASS_WRIC", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_RST_TEST_FAIL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_RST_TEST_FAIL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_RST_TEST_PASS {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_RST_TEST_PASS", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_1004_WARNING {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_1004_WARNING", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_112_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_112_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_12_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_12_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_12_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_12_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_12_NONE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_12_NONE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_12_UNKNOWN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_12_UNKNOWN", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_121_CERTIFICATE_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_121_CERTIFICATE_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_121_CONNECTION_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_121_CONNECTION_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_121_FAILED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_121_FAILED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_121_SUCCESS {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_121_SUCCESS", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_CONFIGURATION_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_CONFIGURATION_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_INSTALLED_CMDLINE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_INSTALLED_CMDLINE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_INSTALLED_CONFIGURATION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_INSTALLED_CONFIGURATION", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_INSTALLED_REGISTRY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_INSTALLED_REGISTRY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_NOT_INSTALLED_CMDLINE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_NOT_INSTALLED_CMDLINE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_NOT_INSTALLED_CONFIGURATION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_NOT_INSTALLED_CONFIGURATION", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_NOT_INSTALLED_REGISTRY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_CONNECTION_FAILED_NOT_INSTALLED_REGISTRY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_REGISTRY_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_REGISTRY_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_SUCCESS_CMDLINE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_SUCCESS_CMDLINE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_SUCCESS_CONFIGURATION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_SUCCESS_CONFIGURATION", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_123_SUCCESS_REGISTRY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_123_SUCCESS_REGISTRY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_125_AVAILABLE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_125_AVAILABLE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_125_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_125_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_126_AVAILABLE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_126_AVAILABLE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_126_CONNECT_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_126_CONNECT_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_126_NO_PLAYER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_126_NO_PLAYER", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_126_NO_PROTOCOL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_126_NO_PROTOCOL", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_126_PLAYER_TOO_OLD {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_126_PLAYER_TOO_OLD", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_AUTOCONFIGSCRIPT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_AUTOCONFIGSCRIPT", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_AUTOCONFIGSCRIPT_PROXYSERVER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_AUTOCONFIGSCRIPT_PROXYSERVER", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_DISABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_DISABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_ENABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_ENABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_PROXYSERVER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_PROXYSERVER", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_SKIP {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_SKIP", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_AUTOCONFIGSCRIPT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_AUTOCONFIGSCRIPT", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_AUTOCONFIGSCRIPT_PROXYSERVER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_AUTOCONFIGSCRIPT_PROXYSERVER", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_NONE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_NONE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_PROXYSERVER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_PROXYSERVER", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_FAILED_SHA2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_FAILED_SHA2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MULTIPLE_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MULTIPLE_INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_NOT_INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_SUPPORTED_NOTFOUND {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_SUPPORTED_NOTFOUND", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_VALIDATING {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_VALIDATING", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_OLD {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_OLD", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_138_PRODUCTS_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_138_PRODUCTS_NOT_INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_139_OFFICE_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_139_OFFICE_NOT_INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_139_VBOM_DISABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_139_VBOM_DISABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_139_VBOM_ENABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_139_VBOM_ENABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_65_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_65_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_66_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_66_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_90_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_90_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_90_0_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_90_0_NOT_INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_90_0_VERSION_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_90_0_VERSION_INSTALLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_92_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_92_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_92_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_92_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_92_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_92_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_94_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_94_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_94_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_94_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_94_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_94_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_95_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_95_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_96_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_96_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_97_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_97_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_97_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_97_1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_97_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_97_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TEST_97_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TEST_97_3", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_10_2003SERVERKB955536DETECTED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_10_2003SERVERKB955536DETECTED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_10_HFDETECTED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_10_HFDETECTED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_10_SP1_KB3033929 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_10_SP1_KB3033929", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_10_SP1_NO_KB3033929 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_10_SP1_NO_KB3033929", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IE_OTHER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IE_OTHER", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IEOther {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IEOther", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP0_KB975736 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP0_KB975736", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP1", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP1_KB975736 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP1_KB975736", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP2_KB975736 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP2_KB975736", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP3", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_11_IESP3_KB975736 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_11_IESP3_KB975736", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_111_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_111_0", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_111_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_111_2", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_111_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_111_3", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_120_NOVALUE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_120_NOVALUE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_120_PLATFORMNAME {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_120_PLATFORMNAME", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_122_NOVALUE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_122_NOVALUE", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_122_USER_COUNTRY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_122_USER_COUNTRY", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_131_DOWNLOAD_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_131_DOWNLOAD_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_131_INSTALL_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_131_INSTALL_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_131_NO {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_131_NO", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_131_YES {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_131_YES", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_134_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_134_ERROR", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_134_OK {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_134_OK", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_135_DISABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_135_DISABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_135_ENABLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_135_ENABLED", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_135_NOT_FOUND {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_135_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_136_WORD_2007 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_136_WORD_2007", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_136_WORD_2010 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_136_WORD_2010", resourceCulture);
            }
        }
        
        public static string TESTMSG_RUN_DESCRIPTION_TO_136_WORD_2013 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_136_WORD_2013", resourceCulture);
            }
        }
    }
}
