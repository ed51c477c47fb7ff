
/*
 * Names the two network interface statistics: bytes received and sent per second.
 */
namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal enum NetworkInterfaceStat
    {
        ByteReceivedPerSec,
        ByteSentPerSec
    }
}
