/*
 * Reads the BOOTSTRAP.SSO.CONNECTION_MODE value through Kobra and returns it as a readable
 * connection label. RunTestCase does the lookup and passes the raw value to TrimConnectionMode,
 * which maps three known codes to fixed labels and title-cases any other value.
 */
using System;
using System.Management;
using System.Linq;
using System.Globalization;

using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    class ChooseConnectionTestCase :  BaseTestCase<string>
    {
        public ChooseConnectionTestCase()
            : base("EKNCONMOD")
        {

        }
        override protected string RunTestCase()
        {
            // Stays empty if the lookup throws, so a failed read returns an empty string instead
            // of raising an error.
            string deliveryMode = string.Empty;
            try
            {
                deliveryMode = Kobra.GetKobraConfigPropertyValue("BOOTSTRAP.SSO.CONNECTION_MODE");
                Logger.Trace("ChooseConnectionTestCase.RunTestCase(): Expected Delivery Mode from BOOTSTRAP.SSO.CONNECTION_MODE = " + deliveryMode );
            }
            catch (Exception ex)
            {
                Logger.Trace("ChooseConnectionTestCase.RunTestCase(): Error occur while getting BOOTSTRAP.SSO.CONNECTION_MODE = " + ex.Message);
            }
            return TrimConnectionMode(deliveryMode);
        }

        private string TrimConnectionMode(string connection)
        {
            if (string.IsNullOrEmpty(connection))
            {
                return string.Empty;
            }

            // Known codes match without regard to case, so "mpls" or "Mpls" both become "Private
            // Network".
            if (connection.Equals("AUTO", StringComparison.OrdinalIgnoreCase))
            {
                return "Automatic";
            }
            else if (connection.Equals("INTERNET", StringComparison.OrdinalIgnoreCase))
            {
                return "Internet";
            }
            else if (connection.Equals("MPLS", StringComparison.OrdinalIgnoreCase))
            {
                return "Private Network";
            }

            // Other values are lower-cased and then title-cased with en-US rules, so "LEASED LINE"
            // becomes "Leased Line".
            TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
            return textInfo.ToTitleCase(connection.ToLower());
        }
    }
}
