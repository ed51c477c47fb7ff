using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// This is a specialized Test Case for the 'Network/CurrentRealTimeNetwork' test.
    /// That test has as a goal the checking of which network the RDE is running on: private or public. 
    /// </summary>
    public class CurrentRealTimeNetwork : BaseTestCase<string>
    {
        /// <summary>
        /// The raw value is translated to the server's wording before it is stored, so ProcessValue
        /// must accept both spellings.
        /// </summary>
        private const string PrivateNetworkRawValue = "MPLS"; //Tr.SystemTest Value
        private const string PrivateNetworkRawValueToServer = "Private Network"; //Server KS/KSI Value

        /// <summary>
        /// Constructor that inform to the framework relevant fields for the Test Case. 
        /// </summary>
        public CurrentRealTimeNetwork()
            : base("RTNETWORK")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_94;
            _groupId = "#group.realtime";
            _testId = "94";
            _groupName = "network";
        }

        /// <summary>
        /// Method that will get the Test case Raw value. This method is going to be called by
        /// the framework RunTestCase. 
        /// </summary>
        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        /// <summary>
        /// The private network raw value, in whatever letter case the configuration keeps it, comes
        /// back as the server wording, and any other config value passes through unchanged.
        /// </summary>
        private string TestLogic()
        {
            const string kobraKey = "BOOTSTRAP.SSO.CONNECTION_MODE";
            string ret = Kobra.GetKobraConfigPropertyValue(kobraKey);
            return string.Equals(ret, PrivateNetworkRawValue, System.StringComparison.OrdinalIgnoreCase) ? PrivateNetworkRawValueToServer : ret;
        }

        /// <summary>
        /// Method that will process the Raw value associated with Test Case.
        /// The main goal of this method is define the Test Status, the description,  
        /// the reference id, etc. 
        /// </summary>
        protected override void ProcessValue()
        {
            _resultID = "tr.94.default";

            // Private and public both end as Inconclusive; only "Not Available" counts as a
            // failure, so any unexpected config value falls into the public branch.
            switch (RawValue)
            {
                // This case is kept even though TestLogic never returns the raw value, in case
                // RawValue is set elsewhere.
                case PrivateNetworkRawValue:
                case PrivateNetworkRawValueToServer:
                    _status = TestStatus.Inconclusive;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_94_0;
                    break;
                case "Not Available":
                    _status = TestStatus.Fail;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_94_1;
                    break;
                default://Public
                    _status = TestStatus.Inconclusive;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_94_2;
                    break;
            }
        }

        /// <summary>
        /// Method that will return the network the real-time connection runs on.
        /// </summary>
        /// <returns>The network value.</returns>
        protected override string RunTestCase()
        {
            return TestLogic();
        }
    }
}
