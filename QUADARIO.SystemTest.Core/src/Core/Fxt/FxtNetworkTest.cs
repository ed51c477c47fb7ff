/*
 * Holds the outcome of network connection checks: each FxtNetworkTestResult records whether the
 * server was reached, the client's public IP, the network type and the resolved server IP, and
 * renders them as a one-row text table. FxtNetworkTestBase is a test that keeps a list of such
 * results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Core.Fxt
{
    public enum IpAddressType
    {
        [Display(Name = "Unknown")]
        Unknown = 0,

        [Display(Name = "Internet")]
        Internet,

        [Display(Name = "Delivery Direct")]
        DeliveryDirect,
    }

    public class FxtNetworkTestResult
    {
        public bool IsAccessible { get; set; }

        public string ClientPublicIpAddress { get; set; }

        public IpAddressType IpAddressType { get; set; }

        public string ResolvedIpAddress { get; set; }

        public string Description
        {
            // Rebuilt on every read, so it always reflects the current property values.
            get { return GetTableFormatDesc(); }
        }


        public string GetTableFormatDesc()
        {
            var status = IsAccessible ? "Succeeded" : "Failed";
            // Missing IP addresses show as n/a, and the network type uses its Display name.
            return TestResultUtil.DrawTextTable(new [] { "Connection to Server", "Client Public IP", "Connection Network Type", "Server IP" },
                                                new[,] { { status, ClientPublicIpAddress ?? "n/a", IpAddressType.GetDisplayName(), ResolvedIpAddress ?? "n/a" } });
        }

        public override string ToString()
        {
            return Description;
        }
    }

    public class FxtNetworkTestBase : Test
    {
        public List<FxtNetworkTestResult> FxtNetworkTestResults { get; set; }
    }
}
