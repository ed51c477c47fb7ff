/*
 * Reports the RDE_REALTIME_DACSPOSITION configuration value, read through Kobra, as information
 * test 66. RunTestCase and GetValue read the same property, and ProcessValue marks the test passed
 * with result tr.66.default.
 */
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;


namespace QUADARIO.SystemTest.Tests.Information
{
    public class DACSPosition : BaseTestCaseRealtime<string>
    {
        /// <summary>
        /// Static, so a value set through DACSPositionMock on one instance is seen by every
        /// instance.
        /// </summary>
        private static string _dacsPositionMock = "";
        public string DACSPositionMock
        {
            get { return _dacsPositionMock; }
            set { _dacsPositionMock = value; }
        }
        public DACSPosition()
            : base("DACSPOS")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_66;
            _groupId = "#group.information.rde";
            _testId = "66";
            _groupName = "information";
            // Both visibility and report inclusion are off for an anonymous login account.
            _visible = !Kobra.IsAnonymousLoginAccount();
            IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        protected override string RunTestCase()
        {
            return Kobra.GetKobraConfigPropertyValue("RDE_REALTIME_DACSPOSITION");
        }

        public override string GetFailedInitRealtimeResult()
        {
            return "";
        }
        protected override void GetValue()
        {
            RawValue = Kobra.GetKobraConfigPropertyValue("RDE_REALTIME_DACSPOSITION");
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.66.default";
            this._description = "%(runPropertyURI='value')";
        }
    }
}
