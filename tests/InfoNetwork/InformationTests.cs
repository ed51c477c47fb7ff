using System;
using System.IO;
using System.Linq;
using QUADARIO.SystemTest;
using Xunit;

namespace EikonDM.Tests.InfoNetwork
{
    public class InformationTests
    {
        [Fact]
        public void InformationGroupReportsComputerProductAndSettings()
        {
            var host = new TestHost(null);
            host.Settings["USERDETAILS/UUID"] = "uuid-1";
            host.Settings["USERDETAILS/USERID"] = "user1@example.test";
            host.Settings["USERDETAILS/COUNTRY"] = "FRA";
            var tests = NetworkTests.CreateGroup("QUADARIO.SystemTest.Tests.Information.Information");

            foreach (var test in tests)
            {
                test.Run();
            }

            Assert.Equal(24, tests.Count);
            Assert.Equal("user1@example.test", tests.Single(t => t.TestId == "61").RawValue);
            Assert.Equal("FRA", tests.Single(t => t.TestId == "122").RawValue);
            Assert.True(tests.Single(t => t.TestId == "27").IsVisible);
            // Without the sign-on cookie the update agent is not asked to register the product.
            Assert.Equal("Error:NullParams", tests.Single(t => t.TestName == "PRODREG").RawValue);
        }

        [Fact]
        public void CheckUpdateReportsTheRealTimeSessionsOfTheRfaFile()
        {
            string rfa = Path.GetTempFileName();
            try
            {
                var host = new TestHost(null);
                host.Settings["RDE_DELIVERY_MODE"] = "Customer Managed - Deployed";
                host.Settings["COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.RFA.CONFIGURATIONFILES.MAINFILE"] = rfa;
                File.WriteAllLines(rfa, new[]
                {
                    "\\Sessions\\XtraSession\\connectionList = \"Connection_XTRA_SSLED\"",
                    "\\Sessions\\XtraOMMSession\\connectionList = \"Connection_ADS\"",
                    "\\Connections\\Connection_ADS\\connectionType = \"RSSL\""
                });
                var test = NetworkTests.CreateGroup("QUADARIO.SystemTest.Tests.Network.NetworkForCheckUpdate").Single();
                test.Run();
                Assert.Equal("Market Feed Session: SSLED; OMM Session: RSSL", test.RawValue);
                Assert.Equal(TestStatus.Pass, test.Status);

                // A market feed session over SSLED with no OMM connection fails.
                File.WriteAllLines(rfa, new[] { "\\Sessions\\XtraSession\\connectionList = \"Connection_XTRA_SSLED\"" });
                test.Run();
                Assert.Equal(TestStatus.Fail, test.Status);
            }
            finally
            {
                File.Delete(rfa);
            }
        }
    }
}
