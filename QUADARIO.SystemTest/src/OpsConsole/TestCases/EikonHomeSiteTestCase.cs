/*
 * Reads the USERDETAILS.HOMESITE configuration value through Kobra and returns it in title case.
 * If the lookup fails, the error is logged at trace level and the output stays empty. The empty
 * output still goes through the casing step.
 */
using System;
using System.Globalization;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class EikonHomeSiteTestCase : BaseTestCase<string>
    {

        //Initialize with test name
        public EikonHomeSiteTestCase() : base("EKNHOMESTE")
        {
        }

        //OperationSystemConsoleHost.exe EKNHOMESTE 

        protected override string RunTestCase()
        {
            string output = string.Empty;
            try
            {
                output = Kobra.GetKobraConfigPropertyValue("USERDETAILS.HOMESITE");
                Logger.Trace("EikonHomeSiteTestcase.RunTestCase(): Home site from USERDETAILS.HOMESITE = " + output, new object[0]);
            }
            catch (Exception ex)
            { 
                Logger.Trace("EikonHomeSiteTestcase.RunTestCase(): Error occurred while getting USERDETAILS.HOMESITE: " + ex.Message, new object[0]);
            }

            // ToTitleCase leaves all-uppercase words as they are, so the value is lowered first:
            // "NEW YORK" becomes "New York". The fixed en-US culture keeps the result the same
            // whatever the machine's culture settings.
            TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
            output = textInfo.ToTitleCase(output.ToLower());

            return output;
        }
    }
}
