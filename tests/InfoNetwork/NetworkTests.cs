/*
 * Checks that the time-series helper connects to the server named in the configuration store. The
 * helper is loaded by type name and called by reflection. A local HTTP server records every
 * requested path. The store's path, a shared static, is pointed at a temporary XML file that names
 * that server, and Initialize must then succeed and cause a request for /ts. A store with no
 * time-series node must make Initialize return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using QUADARIO.SystemTest.Utils;
using Xunit;

namespace EikonDM.Tests.InfoNetwork
{
    public class NetworkTests
    {
        /// <summary>
        /// Assembly-qualified, so Type.GetType loads the type from the InfoNetwork test assembly.
        /// </summary>
        private const string TimeSeriesCaller = "QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries.TimeSeriesCaller, QUADARIO.SystemTest.InfoNetwork";

        /// <summary>The static helper as Engine calls it: a public static method found by name.</summary>
        private static object CallHelper(string method, params object[] args)
        {
            // true makes a missing type throw instead of returning null; the null target means
            // only static methods can be called this way.
            return Type.GetType(TimeSeriesCaller, true).GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void TimeSeriesStartsOnTheServerOfTheConfigurationStore()
        {
            var asked = new List<string>();
            string store = Path.Combine(Path.GetTempPath(), "kobra-" + Guid.NewGuid().ToString("N") + ".xml");
            string original = KobraProviderManager.KobraConfigurationStore.Path;
            using (var server = new LocalServer((request, body) =>
            {
                // Requests can arrive on another thread than the test's, hence the lock.
                lock (asked) asked.Add(request.Url.AbsolutePath);
                return Tuple.Create(200, "");
            }))
            {
                KobraProviderManager.KobraConfigurationStore.Path = store;
                // The Server value is the server URL followed by "ts", which is why a successful
                // connection appears as the path /ts.
                File.WriteAllText(store, "<Configuration><TIMESERIES><TSI><Server>" + server.Url + "ts</Server></TSI></TIMESERIES></Configuration>");
                try
                {
                    Assert.True((bool)CallHelper("Initialize", Kobra.GetKobraConfigXMLValue("TIMESERIES/TSI")));
                    Assert.Contains("/ts", asked);
                }
                finally
                {
                    // In finally, so the helper's instance is released even when an assertion
                    // fails.
                    CallHelper("DisposeInstace");
                    File.Delete(store);
                }
                // A store without a time-series node gives nothing to connect to.
                KobraProviderManager.KobraConfigurationStore.Path = store + ".empty";
                Assert.False((bool)CallHelper("Initialize", Kobra.GetKobraConfigXMLValue("TIMESERIES/TSI")));
                CallHelper("DisposeInstace");
                // Puts the shared store path back so later tests read the usual store.
                KobraProviderManager.KobraConfigurationStore.Path = original;
            }
        }
    }
}
