/*
 * Disk read-speed test "DSKREADSP". Each run builds a new LogicalDiskStatBase for the
 * DiskReadSpeed statistic and returns its float result unchanged.
 */
using QUADARIO.SystemTest.OpsConsole.Core;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class DiskReadSpeedTestCase : BaseTestCase<float>
    {
        public DiskReadSpeedTestCase():base("DSKREADSP")
        {
            
        }
        protected override float RunTestCase()
        {
            LogicalDiskStatBase t = new LogicalDiskStatBase(LogicalDiskStat.DiskReadSpeed);
            return t.RunTestCase();
        }
    }
}
