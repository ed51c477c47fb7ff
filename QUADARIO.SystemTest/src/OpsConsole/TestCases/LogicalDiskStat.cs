
/*
 * Names the two logical disk statistics: read and write speed.
 */
namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal enum LogicalDiskStat
    {
        DiskReadSpeed,
        DiskWriteSpeed
    }
}
