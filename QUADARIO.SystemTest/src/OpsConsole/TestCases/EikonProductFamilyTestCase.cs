/*
 * Builds a product-family label from the COMMON.RDE_PRODUCT.NAME and COMMON.RDE_PRODUCT.VARIANT
 * configuration values read through Kobra. Any exception from either lookup or the formatting is
 * logged, and the result becomes an empty string.
 */
using System;
using System.Globalization;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class EikonProductFamilyTestCase : BaseTestCase<string>
    {

        //Initialize with test name
        public EikonProductFamilyTestCase() : base("EKNPROFAM")
        {
        }

        //OperationSystemConsoleHost.exe EKNPROFAM 

        protected override string RunTestCase()
        {
            try
            {
                // Add Product Variant for the Product Family
                String strProductName = Kobra.GetKobraConfigPropertyValue("COMMON.RDE_PRODUCT.NAME");
                String strProductVariant = Kobra.GetKobraConfigPropertyValue("COMMON.RDE_PRODUCT.VARIANT");

                // With no variant, the name is returned as it stands, without the " for " suffix.
                if (string.IsNullOrEmpty(strProductVariant))
                {
                    return strProductName;
                }

                TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                strProductVariant = textInfo.ToTitleCase(strProductVariant.ToLower());
                // Only the variant is title-cased. For example, name "Alpha" with variant "BETA
                // SUITE" gives "Alpha for Beta Suite".
                return string.Format("{0} for {1}", strProductName, strProductVariant);
            }
            catch (Exception ex)
            { 
                Logger.Trace("EikonProductFamilyTestCase.RunTestCase(): Error occur while getting COMMON.RDE_PRODUCT.NAME  or COMMON.RDE_PRODUCT.VARIANT  = " + ex.Message, new object[0]);
            }

            return string.Empty;
        }
    }

}
