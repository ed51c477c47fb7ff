/*
 * Reports the system time zone as an information test. GetValue stores the text from
 * DateTimeUtils.GetTimeZone as the raw value. ProcessValue always passes with a fixed result id
 * and value description. The test is hidden and left out of the report when Kobra reports an
 * anonymous login account.
 */
using System;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest.Messages;

    /// <summary>
    /// UserTimeZone implementation for Version 9
    /// </summary>
    public class UserTimeZone : Test
    {
        /// <summary>
        /// TestClass constructor
        /// </summary>
        public UserTimeZone()
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_27;
            this._groupId = "#group.information.system";
            this._testId = "27";
            this._groupName = "information";
            this._visible = !Kobra.IsAnonymousLoginAccount();
            this.IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        /// <summary>
        ///  must implement the abstract method for this test
        /// </summary>
        protected override void GetValue()
        {
            base.RawValue = DateTimeUtils.GetTimeZone();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Pass;
            _resultID = "tr.27.info";
            _description = Messages.TESTMSG_RUN_DESCRIPTION_TO_27_VALUE;
        }
    }
}
