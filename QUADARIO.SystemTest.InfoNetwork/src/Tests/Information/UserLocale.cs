/*
 * Reports the user's locale as an information test. GetValue stores the text from
 * ComputerInfoUtils.GetLocale as the raw value, and ProcessValue always sets the status to pass.
 * The test is hidden and left out of the report when Kobra reports an anonymous login account.
 */
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest.Messages;

    #region Windows Server Control DH

    /// <summary>
    /// Windows Server Control DH - User Locale (23)
    /// </summary>
    public class UserLocale : Test
    {
        #region Public Constructors

        public UserLocale()
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_23;
            this._groupId = "#group.information.system";
            this._testId = "23";
            this._defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_23;
            this._groupName = "information";
            this._visible = !Kobra.IsAnonymousLoginAccount();
            this.IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        #endregion Public Constructors

        #region Protected Methods

     

        protected override void GetValue()
        {
            RawValue = ComputerInfoUtils.GetLocale();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Pass;
        }

        #endregion Protected Methods
    }

    #endregion Windows Server Control DH
}
