/*
 * Reports RDE_PRODUCT_VERSION_INFO from Kobra as test 128. TestLogic gets the version through a
 * static cache, then calls ProcessValue itself, so a blank version is replaced by "Not found"
 * before it is returned to GetValue or RunTestCase.
 */
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    /// <summary>
    /// Represents a test for ProductVersion info.
    /// </summary>
    public class ProductVersion : BaseTestCase<string>
    {
        /// <summary>
        /// Holds the last value from TestLogic; ProcessValue may rewrite it to "Not found".
        /// </summary>
        protected string productVersion { get; private set; }

        private static string productVersionStatic = "";

        /// <summary>
        /// ProductVersion constructor
        /// </summary>
        public ProductVersion()
            : base("PRDVRSN")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_128;
            _groupId = "#group.product-information";
            _testId = "128";
            _groupName = "information";
        }

        /// <summary>
        /// Get value for certain purpose.
        /// Here it is used for gathering widgets status and completion.
        /// </summary>
        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        protected override string RunTestCase()
        {
            return TestLogic();
        }

        private string TestLogic()
        {
            productVersion = this.GetProductVersion();
            // Must run after productVersion is set, because ProcessValue inspects it; called
            // earlier, it would let a blank version through.
            ProcessValue();
            return productVersion;
        }


        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.128.default";
            this._description = "%(runPropertyURI='value')";

            if (string.IsNullOrWhiteSpace(productVersion))
            {
                productVersion = "Not found";
            }
        }

        private string GetProductVersion()
        {
            string value = "";

            // A non-empty value is stored in the static field for all instances, while an empty
            // one is fetched again on the next call.
            if (string.IsNullOrEmpty(productVersionStatic))
            {
                value = Kobra.GetKobraConfigPropertyValue("RDE_PRODUCT_VERSION_INFO");
                productVersionStatic = value;

            }
            else
            {
                value = productVersionStatic ;
            }

            Logger.Trace(string.Format("RDE_PRODUCT_VERSION_INFO = [{0}]", value));

            return value;
        }
    }
}
