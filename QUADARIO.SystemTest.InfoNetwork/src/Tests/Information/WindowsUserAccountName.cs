/*
 * Reports the logon name of the current Windows user under the WINUSER key. GetValue and
 * RunTestCase both read the name through TestLogic, so the raw value and the test-case result come
 * from the same call. ProcessValue always passes. The test is hidden and left out of the report
 * when Kobra reports an anonymous login account.
 */
namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.OpsConsole.Core;
    using Status = QUADARIO.SystemTest.TestStatus;
    using QUADARIO.SystemTest.Utils;

    #region Windows Server Control DH

    /// <summary>
    /// Windows Server Control DH - Windows User Account Name (22)
    /// </summary>
    public class WindowsUserAccountName : BaseTestCase<string>
    {
        #region Public Constructors

        public WindowsUserAccountName() : base("WINUSER")
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_22;
            this._groupId = "#group.information.system";
            this._testId = "22";
            this._defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_22;
            this._groupName = "information";
            this._visible = !Kobra.IsAnonymousLoginAccount();
            this.IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        /// <summary>
        /// This will return the result of the test with the test logic
        /// </summary>
        protected override string RunTestCase()
        {
            return TestLogic();
        }
        #endregion Protected Methods

        /// <summary>
        /// Each call queries the logon name again, so GetValue and RunTestCase each perform their
        /// own lookup.
        /// </summary>
        private string TestLogic()
        {
            return WindowsUserAccountInfoUtils.GetLogonName();
        }

        protected override void ProcessValue()
        {
            this._status = Status.PASSED;
        }
    }

    #endregion Windows Server Control DH
}
