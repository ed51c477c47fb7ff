using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    /// <summary>
    /// Measures the traffic of the Ethernet interfaces that are up, in bytes per second, over one
    /// second.
    /// </summary>
    internal class NetworkInterfaceStatBase
    {
        private readonly NetworkInterfaceStat _stat;

        public NetworkInterfaceStatBase(NetworkInterfaceStat stat)
        {
            _stat = stat;
        }

        public float RunTestCase()
        {
            long before = CountBytes();
            Thread.Sleep(1000);
            return CountBytes() - before;
        }

        private long CountBytes()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .Sum(n => _stat == NetworkInterfaceStat.ByteReceivedPerSec ? n.GetIPStatistics().BytesReceived : n.GetIPStatistics().BytesSent);
        }
    }
}
