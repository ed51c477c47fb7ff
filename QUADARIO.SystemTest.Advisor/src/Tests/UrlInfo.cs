namespace QUADARIO.SystemTest.Advisor.Tests
{
    /// <summary>
    /// Settings for one URL check, as read from configuration.
    /// </summary>
    public class UrlInfo : TestInfo
    {
        public string Url { get; set; }
        public string UserAgent { get; set; }
        public string AllowedErrorCodes { get; set; }
        public API Api { get; set; }

        /// <summary>
        /// The api names must match exactly; any other spelling gives None.
        /// </summary>
        public static API GetApiFromName(string apiName)
        {
            switch (apiName)
            {
                case "wininet":
                    return API.WinINet;
                case "chromium":
                    return API.Chromium;
                case "dotnet":
                    return API.DotNet;
                default:
                    return API.None;
            }
        }
    }
}
