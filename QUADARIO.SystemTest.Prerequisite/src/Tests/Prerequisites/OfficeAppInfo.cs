/*
 * Plain data holder of eight settable string properties, from versionNumber and version through
 * bit, sp and patch, with no behaviour.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    public class OfficeAppInfo
    {
        public string versionNumber { get; set; }
        public string version { get; set; }
        public string fullInfo { get; set; }
        public string moreInfo { get; set; }
        public string subVersion { get; set; }
        public string bit { get; set; }
        public string sp { get; set; }
        public string patch { get; set; }
    }
}
