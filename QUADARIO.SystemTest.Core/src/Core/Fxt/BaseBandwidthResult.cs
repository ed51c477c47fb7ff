using System;
using System.Collections.Generic;
using System.Globalization;
using QUADARIO.SystemTest.Core.Utils;

namespace QUADARIO.SystemTest.Core.Fxt
{
    /// <summary>
    /// Base class for Bandwidth result.
    /// </summary>
    public abstract class BaseBandwidthResult
    {
        /// <summary>
        /// Get the measurement unit
        /// </summary>
        protected abstract string Units { get; }
        /// <summary>
        /// Get unit measurement factor
        /// </summary>
        protected abstract int UnitFactor { get; }

        /// <summary>
        /// APAC data center result
        /// </summary>
        public int ApacResult { get; private set; }

        /// <summary>
        /// EMEA data center result
        /// </summary>
        public int EmeaResult { get; private set; }

        /// <summary>
        /// AMER1 data center result
        /// </summary>
        public int Amer1Result { get; private set; }

        /// <summary>
        /// Amer2 data center result
        /// </summary>
        public int Amer2Result { get; private set; }

        /// <summary>
        /// Get the best result
        /// </summary>
        public abstract int BestResult { get; }

        /// <summary>
        /// Base Constructor
        /// </summary>
        protected BaseBandwidthResult(int apacResult, int emeaResult, int amer1Result, int amer2Result)
        {
            this.ApacResult = apacResult;
            this.EmeaResult = emeaResult;
            this.Amer1Result = amer1Result;
            this.Amer2Result = amer2Result;
        }

        /// <summary>
        /// Shows "n/a" when the result is -1, the value used for a failed measurement; any other
        /// value is scaled through Units and UnitFactor with one decimal.
        /// </summary>
        public string ApacResultWithUnit
        {
            get 
            {
                string data = "n/a";
                if (ApacResult != -1) data = Format.FormatNumeric(this.ApacResult.ToString(CultureInfo.InvariantCulture), this.Units, this.UnitFactor, 1);
                return data;
            }
        }

        public string EmeaResultWithUnit
        {
            get
            {
                string data = "n/a";
                if (EmeaResult != -1) data = Format.FormatNumeric(this.EmeaResult.ToString(CultureInfo.InvariantCulture), this.Units, this.UnitFactor, 1);
                return data;
            }
        }

        public string Amer1ResultWithUnit
        {
            get
            {
                string data = "n/a";
                if (Amer1Result != -1) data = Format.FormatNumeric(this.Amer1Result.ToString(CultureInfo.InvariantCulture), this.Units, this.UnitFactor, 1);
                return data;
            }
        }

        public string Amer2ResultWithUnit
        {
            get
            {
                string data = "n/a";
                if (Amer2Result != -1) data = Format.FormatNumeric(this.Amer2Result.ToString(CultureInfo.InvariantCulture), this.Units, this.UnitFactor, 1);
                return data;
            }
        }

        public string BestResultWithUnit
        {
            get
            {
                string data = "n/a";
                // BestResult may itself be -1, e.g. when every latency failed, so the same "n/a"
                // rule applies.
                if (BestResult != -1) data = Format.FormatNumeric(this.BestResult.ToString(CultureInfo.InvariantCulture), this.Units, this.UnitFactor,1);
                return data;
            }
        }

        /// <summary>
        /// Specify the fastest region
        /// </summary>
        public virtual string FastestRegion
        {
            // Regions are checked in the fixed order APAC, EMEA, AMER1, AMER2, so on a tie the
            // first match wins and only one region is marked fastest.
            get
            {
                string fastestRegion = "n/a";
                int bestBandwidth = BestResult;
                //all other condition is when there is exception in the test.
                if (bestBandwidth != -1)
                {
                    if (ApacResult == bestBandwidth) fastestRegion = "APAC";
                    else if (EmeaResult == bestBandwidth) fastestRegion = "EMEA";
                    else if (Amer1Result == bestBandwidth) fastestRegion = "AMER1";
                    else if (Amer2Result == bestBandwidth) fastestRegion = "AMER2";
                }
                return fastestRegion;
            }
        }

        /// <summary>
        /// Provide list of data center and its result and identify which is the local and fastest region
        /// </summary>
        public List<BandwidthResultDisplay> GetBandwidthResultsDisplay(string homeLocation)
        {
            // Home location is compared with the exact strings "APAC", "EMEA" and "AMER"; the home
            // value "AMER" marks AMER1, and AMER2 is never marked as home. Passing a null
            // homeLocation throws.
            return new List<BandwidthResultDisplay>
            {
                new BandwidthResultDisplay("APAC", ApacResultWithUnit, homeLocation.Equals("APAC"), FastestRegion.Equals("APAC")),
                new BandwidthResultDisplay("EMEA", EmeaResultWithUnit, homeLocation.Equals("EMEA"), FastestRegion.Equals("EMEA")),
                new BandwidthResultDisplay("AMER1", Amer1ResultWithUnit, homeLocation.Equals("AMER"), FastestRegion.Equals("AMER1")),
                new BandwidthResultDisplay("AMER2", Amer2ResultWithUnit, false, FastestRegion.Equals("AMER2"))
            };
        }

        /// <summary>
        /// Builds a text table of the results, marking the home location and the best result
        /// </summary>
        /// <param name="uiDisplayColumnHeaders">Column headers of the table; default headers are used when null</param>
        public string GetTableFormatDesc(string home, string[] uiDisplayColumnHeaders)
        {
            // Headers must have four entries to match the four columns of the table below.
            if (uiDisplayColumnHeaders == null)
            {
                uiDisplayColumnHeaders = new[]
                {
                    "Data Centers",
                    "Bandwidth",
                    "Home Location",
                    "Best Result"
                };
            }
            //Update result with  "fastest bandwidth" and user "local region"
            var table = new[,]
            {
                { "APAC", ApacResultWithUnit, TestResultUtil.DrawTick(home, "APAC"), TestResultUtil.DrawTick(FastestRegion, "APAC") },
                { "EMEA", EmeaResultWithUnit, TestResultUtil.DrawTick(home, "EMEA"), TestResultUtil.DrawTick(FastestRegion, "EMEA") },
                { "AMER1", Amer1ResultWithUnit, TestResultUtil.DrawTick(home, "AMER"), TestResultUtil.DrawTick(FastestRegion, "AMER1") },
                { "AMER2", Amer2ResultWithUnit, string.Empty, TestResultUtil.DrawTick(FastestRegion, "AMER2") }
            };
            return TestResultUtil.DrawTextTable(uiDisplayColumnHeaders, table);
        }
    }

    /// <summary>
    /// Immutable row of the bandwidth or latency display: region, formatted value and the home and
    /// fastest flags.
    /// </summary>
    public class BandwidthResultDisplay
    {
        public string DataCenter { get; private set; }

        public string ResultValue { get; private set; }

        public bool IsHomeLocation { get; private set; }

        public bool IsBestBandwidth { get; private set; }

        public BandwidthResultDisplay(string dataCenter, string resultValue, bool isHomeLocation, bool isBestBandwidth)
        {
            DataCenter = dataCenter;
            ResultValue = resultValue;
            IsHomeLocation = isHomeLocation;
            IsBestBandwidth = isBestBandwidth;
        }
    }
}
