/*
 * Bandwidth result for the four data centers in which the highest figure is best, shown in bps,
 * kbps or Mbps by steps of 1000.
 */
using System;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtBandwidthResult : BaseBandwidthResult
    {
        protected override string Units { get { return "bps,kbps,Mbps"; } }

        protected override int UnitFactor { get { return 1000; } }

        private int? _bestResult = null;

        public override int BestResult
        {
            get
            {
                if (!_bestResult.HasValue)
                {
                    // Computed once and cached; -1 marks a failed center, so it wins only if all
                    // four are -1, which the base class shows as n/a.
                    _bestResult = Math.Max(ApacResult, Math.Max(EmeaResult, Math.Max(Amer1Result, Amer2Result)));
                }
                return _bestResult.Value;
            }
        }

        public FxtBandwidthResult(int apacResult, int emeaResult, int amer1Result, int amer2Result)
            : base(apacResult, emeaResult, amer1Result, amer2Result)
        {
        }
    }
}
