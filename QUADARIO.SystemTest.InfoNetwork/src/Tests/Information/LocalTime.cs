/*
 * Reports the machine's local time as an information test. GetValue stores the text from
 * DateTimeUtils as the raw value, and ProcessValue always marks the test passed. The test is
 * hidden and left out of the report whenever Kobra reports an anonymous login account.
 */
using Status = QUADARIO.SystemTest.TestStatus;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest.Messages;

    #region Windows Server Control DH

    /// <summary>
    /// Windows Server Control DH - Local Time (73)
    /// </summary>
    public class LocalTime : Test
    {
        #region Constructors

        public LocalTime()
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_73;
            this._groupId = "#group.information.system";
            this._testId = "73";
            this._defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_73;
            this._groupName = "information";
            // Both flags come from the same anonymous-account check, so visibility and report
            // inclusion always match.
            this._visible = !Kobra.IsAnonymousLoginAccount();
            this.IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        #endregion Constructors

        #region Protected Methods

        protected override void GetValue()
        {
            RawValue = DateTimeUtils.GetLocalTime();
        }

        protected override void ProcessValue()
        {
            _status = Status.PASSED;
        }

        #endregion Protected Methods
    }

    #endregion Windows Server Control DH
}
