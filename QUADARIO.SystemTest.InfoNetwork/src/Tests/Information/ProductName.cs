/*
 * Builds the display product name for test 62. GetProductName starts from the EikonDM product name
 * and reads the NAME_EXCEL or the NAME Kobra property, depending on whether that name contains
 * "excel". It falls back to the EikonDM name when the property is blank, then appends a non-blank
 * VARIANT in parentheses. ProcessValue marks the test passed with result tr.62.
 */
using System;
using System.Linq;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    public class ProductName : Test
    {
        public ProductName()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_62;
            _groupId = "#group.product-information";
            _testId = "62";
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_62;
            _groupName = "information";
        }

        protected override void GetValue()
        {
            RawValue = this.GetProductName();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.62";

            this._description = "%(runPropertyURI='value')";
        }

        private string GetProductName()
        {
            string name = SystemTestProxy.Instance.EikonDMInfo.Product.Name;
            Logger.Trace(string.Format("EikonDM Product Name = [{0}]", name));

            string result;

            // The check uses the current culture and ignores case, so any name containing "EXCEL"
            // or "Excel" selects NAME_EXCEL.
            if (IsExcelProductName(name))
            {
                result = Kobra.GetKobraConfigPropertyVersionValue(false, "COMMON/RDE_PRODUCT/NAME_EXCEL");
                Logger.Trace(string.Format("COMMON/RDE_PRODUCT/NAME_EXCEL = [{0}]", result));
            }
            else
            {
                result = Kobra.GetKobraConfigPropertyVersionValue(false, "COMMON/RDE_PRODUCT/NAME");
                Logger.Trace(string.Format("COMMON/RDE_PRODUCT/NAME = [{0}]", result));
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                Logger.Trace(string.Format("RDE product name not found. Use name from EikonDM: [{0}]", name));
                result = name;
            }

            string variant = Kobra.GetKobraConfigPropertyValue("COMMON/RDE_PRODUCT/VARIANT");
            Logger.Trace(string.Format("COMMON/RDE_PRODUCT/VARIANT = [{0}]", variant));
            if (!string.IsNullOrWhiteSpace(variant))
            {
                // Example: result "A" with variant "B" gives "A (B)".
                result = string.Format("{0} ({1})", result, variant);
            }

            Logger.Information(string.Format("Product Name = [{0}]", result));
            return result;
        }

        private bool IsExcelProductName(string name)
        {
            return name.IndexOf("excel", StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
