/*
 * Reports the computer's BIOS host name under the CMPNAME key. GetValue and RunTestCase both read
 * the name through TestLogic, so the stored raw value and the test-case result come from separate
 * calls to the same lookup. ProcessValue always passes and points the description at the value
 * property. The test is hidden and left out of the report when Kobra reports an anonymous login
 * account.
 */
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.OpsConsole.Core;
    using Status = QUADARIO.SystemTest.TestStatus;

    #region Windows Server Control DH

    /// <summary>
    /// Windows Server Control DH - Computer Name (24)
    /// </summary>
    public class ComputerName : BaseTestCase<string>
    {
        #region Constructors

        public ComputerName()
            : base("CMPNAME")
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_24;
            this._groupId = "#group.information.system";
            this._testId = "24";
            this._defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_24;
            this._groupName = "information";
            this._visible = !Kobra.IsAnonymousLoginAccount();
            this.IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        #endregion Constructors

        #region Private Methods

        private string TestLogic()
        {
            return ComputerInfoUtils.GetBiosHostName();
        }

        #endregion Private Methods

        #region Protected Methods

        protected override void GetValue()
        {
            this.RawValue = TestLogic();
        }

        protected override void ProcessValue()
        {
            this._status = Status.PASSED;
            this._description = "%(runPropertyURI='value')";
        }

        protected override string RunTestCase()
        {
            return TestLogic();
        }

        #endregion Protected Methods
    }

    #endregion Windows Server Control DH
}
