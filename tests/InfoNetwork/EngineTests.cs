using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.SystemTest;
using Xunit;

namespace EikonDM.Tests.InfoNetwork
{
    public class EngineTests
    {
        /// <summary>
        /// Engine in a domain with an entry assembly (its loaders need one): it selects a suite,
        /// then starts real time and time series through the helpers it finds by name.
        /// </summary>
        public class EngineRun : MarshalByRefObject
        {
            public EngineRun()
            {
            }

            public string[] Run(string serverUrl, SystemTestSuite suite)
            {
                var host = new TestHost(serverUrl);
                TestHost.SetTimeSeriesServer(serverUrl + "ts");
                using (var engine = new Engine())
                {
                    engine.SelectTest(suite);
                    engine.InitRealTime();
                    engine.InitTimeSeries();
                    bool realTime = Engine.IsInitialRealtimeSuccess;
                    engine.UnInitTimeSeries();
                    engine.UnInitRealTime();
                    var groups = engine.DisplayableTestList(SortType.ByGroup).OfType<Test>().Select(t => t.GroupName).Distinct();
                    return new[] { realTime.ToString(), string.Join(",", groups) };
                }
            }
        }

        [Fact]
        public void EngineLoadsTheGroupsAndStartsRealTimeAndTimeSeries()
        {
            var asked = new List<string>();
            using (var server = new LocalServer((request, body) =>
            {
                lock (asked) asked.Add(request.Url.AbsolutePath);
                return Tuple.Create(200, "");
            }))
            {
                Environment.SetEnvironmentVariable("RDE_P2PS_LIST", "127.0.0.1:" + server.Port);
                try
                {
                    var run = Part004.ExeDomain.Create<EngineRun>();
                    Assert.Equal(new[] { "True", "network" }, run.Run(server.Url, SystemTestSuite.Network));
                    Assert.Contains("/ts", asked);
                    Assert.Equal("information", run.Run(server.Url, SystemTestSuite.ResultViewer)[1]);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("RDE_P2PS_LIST", null);
                }
            }
        }
    }
}
