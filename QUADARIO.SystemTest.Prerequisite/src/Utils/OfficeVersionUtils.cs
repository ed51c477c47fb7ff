using Microsoft.Win32;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Tells the Office products that share major version 16 apart, from the Click-to-Run product
    /// release ids (e.g. "O365ProPlusRetail", "ProPlus2019Retail").
    /// </summary>
    public static class OfficeVersionUtils
    {
        private const string ClickToRunConfigurationPath = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration";

        private static string GetProductReleaseIds()
        {
            var view = OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32;
            return RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, ClickToRunConfigurationPath, "ProductReleaseIds", view) ?? string.Empty;
        }

        /// <summary>
        /// "365", "2021", "2019" or, for any other major 16 install, "2016".
        /// </summary>
        public static string GetOffice16IdVersion()
        {
            var ids = GetProductReleaseIds();
            if (ids.Contains("365"))
            {
                return "365";
            }
            if (ids.Contains("2021"))
            {
                return "2021";
            }
            return ids.Contains("2019") ? "2019" : "2016";
        }

        public static bool IsOffice365Installed()
        {
            return GetProductReleaseIds().Contains("365");
        }

        /// <summary>
        /// The product title shown for an Office 365 install; empty when none is installed.
        /// </summary>
        public static string GetOffice365Name()
        {
            return IsOffice365Installed() ? "Office 365" : string.Empty;
        }
    }
}
