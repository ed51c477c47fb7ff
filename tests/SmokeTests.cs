using Xunit;

namespace EikonDM.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void SystemTestCoreAssemblyLoads()
        {
            Assert.Equal("QUADARIO.SystemTest.Core", typeof(QUADARIO.SystemTest.Core.ReDefineResult).Assembly.GetName().Name);
        }
    }
}
