/*
 * Finds test cases by reflection in the executing assembly and two test assemblies loaded by name,
 * keeps those selected in a metadata file, and runs them in name order, appending each JSON result
 * to a result file. Initialize must run before Start. It registers assembly paths, reads the
 * metadata, builds the ordered test list and, if any selected test needs realtime, starts realtime
 * through a method looked up by name on a wrapper type. Start hands the realtime success flag to
 * every test and logs failures without stopping the run. Dispose tears down time series and then
 * realtime, once, with each reflective call made under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using QUADARIO.EikonUpdater.Utilities;
using QUADARIO.SystemTest.OpsConsole.Interface;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.OpsConsole.Core
{
    public class OpsConsoleEngine : IDisposable
    {
        //All Types for SystemTest.Infonetwork and SystemTest.Prerequisite
        private static readonly Lazy<Type> PrerequisitesTestType = new Lazy<Type>(() =>
            AssemblyLoader.GetType("QUADARIO.SystemTest.Prerequisite", "QUADARIO.SystemTest.Tests.Prerequisites.Prerequisites"));

        /// <summary>
        /// Each type is looked up only on its first Value access. In Initialize that access comes
        /// after the AddDefaultAssemblyPath calls.
        /// </summary>
        private static readonly Lazy<Type> NetworkTestType = new Lazy<Type>(() =>
            AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.Tests.Network.Network"));

        private static readonly Lazy<Type> RstPluginCLRWrapperType = new Lazy<Type>(() =>
            AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.InfoNetwork.Util.RstPluginCLRWrapper"));

        private static readonly Lazy<Type> TimeSeriesCallerType = new Lazy<Type>(() =>
            AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries.TimeSeriesCaller"));

        /// <summary>
        /// Null until Initialize assigns it, so Start cannot run before Initialize.
        /// </summary>
        private List<ITestCase> _testCases;
        /// <summary>
        /// Shared by InitRealTime, UnInitRealTime and UninitTimeSeries, so the reflective init and
        /// teardown calls never overlap.
        /// </summary>
        private readonly object _syncLock = new object();
        private string _resultFilePath;
        private string _dedicatedGroupName;
        private bool _disposed;
        /// <summary>
        /// Passed to every test's Execute, and gates both repeated initialization and
        /// UnInitRealTime.
        /// </summary>
        private bool _isInitRealtimeSuccess = false;

        public OpsConsoleEngine()
        {
            ComponentReporter.ReportComponent();
        }

        public void Initialize(string metadataFilePath)
        {
            // An empty path is rejected with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(metadataFilePath)) { throw new ArgumentNullException("metadataFilePath"); }

            // These paths are added before any lazy type above is first resolved.
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.Prerequisite", AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.Prerequisite.dll"));
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.InfoNetwork", AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.InfoNetwork.dll"));
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.CLR", AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.CLR.dll"));

            // read metadata
            Metadata metadata = Metadata.ReadMetadata(metadataFilePath);

            // set common properties for test
            _resultFilePath = metadata.ResultPath;
            _dedicatedGroupName = metadata.DedicatedGroup;


            // Search all classes from this, the prerequisite and the network assemblies
            // which implement the ITestCase interface
            List<ITestCase> allAvailableTestCase =
                Assembly.GetExecutingAssembly().GetTypes()
                    .Union(Assembly.GetAssembly(PrerequisitesTestType.Value).GetTypes())
                    .Union(Assembly.GetAssembly(NetworkTestType.Value).GetTypes())
                    .Where(t => !t.IsAbstract && t.GetInterfaces().Contains(typeof(ITestCase)))
                    .Select(Activator.CreateInstance)
                    .Cast<ITestCase>()
                    .Distinct()
                    .ToList();

            // A test is kept if its Name is in SelectedTestCaseNames, or if a parameter entry
            // matches it. Because || short-circuits, a test already selected by plain name is
            // never given TestParams.
            _testCases =
                allAvailableTestCase.
                    Where(x => { 
                        // With no parameter entries, selection is by exact name only.
                        if (metadata.SelectedTestCaseNameWithParams == null)
                        {
                            return metadata.SelectedTestCaseNames.Contains(x.Name);
                        }
                        else
                        {
                            return metadata.SelectedTestCaseNames.Contains(x.Name)
                                 || metadata.SelectedTestCaseNameWithParams.Any(t =>
                                 {
                                     // The match is a substring test: an entry named "PingTest_A"
                                     // matches a test named "PingTest". Entries with null or empty
                                     // ParamsObjects never select a test. Any stops at the first
                                     // entry that matches.
                                     if (t.Name.Contains(x.Name) && t.ParamsObjects != null && t.ParamsObjects.Count > 0)
                                     {
                                         // This predicate has a side effect: it assigns the
                                         // matched entry's parameters to the test while filtering.
                                         x.TestParams = t.ParamsObjects.ToList<object>();
                                         return true;
                                     }
                                     return false;
                                 });
                        }
                    }).OrderBy(x => x.Name).ToList();
            // create realtime if needs
            if (_testCases.Any(x => x.RequireRealtime)) { this.InitRealTime(); }
        }

        public void Start()
        {
            // A new writer is created on every Start call.
            ResultWriter resultWriter = new ResultWriter(_resultFilePath);
            resultWriter.Initialize();
            foreach (ITestCase exector in _testCases)
            {
                try
                {
                    // Tests see false when realtime was never needed or failed to start, and they
                    // still run.
                    exector.Execute(_isInitRealtimeSuccess);
                    // A null or empty JSON result is not written.
                    if (!string.IsNullOrEmpty(exector.JsonResult))
                    {
                        resultWriter.Append(exector.JsonResult);
                    }
                }
                catch (Exception ex)
                {
                    // A failing test is only logged, and the loop moves on to the next one.
                    Logger.Error("OpsConsoleEngine.Start(): testCase name {0} failed with this message: \"{1}\"", exector.Name, ex.ToString());
                }
            }
        }

        private void InitRealTime()
        {
          // Once realtime has succeeded, later calls do nothing.
          if (_isInitRealtimeSuccess) { return; }
          try
          {
            Logger.Trace("OpsConsoleEngine.InitRealTime(): initialize realtime ...");

            var dedicatedGroup = SystemTestProxy.Instance.GetRunningDedicatedGroupName();

            // Only for the "desktop_proxy" group, compared case-insensitively, do the proxy checks
            // apply. If either check fails, the exception goes to the outer catch and the flag
            // stays false.
            if (string.Equals(dedicatedGroup, "desktop_proxy",
              StringComparison.CurrentCultureIgnoreCase))
            {
              var ProxyAgentUrl = ProxyAgentUtilsForSystemTest.ProxyAgentUri;
              if (string.IsNullOrEmpty(ProxyAgentUrl)) throw (new Exception("Empty proxy agent Uri."));

              if (!QUADARIO.SystemTest.CLR.WinINetProxySettingsManager.useDesktopProxy()) throw (new Exception("Unable to load old proxy settings."));
            }

            lock (_syncLock)
            {
              // GetMethod finds only a public method with this name. If none exists, the flag
              // stays false.
              var method = RstPluginCLRWrapperType.Value.GetMethod("InitRealTime");
              if (method == null)
              {
                Logger.Error("OpsConsoleEngine.InitRealTime(): Method {0} is not found in RstPluginCLRWrapper.", "InitRealTime");
                return;
              }

              try
              {
                // Because throwOnBindFailure is false, a signature mismatch gives null rather than
                // an exception.
                var initRealtimeDelegate = Delegate.CreateDelegate(typeof(Engine.InitRealtimeDelegate), method, false) as Engine.InitRealtimeDelegate;
                if (initRealtimeDelegate != null)
                {
                  initRealtimeDelegate();
                }
                // The flag is set even when the delegate came back null and nothing was invoked.
                _isInitRealtimeSuccess = true;
              }
              catch (Exception ex)
              {
                Logger.Error("OpsConsoleEngine.InitRealTime(): Invoke method {0} error. Error message: {1}", "InitRealTime", ex.Message);
              }
            }
          }
          catch (Exception ex)
          {
            Logger.Error("OpsConsoleEngine.InitRealTime(): Cannot initial realtime, message=[{0}]", ex.Message);
          }
        }

        private void UnInitRealTime()
        {
          // Teardown is skipped unless realtime was started successfully.
          if (!_isInitRealtimeSuccess) { return; }
          try
          {
            Logger.Trace("OpsConsoleEngine.UnInitRealTime(): uninitialize realtime ...");
            lock (_syncLock)
            {
                var method = RstPluginCLRWrapperType.Value.GetMethod("DoDispose");
                if (method != null)
                {
                    var disposeDelegate = Delegate.CreateDelegate(typeof(Engine.DoDisposeDelegate), method, false) as Engine.DoDisposeDelegate;
                    if (disposeDelegate != null)
                    {
                        disposeDelegate();
                    }
                }
                // The flag is cleared even when DoDispose is missing or fails to bind. If
                // DoDispose throws, this line is skipped and the flag stays true.
                _isInitRealtimeSuccess = false;
            }
          }
          catch (Exception ex)
          {
            Logger.Error("OpsConsoleEngine.UnInitRealTime(): Cannot uninitialize realtime, message=[{0}]", ex.Message);
          }
        }

        private void UninitTimeSeries()
        {
          try
          {
            Logger.Trace("OpsConsoleEngine.UnInitTimeSeries(): uninitialize TimeSeries ...");
            lock (_syncLock)
            {
                // This runs whether or not realtime was initialized. It resolves the type on first
                // use, and a failure to resolve it lands in the catch below.
                var method = TimeSeriesCallerType.Value.GetMethod("DisposeInstace");
                if (method == null) { return; }

                var disposeDelegate = Delegate.CreateDelegate(typeof(Engine.TsDisposeInstance), method, false) as Engine.TsDisposeInstance;
                if (disposeDelegate != null)
                {
                    disposeDelegate();
                }
            }
          }
          catch (Exception ex)
          {
            Logger.Error("OpsConsoleEngine.UnInitTimeSeries(): Cannot uninitialize TimeSeries, message=[{0}]", ex.Message);
          }
        }


        public string GetDedicatedGroupName()
        {
            // Returns an empty string rather than null, including before Initialize.
            return _dedicatedGroupName ?? string.Empty;
        }


        ~OpsConsoleEngine()
        {
            // Dispose does not check disposing, so the finalizer runs the same reflective teardown
            // as an explicit Dispose.
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call, or the finalizer after Dispose, returns here without doing
            // anything.
            if (_disposed) { return; }
            try
            {
              // Both teardown methods catch their own exceptions, so the second one still runs if
              // the first fails.
              this.UninitTimeSeries();
              this.UnInitRealTime();
            }
            finally
            {
              // Set in finally so the object counts as disposed even if teardown throws.
              _disposed = true;
            }
        }
    }
}
