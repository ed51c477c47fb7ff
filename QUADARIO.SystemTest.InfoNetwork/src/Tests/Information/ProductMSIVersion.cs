/*
 * Reports RDE_PRODUCT_MSIPRODUCTVERSION from Kobra as test 130 in the product-information group.
 * GetValue and RunTestCase both reach it through TestLogic, and ProcessValue marks the test
 * passed.
 */
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    /// <summary>
    /// Represents a test for ProductMSIVersion info.
    /// </summary>
    public class ProductMSIVersion : BaseTestCase<string>
    {

        /// <summary>
        /// ProductMSIVersion constructor
        /// </summary>
        public ProductMSIVersion()
            : base("PRDMSIVRSN")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_130;
            _groupId = "#group.product-information";
            _testId = "130";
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
            return this.GetProductMSIVersion();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.130.default";
            this._description = "%(runPropertyURI='value')";
        }

        private string GetProductMSIVersion()
        {
            string value = "";

            // The first non-empty value is cached in a static field shared by all instances for
            // the life of the process. An empty result is not cached, so the property is read
            // again on the next call.
            if (string.IsNullOrEmpty(productMSIVersionStatic))
            {
                value = Kobra.GetKobraConfigPropertyValue("RDE_PRODUCT_MSIPRODUCTVERSION");
                productMSIVersionStatic = value;

            }
            else
            {
                value = productMSIVersionStatic;
            }

            Logger.Trace(string.Format("RDE_PRODUCT_MSIPRODUCTVERSION = [{0}]", value));

            return value;
        }

        /// <summary>
        /// Process-wide cache written by GetProductMSIVersion; nothing in this class resets it.
        /// </summary>
        private static string productMSIVersionStatic = string.Empty;
    }
}
