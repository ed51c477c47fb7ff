/*
 * Network receive-speed test "ETNETRECSP". Each run builds a new NetworkInterfaceStatBase for
 * bytes received per second and returns its float result.
 */
using QUADARIO.SystemTest.OpsConsole.Core;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class EthernetReceivedSpeedTestCase : BaseTestCase<float>
    {
        public EthernetReceivedSpeedTestCase() : base("ETNETRECSP")
        {
        }
        protected override float RunTestCase()
        {
            NetworkInterfaceStatBase t = new NetworkInterfaceStatBase(NetworkInterfaceStat.ByteReceivedPerSec);
            return t.RunTestCase();
        }
    }
}
