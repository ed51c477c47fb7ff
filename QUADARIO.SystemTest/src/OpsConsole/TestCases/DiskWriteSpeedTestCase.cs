/*
 * Disk write-speed test "DSKWRITESP". Each run builds a new LogicalDiskStatBase for the
 * DiskWriteSpeed statistic and returns its float result unchanged.
 */
using QUADARIO.SystemTest.OpsConsole.Core;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class DiskWriteSpeedTestCase : BaseTestCase<float>
    {
        public DiskWriteSpeedTestCase():base("DSKWRITESP")
        {
            
        }
        protected override float RunTestCase()
        {
            LogicalDiskStatBase t = new LogicalDiskStatBase(LogicalDiskStat.DiskWriteSpeed);
            return t.RunTestCase();
        }
    }
}
