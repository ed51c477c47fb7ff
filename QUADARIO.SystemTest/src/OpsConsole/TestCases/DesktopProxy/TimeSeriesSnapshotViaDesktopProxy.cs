/*
 * Desktop-proxy time-series test registered as "DPTSSPSVC" that selects snapshot mode by returning
 * true from IsSnapshot.
 */
using QUADARIO.SystemTest.OpsConsole.TestCases.DesktopProxy;

namespace QUADARIO.SystemTest.OpsConsole.TestCases.DesktopProxy
{
    public class TimeSeriesSnapshotViaDesktopProxy : TimeSeriesViaDesktopProxy
    {
        public TimeSeriesSnapshotViaDesktopProxy() : base("DPTSSPSVC") { }
        protected override bool IsSnapshot()
        {
            return true;
        }
    }
}
