namespace QUADARIO.SystemTest.Tests.Network
{
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Core.Utils;
    using QUADARIO.SystemTest.TestEngine;

    /// <summary>
    /// Class for test QUADARIO.114.
    /// Measures the QUADARIO network setting for internet connection if its DT_INTERNET_FAILOVER.
    /// </summary>
    public class InternetFailOverAverageLatency : Test , INetworkTestInfo
    {
        /// <summary>
        /// Gets or sets for data center.
        /// </summary>
        public string DataCenter { get; set; }

        /// <summary>
        /// Gets or sets for network type.
        /// </summary>
        public string NetworkType { get; set; }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the InternetFailOverAverageLatency class.
        /// </summary>
        public InternetFailOverAverageLatency()
        {
            // The group id and group name must match the values the network group filters and
            // sorts on.
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_114;
            _groupId = "#group.networking.not-connected";
            _testId = "114";
            _groupName = "network";
            // Suffix "2" when the type name contains "FailOver", else "1"; this class gives e.g.
            // "AMER" → "AMER2".
            this.DataCenter = string.Format("{0}{1}", SystemTestProxy.Instance.DataCenter, this.GetType().Name.Contains("FailOver") ? "2" : "1");
            this.NetworkType = "Internet";
        }
        #endregion

        /// <summary>
        /// Connects to the market data backup network and gets the network connection latency.
        /// </summary>
        protected override void GetValue()
        {
            // Latency over the internet backup link; the engine returns -1 on failure.
            int value = NetworkTestEngine.Instance.TestLatency("DT_INTERNET_FAILOVER", "0", true);

            // -1 is folded into 0 so that one zero test marks the result as failed.
            if (value == -1)
            {
                value = 0;
            }

            // A latency of zero is a failure; any positive value passes without a threshold.
            _status = value == 0 ? TestStatus.Fail : TestStatus.Pass;
            _description = value == 0 ? Messages.Messages.TESTMSG_RUN_DESCRIPTION_TR_114_0 : Messages.Messages.TESTMSG_RUN_DESCRIPTION_TR_114_1;
            _resultID = value == 0 ? "tr.114.0" : "tr.114.1";
            _recommendation = null;
            // Shown with ms and s as units, a factor of 1000 between them, and 1 as the last
            // argument.
            _rawValue = Format.FormatNumeric(
                value.ToString(),
                "ms,s",
                1000,
                1);
        }
    }
}
