/*
 * Network send-speed test "ETNETSNTSP". Each run builds a new NetworkInterfaceStatBase for bytes
 * sent per second and returns its float result.
 */
using QUADARIO.SystemTest.OpsConsole.Core;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class EthernetSentSpeedTestCase : BaseTestCase<float>
    {
        public EthernetSentSpeedTestCase() : base("ETNETSNTSP")
        {
        }
        protected override float RunTestCase()
        {
            NetworkInterfaceStatBase t = new NetworkInterfaceStatBase(NetworkInterfaceStat.ByteSentPerSec);
            return t.RunTestCase();
        }
    }
}
