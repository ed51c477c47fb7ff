/*
 * Reports whether the program runs in a remote session. It asks GetSystemMetrics for the
 * remote-session flag and, only when that flag is 0, falls back to the CitrixMode config value.
 * The result is kept as text. RunTestCase is true only when that text is exactly "1", and
 * ProcessValue always passes, choosing one description for "0" and another for anything else.
 */
using System.Globalization;
using QUADARIO.SystemTest.OpsConsole.Core;
using Status = QUADARIO.SystemTest.TestStatus;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using System.Runtime.InteropServices;

    using QUADARIO.SystemTest.Messages;

    #region Windows Server Control DH

    /// <summary>
    /// Windows Server Control DH - Thin Client Run Mode (28)
    /// </summary>
    public class ThinClientRunMode : BaseTestCase<bool>
    {
        /// <summary>
        /// A direct call into user32. The return value is passed through as an integer without
        /// checking.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        public static extern int GetSystemMetrics(int nIndex);

        #region Constructors

        public ThinClientRunMode() : base("THNCLNTMDE")
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_28;
            this._groupId = "#group.information.system";
            this._testId = "28";
            this._defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_28;
            this._groupName = "information";
        }

        #endregion Constructors

        #region Protected Methods

        protected override void GetValue()
        {
            this.RawValue = TestLogic();
        }

        protected override bool RunTestCase()
        {
            return TestLogic() == "1";
        }

        private string TestLogic()
        {
            // detect a remote session using the system metrics
            int isCitrix = GetSessionMode();

            // if no remote session was detected, then read from config
            if (isCitrix == 0)
            {
                string configValue = Kobra.GetKobraConfigXMLValue("CitrixMode");
                if (!string.IsNullOrEmpty(configValue))
                {
                    // The config value is used only when the metric reads 0. A value of "1" gives
                    // 1, any other non-empty value gives 0, and an empty value leaves 0.
                    isCitrix = configValue == "1" ? 1 : 0;
                }
            }

            Logger.Information("ThinClientRunMode.TestLogic: Session result" + isCitrix);
            // A non-zero metric other than 1 would appear here as that number and make RunTestCase
            // false.
            return isCitrix.ToString(CultureInfo.InvariantCulture);
        }

        protected override void ProcessValue()
        {
            this._status = Status.PASSED;

            switch (this.RawValue)
            {
                case "0":
                    {
                        this._description = Messages.TESTMSG_RUN_DESCRIPTION_TO_28_1;
                    }
                    break;
                // Every value other than "0", including the fallback-derived "1", gets the second
                // description.
                default:
                    {
                        this._description = Messages.TESTMSG_RUN_DESCRIPTION_TO_28_2;
                    }
                    break;
            }
        }

        internal int GetSessionMode()
        {
            int SM_REMOTESESSION = 0x1000;
            return GetSystemMetrics(SM_REMOTESESSION);
        }

        #endregion Protected Methods
    }

    #endregion Windows Server Control DH
}
