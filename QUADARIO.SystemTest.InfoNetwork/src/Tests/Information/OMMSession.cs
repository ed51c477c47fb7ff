/*
 * Reports the OMM session name as information test 63. GetOMMSession reads RDE_DELIVERY_MODE
 * through IEikon and uses DeliveryModeHelper to choose between the OMMSession and
 * OMMSessionDefault properties of IEikonDMInfo. ProcessValue marks the test passed with result
 * tr.63.default.
 */
using System;
using QUADARIO.SystemTest.External;
using QUADARIO.SystemTest.InfoNetwork.Tests.InformationTRSettings;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    /// <summary>
    /// Represents a test for OMMSession info.
    /// </summary>
    public class OMMSession : BaseTestCase<string>
    {
        private static string _ommsessionMock = "";
        private string ommSession = string.Empty;
        private IEikon _eikon;
        private IEikonDMInfo _eikonDmInfo;

        public string OMMSessionMock
        {
            get { return _ommsessionMock; }
            set { _ommsessionMock = value; }
        }

        public OMMSession()
            : base("OMMSES")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_63;
            _groupId = "#group.information.rde";
            _testId = "63";
            _groupName = "information";

            // The parameterless constructor uses EikonWrapper and the shared proxy's EikonDMInfo;
            // the other constructor takes both dependencies from the caller.
            _eikon = new EikonWrapper();

            _eikonDmInfo = SystemTestProxy.Instance.EikonDMInfo;

        }

        public OMMSession(IEikonDMInfo eikonDmInfo, IEikon eikon)
            : base("OMMSES")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_63;
            _groupId = "#group.information.rde";
            _testId = "63";
            _groupName = "information";

            _eikonDmInfo = eikonDmInfo;
            _eikon = eikon;

        }

        protected override string RunTestCase()
        {
            return this.GetOMMSession();

        }

        protected override void GetValue()
        {
            RawValue = this.GetOMMSession();

        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.63.default";
            this._description = "%(runPropertyURI='value')";

        }

        private string GetOMMSession()
        {
            try
            {
                string deliveryMode = _eikon.GetKobraConfigPropertyValue("RDE_DELIVERY_MODE");
                // Example: "Elektron Hosting - x" selects "OMMSession", and any other managing
                // party selects "OMMSessionDefault". A blank mode, or one with no '-', makes the
                // helper throw.
                ommSession = DeliveryModeHelper.IsNotManagedByCyvaVioMode(deliveryMode)
                    ? _eikonDmInfo.GetProperty("OMMSession")
                    : _eikonDmInfo.GetProperty("OMMSessionDefault");

                return ommSession;
            }
            catch (System.Exception ex)
            {
                // Any failure, including one from the delivery mode check, becomes this fixed text
                // as the reported value.
                Logger.Trace("OMMSession.GetOMMSession(): Error occurred while getting OMM Session: " + ex.Message);
                return "Cannot get OMM Session";

            }
        }
    }
}
