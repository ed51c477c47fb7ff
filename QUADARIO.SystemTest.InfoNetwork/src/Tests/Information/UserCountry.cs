/*
 * Reports the user's country as information test 122, hidden and left out of the report for an
 * anonymous login. TestLogic prefers a non-empty UserCountryMock and otherwise reads
 * USERDETAILS/COUNTRY through Kobra. An exception is logged and replaced by the localized no-value
 * message. ProcessValue marks the test passed with result tr.122.default.
 */
using System;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    /// <summary>
    /// Represents a test for User Country info.
    /// </summary>
    public class UserCountry : BaseTestCase<string>
    {
        /// <summary>
        /// Static, so a mock set on any instance overrides the Kobra value for all instances.
        /// </summary>
        private static string _userCountryMock = "";
        public string UserCountryMock
        {
            get { return _userCountryMock; }
            set { _userCountryMock = value; }
        }
        public UserCountry()
            : base("USRCNTRY")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_122;
            _groupId = "#group.information.rde";
            _testId = "122";
            _groupName = "information";
            _visible = !Kobra.IsAnonymousLoginAccount();
            IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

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
            try
            {
                 string value = "";

                // An empty mock means no override; an empty Kobra value is returned unchanged.
                if (!String.IsNullOrEmpty(UserCountryMock))
                {
                    value = UserCountryMock;
                    Logger.Trace("UserCountry.GetUserCountry(): User Country from mocked value = " + value);
                }
                else
                {
                    value = Kobra.GetKobraConfigPropertyValue("USERDETAILS/COUNTRY");
                    Logger.Trace("UserCountry.GetUserCountry(): User Country from USERDETAILS/COUNTRY = " + value);
                
                }

                return value;
            }
            catch (Exception ex )
            {
                Logger.Trace("UserCountry.GetUserCountry(): Error occurred while getting user country: " + ex.Message);
                // The message becomes the reported value, so the test still passes.
                return Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_122_NOVALUE;
            }
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.122.default";
            this._description = "%(runPropertyURI='value')";
        }
    }
}
