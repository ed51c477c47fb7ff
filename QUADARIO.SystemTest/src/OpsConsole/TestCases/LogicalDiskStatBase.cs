using System.Diagnostics;
using System.Threading;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    /// <summary>
    /// Reads a disk speed of all logical disks, in bytes per second, from the Windows performance
    /// counters.
    /// </summary>
    internal class LogicalDiskStatBase
    {
        private readonly LogicalDiskStat _stat;

        public LogicalDiskStatBase(LogicalDiskStat stat)
        {
            _stat = stat;
        }

        public float RunTestCase()
        {
            string counterName = _stat == LogicalDiskStat.DiskReadSpeed ? "Disk Read Bytes/sec" : "Disk Write Bytes/sec";
            using (var counter = new PerformanceCounter("LogicalDisk", counterName, "_Total", true))
            {
                // A rate counter needs two samples: the first read only starts the period.
                counter.NextValue();
                Thread.Sleep(1000);
                return counter.NextValue();
            }
        }
    }
}
