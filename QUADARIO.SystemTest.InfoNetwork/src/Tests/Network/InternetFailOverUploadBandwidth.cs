namespace QUADARIO.SystemTest.Tests.Network
{
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Core.Utils;
    using QUADARIO.SystemTest.TestEngine;

    /// <summary>
    /// Class for test QUADARIO.103.
    /// Measures the QUADARIO network setting for internet connection if its DT_INTERNET_FAILOVER.
    /// </summary>
    public class InternetFailOverUploadBandwidth : Test , INetworkTestInfo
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
        /// Initializes a new instance of the InternetFailOverUploadBandwidth class.
        /// </summary>
        public InternetFailOverUploadBandwidth()
        {
            // The group id and group name must match the values the network group filters and
            // sorts on.
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_103;
            _groupId = "#group.networking.not-connected";
            _testId = "103";
            _groupName = "network";
            // Suffix "2" when the type name contains "FailOver", else "1"; this class gives e.g.
            // "AMER" → "AMER2".
            this.DataCenter = string.Format("{0}{1}", SystemTestProxy.Instance.DataCenter, this.GetType().Name.Contains("FailOver") ? "2" : "1");
            this.NetworkType = "Internet";
        }
        #endregion

        /// <summary>
        /// Connects to the market data backup network and gets the network connection upload bandwidth.
        /// </summary>
        protected override void GetValue()
        {
            // Upload over the internet backup link with "512000" passed as a string; the engine
            // returns -1 on failure.
            int value = NetworkTestEngine.Instance.TestBandwidthForUploading("DT_INTERNET_FAILOVER", "512000", false);
            // -1 is folded into 0 so that one zero test marks the result as failed.
            if (value == -1)
            {
                value = 0;
            }

            // Zero bandwidth is a failure; any positive value passes without a minimum speed.
            _status = value == 0 ? TestStatus.Fail : TestStatus.Pass;
            _description = value == 0 ? Messages.Messages.TESTMSG_RUN_DESCRIPTION_TR_103_0 : Messages.Messages.TESTMSG_RUN_DESCRIPTION_TR_103_1;
            _resultID = value == 0 ? "tr.103.0" : "tr.103.1";
            _recommendation = null;
            // Shown with bps, kbps and Mbps as units, stepping by a factor of 1000.
            _rawValue = Format.FormatNumeric(
                value.ToString(),
                "bps,kbps,Mbps",
                1000,
                1);
        }
    }
}
