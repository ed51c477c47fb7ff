/*
 * Constant string keys for document data. Const values are copied into callers at compile time, so
 * changing one needs those callers rebuilt.
 */
namespace QUADARIO.SystemTest.Core
{
    public static class DocumentDataNames
    {
        public const string SystemTestVersion = "SYSTEMTEST.VERSION";
        public const string ProductName = "PRODUCT.NAME";
        public const string ProductVersion = "PRODUCT.VERSION";
        public const string DataCenter = "EIKON.DATACENTER";
        public const string RunningMode = "SYSTEMTEST.RUNNINGMODE";
    }
}
