/*
 * Reports the user ID as information test 61, hidden and left out of the report for an anonymous
 * login. GetUserID prefers a non-empty UserIDMock, otherwise reads USERDETAILS/USERID through
 * Kobra, and on an exception returns a localized message instead. ProcessValue marks the test
 * passed with result tr.61.default.
 */
using System;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    public class UserID : Test
    {
        /// <summary>
        /// Static, so a mock set on any instance applies to every instance.
        /// </summary>
        private static string _userIDMock = "";
        public string UserIDMock
        {
            get { return _userIDMock; }
            set { _userIDMock = value; }
        }
        public UserID()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_61;
            _groupId = "#group.information.rde";
            _testId = "61";
            _groupName = "information";
            _visible = !Kobra.IsAnonymousLoginAccount();
            IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        protected override void GetValue()
        {
            RawValue = this.GetUserID();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.61.default";
            this._description = "%(runPropertyURI='value')";
        }

        private String GetUserID()
        {
            try
            {
                string value="";

                if (!String.IsNullOrEmpty(UserIDMock))
                {
                    value = UserIDMock;
                    Logger.Trace("UserID.GetUserID(): User ID from mocked value = " + value);
                }
                else
                {
                    value = Kobra.GetKobraConfigPropertyValue("USERDETAILS/USERID");
                    Logger.Trace("UserID.GetUserID(): User ID from USERDETAILS/USERID = " + value);


                }
                return value;
            }
            catch (Exception ex)
            {
                Logger.Trace("UserID.GetUserID(): Error occurred while getting user ID: " + ex.Message);
                // The message becomes the reported value, and the test still passes.
                return Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_61_1;
            }
        }
    }
}
