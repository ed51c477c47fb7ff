/*
 * Holds three named services, created once per provider in the constructor, that auto-fix tests
 * fetch with Get<T>. The environment and resource provider types are loaded by name from the
 * Prerequisite assembly and created through Activator. Their Type objects are resolved once per
 * process through Lazy.
 */
using System;
using System.Collections.Generic;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// What the auto-fix tests ask for by name: "DataProvider" (the host's settings and state),
    /// "Logger" (the fix log) and "ResourceProvider" (the prerequisite group's access to the
    /// product environment, Office and the registry).
    /// </summary>
    public class AutoFixProvider : IAutoFixProvider
    {
        /// <summary>
        /// The first constructor call resolves the type, and every later instance reuses it.
        /// </summary>
        private static readonly Lazy<Type> EikonEnvironmentType = new Lazy<Type>(() =>
            AssemblyLoader.GetType("QUADARIO.SystemTest.Prerequisite", "QUADARIO.SystemTest.AutoFix.EikonEnvironment"));
        private static readonly Lazy<Type> ResourceProviderType = new Lazy<Type>(() =>
            AssemblyLoader.GetType("QUADARIO.SystemTest.Prerequisite", "QUADARIO.SystemTest.AutoFix.ResourceProvider"));

        private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();
        private DisplayableList _list;

        public AutoFixProvider()
        {
            _entries["DataProvider"] = new DataProvider();
            _entries["Logger"] = new FixLogger();
            object environment = Activator.CreateInstance(EikonEnvironmentType.Value);
            // The resource provider's type needs a constructor taking the environment object as
            // its only argument.
            _entries["ResourceProvider"] = Activator.CreateInstance(ResourceProviderType.Value, environment);
        }

        /// <summary>
        /// default(T) for a name it does not have.
        /// </summary>
        public T Get<T>(string name)
        {
            object entry;
            // Only a missing name gives default(T), which is null for interfaces. A stored entry
            // that is not a T throws InvalidCastException. For example,
            // Get<IAutoFixLogger>("Logger") returns the FixLogger.
            return _entries.TryGetValue(name, out entry) ? (T)entry : default(T);
        }

        /// <summary>
        /// The test list the fixes run in.
        /// </summary>
        public void InitiaizeList(DisplayableList list)
        {
            _list = list;
        }

        /// <summary>
        /// Forwards every query to Engine, Kobra or the host info. Host is re-read from
        /// SystemTestProxy on each call, so it reflects the current instance.
        /// </summary>
        private class DataProvider : IAutoFixDataProvider
        {
            private static External.IEikonDMInfo Host
            {
                get { return SystemTestProxy.Instance.EikonDMInfo; }
            }

            public bool IsSsoEnable()
            {
                return Engine.IsSsoEnabled;
            }

            public string GetSettingValue(string name)
            {
                return Kobra.GetKobraConfigPropertyValue(name);
            }

            public string CpUrlToHttpUrl(string cpUrl)
            {
                return Kobra.CpUrlToHttpUrl(cpUrl);
            }

            public string GetValue(string name)
            {
                return Host.GetProperty(name);
            }

            public bool IsInstalled()
            {
                return Host.IsInstalled;
            }

            public bool IsInUpgradeMode()
            {
                return Host.IsInUpgradeMode;
            }

            public bool IsRunningSystemtestStandalone()
            {
                return Host.IsRunningSystemtestStandalone;
            }
        }

        /// <summary>
        /// Routes fix results to the shared Logger. For example, Log gives "AutoFix [title]:
        /// ProxyHttp1.1 was [0], set to [1]: SucceedRepair".
        /// </summary>
        private class FixLogger : IAutoFixLogger
        {
            public void Log(string title, string registryKey, string value, string fixedValue, string result)
            {
                Logger.Information("AutoFix [{0}]: {1} was [{2}], set to [{3}]: {4}", title, registryKey, value, fixedValue, result);
            }

            public void LogError(string title, string result, string detail)
            {
                Logger.Error("AutoFix [{0}]: {1}: {2}", title, result, detail);
            }
        }
    }
}
