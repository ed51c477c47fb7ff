/*
 * Test subclass carrying a list of DnsInfo rows for display.
 */
using System.Collections.Generic;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public class FxtDnsIpAddressTestTemplate : Test
    {
        public List<DnsInfo> FxtDnsIpAddressInfoDisplayTable { get; set; }
    }
}
