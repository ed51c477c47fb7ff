/*
 * Test case that reads the RDE_DELIVERY_MODE configuration property and reports it as the test's
 * value. GetValue stores the value in RawValue, and ProcessValue always sets a passing status and
 * rewrites one hosting label in that value. RunTestCase returns the same value, or an empty string
 * if reading it throws.
 */
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;
using System.Text.RegularExpressions;
using System;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// Check which deployment model is being used in production.
    /// </summary>
    public class CurrentRealTimeDeploymentModel : BaseTestCase<string>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the CurrentRealTimeDeploymentModel class.
        /// </summary>
        public CurrentRealTimeDeploymentModel()
            : base("RTDEPMODE")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_93;
            _groupId = "#group.realtime";
            _testId = "93";
            _groupName = "network";
        }
        #endregion

        string TestLogic()
        {
           // The value is returned as read, even if null or whitespace; the check below only
           // chooses which trace line is written.
           string rtDeploymentMode =  Utils.Kobra.GetKobraConfigPropertyValue("RDE_DELIVERY_MODE");
           if (string.IsNullOrWhiteSpace(rtDeploymentMode)) 
               Logger.Trace("Could not get a valid value for  RDE_DELIVERY_MODE");
           else
               Logger.Trace("Got value from  RDE_DELIVERY_MODE = '" + rtDeploymentMode + "'");
           return rtDeploymentMode;          
        }

        protected override void GetValue()
        {
            try
            {
                RawValue = TestLogic();
            }
            catch (Exception ex)
            {
                // On failure RawValue keeps whatever it held before, and the error is only traced.
                Logger.Trace("Error occured in CurrentRealTimeDeploymentModel test : {0}", ex.Message);
            }
        }

        protected override void ProcessValue()
        {
            // Pass is set whatever the value is, including null or empty.
            _status = TestStatus.Pass;
            _description = @"%(runPropertyURI='value')";
            _resultID = "tr.93.default";

            // Regex.Replace would throw on null, hence the guard; the replacement ignores case and
            // changes every occurrence.
            if (!string.IsNullOrEmpty(RawValue))
                RawValue = Regex.Replace(RawValue, "Elektron Hosting", "Elektron Managed Services", RegexOptions.IgnoreCase);
        }
        protected override string RunTestCase()
        {
            // Any exception yields an empty string here, whereas GetValue leaves RawValue
            // unchanged.
            try { return TestLogic(); }
            catch { return ""; }
        }
    }
}
