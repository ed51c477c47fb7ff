/*
 * Test case named ACCNAME that reports the account name read from the Kobra configuration path
 * USERDETAILS/ACCOUNTNAME; any exception is logged and reported as an empty string.
 */
using System;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    class AccountName : BaseTestCase<string>
    {
        public AccountName()
            : base("ACCNAME")
        {
        }

        protected override string RunTestCase()
        {
            try
            {
                return Kobra.GetKobraConfigPropertyValue("USERDETAILS/ACCOUNTNAME");
            }
            catch (Exception ex)
            {
                Logger.Trace("AccountName.GetAccountName(): Error occurred while getting account name: {0}", ex.Message);
                return "";
            }
        }
    }
}
