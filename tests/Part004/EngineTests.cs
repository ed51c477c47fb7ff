using System;
using System.Linq;
using QUADARIO.SystemTest;
using Xunit;

namespace EikonDM.Tests.Part004
{
    public class EngineTests
    {
        /// <summary>
        /// Engine.SelectTest in a domain with an entry assembly, on the host's command line.
        /// </summary>
        public class Selection : MarshalByRefObject
        {
            public Selection()
            {
            }

            public string[] Select(SystemTestSuite suite, params string[] commandLine)
            {
                using (new TestHost(commandLine))
                using (var engine = new Engine())
                {
                    engine.SelectTest(suite);
                    var tests = engine.DisplayableTestList(SortType.ByGroup).OfType<Test>().ToList();
                    return new[] { string.Join(",", tests.Select(t => t.GroupName).Distinct()), string.Join(",", tests.Select(t => t.TestId)) };
                }
            }
        }

        [Fact]
        public void EachSuiteLoadsItsGroups()
        {
            var selection = ExeDomain.Create<Selection>();

            Assert.Equal("Prerequisites", selection.Select(SystemTestSuite.Default)[0]);
            Assert.Equal("Prerequisites,information,network", selection.Select(SystemTestSuite.CommonPlatform)[0]);
            string[] notConnected = selection.Select(SystemTestSuite.NetworkNotConnected);
            Assert.Equal("Prerequisites,network", notConnected[0]);
            Assert.Contains("tr.eikon.4.ready", notConnected[1].Split(','));
        }

        [Fact]
        public void OnlyTheTestsAskedForAndNotSkippedAreKeptInTheOrderAsked()
        {
            string[] selected = ExeDomain.Create<Selection>().Select(SystemTestSuite.Default, "_runTestID=10,9,36", "_skipTestID=36");

            Assert.Equal("10,9", selected[1]);
        }
    }
}
