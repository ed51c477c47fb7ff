/*
 * Supplies help and web addresses: the help endpoint and the about path come from application
 * settings and are joined with no separator, so the settings themselves must supply any slash.
 */
namespace QUADARIO.SystemTest.Core.Utils
{
    using QUADARIO.SystemTest.Core.Properties;

    public class LinksConfig
    {
        public static string OnlineHelpEndPoint
        {
            get { return Settings.Default.OnlineHelpEndPoint; }
        }

        public static string SystemTestAbout
        {
            get { return OnlineHelpEndPoint + Settings.Default.SystemTestAbout; }
        }

        public static string Privacy
        {
            get { return "https://www.vendor.example/en/policies/privacy-statement"; }
        }

        public static string TestUrl
        {
            get { return "https://www.vendor.example"; }
        }
    }
}
