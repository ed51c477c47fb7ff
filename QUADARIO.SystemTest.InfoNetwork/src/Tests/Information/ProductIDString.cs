/*
 * Builds a comma-separated product id string and caches it in a static field shared by all
 * instances. The string starts from the RDE_PRODUCT_STRINGID config property, with its EIKON
 * segment swapped for the id read from EikonDMInfo. The ST version and the EDM version are
 * appended after it. ProcessValue always passes and points the description at the value property.
 */
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using System.Text.RegularExpressions;

    #region Product ID String

    /// <summary>
    /// Product ID String(127)
    /// </summary>
    public class ProductIDString : Test
    {
        /// <summary>
        /// An empty value means "not built yet". If the built string itself is empty, it is rebuilt
        /// on every call.
        /// </summary>
        private static string productIDStringStatic = "";

        #region Public Constructors

        public ProductIDString()
        {
            this._title = Messages.Messages.TESTMSG_DC_TITLE_TEST_127;
            this._groupId = "#group.product-information";
            this._testId = "127";
            this._groupName = "information";
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void GetValue()
        {
            RawValue = GetProductIdString();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Pass;
            _resultID = "tr.127.default";
            _description = "%(runPropertyURI='value')";
        }

        #endregion Protected Methods

        #region Private Methods

        private string GetProductIdString()
        {
            string productInfoString = "";//ST,EIK then EDM
            string eikonIdStr = "";
            if (string.IsNullOrEmpty(productIDStringStatic))
            {
                productInfoString = Kobra.GetKobraConfigPropertyValue("RDE_PRODUCT_STRINGID");//EIK[X],ST[X]
                eikonIdStr = SystemTestProxy.Instance.EikonDMInfo.GetProperty("EikonXMLProductStringID");

                //replace eik with eikon id.
                if (!string.IsNullOrEmpty(eikonIdStr))
                {
                    // This is a non-greedy, case-insensitive match up to the first comma. For
                    // example, "EIKON4.0,ST1" with id "EIK4.1" becomes "EIK4.1,ST1". An EIKON
                    // segment with no comma after it is left unchanged.
                    productIDStringStatic = Regex.Replace(productInfoString, "EIKON(.+?)\\,", eikonIdStr + ",",
                                                    RegexOptions.IgnoreCase);
                }
                else
                {
                    productIDStringStatic = productInfoString;
                }
                if (!string.IsNullOrEmpty(SystemTestProxy.Instance.Version))
                {
                    if (!string.IsNullOrEmpty(productIDStringStatic))
                    {
                        // The comma is added only after existing text, so the string never starts
                        // with a separator at this step.
                        productIDStringStatic += ",";
                    }
                    productIDStringStatic += "ST" + SystemTestProxy.Instance.Version;
                }

                if (!string.IsNullOrEmpty(SystemTestProxy.Instance.VersionEDM))
                {
                    productIDStringStatic += ",EDM" + SystemTestProxy.Instance.VersionEDM;
                }
            }

            productInfoString = productIDStringStatic;

            Logger.Trace(string.Format("RDE_PRODUCT_STRINGID = [{0}]", productInfoString));
            // eikonIdStr is filled only on the call that builds the cache, so later calls log it
            // as empty.
            Logger.Trace(string.Format("Eikon Version from Eikon.xml = [{0}]", eikonIdStr));

            return productInfoString;
        }

        #endregion Private Methods
    }

    #endregion Product ID String
}
