/*
 * Counts the screens Windows Forms can see and reports the count as a string. GetValue stores it
 * in RawValue for ProcessValue, and RunTestCase returns it directly; both call TestLogic, so each
 * run queries the screens again.
 */
namespace QUADARIO.SystemTest.Tests.Information
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;

    using QUADARIO.SystemTest.OpsConsole.Core;

    /// <summary>
    /// Screen Number
    /// </summary>
    internal class ScreenNumber : BaseTestCase<string>
    {
        #region Constructors
        public ScreenNumber() : base("SCRNNUMBER")
        {
            this._title = Messages.Messages.TESTMSG_DC_TITLE_TEST_141;
            this._groupId = "#group.information.system";
            this._testId = "141";
            this._defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_141;
            this._groupName = "information";
        }

        #endregion 

        #region Private Methods

        /// <summary>
        /// Invariant culture keeps the count free of local digit formats.
        /// </summary>
        private string TestLogic()
        {
            // Every path below assigns this, so the method never returns the empty string.
            string number = String.Empty;
            try
            {
                number = Screen.AllScreens.Length.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Logger.Error("ScreenNumber.GetValue():" + e.Message);
                // The error text replaces the count, and the test still passes.
                number = "Unable to get number of screen";
            }

            return number;
        }

        #endregion Private Methods

        #region Protected Methods

        protected override void GetValue()
        {
            this.RawValue = TestLogic();
        }

        protected override void ProcessValue()
        {
            this._status = TestStatus.Pass;
            // A placeholder filled in with the raw value, so the count or the error text is shown
            // as is.
            this._description = "%(runPropertyURI='value')";
        }

        protected override string RunTestCase()
        {
            // Calls TestLogic again instead of reading RawValue, so it does not depend on GetValue
            // having run first.
            return TestLogic();
        }
        #endregion
    }
}
