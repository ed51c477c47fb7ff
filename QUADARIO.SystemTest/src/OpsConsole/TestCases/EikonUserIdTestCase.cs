/*
 * Returns the USERDETAILS/USERID configuration value read through Kobra and logs it at trace
 * level. If the lookup throws, the error is logged and an empty string is returned.
 */
using System;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    public class EikonUserIdTestCase : BaseTestCase<string>
    {

        //Initialize with test name
        public EikonUserIdTestCase() : base("EKNUSERID")
        {
        }

        //OperationSystemConsoleHost.exe EKNUSERID 

        protected override string RunTestCase()
        {
            string output = string.Empty;

            try
            {
                // This key uses a slash separator, unlike the dotted keys read by the other tests
                // here.
                output = Kobra.GetKobraConfigPropertyValue("USERDETAILS/USERID");
                Logger.Trace("EikonUserIdTestCase.RunTestCase(): User ID from USERDETAILS/USERID = " + output, new object[0]);

            }
            catch (Exception ex)
            { 
                Logger.Trace("EikonUserIdTestCase.RunTestCase(): Error occurred while getting USERDETAILS/USERID: " + ex.Message, new object[0]);
            }

            return output;
        }
    }
}
