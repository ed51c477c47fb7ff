/*
 * Base for bandwidth and latency tests: a caller assigns BandwidthTestResult, and when the base
 * test runs ProcessValue the result is turned into per-data-center display rows marked for the
 * home location and the best region. The column headers are built from fixed labels plus the
 * display name of BandwidthTestType, and the clipboard text joins the test's Title and Description
 * with nothing between them.
 */
using System.Collections.Generic;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtBandwidthTestBase : Test, ICustomizableClipboardTestCase
    {
        /// <summary>
        /// Transfer sizes are kept as strings of byte counts, 2,700,000 bytes each way.
        /// </summary>
        protected const string UploadDataLengthInByte = "2700000";
        protected const string DownloadDataLengthInByte = "2700000";
        protected const string LatencyTestDownloadSizeInByte = "0";
        public const string Apac = "APAC";
        public const string Emea = "EMEA";
        /// <summary>
        /// AMER is the home location value that matches the AMER1 row; no home location value marks
        /// the AMER2 row.
        /// </summary>
        public const string Amer = "AMER";
        public const string Amer1 = "AMER1";
        public const string Amer2 = "AMER2";
        public const string NotAvailable = "n/a";
        public const string LocalDataCenterAndBestBandwidthRegionMatch = "Local data center and best bandwidth Region is matched";
        public const string LocalDataCenterAndBestBandwidthRegionNotMatch = "Local data center and best bandwidth Region does not matched";
        public const string DtInternetMain = "DT_INTERNET_MAIN";
        public const string DtInternetFailOver = "DT_INTERNET_FAILOVER";
        public const string DtPrivateMain = "DT_MPLS_MAIN";
        public const string DtPrivateFailOver = "DT_MPLS_FAILOVER";

        //UI Table Header Name as TestBase for Display bandwidth and latency
        #region [UI Columns header name display]

        private string[] _columnHeaderDisplay;
        public BaseBandwidthResult BandwidthTestResult { get; set; }

        /// <summary>
        /// Replaced on every ProcessValue call with a fresh list of four rows in APAC, EMEA, AMER1,
        /// AMER2 order.
        /// </summary>
        public List<BandwidthResultDisplay> BandwidthResultDisplays { get; set; }

        public string HomeLocation { get; set; }

        /// <summary>
        /// HomeLocation should be non-null, since building the display rows calls Equals on it.
        /// </summary>
        public FxtBandwidthTestBase(string homeLocation)
        {
            this.HomeLocation = homeLocation;
        }

        public string DataCenterDisplayName { get { return "Data Center"; } }

        public FxtBandwidthResultType BandwidthTestType { get; set; }
        
        public string BandWidthTestTypeDisplayName {get { return BandwidthTestType.GetDisplayName(); }}

        public string UserHomeLocationDisplayName { get { return "Home Location"; } }

        public string BestValueResultDisplayName { get { return "Best Result"; } }

        protected string[] ColumnHeaderDisplay
        {
            get
            {
                // Built on first read and kept, so changing BandwidthTestType afterwards does not
                // change these headers.
                if (_columnHeaderDisplay == null)
                {
                    _columnHeaderDisplay = new[] { DataCenterDisplayName, BandWidthTestTypeDisplayName, UserHomeLocationDisplayName, BestValueResultDisplayName };
                }
                return _columnHeaderDisplay;
            }
        }
        #endregion

        /// <summary>
        /// Overrides the base ProcessValue() to build the bandwidth result display.
        /// </summary>
        protected override void ProcessValue()
        {
            // The base processing runs first; BandwidthTestResult must be assigned by then or
            // building the rows throws.
            base.ProcessValue();
            //Build the bandwidth result to display
            BandwidthResultDisplays = BandwidthTestResult.GetBandwidthResultsDisplay(this.HomeLocation);
        }



        /// <summary>
        /// Get Test Details and result for clipboard
        /// </summary>
        string ICustomizableClipboardTestCase.GetClipboard()
        {
            //Creating bandwidth messages display for clipboard
            return string.Format(@"{0}{1}", this.Title, this.Description);
        }
    }
}
