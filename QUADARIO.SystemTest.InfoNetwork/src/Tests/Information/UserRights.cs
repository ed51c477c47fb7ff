/*
 * Classifies the current user's rights as a dash-joined string based on the Windows generation and
 * two admin checks. ProcessValue maps five known strings to result ids and descriptions. GetValue
 * and RunTestCase both compute the same string through TestLogic. The test always passes, and it
 * is hidden and left out of the report when Kobra reports an anonymous login account.
 */
using QUADARIO.SystemTest.OpsConsole.Core;
using Status = QUADARIO.SystemTest.TestStatus;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest.Messages;

    #region Windows Server Control DH

    /// <summary>
    /// Windows Server Control DH - User Rights (26)
    /// </summary>
    public class UserRights : BaseTestCase<string>
    {
        #region Public Constructors

        public UserRights() : base("USRRIGHTS")
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_26;
            this._groupId = "#group.information.system";
            this._testId = "26";
            this._defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_26;
            this._groupName = "information";
            this._visible = !Kobra.IsAnonymousLoginAccount();
            this.IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        #endregion Public Constructors

        #region Protected Methods

        private string TestLogic()
        {
            return GetUserRights();
        }


        protected override void GetValue()
        {
            this.RawValue = TestLogic();
        }

        /// <summary>
        /// This will return the result of the test with the test logic
        /// </summary>
        protected override string RunTestCase()
        {
            return TestLogic();
        }

        protected override void ProcessValue()
        {
            this._status = Status.PASSED;
            // There is no default case. A string such as "vista-limited-elevated" matches nothing
            // and leaves the result id and description unchanged.
            switch (RawValue)
            {
                case "xp-limited":
                    this._resultID = "tr.26.1";
                    this._description = Messages.TESTMSG_RUN_DESCRIPTION_TO_26_4;
                    break;

                case "xp-admin":
                    this._resultID = "tr.26.2";
                    this._description = Messages.TESTMSG_RUN_DESCRIPTION_TO_26_2;
                    break;

                case "vista-admin-elevated":
                    this._resultID = "tr.26.3";
                    this._description = Messages.TESTMSG_RUN_DESCRIPTION_TO_26_3;
                    break;

                case "vista-limited":
                    this._resultID = "tr.26.4";
                    // This case uses a literal description rather than a message resource.
                    this._description = "Standard Account";
                    break;

                case "vista-admin":
                    this._resultID = "tr.26.5";
                    this._description = Messages.TESTMSG_RUN_DESCRIPTION_TO_26_5;
                    break;
            }
        }

        internal string GetUserRights()
        {
            string value = string.Empty;

            // On the Vista branch the string has up to three parts, and on the other branch
            // exactly two.
            if (OSInfoUtils.IsRunningVista())
            {
                value = "vista";

                if (WindowsUserAccountInfoUtils.HasVistaAdminRights())
                {
                    value += "-admin";
                }
                else
                {
                    value += "-limited";
                }

                // This check runs regardless of the previous one. So an admin who is also elevated
                // gives "vista-admin-elevated", while a non-admin who is elevated gives
                // "vista-limited-elevated".
                if (WindowsUserAccountInfoUtils.HasAdminRights())
                {
                    value += "-elevated";
                }
            }
            else
            {
                value = "xp";

                // Here a single admin check decides between "xp-admin" and "xp-limited".
                if (WindowsUserAccountInfoUtils.HasAdminRights())
                {
                    value += "-admin";
                }
                else
                {
                    value += "-limited";
                }
            }

            return value;
        }

        #endregion Protected Methods
    }

    #endregion Windows Server Control DH
}
