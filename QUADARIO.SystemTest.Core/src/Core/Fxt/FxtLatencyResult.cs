/*
 * Latency result for the four data centers in which the lowest figure is best, shown in ms or s.
 */
using System.Linq;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtLatencyResult : BaseBandwidthResult
    {
        protected override string Units { get { return "ms,s"; } }

        protected override int UnitFactor { get { return 1000; } }

        private int? _bestLatency = null;

        public override int BestResult
        {
            get
            {
                if (!_bestLatency.HasValue)
                {
                    // Failed centers (-1) are left out before taking the minimum, and if all
                    // failed the best is -1. E.g. 40, -1, 120, 95 gives 40, shown as 40 ms.
                    var latencies = new[] { ApacResult, EmeaResult, Amer1Result, Amer2Result }.Where(x => x != -1).ToList();
                    _bestLatency = latencies.Count > 0 ? latencies.Min() : -1;
                }
                return _bestLatency.Value;
            }
        }

        public FxtLatencyResult(int apacLatency, int emeaLatency, int amer1Latency, int amer2Latency)
            : base(apacLatency, emeaLatency, amer1Latency, amer2Latency)
        {
        }
    }
}
