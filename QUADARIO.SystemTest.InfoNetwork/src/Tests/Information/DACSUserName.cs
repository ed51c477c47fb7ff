/*
 * Reports the RDE_REALTIME_DACSUSERNAME configuration value, read through Kobra, as information
 * test 65. RunTestCase and GetValue read the same property, and ProcessValue marks the test passed
 * with result tr.65.default.
 */
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;


namespace QUADARIO.SystemTest.Tests.Information
{
    public class DACSUserName : BaseTestCaseRealtime<string>
    {
        /// <summary>
        /// Static, so a value set through DACSUserNameMock on one instance is seen by every
        /// instance.
        /// </summary>
        private static string _dacsUserNameMock = "";
        public string DACSUserNameMock
        {
            get { return _dacsUserNameMock; }
            set { _dacsUserNameMock = value; }
        }
        public DACSUserName()
            : base("DACSUSER")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_65;
            _groupId = "#group.information.rde";
            _testId = "65";
            _groupName = "information";
            // Both visibility and report inclusion are off for an anonymous login account.
            _visible = !Kobra.IsAnonymousLoginAccount();
            IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        protected override string RunTestCase()
        {
            return Kobra.GetKobraConfigPropertyValue("RDE_REALTIME_DACSUSERNAME");
        }

        public override string GetFailedInitRealtimeResult()
        {
            return "";
        }
        protected override void GetValue()
        {
            RawValue = Kobra.GetKobraConfigPropertyValue("RDE_REALTIME_DACSUSERNAME");
        }
        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.65.default";
            this._description = "%(runPropertyURI='value')";
        }
    }
}
