/*
 * Desktop-proxy time-series test registered as "DPTSSTSVC". It is the non-snapshot counterpart,
 * since IsSnapshot returns false.
 */
using QUADARIO.SystemTest.OpsConsole.TestCases.DesktopProxy;

namespace QUADARIO.SystemTest.OpsConsole.TestCases.DesktopProxy
{
    public class TimeSeriesStreamingViaDesktopProxy : TimeSeriesViaDesktopProxy
    {
        public TimeSeriesStreamingViaDesktopProxy() : base("DPTSSTSVC") { }
        protected override bool IsSnapshot()
        {
            return false;
        }
    }
}
