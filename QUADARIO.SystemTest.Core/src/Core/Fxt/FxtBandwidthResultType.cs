/*
 * Selects whether a result is bandwidth or latency, with the column label each shows.
 */
using System.ComponentModel.DataAnnotations;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public enum FxtBandwidthResultType
    {
        [Display(Name = "Bandwidth")]
        Bandwidth,

        [Display(Name = "Latency")]
        Latency
    }
}
