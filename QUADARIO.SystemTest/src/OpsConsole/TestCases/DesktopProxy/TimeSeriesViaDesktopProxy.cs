/*
 * Base for test cases that fetch time series data through the desktop proxy agent; subclasses pick
 * the request type by overriding IsSnapshot. RunTestCase needs a proxy agent URI and a random TSI
 * instrument. It then drives TimeSeriesCaller by reflection: CreateInstace, then DoInitialize with
 * the configured TIMESERIES/TSI value, then CreateDataRequest, then TestTsi. Any exception,
 * including a missing member, is logged and returns false.
 */
using System;
using System.Reflection;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.OpsConsole.TestCases.DesktopProxy
{
    /// <summary>
    /// Whether time series data comes through the desktop proxy agent: a snapshot or a streaming
    /// request for a random instrument, made by the network group's TimeSeriesCaller.
    /// </summary>
    public abstract class TimeSeriesViaDesktopProxy : BaseTestCase<bool>
    {
        /// <summary>
        /// Loaded by name from the InfoNetwork assembly and resolved once per process.
        /// </summary>
        private static readonly Lazy<Type> TimeSeriesCallerType = new Lazy<Type>(() =>
            AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries.TimeSeriesCaller"));

        protected TimeSeriesViaDesktopProxy(string name)
            : base(name)
        {
        }

        /// <summary>
        /// TestTsi receives the negation of this value, so the default false passes true.
        /// </summary>
        protected virtual bool IsSnapshot()
        {
            return false;
        }

        protected override bool RunTestCase()
        {
            try
            {
                if (string.IsNullOrEmpty(ProxyAgentUtilsForSystemTest.ProxyAgentUri))
                {
                    throw new Exception("Empty proxy agent Uri.");
                }
                string ric = RicSelection.GetRandomRic("TSI");
                if (string.IsNullOrEmpty(ric))
                {
                    throw new Exception("Unable to find a random ric.");
                }
                // Public, non-public, instance and static flags together let GetMethod find
                // private or static members too. A member that is not found gives null, and the
                // Invoke below then throws into the catch.
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
                Type callerType = TimeSeriesCallerType.Value;
                // Invoked with a null target, so CreateInstace must be static.
                object caller = callerType.GetMethod("CreateInstace", flags).Invoke(null, null);
                // Each cast needs the method to return bool. The && chain stops at the first
                // false, so a failed DoInitialize means no request is made.
                bool ok = (bool)callerType.GetMethod("DoInitialize", flags).Invoke(caller, new object[] { Kobra.GetKobraConfigXMLValue("TIMESERIES/TSI") })
                    && (bool)callerType.GetMethod("CreateDataRequest", flags).Invoke(caller, new object[] { ric })
                    && (bool)callerType.GetMethod("TestTsi", flags).Invoke(caller, new object[] { !IsSnapshot() });
                Logger.Trace("{0}.RunTestCase(), result: {1}.", GetType().Name, ok);
                return ok;
            }
            catch (Exception ex)
            {
                Logger.Error("{0}.RunTestCase(), an exception was thrown {1}.", GetType().Name, ex.Message);
                return false;
            }
        }
    }
}
