/*
 * Reports the market feed session name as information test 77. GetMarketFeedSession reads
 * RDE_DELIVERY_MODE through IEikon and asks DeliveryModeHelper whether the mode is customer
 * managed or hosted. If it is, the MFSession property from IEikonDMInfo is returned; otherwise
 * MFSessionDefault is returned. ProcessValue marks the test passed with result tr.77.default.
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
    /// Represents a test for MarketFeedSession info.
    /// </summary>
    public class MarketFeedSession : BaseTestCase<string>
    {
        private static string _marketFeedSessionMock = "";
        private string marketFeedSession = "";
        private IEikon _eikon;
        private IEikonDMInfo _eikonDmInfo;

        public string MarketFeedSessionMock
        {
            get { return _marketFeedSessionMock; }
            set { _marketFeedSessionMock = value; }
        }

        public MarketFeedSession()
            : base("MKTFEEDSES")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_77;
            _groupId = "#group.information.rde";
            _testId = "77";
            _groupName = "information";

            // The parameterless constructor uses EikonWrapper and the shared proxy's EikonDMInfo;
            // the second constructor accepts both dependencies so they can be replaced.
            _eikon = new EikonWrapper();
            _eikonDmInfo = SystemTestProxy.Instance.EikonDMInfo;
        }

        public MarketFeedSession(IEikonDMInfo eikonDmInfo, IEikon eikon)
            : base("MKTFEEDSES")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_77;
            _groupId = "#group.information.rde";
            _testId = "77";
            _groupName = "information";

            _eikon = eikon;
            _eikonDmInfo = eikonDmInfo;
        }

        protected override string RunTestCase()
        {
            return this.GetMarketFeedSession();
        }

        protected override void GetValue()
        {
            RawValue = this.GetMarketFeedSession();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.77.default";
            this._description = "%(runPropertyURI='value')";
        }

        private string GetMarketFeedSession()
        {
            try
            {
                string deliveryMode = _eikon.GetKobraConfigPropertyValue("RDE_DELIVERY_MODE");

                // Example: the mode "Customer Managed - x" has the managing party "Customer
                // Managed" and selects "MFSession"; any other party selects "MFSessionDefault". A
                // blank mode, or one without '-', makes the helper throw, and the catch below
                // handles it.
                marketFeedSession = DeliveryModeHelper.IsNotManagedByCyvaVioMode(deliveryMode) 
                    ? _eikonDmInfo.GetProperty("MFSession") 
                    : _eikonDmInfo.GetProperty("MFSessionDefault");

                return marketFeedSession;
            }
            catch (System.Exception ex)
            {
                // The error text is returned as the reported value instead of failing the test.
                Logger.Trace("MarketFeedSession.GetMarketFeedSession(): Error occurred while getting Market Feed Session: " + ex.Message);
                return "Cannot get Market Feed Session";
            }

        }
    }
}
