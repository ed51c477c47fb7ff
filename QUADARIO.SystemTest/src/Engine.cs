/*
 * Runs a system test session in three stages. The first Engine built in a process registers the
 * plug-in assembly paths. SelectTest then builds the shared test list by constructing group types
 * resolved lazily from those assemblies, passing the list to their constructors, and afterwards
 * reorders and filters it. RunTest executes the list, either inline in silent mode or on an STA
 * worker thread. The worker sets up realtime, the permission uploader and time series through
 * static methods bound by reflection, runs passes until the window closes or a one-shot mode ends,
 * and between interactive passes blocks on a static AutoResetEvent that RunTest or ReleaseWait
 * sets. After each pass Done writes the result files, may submit them, and raises the completion
 * event with a status-ordered view and the live group-ordered list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Groups;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;
using QUADARIO.SystemTest.Watchdog;
using QUADARIO.SystemTest.AutoFix;
using System.Diagnostics;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Configuration;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Static members (the wait handle, the report list, the SSO cache, CancelByUser and the three
    /// status properties) are shared by every instance, while the test list, worker thread, cancel
    /// flag and reference id belong to one instance. The Lazy loaders resolve each type by assembly
    /// key and full type name on first Value access, so an assembly is only touched when a suite
    /// needing it is selected or a bootstrap step runs; with the default Lazy mode a resolution
    /// that throws rethrows the cached exception on later accesses.
    /// </summary>
    public class Engine : IDisposable
    {
        #region Class constants

        /// <summary>
        /// Group names, including these two constants, reach LoadTestGroup only to label its
        /// failure warning; they do not decide where tests appear in the list.
        /// </summary>
        private const String AdvisorGroupNameConstant = "Certificate & Registry keys";
        private const String AdvisorNetworkGroupNameConstant = "AdvisorNetwork";
        #endregion

        #region Private Fields

        /// <summary>
        /// Define loader for PrerequisitesGroup class
        /// </summary>
        private static readonly Lazy<Type> PrerequisitesGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.Prerequisite", "QUADARIO.SystemTest.Tests.Prerequisites.Prerequisites"));

        /// <summary>
        /// Define loader for PrerequisitesSupport class
        /// </summary>
        private static readonly Lazy<Type> PrerequisitesSupportClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.Prerequisite", "QUADARIO.SystemTest.Tests.Prerequisites.PrerequisiteSupport"));

        /// <summary>
        /// Define loader for InformationGroup class
        /// </summary>
        private static readonly Lazy<Type> InformationGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.Tests.Information.Information"));

        /// <summary>
        /// Define loader for NetworkGroup class
        /// </summary>
        private static readonly Lazy<Type> NetworkGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.Tests.Network.Network"));

        /// <summary>
        /// Define loader for NetworkNotConnectedGroup class
        /// </summary>
        private static readonly Lazy<Type> NetworkNotConnectedGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.Tests.Network.NetworkNotConnected"));

        /// <summary>
        /// Define loader for AdvisorGroup class
        /// </summary>
        private static readonly Lazy<Type> AdvisorGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.Advisor", "QUADARIO.SystemTest.Advisor.Advisor"));

        /// <summary>
        /// Define loader for AdvisorNetworkGroup class
        /// </summary>
        private static readonly Lazy<Type> AdvisorNetworkGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.Advisor", "QUADARIO.SystemTest.Advisor.Network"));

        /// <summary>
        /// Defines loader for RstPLUGINCLRWrapper class
        /// </summary>
        private static readonly Lazy<Type> RstPluginCLRWrapperType =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.InfoNetwork.Util.RstPluginCLRWrapper"));

        /// <summary>
        /// Defines loader for TimeSeriesCaller class
        /// </summary>
        private static readonly Lazy<Type> TimeSeriesCallerType =
           new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries.TimeSeriesCaller"));

        /// <summary>
        /// Define loader for NetworkForChekUpdateGroup class
        /// </summary>
        private static readonly Lazy<Type> NetworkForChekUpdateGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.InfoNetwork", "QUADARIO.SystemTest.Tests.Network.NetworkForCheckUpdate"));

        /// <summary>
        /// Define loader for Autofix class
        /// </summary>
        private static readonly Lazy<Type> AutoFixGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.Prerequisite", "QUADARIO.SystemTest.Prerequisite.Tests.AutoFix"));

        /// <summary>
        /// Defines loader for FXT Prerequisite class
        /// </summary>
        private static readonly Lazy<Type> FxtPrerequisiteGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.FXT", "QUADARIO.SystemTest.FXT.FxtTest"));

        /// <summary>
        /// Defines loader for FXT Network Connectin class
        /// </summary>
        private static readonly Lazy<Type> FxtNetworkConnectionGroupClassLoader =
            new Lazy<Type>(() => AssemblyLoader.GetType("QUADARIO.SystemTest.FXT", "QUADARIO.SystemTest.FXT.FxtNetworkConnectionGroup"));

        /// <summary>
        /// Set only after all five assembly paths are registered, so later constructions skip the
        /// registration entirely.
        /// </summary>
        private static bool _isInitializedOnce = false;

        /// <summary>
        /// Static snapshot used by SaveTestResult. PostProcessTestResult points it at the list of
        /// the pass that just finished, and SaveTestResult falls back to its own list only while
        /// this is still null, so after any pass it refers to the list of the Engine that last
        /// post-processed.
        /// </summary>
        private static DisplayableList _testListSortByGroupForReport = null;
        /// <summary>
        /// Created unsignaled and shared by all instances; Run waits on it after each interactive
        /// pass, and because it resets automatically each Set lets exactly one waiting thread
        /// through.
        /// </summary>
        private static AutoResetEvent _testWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Read by Done to choose between post-processing results and skipping straight to the
        /// completion event; nothing in this class assigns it.
        /// </summary>
        public static Boolean CancelByUser = false;

        /// <summary>
        /// The single list handed to group constructors, event subscribers and the status views; it
        /// is readonly, so Clear and RemoveTest empty and refill it in place instead of replacing
        /// it.
        /// </summary>
        private readonly DisplayableList _testListSortByGroup;
        /// <summary>
        /// Worker thread created by RunTestInThread. While it is non-null, RunTest releases the
        /// wait instead of starting a second loop; Run sets it back to null when it leaves through
        /// its normal exit.
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Set by Cancel and checked before each test; RunLocalTests clears it when it stops a
        /// pass.
        /// </summary>
        private bool _isCancel;
        private bool _disposed;
        /// <summary>
        /// Server reference id from the last successful submission; it stays empty until a
        /// submission returns one and is passed to the completion event and into TestResultXML.
        /// </summary>
        private string _refId = string.Empty;

        /// <summary>
        /// Determines whether [initial real time is success]. This field is used by other SystemTest
        /// tests to determine whether realtime has been initialized
        /// </summary>
        public static bool IsInitialRealtimeSuccess { get; private set; }

        /// <summary>
        /// Determines whether [initial time series is success]. This field is used by other SystemTest
        /// tests to determine whether timeseries has been initialized
        /// </summary>
        public static bool IsInitialTimeSeriesSuccess { get; private set; }

        /// <summary>
        /// Determines whether [uninitial real time is success]. This field is used by other SystemTest
        /// tests to determine whether realtime has been disposed
        /// </summary>
        public static bool IsUninitialRealtimeSuccess { get; set; }

        /// <summary>
        /// handle initialize real time and need sync between the two
        /// public members
        /// </summary>
        private readonly object _thisLock = new object();

        /// <summary>
        /// has or not run sso test
        /// </summary>
        private static bool? _isSsoEnabled = null;
        #endregion

        #region Delegates

        /// <summary>
        /// Delegate shapes for static methods on the reflected types. Delegate.CreateDelegate with
        /// throwOnBindFailure false returns null when the found method does not match the shape,
        /// and every caller then skips the call instead of failing.
        /// </summary>
        internal delegate void DoDisposeDelegate();

        private delegate void InitPermissionUploadDelegate();

        internal delegate void InitRealtimeDelegate();

        internal delegate void TsDisposeInstance();

        /// <summary>
        /// Binds to a static method taking the time series configuration XML and returning whether
        /// initialization succeeded; that return value becomes IsInitialTimeSeriesSuccess.
        /// </summary>
        internal delegate bool TsInitialize(string timeSeriesConfigXml);

        #endregion

        #region Test Started/Progress/Complete Events

        /// <summary>
        /// Occurs when the tests run started. The event handler receives an argument of type TestStartEventArgs
        /// containing data related to this event. The TestStartEventArgs.DisplayableList gives the list of all
        /// tests available.
        /// </summary>
        public event EventHandler<TestStartEventArgs> TestStartEvent;

        /// <summary>
        /// Override this method to provide RunTestStarted event
        /// </summary>
        /// <param name="testListSortByGroup">Testlist sorted by group</param>
        protected void OnRaiseTestStartEvent(DisplayableList testListSortByGroup)
        {
            // Copying the event to a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a null invocation; the
            // other raise methods follow the same pattern.
            EventHandler<TestStartEventArgs> handler = TestStartEvent;

            if (handler != null)
            {
                // Handlers run synchronously on the calling thread, which is the caller of
                // RunTest, not the worker thread.
                handler(this, new TestStartEventArgs(testListSortByGroup));
            }
        }

        /// <summary>
        /// Occurs when more tests are launched or progress is made on test results. The event handler
        /// receives an argument of type TestProgressEventArgs containing data related to this event,
        /// The TestProgressEventArgs.DisplayableItem gives the Itemm in the list which is currently being processed
        /// </summary>
        public event EventHandler<TestProgressEventArgs> TestProgressEvent;

        /// <summary>
        /// Override this method to provide RunProgress event
        /// </summary>
        /// <param name="item">A displayable item that is currently being executed</param>
        protected void OnRaiseTestProgressEvent(IDisplayable item)
        {
            EventHandler<TestProgressEventArgs> handler = TestProgressEvent;

            if (handler != null)
            {
                // During a pass this runs on the thread executing Run, so in interactive mode
                // handlers are called on the worker thread.
                handler(this, new TestProgressEventArgs(item));
            }
        }

		/// <summary>
        /// Occurs when the tests run complete. The event handler receives an argument of type TestCompleteEventArgs
        /// containing data related to this event. The TestCompleteEventArgs.DisplayableList gives the list of
        /// tests with updated status
        /// </summary>
        public event EventHandler<TestCompleteEventArgs> TestCompleteEvent;

        /// <summary>
        /// Override this method to provide RunComplete event
        /// </summary>
        /// <param name="resultSortByStatus">Result list sorted by status</param>
        /// <param name="resultSortByGroup">Result list sorted by group</param>
        /// <param name="refID">Reference id used for t-connect</param>
        /// <param name="latestTestResultFilepath">Latest test result filepath</param>
        /// <param name="isCancel">is cancel by user or not</param>
        protected void OnRaiseTestCompleteEvent(DisplayableList resultSortByStatus,
            DisplayableList resultSortByGroup, string refID, string latestTestResultFilepath, Boolean isCancel)
        {
            EventHandler<TestCompleteEventArgs> handler = TestCompleteEvent;

            if (handler != null)
            {
                // isCancel here carries the CancelByUser value chosen in Done, not the
                // per-instance cancel flag.
                handler(this, new TestCompleteEventArgs(resultSortByStatus, resultSortByGroup, refID, latestTestResultFilepath, isCancel));
            }
        }
        #endregion

        #region Test Initialize Complete Events

        /// <summary>
        /// Occurs when the tests bootstrap has been intialized. The event handler receives an argument of type EventArgs
        /// containing data related to this event.
        /// </summary>
        public event EventHandler<EventArgs> InitBootstrapCompleteEvent;

        /// <summary>
        /// Override this method to provide InitBootstrapComplete event
        /// </summary>
        protected void OnRaiseInitBootstrapCompleteEvent()
        {
            EventHandler<EventArgs> handler = InitBootstrapCompleteEvent;

            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Occurs when the tests realtime has been intialized. The event handler receives an argument of type EventArgs
        /// containing data related to this event.
        /// </summary>
        public event EventHandler<EventArgs> InitRealtimeCompleteEvent;

        /// <summary>
        /// Override this method to provide InitRealtimeComplete event
        /// </summary>
        protected void OnRaiseInitRealtimeCompleteEvent()
        {
            EventHandler<EventArgs> handler = InitRealtimeCompleteEvent;

            if (handler != null)
            {
                // Raised by Run after the realtime, permission uploader and time series steps
                // whether or not they succeeded; listeners read the static success flags to learn
                // the outcome.
                handler(this, new EventArgs());
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Path of the most recent latest-result file written by SaveLatestTestResultFile; empty
        /// after construction, after Clear, or when a save fails.
        /// </summary>
        public string LatestTestResultFilePath { get; private set; }

        /// <summary>
        /// Set by SelectTest for the ResultViewer, Network and CommonPlatform suites and cleared
        /// for NetworkNotConnected; every Init and UnInit method returns at once while it is false,
        /// so RunTest before a bootstrap-requiring SelectTest skips them all.
        /// </summary>
        private bool IsCommonPlatformBootstrapRequired { get; set; }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the Engine class
        /// </summary>
        public Engine()
        {
            ComponentReporter.ReportComponent();
            // Registers the assembly paths before any Lazy loader can be evaluated; the loaders
            // first resolve their types when SelectTest or a bootstrap step reads their Value.
            InitializeOnce();

            LatestTestResultFilePath = string.Empty;
            IsCommonPlatformBootstrapRequired = false;

            _testListSortByGroup = new DisplayableList();

            // These statics are reset by every construction, so a new Engine reports realtime and
            // time series as not initialized even if another instance set them up. Starting
            // IsUninitialRealtimeSuccess at true makes UnInitRealTime a no-op until InitRealTime
            // clears it.
            IsInitialRealtimeSuccess = false;
            IsInitialTimeSeriesSuccess = false;
            IsUninitialRealtimeSuccess = true;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~Engine()
        {
            // The finalizer passes false, so the worker thread is left alone and only the disposed
            // flag is set.
            Dispose(false);
        }

        /// <summary>
        /// Clear variables
        /// </summary>
        public void Clear()
        {
            Logger.Trace("Engine.Clear(): clear Engine/RicSelection values");

            LatestTestResultFilePath = string.Empty;
            IsCommonPlatformBootstrapRequired = false;

            // Emptied in place because the field is readonly and the same instance was handed to
            // group constructors and event subscribers.
            _testListSortByGroup.Clear();
            // Static state such as CancelByUser, the report snapshot and the realtime and time
            // series flags is not reset here.
            _isCancel = false;
        }

        /// <summary>
        /// Initialize once
        /// </summary>
        private static void InitializeOnce()
        {
            if (_isInitializedOnce)
            {
                return;
            }

            // Load local dynamic assemblies
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.Prerequisite",
                AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.Prerequisite.dll"));
            // Each key is the same string the Lazy loaders pass as the assembly name to
            // AssemblyLoader.GetType, and each path sits in the SystemTest subfolder resolved by
            // GetFullPath.
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.InfoNetwork",
                AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.InfoNetwork.dll"));
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.CLR",
                AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.CLR.dll"));
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.Advisor",
                AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.Advisor.dll"));
            AssemblyLoader.AddDefaultAssemblyPath("QUADARIO.SystemTest.FXT",
                AssemblyLoader.GetFullPath(@"SystemTest\QUADARIO.SystemTest.FXT.dll"));

            _isInitializedOnce = true;
        }

        /// <summary>
        /// Dispose managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after an explicit dispose keeps the finalizer from calling
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                try
                {
                    // Dispose managed resources.
                    if (_thread != null)
                    {
                        // Stops the worker loop even while it is blocked on the shared wait
                        // handle; any exception from this is caught by the empty handler below,
                        // and the thread field is cleared either way only when Abort returns.
                        _thread.Abort();
                        _thread = null;
                    }
                }
                catch
                {
                }
            }

            _disposed = true;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Reset tests list to all tests not run
        /// </summary>
        public void Reset()
        {
            DisplayableListSortByGroup();
            // Marks the entries as not run without removing any, so the same selection can be run
            // again.
            _testListSortByGroup.Reset();
        }

        /// <summary>
        /// Cancel the tests list execution
        /// </summary>
        public void Cancel()
        {
            // Only requests cancellation: a running pass checks the flag before each test, so the
            // test in progress finishes first.
            _isCancel = true;
        }

        /// <summary>
        /// Select a test caller to run
        /// </summary>
        /// <param name="suite">The test suite to run</param>

        public void SelectTest(SystemTestSuite suite = SystemTestSuite.Default)
        {
            // Three argument shapes are built because the group constructors differ: list only,
            // list plus suite, and for the FXT group the list plus three enablement flags read
            // from the proxy.
            var testListArgument = new object[] {_testListSortByGroup};
            var testListAndSuiteArguments = new object[] {_testListSortByGroup, suite};
            var fxtArg = new object[] { _testListSortByGroup, SystemTestProxy.Instance.IsFxtPrerequisiteTestEnabled,
                               SystemTestProxy.Instance.IsFxtNetworkEnabled,
                               SystemTestProxy.Instance.IsFxtBandwidthEnabled };
            // Compared case-insensitively with TRUE in the CommonPlatform case; the
            // NetworkNotConnected case reads the proxy's IsAdvisorEnabled instead.
            String IsAdvisorEnabled = Kobra.GetKobraConfigPropertyValue(@"EIKONDM.SYSTEMTEST.ADVISOR.ENABLE");

            var groupsArgument = new HostConfiguration
            {
                TestSuite = suite
            };
            // Advisor groups receive the list and a HostConfiguration carrying the selected suite.
            var standAloneAdvisorArgument = new object[] { _testListSortByGroup,groupsArgument };

            // Example: CommonPlatform loads Prerequisites, Information and Network, adds the two
            // advisor groups when the config value is TRUE and the AutoFix group only in silent
            // mode with auto-repair enabled, and sets the bootstrap flag so Run will initialize
            // realtime and time series.
            switch (suite)
            {
                // Covers SystemTestSuite.Default and any value without its own case. The
                // check-update network group is added only when CommonUtil reports a check-update
                // run, and the bootstrap flag keeps whatever value it already had.
                default:
                    LoadTestGroup("Prerequisites", PrerequisitesGroupClassLoader.Value, testListAndSuiteArguments);
                    if (CommonUtil.IsRunningByCheckUpdate())
                    {
                        LoadTestGroup("NetworkForCheckUpdate", NetworkForChekUpdateGroupClassLoader.Value, testListArgument);
                    }
                    break;
                case SystemTestSuite.ResultViewer:
                    // ResultViewer loads only the Information group, but still requires the
                    // bootstrap, so realtime and time series are set up before it runs.
                    LoadTestGroup("Information", InformationGroupClassLoader.Value, testListArgument);
                    IsCommonPlatformBootstrapRequired = true;
                    break;

                case SystemTestSuite.Network:
                    LoadTestGroup("Network", NetworkGroupClassLoader.Value, testListArgument);
                    IsCommonPlatformBootstrapRequired = true;
                    break;

                case SystemTestSuite.NetworkNotConnected:
                    // The support group is constructed before the main prerequisites group, so
                    // whatever its constructor adds comes first; both share a name that is used
                    // only in logs.
                    LoadTestGroup("Prerequisites", PrerequisitesSupportClassLoader.Value, testListArgument);
                    LoadTestGroup("Prerequisites", PrerequisitesGroupClassLoader.Value, testListAndSuiteArguments);
                    LoadTestGroup("NetworkNotConnected", NetworkNotConnectedGroupClassLoader.Value, testListArgument);
                    var advisorEnablementStatus = false;
                    // A failure reading the setting leaves advisorEnablementStatus false, so the
                    // advisor groups are skipped and selection carries on.
                    try
                    {
                        advisorEnablementStatus = SystemTestProxy.Instance.IsAdvisorEnabled;
                    }
                    catch(Exception exception)
                    {
                        Logger.Error(
                            "Engine.SelectTest(): Error while reading config to enable standalone advisor cases, message=[{0}]",
                                exception.Message);
                    }
                    if (advisorEnablementStatus)
                    {
                        // In both suites that load them, the advisor network group is constructed
                        // before the certificate and registry group.
                        LoadTestGroup(AdvisorNetworkGroupNameConstant, AdvisorNetworkGroupClassLoader.Value, standAloneAdvisorArgument);
                        LoadTestGroup(AdvisorGroupNameConstant, AdvisorGroupClassLoader.Value, standAloneAdvisorArgument);
                    }
                    // Explicitly off, so a NetworkNotConnected run never attempts realtime,
                    // permission uploader or time series setup.
                    IsCommonPlatformBootstrapRequired = false;
                    break;

                case SystemTestSuite.CommonPlatform:
                    LoadTestGroup("Prerequisites", PrerequisitesGroupClassLoader.Value, testListAndSuiteArguments);
                    LoadTestGroup("Information", InformationGroupClassLoader.Value, testListArgument);
                    LoadTestGroup("Network", NetworkGroupClassLoader.Value, testListArgument);
                    if (!string.IsNullOrEmpty(IsAdvisorEnabled) && IsAdvisorEnabled.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                    {
                        LoadTestGroup(AdvisorNetworkGroupNameConstant, AdvisorNetworkGroupClassLoader.Value, standAloneAdvisorArgument);
                        LoadTestGroup(AdvisorGroupNameConstant, AdvisorGroupClassLoader.Value, standAloneAdvisorArgument);
                    }
                    IsCommonPlatformBootstrapRequired = true;

                    // Any failure while reading the flags or constructing the provider is logged,
                    // and only the AutoFix group is lost.
                    try
                    {
                        if (IsSilentMode && IsAutoFixEnabled)
                        {
                            var autoFixProvider = new AutoFixProvider();
                            var autofixargument = new object[] { _testListSortByGroup, autoFixProvider};
                            LoadTestGroup("AutoFix", AutoFixGroupClassLoader.Value, autofixargument);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Enter("Errors occured during adding an autofix cases : " + ex.Message);
                    }

                    break;
                case SystemTestSuite.FXT:
                    // The FXT group gets the list and the three proxy flags; the bootstrap flag is
                    // not changed for this suite.
                    LoadTestGroup("FxtPrerequisiteTests", FxtPrerequisiteGroupClassLoader.Value, fxtArg);

                    break;
            }

            // Reordering runs before filtering, so a test moved to the front can still be removed
            // by RemoveTest, and a _runTestID argument then replaces the order altogether.
            ManageDisplayPelmevanConnectionTest(_testListSortByGroup);
            RemoveTest();

            // Raised synchronously once the list is final and before any test runs.
            OnRaiseInitBootstrapCompleteEvent();
        }


        private void ManageDisplayPelmevanConnectionTest(DisplayableList testList)
        {
            // Matching is by exact, case-sensitive TestName, and only the first entry of each name
            // is handled; OfType skips any entry that is not a Test.
            var pelmevanDnsCheckTest = (from test in testList.OfType<Test>() where !string.IsNullOrEmpty(test.TestName) && test.TestName.Equals("RFTDNSCHK") select test).FirstOrDefault();
            var pelmevanConPrivateTest = (from test in testList.OfType<Test>() where !string.IsNullOrEmpty(test.TestName) && test.TestName.Equals("RFTCONPRIV") select test).FirstOrDefault();
            var pelmevanConIntTest = (from test in testList.OfType<Test>() where !string.IsNullOrEmpty(test.TestName) && test.TestName.Equals("RFTCONINT") select test).FirstOrDefault();

            // When either PELMEVAN connection test is present, the DNS check is dropped from the list
            // altogether. RFTCONINT is inserted at 0 after RFTCONPRIV, so the list then starts
            // RFTCONINT, RFTCONPRIV. Without either test, the DNS check, if present, is moved to
            // the front.
            if ((pelmevanConPrivateTest !=null)|| (pelmevanConIntTest !=null))
            {
                if (pelmevanDnsCheckTest != null)
                {
                    testList.Remove(pelmevanDnsCheckTest);
                }
                if (pelmevanConPrivateTest != null)
                {
                    testList.Remove(pelmevanConPrivateTest);
                    testList.Insert(0, pelmevanConPrivateTest);
                }
                if (pelmevanConIntTest != null)
                {
                    testList.Remove(pelmevanConIntTest);
                    testList.Insert(0, pelmevanConIntTest);
                }
            }
            else
            {
                if (pelmevanDnsCheckTest != null)
                {
                    testList.Remove(pelmevanDnsCheckTest);
                    testList.Insert(0, pelmevanDnsCheckTest);
                }
            }
        }
        /// <summary>
        /// Reads an advisor flag from the parent process's .config file. The parent is found
        /// through performance counters, its executable path gets .config appended, and the
        /// appSettings key must equal TRUE ignoring case; false is returned when no parent or no
        /// key is found.
        /// </summary>
        private Boolean IsEnableAdvisorOnStandAlone()
        {

            var parentProcess = GetParentProcess(Process.GetCurrentProcess().Id);
            if(parentProcess ==null)
                return false;
            // MainModule needs access to the parent process's modules, and an exception here
            // propagates to the caller.
            var processPath = parentProcess.MainModule.FileName;

            // Example: a parent at host.exe maps to host.exe.config in the same folder.
            var exeConfigFileMap = new ExeConfigurationFileMap {ExeConfigFilename = processPath + ".config"};
            var exeConfig = ConfigurationManager.OpenMappedExeConfiguration(exeConfigFileMap, ConfigurationUserLevel.None);

            var appSettings = exeConfig.AppSettings;

            var setting = appSettings.Settings["SYSTEMTEST.STANDALONE.ADVISOR.ENABLE"];

            if (setting == null)
            {
                return false;
            }

            var strValue = setting.Value;

            return !string.IsNullOrEmpty(strValue) && strValue.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Performance counter instance names for processes sharing a name are the bare name, then
        /// name#1, name#2 and so on; this probes each in turn and returns the one whose ID Process
        /// counter equals pid.
        /// </summary>
        private String GetProcessIndexName(int pid)
        {
            string processName = Process.GetProcessById(pid).ProcessName;
            Process[] processes = Process.GetProcessesByName(processName);
            string processIndexName = string.Empty;

            for (int index = 0; index < processes.Length; index++)
            {
                // Example: three processes named app are probed as app, app#1 and app#2, stopping
                // at the first whose counter reports the wanted pid.
                processIndexName = index == 0 ? processName : processName + "#" + index;
                var processId = new PerformanceCounter("Process", "ID Process", processIndexName);
                if ((int)processId.NextValue() == pid)
                {
                    return processIndexName;
                }
            }

            // When no instance matches, the last probed name is returned.
            return processIndexName;
        }
        private Process GetParentProcess(int pid)
        {
            Process parent = null;
            String processIndexName = GetProcessIndexName(pid);
            // The parent id is read from the Creating Process ID counter of the instance found
            // above, and the float counter value is cast to int.
            var parentId = new PerformanceCounter("Process", "Creating Process ID", processIndexName);

            // GetProcessById throws ArgumentException when no process with that id is running.
            parent = Process.GetProcessById((int)parentId.NextValue());
            return parent;
        }
        /// <summary>
        /// Initialize realtime connection
        /// </summary>
        public void InitRealTime()
        {
            // if already inited or dependency tests not run, quit
            if (IsInitialRealtimeSuccess || !IsCommonPlatformBootstrapRequired)
            {
                return;
            }

            try
            {
                Logger.Trace("Engine.InitRealTime(): initialize realtime ...");
                // Cleared before the call so that UnInitRealTime will still attempt teardown if
                // initialization throws part way through.
                IsUninitialRealtimeSuccess = false;

                // GetMethod with only a name finds a public method; CreateDelegate binds it only
                // when it is static, parameterless and returns void, otherwise invoker is null and
                // nothing is called.
                var method = RstPluginCLRWrapperType.Value.GetMethod("InitRealTime");
                if (method != null)
                {
                    var invoker = Delegate.CreateDelegate(typeof (InitRealtimeDelegate), method, false) as InitRealtimeDelegate;
                    if (invoker != null)
                    {
                        invoker();
                    }
                }

                // Success is recorded even when the method or delegate was not found, since only
                // an exception marks failure.
                IsInitialRealtimeSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Engine.InitRealTime(): Cannot initial realtime, message=[{0}]", ex.Message);
                IsInitialRealtimeSuccess = false;
            }
        }

        /// <summary>
        /// Uninitialize realtime connection
        /// </summary>
        public void UnInitRealTime()
        {
            // Skips teardown when the bootstrap is not required, or when nothing has been
            // initialized since the last teardown or construction.
            if (!IsCommonPlatformBootstrapRequired || IsUninitialRealtimeSuccess)
            {
                return;
            }

            // Serializes teardown between Run's two exit paths and any outside caller on this
            // instance.
            lock (_thisLock)
            {
                try
                {         
                    Logger.Trace("Engine.UnInitRealTime(): uninitialize realtime ...");

                    var method = RstPluginCLRWrapperType.Value.GetMethod("DoDispose");
                    if (method != null)
                    {
                        var invoker = Delegate.CreateDelegate(typeof(DoDisposeDelegate), method, false) as DoDisposeDelegate;
                        if (invoker != null)
                        {
                            invoker();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Engine.UnInitRealTime(): Cannot uninitialize realtime, message=[{0}]", ex.Message);
                }

                // Both flags are updated even when DoDispose throws, so a failed teardown is not
                // retried.
                IsInitialRealtimeSuccess = false;
                IsUninitialRealtimeSuccess = true;
            }
        }

        /// <summary>
        /// Initialize permission uploader
        /// </summary>
        public void InitPermissionUploader()
        {
            // if dependency tests not run, quit
            if (!IsCommonPlatformBootstrapRequired)
            {
                return;
            }

            try
            {
                Logger.Trace("Engine.InitPermissionUploader(): initialize PermissionUploader ...");

                var method = RstPluginCLRWrapperType.Value.GetMethod("InitPermissionUploader");
                if (method != null)
                {
                    var invoker = Delegate.CreateDelegate(typeof(InitPermissionUploadDelegate), method, false) as InitPermissionUploadDelegate;
                    if (invoker != null)
                    {
                        // No success flag is kept for the uploader, so each call of Run invokes it
                        // again.
                        invoker();
                    }
                }                
            }
            catch (Exception ex)
            {
                Logger.Error("Engine.InitPermissionUploader(): Cannot initial PermissionUploader, message=[{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Initialize Time Series connection
        /// </summary>
        public void InitTimeSeries()
        {
            // Unlike InitRealTime there is no already-initialized check, so each Run calls
            // Initialize again.
            if (!IsCommonPlatformBootstrapRequired)
            {
                return;
            }

            try
            {
                Logger.Trace("Engine.InitTimeSeries(): initialize TimeSeries ...");

                // Missing configuration yields an empty string rather than null, so the delegate
                // always receives a string.
                var timeSeriesConfigXml = Kobra.GetKobraConfigXMLValue("TIMESERIES/TSI") ?? string.Empty;

                var initMethod = TimeSeriesCallerType.Value.GetMethod("Initialize");
                if (initMethod != null)
                {
                    var invoker = Delegate.CreateDelegate(typeof(TsInitialize), initMethod, false) as TsInitialize;
                    if (invoker != null)
                    {
                        // The flag takes the method's own return value; when the method or binding
                        // is missing it keeps its previous value.
                        IsInitialTimeSeriesSuccess = invoker(timeSeriesConfigXml);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Engine.UnInitTimeSeries(): Cannot initial TimeSeries, message=[{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Uninitialize Time Series connection
        /// </summary>
        public void UnInitTimeSeries()
        {
            if (!IsCommonPlatformBootstrapRequired)
            {
                return;
            }

            try
            {
                Logger.Trace("Engine.UnInitTimeSeries(): uninitialize TimeSeries ...");

                // The method is looked up by this exact name, and a null result simply skips the
                // dispose call.
                var disposeMethod = TimeSeriesCallerType.Value.GetMethod("DisposeInstace");
                if (disposeMethod != null)
                {
                    var invoker = Delegate.CreateDelegate(typeof(TsDisposeInstance), disposeMethod, false) as TsDisposeInstance;
                    if (invoker != null)
                    {
                        invoker();
                    }
                }

                // Cleared only when no exception is thrown, so a failing dispose leaves the
                // success flag set.
                IsInitialTimeSeriesSuccess = false;
            }
            catch (Exception ex)
            {
                Logger.Error("Engine.UnInitTimeSeries(): Cannot uninitial TimeSeries, message=[{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Remove tests 
        /// </summary>
        private void RemoveTest()
        {
            // all the tests in this list will be ignored
            List<string> disablelist = TestcaseChecker.Instance.GetDisabledList();
            // A null list from the checker means nothing is disabled.
            if (disablelist != null)
            {
                foreach (var test in disablelist)
                {
                    // Filtering happens in three stages: disabled names, then skipped ids, then
                    // the optional run-only id list.
                    _testListSortByGroup.RemoveByTestName(test);
                }
            }

            string[] skipTestId = GetSkipTestID();
            if (skipTestId != null)
            {
                foreach (string skipTestId1 in skipTestId)
                {
                    _testListSortByGroup.RemoveByTestID(skipTestId1);
                }
            }

            // When _runTestID is given, the list is rebuilt in command-line order: a snapshot is
            // copied, the list is emptied, and each id pulls its match from the snapshot. Example:
            // b,a puts b before a, and entries no id asks for are not added back by this loop.
            string[] _runTestId = GetRunTestID();
            if (_runTestId != null)
            {
                // The snapshot is needed because Clear leaves nothing to look the ids up in.
                Displayable[] _tst = new Displayable[_testListSortByGroup.Count];
                _testListSortByGroup.CopyTo(_tst, 0);
                _testListSortByGroup.Clear();
                foreach (string str in _runTestId)
                {
                    _testListSortByGroup.AddByTestID(_tst, str);
                }
            }      
        }

        /// <summary>
        /// Get skip testid
        /// </summary>
        /// <returns>Skip testid</returns>
        private static string[] GetSkipTestID()
        {
            // Example: a value of "id1,id2" loses its quotes and splits into id1 and id2; spaces
            // are kept, so "id1, id2" yields " id2" as the second id. GetRunTestID parses its
            // argument the same way.
            string skipTC = SystemTestProxy.GetCommandLineArgument("_skipTestID", null);
            if (skipTC != null)
            {
                skipTC = skipTC.Replace("\"", "");
                return skipTC.Split(',');
            }
            else
                return null;
        }

        /// <summary>
        /// Get run testid
        /// </summary>
        /// <returns>Run testid</returns>
        private static string[] GetRunTestID()
        {
            string runTC = SystemTestProxy.GetCommandLineArgument("_runTestID", null);
            if (runTC != null)
            {
                runTC = runTC.Replace("\"", "");
                return runTC.Split(',');
            }
            else
                return null;
        }

        /// <summary>
        /// Load test group
        /// </summary>
        /// <param name="groupName">Group name</param>
        /// <param name="groupClassType">Group class type</param>
        /// <param name="constructorArguments">Constructor arguments</param>
        private void LoadTestGroup(String groupName, Type groupClassType, object[] constructorArguments)
        {
            try
            {
                // The created object is not kept, so a group contributes only through what its
                // constructor does with the arguments. Any exception, including a null type or a
                // constructor that does not accept these arguments, becomes a warning.
                Activator.CreateInstance(groupClassType, constructorArguments);
            }
            catch (Exception)
            {
                Logger.Warning("Load test group [{0}] failed. No test from the group will be run.", groupName);
            }
        }

        /// <summary>
        /// Run all tests in list
        /// </summary>
        public void RunTest()
        {
            // Launching tests task
            Logger.Enter("Engine.RunTest() - Launching tests task");

            // The start event fires on every call, including calls that only wake an existing
            // loop.
            OnRaiseTestStartEvent(_testListSortByGroup);

            // With no live worker, silent mode runs the whole loop on the caller's thread and
            // blocks until it ends; otherwise a worker is started and this returns at once.
            if (_thread == null)
            {
                if (IsSilentMode)
                {
                    // Run silently
                    Run();
                }
                else
                {
                    // Run in a separate thread
                    RunTestInThread();
                }

                Logger.Leave();
            }
            else
            {
                // A loop waiting after a pass is released to run another pass over the same list.
                ReleaseWait();
            }
        }

        /// <summary>
        /// Run test in another thread
        /// </summary>
        private void RunTestInThread()
        {
            // Run the test in new thread
            _thread = new Thread(Run);
            // The apartment state must be set before Start, so the loop and every test run in a
            // single-threaded apartment.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Name = "TestEngine_RunningTest";
            _thread.Start();
        }

        /// <summary>
        /// Run tests
        /// </summary>
        /// <remarks>
        /// please do the TimeSeries related initial inside new thread.
        /// </remarks>
        [STAThread]
        private void Run()
        {
            // Setup order is realtime, then permission uploader, then time series, all on the
            // thread that will run the tests, as the remarks require.
            InitRealTime();
            InitPermissionUploader();
            InitTimeSeries();
            OnRaiseInitRealtimeCompleteEvent();

            AddEnvironmentPath();

            while (true)
            {
                Logger.Information("Engine.Run() - Running tests");

                // While the cancel flag is set no pass runs, and only RunLocalTests clears it.
                if (!_isCancel)
                    try
                    {
                        RunLocalTests();
                    }
                    catch (System.Exception)
                    {
                    }

                // When the window has closed, the loop signals a named global event, tears down
                // time series and realtime, and returns without calling Done, so no completion
                // event is raised on this path.
                if (SystemTestProxy.Instance.WindowsClosed)
                {
                    try
                    {
                        using (Process currentProcess = Process.GetCurrentProcess())
                        {
                            // The name joins the process id with a hash of its start time, so it
                            // matches only this process instance; OpenExisting throws when no such
                            // event exists, which is only logged.
                            EventWaitHandle eventWaitHandleSystemTestUIClose = EventWaitHandle.OpenExisting(@"Global\SystemTestUIClose_" + GetSystemTestUiCloseUniqueId(currentProcess));
                            eventWaitHandleSystemTestUIClose.Set();
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Warning("Engine.Run() Exception when try to open SystemTestUIClose handle: [{0}]", exception.Message);
                    }
                    UnInitTimeSeries();
                    UnInitRealTime();
                    return;
                }

                // Silent, install and upgrade runs make one pass and leave the loop; interactive
                // runs report and then wait for the next RunTest or ReleaseWait.
                if (SystemTestProxy.GetCommandLineArgument("_silentMode", "0").Equals("1")
                    || SystemTestProxy.Instance.EikonDMInfo.IsInstallMode
                    || SystemTestProxy.Instance.EikonDMInfo.IsInUpgradeMode)
                    break;

                Done();
                // Blocks the worker until the shared handle is set; a Set that arrived earlier
                // lets it continue immediately.
                _testWaitHandle.WaitOne();
            }

            if (IsSilentMode && !CommonUtil.IsRunningEikonNewerThan("4.0.36001"))
            {
                //Wait on 5 seconds before close the Silent mode in order to send the last test result.
                CommonUtil.WaitWithPumping(5000);
            }

            // Teardown comes before Done on this path, while interactive passes call Done before
            // waiting.
            UnInitTimeSeries();
            UnInitRealTime();

            Done();

            // Clearing the field lets a later RunTest start a fresh loop.
            _thread = null;
        }

        /// <summary>
        /// Get the unique id made of the process id and the hash of its start time
        /// </summary>
        /// <param name="systemTestProcess">SystemTest process</param>
        /// <returns>Unique id</returns>
        internal static string GetSystemTestUiCloseUniqueId(Process systemTestProcess)
        {
            // Example: process 1234 yields 1234_ followed by the hash of its start time formatted
            // with the invariant culture; the process that creates the event must build the name
            // the same way for OpenExisting to find it.
            return systemTestProcess.Id.ToString() + "_" +
                systemTestProcess.StartTime.ToString(CultureInfo.InvariantCulture).GetHashCode();
        }

        /// <summary>
        /// Release the wait of the running thread
        /// </summary>
        public void ReleaseWait()
        {
            // Acts on the static handle, so it releases a waiting loop of any Engine instance, and
            // a Set with no waiter stays signaled until the next WaitOne.
            _testWaitHandle.Set();
        }

        /// <summary>
        /// Get the test list with the Eikon 4 ready test placed last in the prerequisites group
        /// </summary>
        /// <returns>Sorted test list</returns>
        private IEnumerable<Displayable> GetSortedTestListWithEikon4ReadyLastInGroup()
        {
            var sortedList = new List<Displayable>();

            // Returns the live list when the test with this TestId is absent; otherwise builds a
            // new order of prerequisites without it, then that test, then every other entry.
            // Example: P1, R, P2 followed by N1 becomes P1, P2, R, N1.
            var eikon4ReadyTest = _testListSortByGroup.OfType<Test>().FirstOrDefault(test => test.TestId != null && test.TestId.Equals("tr.eikon.4.ready"));
            if (eikon4ReadyTest == null)
            {
                return _testListSortByGroup;
            }

            // Entries are split by exact GroupName equality with the prerequisites title message,
            // and each part keeps its original order.
            var prerequisiteTests = _testListSortByGroup.Where(item => item.GroupName.Equals(Messages.Messages.TESTMSG_DC_TITLE_GROUP_PREREQUISITES)).ToList();
            var otherTests = _testListSortByGroup.Where(item => !item.GroupName.Equals(Messages.Messages.TESTMSG_DC_TITLE_GROUP_PREREQUISITES)).ToList();

            prerequisiteTests.Remove(eikon4ReadyTest);
            sortedList.AddRange(prerequisiteTests);
            sortedList.Add(eikon4ReadyTest);
            sortedList.AddRange(otherTests);

            return sortedList;
        }

        /// <summary>
        /// Run local tests
        /// </summary>
        private void RunLocalTests()
        {
            Logger.Enter("Engine.RunLocalTests()");

            // A watchdog file is started only when results will be submitted and a watchdog
            // process exists; if that process has already exited, any old file is deleted instead.
            if (IsToSubmitTestResult && SystemTestProxy.Instance.WatchDogProcess != null)
            {
                if (!SystemTestProxy.Instance.WatchDogProcess.HasExited)
                {
                    TestResultWatchDog.Instance.CreateWatchDogFile(_testListSortByGroup, IsSilentMode);
                }
                else
                {
                    TestResultWatchDog.Instance.DeleteWatchDogFile();
                }
            }

            var sortedTests = GetSortedTestListWithEikon4ReadyLastInGroup();
            foreach (var displayable in sortedTests)
            {
                // Cancellation is honored between tests, and the flag is cleared so the next pass
                // runs normally.
                if (_isCancel)
                {
                    _isCancel = false;
                    break;
                }

                try
                {
                    OnRaiseTestProgressEvent(displayable);
                    // Subscribing per test and unsubscribing in finally keeps the handler attached
                    // only during that test's Run, so a test run again in a later pass is not
                    // written twice.
                    displayable.Executed += OnTestExecuted;
                    displayable.Run();
                }
                catch (Exception ex)
                {
                    // An exception from one test is logged with its stack trace and the loop moves
                    // on to the next entry.
                    Logger.Warning("Engine.RunLocalTest() - Exception when run a Displayable Test. " + ex.Message);
                    Logger.Information(ex.StackTrace);
                }
                finally
                {
                    displayable.Executed -= OnTestExecuted;
                }
            }

            Logger.Leave();
        }

        /// <summary>
        /// Write the executed test to the watchdog file
        /// </summary>
        /// <param name="sender">Executed test</param>
        /// <param name="e">Event arguments</param>
        private void OnTestExecuted(object sender, EventArgs e)
        {
            // Senders that are not Test are ignored; each executed test is appended to the
            // watchdog file while the watchdog process is alive.
            var test = sender as Test;
            if (test != null && IsToSubmitTestResult && SystemTestProxy.Instance.WatchDogProcess != null)
            {
                if (!SystemTestProxy.Instance.WatchDogProcess.HasExited)
                {
                    TestResultWatchDog.Instance.WriteOneTestCase(test);
                }
                else
                {
                    TestResultWatchDog.Instance.DeleteWatchDogFile();
                }
            }
        }

        /// <summary>
        /// Tests run done
        /// </summary>
        private void Done()
        {
            Logger.Trace("Engine.Done(): entering to Done()");

            // CancelByUser decides both whether results are saved and submitted and the isCancel
            // value sent with the completion event; the per-instance cancel flag plays no part
            // here.
            if (!CancelByUser)
            {
                // A progress item carrying only a title tells listeners that post-processing has
                // begun.
                OnRaiseTestProgressEvent(new Displayable { Title = Messages.Messages.messageProgress0_MSG });
                PostProcessTestResult();
                // The status view is a new list built on each call, while the group view is the
                // live list itself.
                OnRaiseTestCompleteEvent(DisplayableTestList(SortType.ByStatus), DisplayableTestList(SortType.ByGroup),
                    _refId, LatestTestResultFilePath, false);
            }
            else
            {
                Logger.Trace("Test cancelled by user, ignore to send test result to server.");
                OnRaiseTestCompleteEvent(DisplayableTestList(SortType.ByStatus), DisplayableTestList(SortType.ByGroup),
                    _refId, LatestTestResultFilePath, true);
            }
        }

        /// <summary>
        /// Save test result to a file
        /// </summary>
        /// <param name="fileName">File name</param>
        public void SaveTestResult(string fileName)
        {
            // Uses the list from the last post-processed pass, which may belong to another Engine
            // because the field is static, and falls back to this instance's list only when no
            // pass has finished yet.
            if (_testListSortByGroupForReport == null)
            {
                _testListSortByGroupForReport = _testListSortByGroup;
            }

            var testResultDocument = new TestResultDocument(_testListSortByGroupForReport, IsSilentMode);
            // Also rewrites the latest result file, so LatestTestResultFilePath is refreshed by
            // every save.
            SaveLatestTestResultFile(testResultDocument);
            testResultDocument.SaveAsXml(fileName);
        }

        /// <summary>
        /// Generate the file name to save test result
        /// </summary>
        /// <returns>File name</returns>
        public string GenerateSaveTestResultFileName()
        {
            DateTime now = DateTime.Now.ToLocalTime();
            // The name is a fixed prefix, the machine name and the local time as _yyyyMMdd_HHmmss,
            // so two saves within the same second produce the same name.
            return "Eikon_" + Environment.MachineName + now.ToString("_yyyyMMdd_HHmmss") + ".TestResult.xml";
        }

        /// <summary>
        /// Save, submit test result and update last check
        /// </summary>
        private void PostProcessTestResult()
        {
            try
            {
                Logger.Trace("Engine.PostProcessTestResult(): Entering to PostProcessTestResult()");

                // The report snapshot is updated first, so SaveTestResult reports this pass even
                // when a later step fails.
                _testListSortByGroupForReport = _testListSortByGroup;
                var testResultDocument = new TestResultDocument(_testListSortByGroup, new DocumentDataProvider(), IsSilentMode);
                SaveLatestTestResultFile(testResultDocument);

                if (IsSaveTestResultRequested)
                {
                    Logger.Trace("Engine.PostProcessTestResult(): saving test result ...");
                    // The requested copy goes to a fixed TestResults.xml in the log folder and is
                    // overwritten on each pass.
                    string testResultPath = Path.Combine(SystemTestProxy.Instance.EikonDMInfo.LogPath, "TestResults.xml");
                    testResultDocument.SaveAsXml(testResultPath);
                }

                if (IsToSubmitTestResult)
                {
                    Logger.Trace("Engine.PostProcessTestResult(): submitting test result to server ...");
                    SystemTestServer.Instance.Initialize();

                    string serverUrl = "";
                    string loginCookie = "";
                    try
                    {
                        serverUrl = SystemTestServer.GetTRRUrl();
                        loginCookie = SystemTestServer.GetLoginCookie();
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning("Engine.PostProcessTestResult(): Getting ST server web service URL failed. Unable to submit test result to server, exception message [{0}].", ex.Message);
                    }

                    // Submission needs both a URL and a login cookie; if either lookup failed,
                    // nothing is sent and _refId keeps its previous value.
                    if (!string.IsNullOrEmpty(serverUrl) && !string.IsNullOrEmpty(loginCookie))
                    {
                        _refId = SystemTestServer.Instance.SubmitResult(testResultDocument, serverUrl, loginCookie);
                        // A non-empty reference id is taken as acceptance by the server, so the
                        // watchdog file is deleted.
                        if (!string.IsNullOrEmpty(_refId))
                        {
                            TestResultWatchDog.Instance.DeleteWatchDogFile();
                        }
                    }
                }

                if (IsToUpdateLastCheck)
                {
                    Logger.Trace("Engine.PostProcessTestResult(): updating last check ...");
                    // The time is written to the minute with a literal T separator, then the
                    // Machine source is flushed.
                    Kobra.SetKobraConfigPropertyValue("Machine", "Rdmc/Rdmcscheduler/rst/LastcheckTime", DateTime.Now.ToString("yyyy-MM-ddTHH:mm"));
                    Kobra.FlushSource("Machine");
                }
            }
            catch (Exception ex)
            {
                // Any exception skips the remaining steps and is logged at trace level only; Done
                // still raises the completion event.
                Logger.Trace("Engine.PostProcessTestResult(): exception: [{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Save the latest test result file
        /// </summary>
        /// <param name="testResultDocument">Test result document</param>
        private void SaveLatestTestResultFile(TestResultDocument testResultDocument)
        {
            try
            {
                // The file name depends only on the configured user id, so each user has one
                // latest file that every pass overwrites.
                LatestTestResultFilePath = Path.Combine(SystemTestProxy.Instance.EikonDMInfo.LogPath, GetLatestTestResultFilename());
                testResultDocument.SaveAsXml(LatestTestResultFilePath);
            }
            catch (Exception ex)
            {
                // Reset on failure so listeners are not given a path to a file that was not
                // written.
                LatestTestResultFilePath = string.Empty;
                Logger.Error("Unable to save latest test result file: [{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Get the latest test result file name
        /// </summary>
        /// <returns>File name</returns>
        private string GetLatestTestResultFilename()
        {
            string uuid = Kobra.GetKobraConfigPropertyValue("USERDETAILS/UUID");
            if (string.IsNullOrWhiteSpace(uuid))
            {
                // A blank or whitespace-only id is replaced by the NoUUID placeholder in the same
                // name format.
                uuid = "NoUUID";
            }

            return string.Format("Eikon_{0}_LatestSystemTestResults.xml", uuid);
        }

        private bool IsSaveTestResultRequested
        {
            // Only the exact value 1 counts; a missing argument defaults to 0.
            get { return "1" == SystemTestProxy.GetCommandLineArgument("_saveSystemTestFiles", "0"); }
        }

        /// <summary>
        /// Submission requires SSO and is turned off in prerequisite-check and upgrade modes; the
        /// mode checks are read from the proxy on each access.
        /// </summary>
        public static bool IsToSubmitTestResult
        {
            get
            {
                if (!IsSsoEnabled)
                {
                    return false;
                }

                if (SystemTestProxy.Instance.EikonDMInfo.IsInPrerequisiteCheckMode)
                {
                    return false;
                }

                if (SystemTestProxy.Instance.EikonDMInfo.IsInUpgradeMode)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The last check time is updated only for silent runs with SSO enabled.
        /// </summary>
        private bool IsToUpdateLastCheck
        {
            get
            {
                Logger.Trace("Engine.IsToUpdateLastCheck(): getting value");

                if (!IsSsoEnabled)
                {
                    return false;
                }

                if (!IsSilentMode)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Test list sorted by group
        /// </summary>
        /// <returns>Test list</returns>
        private DisplayableList DisplayableListSortByGroup()
        {
            return _testListSortByGroup;
        }

        /// <summary>
        /// Test list sorted by status
        /// </summary>
        /// <returns>Test list</returns>
        private DisplayableList DisplayableListSortByStatus()
        {
            var testsList = new DisplayableList();

            // Fixed order is failed, alert, warning, pass, then information, and each header
            // object is added even when no test has that status.
            testsList.Add(new StatusFailed());
            SelectTests(testsList, TestStatus.Failed);

            testsList.Add(new StatusAlert());
            SelectTests(testsList, TestStatus.Alert);

            testsList.Add(new StatusWarning());
            SelectTests(testsList, TestStatus.Warning);

            testsList.Add(new StatusPass());
            SelectTests(testsList, TestStatus.Pass);

            testsList.Add(new StatusInformation());
            SelectTests(testsList, TestStatus.Information);
            // Tests with unknown status have no header of their own and follow the information
            // entries.
            SelectTests(testsList, TestStatus.Unknown);

            return testsList;
        }

        /// <summary>
        /// Get the test list with the given sort
        /// </summary>
        /// <param name="sortType">Sort type</param>
        /// <returns>Test list</returns>
        public DisplayableList DisplayableTestList(SortType sortType)
        {
            switch (sortType)
            {
                case SortType.ByGroup:
                    return DisplayableListSortByGroup();
                case SortType.ByStatus:
                    return DisplayableListSortByStatus();
                default:
                    // Any other sort type also returns the live group-ordered list.
                    return _testListSortByGroup;
            }
        }

        /// <summary>
        /// Get the test list with the statuses selected in the view
        /// </summary>
        /// <returns>Test list</returns>
        public DisplayableList DisplayableTestListByStatus()
        {
            // The order here differs from the full status view, with pass first and failed fourth,
            // and each block is included only when its status is selected in TestsView.
            var testsList = new DisplayableList();

            if (TestsView.NumPassSelected)
            {
                testsList.Add(new StatusPass());
                SelectTests(testsList, TestStatus.Pass);
            }

            if (TestsView.NumAlertSelected)
            {
                testsList.Add(new StatusAlert());
                SelectTests(testsList, TestStatus.Alert);
            }

            if (TestsView.NumWarningSelected)
            {
                testsList.Add(new StatusWarning());
                SelectTests(testsList, TestStatus.Warning);
            }

            if (TestsView.NumFailSelected)
            {
                testsList.Add(new StatusFailed());
                SelectTests(testsList, TestStatus.Failed);
            }

            if (TestsView.NumInfoSelected)
            {
                testsList.Add(new StatusInformation());
                SelectTests(testsList, TestStatus.Information);
            }

            if (TestsView.NumUnknownSelected)
            {
                // Unknown tests get a StatusInformation header too, so with both filters on the
                // list holds two information headers.
                testsList.Add(new StatusInformation());
                SelectTests(testsList, TestStatus.Unknown);
            }

            return testsList;
        }

        /// <summary>
        /// Add the tests with the given status to the list
        /// </summary>
        /// <param name="testsList">Target list</param>
        /// <param name="status">Test status</param>
        private void SelectTests(DisplayableList testsList, TestStatus status)
        {
            foreach (Displayable displayable in _testListSortByGroup)
            {
                // Entries are scanned in group order, so each status block keeps the group
                // ordering.
                if (displayable.Is(status))
                {
                    testsList.Add(displayable);
                }
            }
        }

        private static bool IsSilentMode
        {
            // Read from the command line on every access and static, so all instances agree; only
            // the exact value 1 means silent.
            get { return "1" == SystemTestProxy.GetCommandLineArgument("_silentMode", "0"); }
        }

        private static bool IsAutoFixEnabled
        {
            get
            {
                try
                {
                    string value = Kobra.GetKobraConfigPropertyValue("APP.OPSCONSOLE.AUTOREPAIR.ENABLED");
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        return false;
                    }

                    // Any non-blank value other than false, ignoring case and surrounding spaces,
                    // enables it. Example: yes or 0 enable and " False " disables, while a read
                    // failure disables.
                    return !value.Trim().Equals("false", StringComparison.OrdinalIgnoreCase);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public static bool IsSsoEnabled
        {
            get
            {
                if (!_isSsoEnabled.HasValue)
                {
                    // Computed once per process and cached in the static field, so later changes
                    // to the argument or the library file are not seen; the && skips the file
                    // check when the argument disables SSO.
                    _isSsoEnabled = IsEikonDMSsoEnabled && FindSsoLibrary();
                }

                return _isSsoEnabled.Value;
            }
        }

        /// <summary>
        /// Check whether the single sign on library exists
        /// </summary>
        /// <returns>True if found</returns>
        private static bool FindSsoLibrary()
        {
            // Looks for the single sign-on library file in the process base directory given by
            // AssemblyLoader.
            return File.Exists(Path.Combine(AssemblyLoader.CurrentProcessBaseDirectory, "CalleriaSingleSignOn.dll"));
        }

        private static bool IsEikonDMSsoEnabled
        {
            // Defaults to 1, so SSO counts as requested unless _sso is passed with another value.
            get { return "1" == SystemTestProxy.GetCommandLineArgument("_sso", "1"); }
        }

        /// <summary>
        /// Get the test result as xml
        /// </summary>
        /// <returns>Test result xml</returns>
        public XDocument TestResultXML()
        {
            try
            {
                var testResultDocument = new TestResultDocument(_testListSortByGroup, IsSilentMode);
                // Adds the reference id from the last submission to the XML, even when that id is
                // still empty.
                testResultDocument.AddTestIdToXml(_refId);
                return testResultDocument.Xml;
            }
            catch (Exception ex)
            {
                Logger.Warning("Engine.TestResultXML() exception: [{0}]", ex.Message);
            }

            // Callers get null when building the document fails.
            return null;
        }

        /// <summary>
        /// Add the entry assembly directory to the path environment variable
        /// </summary>
        public void AddEnvironmentPath()
        {
            try
            {
                string path = Environment.GetEnvironmentVariable("path");
                string entryDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                // Contains is a substring test, so PATH text that merely includes the directory
                // counts as already present; an empty or missing PATH is left unchanged.
                if (!string.IsNullOrEmpty(path) && !path.Contains(entryDirectory))
                {
                    // Only this process's environment is changed, with the directory appended
                    // after a semicolon.
                    Environment.SetEnvironmentVariable("path", path + ";" + entryDirectory);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("Engine.AddEnvironmentPath() exception: [{0}]", ex.Message);
            }
        }

        #endregion
    }
}
