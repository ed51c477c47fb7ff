namespace QUADARIO.SystemTest.Messages {
    public partial class Messages {

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_0", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_5_1", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITH_SWITCHOVERTOOL", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_WEBINSTALL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_WEBINSTALL", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_1", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_OFFICE_ONLY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_LEGACY_OFFICE_ONLY", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_3 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_3", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_2 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_2", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_DAVERSION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_DAVERSION", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_SERVICE_UNREACHABLE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_SERVICE_UNREACHABLE", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_TEST_TIMEOUT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_TEST_TIMEOUT", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_COMPUTER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_COMPUTER", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_INTERNET {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_INTERNET", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_INTRANET {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_INTRANET", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_TRUSTED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_37_DISABLED_TRUSTED", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_INITFAILED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_INITFAILED", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_SERVICE_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_BUSINESS_SERVICE-NOT-INSTALLED", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_FIND_VBA_110 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_FIND_VBA_110", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_FIND_VBA_VERSION_110 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_FIND_VBA_VERSION_" +
                        "110", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_VERSION_TOO_HIGH_110 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_VERSION_TOO_HIGH_110", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_VERSION_TOO_LOW_110 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_VERSION_TOO_LOW_110", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_INIT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_INIT", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_STALE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_STALE", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_SUBSCRIBE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_SUBSCRIBE", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_TIMEOUT {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_TIMEOUT", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASIC {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASIC", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASICN {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASICN", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASICPREMIUM {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_HOMEBASICPREMIUM", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_STARTER {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_STARTER", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_ULTIMATE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_VISTA_ULTIMATE", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_WIN2K {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_WIN2K", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_XP64 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_XP64", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_XPHOME {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_XPHOME", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_XPHOMEHF {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_XPHOMEHF", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_XPPRO {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_XPPRO", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_9_XPPROHF {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_9_XPPROHF", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_CPURL_CANNOT_TRANSLATE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_CPURL_CANNOT_TRANSLATE", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_FILE_NO_VERSION {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_FILE_NO_VERSION", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_NO_REGISTERED_PROGID {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_NO_REGISTERED_PROGID", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_PROVIDERS_KEY_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_PROVIDERS_KEY_ERROR", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_REGISTRY_UNOPENABLE_KEY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_REGISTRY_UNOPENABLE_KEY", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_REGISTRY_UNREADABLE_KEY {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_REGISTRY_UNREADABLE_KEY", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RESOURCE_NOT_RETRIEVABLE {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RESOURCE_NOT_RETRIEVABLE", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_0", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_KOBRA_4_5_1", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_NONEDETECTED {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_NONEDETECTED", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_NOPREVIOUS {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_NOPREVIOUS", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_OFFICE_COMPATIBILITY_WITHOUT_SWTICHOVERTOOL", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_0", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_1 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_PPPRO_4_5_1", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_0 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_INFORMATION_XTRA_4_5_0", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_201 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_201", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_202 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_202", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_203 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_203", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_204 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_204", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_205 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_205", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_206 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_206", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_300 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_300", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_301 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_301", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_302 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_302", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_303 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_303", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_304 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_304", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_305 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_305", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_307 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_307", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_400 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_400", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_401 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_401", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_402 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_402", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_403 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_403", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_404 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_404", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_405 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_405", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_406 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_406", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_407 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_407", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_408 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_408", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_409 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_409", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_410 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_410", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_411 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_411", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_412 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_412", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_413 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_413", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_414 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_414", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_415 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_415", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_500 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_500", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_501 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_501", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_502 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_502", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_503 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_503", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_504 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_504", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_505 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_505", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_999 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_RSTPLUGIN_TRANSACTIONS_HTTP_999", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_SERVICE_ERROR {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_BUSINESS_SERVICE_ERROR", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_DETERMINE_VBA_VERSION_110 {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_DETERMINE_VBA_VERSION_110", resourceCulture);
            }
        }

        public static string TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_TIMEOUT_WITH_RIC {
            get {
                return ResourceManager.GetString("TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_REALTIME_TIMEOUT_WITH_RIC", resourceCulture);
            }
        }
    }
}
