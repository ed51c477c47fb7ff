/*
 * Drives a system-test run inside a host process and, when asked, in a second hidden copy of that
 * process that acts as a watchdog. Run reads the host's command line and picks one of four paths:
 * watchdog engine, interactive test view, silent background engine, or an OpsConsole engine driven
 * by an input file. The country selection screen is a fifth path. Before a standalone or silent
 * run it sets an SSO cookie for three configured URLs, then starts the watchdog child with
 * rewritten arguments. Every engine's completion is re-raised as TestCompleteEvent, with the
 * singleton as sender.
 */
using System;
using System.Linq;
using System.Windows;
using CyvaVio.Desktop.SDK.UI;
using System.Reflection;
using System.IO;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Core.Utils;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using QUADARIO.SystemTest.Watchdog;
using QUADARIO.SystemTest.Utils;
using System.Runtime.InteropServices;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using System.ServiceProcess;
namespace QUADARIO.SystemTest
{
  /// <summary>
  /// Process-wide singleton created eagerly and reached through Instance; EikonDMInfo and Logger
  /// must be assigned before Run, because nearly every path reads the command line or logs through
  /// them.
  /// </summary>
  public class SystemTestProxy
  {
    static SystemTestProxy _instance = new SystemTestProxy();
    /// <summary>
    /// Holds the mode last passed to Run and is exposed read-only through RunningMode.
    /// </summary>
    SystemTestMode _runningMode = SystemTestMode.StandaloneStartTest;
    string _dataCenter = "";
    Window _systemTestMainWindow;
    Window _systemTestCountrySelectionWindow;
    bool _windowsClosed;
    QUADARIO.SystemTest.External.IEikonDMInfo _eikomDMInfo;
    QUADARIO.SystemTest.External.ILogger _eikonDMLogger;
    WatchdogEngine _wdEngine;
    Engine _engine;
    TestsView _systemTestView;
    OpsConsoleEngine _newEngine;

    public event EventHandler<TestCompleteEventArgs> TestCompleteEvent;
    public bool WindowsClosed { get { return _windowsClosed; } set { _windowsClosed = value; } }
    public string DataCenter { get { return _dataCenter; } set { _dataCenter = value; } }

    public bool IsAdvisorEnabled { get; set; }
    public bool IsFxtPrerequisiteTestEnabled { get; set; }
    public bool IsFxtNetworkEnabled { get; set; }
    public bool IsFxtBandwidthEnabled { get; set; }
    public SystemTestMode SystemTestRunningMode { get; set; }
    public string FxtNetworkProxyIp { get; set; }
    public int? FxtNetworkProxyPort { get; set; }
    /// <summary>
    /// WatchDogProcess stays null until StartWatchdogProcess actually launches a child.
    /// </summary>
    private SystemTestProxy()
    {
      IsAdvisorEnabled = false;
      WatchDogProcess = null;
    }
    /// <summary>
    /// Loads the SDK UI assembly from the folder of this assembly, but only when the file exists
    /// and no loaded assembly's full name starts with that name plus the file's version. Any
    /// failure is swallowed, so the method never throws.
    /// </summary>
    private void LoadSDKUI()
    {
      try
      {
        string sdkDest = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CyvaVio.Desktop.SDK.UI.dll");
        if (!File.Exists(sdkDest))
          return;
        FileVersionInfo sdkFileVersionInfo = FileVersionInfo.GetVersionInfo(sdkDest);

        // Check if the SDK UI has already been loaded
        Assembly[] loadedAsemblies = AppDomain.CurrentDomain.GetAssemblies();
        Assembly loadedSDK = loadedAsemblies.FirstOrDefault(e => e.FullName.StartsWith("CyvaVio.Desktop.SDK.UI, Version=" + sdkFileVersionInfo.FileVersion));
        if (loadedSDK == null)
          Assembly.LoadFile(sdkDest);
      }
      catch (Exception)
      {
      }
    }

    public static SystemTestProxy Instance { get { return _instance; } }
    public QUADARIO.SystemTest.External.IEikonDMInfo EikonDMInfo { get { return _eikomDMInfo; } set { _eikomDMInfo = value; } }
    public QUADARIO.SystemTest.External.ILogger Logger
    {
      get { return _eikonDMLogger; }
      // Assigning also installs the logger into the static Logger used elsewhere in this
      // namespace.
      set { _eikonDMLogger = value; QUADARIO.SystemTest.Logger.SetLogger(_eikonDMLogger); }
    }
    public SystemTestMode RunningMode { get { return _runningMode; } }

    /// <summary>
    /// Returns Version of currently Executing Assembly (SystemTest EDM Plugin).
    /// </summary>
    public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }
    /// <summary>
    /// Returns Version of the Entry Assembly (EikonDM Host).
    /// </summary>
    public string VersionEDM { get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); } }
    public Process WatchDogProcess { get; private set; }
    /// <summary>
    /// Returns the value of the first host argument whose name matches case-insensitively, or
    /// defaultValue when none does. An argument without '=' parses to an empty name, so it cannot
    /// match a non-empty name.
    /// </summary>
    public static string GetCommandLineArgument(string name, string defaultValue = null)
    {
      string[] commands = Instance.EikonDMInfo.CommandLine;
      foreach (string argument in commands)
      {
        string commandName, commandValue;
        ExtractCommandLineArgument(argument, out commandName, out commandValue);
        if (commandName.Equals(name, StringComparison.InvariantCultureIgnoreCase))
          return commandValue;
      }
      return defaultValue;
    }

    private static void ExtractCommandLineArgument(string input, out string name, out string value)
    {
      // The count of 2 splits only at the first '=', so a value may itself contain '='. For
      // example, a=b=c gives name a and value b=c.
      string[] split = input.Split(new string[] { "=" }, 2, StringSplitOptions.None);
      if (split.Length == 2)
      {
        name = split[0];
        // All double quotes are removed, not only the outer pair. For example, _input="C:\x y.xml"
        // yields C:\x y.xml.
        value = split[1].Replace("\"", ""); //remove the "
      }
      else
      {
        name = string.Empty;
        value = string.Empty;
      }
    }

    public void Run(SystemTestMode mode, SystemTestSuite suite = SystemTestSuite.None)
    {
      // The mode is stored before the watchdog check, so even a watchdog child records the mode it
      // was given.
      _runningMode = mode;
      //check the watchdog argument
      string iswdParam = GetCommandLineArgument("_watchdog", "0");
      // Only the exact value 1 marks this process as the watchdog child started by
      // StartWatchdogProcess. Such a child runs the watchdog engine and none of the mode paths
      // below.
      if (iswdParam.Equals("1"))
      {
        StartWatchdogEngine();
        return;
      }

      switch (mode)
      {
        case SystemTestMode.StandaloneStartTest:
          SetupMasterCookieToUrl();
          //create result watchdog file and start the watch dog process
          string testResultWatchdogFile = TestResultWatchDog.Instance.CreateTestResultWatchdogFile();
          StartWatchdogProcess(testResultWatchdogFile);

          // The result file and the watchdog child exist before the view is shown, because
          // ShowTestView may block in ShowDialog until the window closes.
          Instance.ShowTestView(suite);
          break;
        case SystemTestMode.Silent:
          {
            SetupMasterCookieToUrl();

            #region Check if it is OpsConsole mode
            string opsConsoleParam = GetCommandLineArgument("_opsconsole", "0");
            if (opsConsoleParam == "1")
            {
              //extract input file
              string inputFilePath = GetCommandLineArgument("_input", "").Trim();
              if (string.IsNullOrEmpty(inputFilePath))
              {
                // With no input file, completion is still reported, with empty lists, so a
                // listener waiting on TestCompleteEvent is not left hanging. No watchdog is
                // started on the OpsConsole path.
                OnTestCompleteEventRaised(_newEngine, new TestCompleteEventArgs(new DisplayableList(), new DisplayableList(), "", "", false));                
                return;
              }
              StartNewEngine(inputFilePath);
              return;
            }
            #endregion Check if it is OpsConsole mode

            //create result watchdog file and start the watch dog process
            string testResultWatchdogFile2 = TestResultWatchDog.Instance.CreateTestResultWatchdogFile();
            // Unlike the standalone path, the silent path asks the watchdog to enforce a timeout.
            StartWatchdogProcess(testResultWatchdogFile2, true);

            StartBackgroundMode(suite);
          }
          break;
        // Unknown modes fall through to country selection, the same as StandaloneSelectCountry.
        case SystemTestMode.StandaloneSelectCountry:
        default:
          ShowCountrySelection(suite);
          break;
      }
    }

    /// <summary>
    /// Start the result watch dog process.
    /// </summary>
    /// <param name="testResultWatchdogFile"></param>
    /// <param name="checkTimeout"></param>
    private void StartWatchdogProcess(string testResultWatchdogFile, bool checkTimeout = false)
    {
      try
      {
        // The child is a new instance of the host executable, which reads the marker arguments
        // added below.
        string executeFile = System.Reflection.Assembly.GetEntryAssembly().Location;
        string[] cmds = new string[_eikomDMInfo.CommandLine.Length];
        // Works on a copy so the host's own argument array is left unchanged.
        Array.Copy(this._eikomDMInfo.CommandLine, cmds, this._eikomDMInfo.CommandLine.Length);

        bool isContainSso = false;
        bool isContainSilentMode = false;
        bool isContainLogFilename = false;
        for (int i = 0; i < cmds.Length; i++)
        {
          // Only the text before the first '=' is used, so values are kept whole unless the
          // argument is replaced.
          string[] paramters = cmds[i].Split('=');
          switch (paramters[0])
          {
            case "_sso":
              cmds[i] = "_sso=0";
              isContainSso = true;
              break;
            case "_testResultFolder":
              // The test result folder is blanked rather than removed, and the blank entry is
              // still passed to ConvertStringArrayToString.
              cmds[i] = "";
              break;
            case "_silentMode":
              {
                cmds[i] = "_silentMode=1";
                isContainSilentMode = true;
                break;
              }
            case "_logFileName":
              {
                // A timestamped log name keeps the watchdog's log apart from the host's own log.
                cmds[i] = "_logFileName=EikonDM_SystemTestWatcher_" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd_HHmmss") + "_Log.xml";
                isContainLogFilename = true;
                break;
              }
          }
        }

        string sarg = Format.ConvertStringArrayToString(cmds);
        // Each forced setting is appended only when the host command line lacked it. For example,
        // host arguments _sso=1 and _x=2 become _sso=0 _x=2 followed by _silentMode=1, a log name,
        // and the watchdog markers.
        if (!isContainSso)
        {
          sarg += " _sso=0";
        }
        if (!isContainSilentMode)
        {
          sarg += " _silentMode=1";
        }
        if (!isContainLogFilename)
        {
          sarg += " _logFileName=EikonDM_SystemTestWatcher_" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd_HHmmss") + "_Log.xml";
        }

        sarg += " _watchdog=1";
        // The PID tells the watchdog which process to watch, and StartWatchdogEngine parses it
        // with Convert.ToInt32.
        sarg += " _systemtestPID=" + Process.GetCurrentProcess().Id;
        // The path is quoted so it survives spaces. The child's ExtractCommandLineArgument strips
        // the quotes again.
        sarg += " _testResultWatchdogFile=\"" + testResultWatchdogFile + "\"";

        string trrUrl = SystemTestServer.GetTRRUrl();
        sarg += " _trrUrl=" + trrUrl;

        string param1 = SystemTestServer.GetLoginCookie();
        // The child cannot reach this process's login state, so the login cookie from
        // SystemTestServer is passed as _param1.
        sarg += " _param1=" + param1;

        if (checkTimeout)
        {
          sarg += " _checktimeout=1";
        }

        var assemblyDirectory = Path.GetDirectoryName(executeFile);
        if (string.IsNullOrWhiteSpace(assemblyDirectory))
        {
          return;
        }
        var assemblyFilename = Path.GetFileName(executeFile);
        // The child is launched only when the entry executable is EikonDM.exe, compared
        // case-insensitively. Otherwise the method returns silently and WatchDogProcess stays
        // null.
        if (string.IsNullOrWhiteSpace(assemblyFilename) || assemblyFilename.Equals("EikonDM.exe", StringComparison.OrdinalIgnoreCase) == false)
        {
          return;
        }

        var start = new ProcessStartInfo
        {
          FileName = executeFile,
          Arguments = sarg,
          WindowStyle = ProcessWindowStyle.Hidden,
          RedirectStandardError = false,
          RedirectStandardOutput = false,
          CreateNoWindow = true,
          UseShellExecute = false
        };

        Logger.Trace("SystemTestProxy.StartWatchdog(): starting watchdog process with ExeFile = [{0}]...", executeFile);
        // The login cookie is replaced by **** in the traced argument string, except when it is
        // empty.
        Logger.Trace("SystemTestProxy.StartWatchdog(): starting watchdog process with argument = [{0}]...", string.IsNullOrEmpty(param1) ? sarg : sarg.Replace(param1, "****"));

        WatchDogProcess = Process.Start(start);
      }
      catch (System.Exception e)
      {
        // Launch failures are logged and not rethrown, so the test run continues without a
        // watchdog.
        Logger.Error("SystemTestProxy.StartWatchdog(): cannot start watchdog process, message = [{0}]", e.Message);
      }
    }
    /// <summary>
    /// Start the watch dog engine.
    /// </summary>
    private void StartWatchdogEngine()
    {
      // These are the arguments written by StartWatchdogProcess in the parent. The PID defaults to
      // "0" and the timeout flag defaults to off.
      string trrUrl = GetCommandLineArgument("_trrUrl", null);
      string param1 = GetCommandLineArgument("_param1", null);
      string checktimeout = GetCommandLineArgument("_checktimeout", "0");
      string systemtestPID = GetCommandLineArgument("_systemtestPID", "0");
      string testResultWatchdogFile = GetCommandLineArgument("_testResultWatchdogFile", null);

      // The engine is built only when the TRR URL, the login cookie and the result file path are
      // all present. Otherwise the error is logged and TestCompleteEvent is never raised in this
      // process.
      if (!string.IsNullOrEmpty(trrUrl) && !string.IsNullOrEmpty(param1) && !string.IsNullOrEmpty(testResultWatchdogFile))
      {
        _wdEngine = new WatchdogEngine(Convert.ToInt32(systemtestPID), testResultWatchdogFile, trrUrl, param1, checktimeout.Equals("1"));
        _wdEngine.WatchCompleteEvent += OnWatchCompleteEventRaised;
        _wdEngine.Run();
      }
      else
      {
        Logger.Error("SystemTestProxy.StartWatchdogEngine(): cannot start watchdog engine, _trrUrl|_param1|_testResultTmpFileName is/are null or empty");
      }
    }
    private void OnWatchCompleteEventRaised(object sender, TestCompleteEventArgs e)
    {
      // Events from any source other than the current watchdog engine are ignored.
      if (sender == _wdEngine)
      {
        var handler = TestCompleteEvent;
        if (handler != null)
          handler(this, e);
      }
    }

    internal void ShowCountrySelection(SystemTestSuite suite = SystemTestSuite.None)
    {
      // The host's window is reused when it exists. A dedicated SelectCountryWindow is created
      // only when the host supplies none.
      Window mainWindow = _eikomDMInfo.EikonDMWindow;
      if (mainWindow == null)
      {
        _systemTestCountrySelectionWindow = new Page.SelectCountryWindow();
        mainWindow = _systemTestCountrySelectionWindow;
      }
      if (mainWindow == null)
      {
        throw new Exception("The host window is null.");
      }
      System.Windows.Controls.UserControl sw = new SelectCountryWithFxt(suite);
      mainWindow.SizeToContent = SizeToContent.Manual;
      mainWindow.ResizeMode = ResizeMode.NoResize;
      ((EikonFrameWindow)mainWindow).IsMaximizeButtonVisible = false;
      mainWindow.WindowStyle = WindowStyle.None;

      mainWindow.Height = 530d;
      mainWindow.Width = 550d;

      mainWindow.Content = sw;
      mainWindow.Title = _eikomDMInfo.Title;

      Uri iconUri = GetIconUri();
      mainWindow.Icon = BitmapFrame.Create(iconUri);

      // BringToFront and ShowDialog act only on the window this class created. A host-supplied
      // window just gets its content replaced.
      BringToFront(_systemTestCountrySelectionWindow);
      if (_systemTestCountrySelectionWindow != null && !_systemTestCountrySelectionWindow.IsVisible)
      {
        // ShowDialog blocks here until the selection window closes.
        _systemTestCountrySelectionWindow.ShowDialog();
      }
    }

    private Uri GetIconUri()
    {
      try
      {
        Version eikonDMVersion = new Version(VersionEDM);
        Version eikonDMVersionValidation = new Version("9.36.0.0");
        if (eikonDMVersion < eikonDMVersionValidation)
        {
          return new Uri("pack://application:,,,/QUADARIO.SystemTest;component/Resources/OldSystemTest.ico", UriKind.RelativeOrAbsolute);
        }
      }
      catch (Exception)
      {
      }

      return new Uri("pack://application:,,,/QUADARIO.SystemTest;component/Resources/SystemTest.ico", UriKind.RelativeOrAbsolute);
    }

    internal void ShowTestView(SystemTestSuite suite = SystemTestSuite.None)
    {
      Window mainWindow = _eikomDMInfo.EikonDMWindow;
      if (mainWindow == null)
      {
        _systemTestMainWindow = new Page.MainWindow();
        mainWindow = _systemTestMainWindow;
      }
      if (mainWindow == null)
      {
        throw new Exception("The host window is null.");
      }
      // The event is read once here, so the view receives only the handlers subscribed at this
      // moment. Handlers added later are not seen by the view.
      _systemTestView = new TestsView(suite, TestCompleteEvent);
      mainWindow.Content = _systemTestView;
      mainWindow.Title = _eikomDMInfo.Title;
      // Closing the window marks WindowsClosed and closes the test view through CloseWindows.
      mainWindow.Closing += CloseWindows;
      Uri iconUri = GetIconUri();
      mainWindow.Icon = BitmapFrame.Create(iconUri);

      BringToFront(_systemTestMainWindow);
      // The country selection window, if this class opened one, is closed once the test view takes
      // over.
      if (_systemTestCountrySelectionWindow != null)
        _systemTestCountrySelectionWindow.Close();
      if (_systemTestMainWindow != null && !_systemTestMainWindow.IsVisible)
        _systemTestMainWindow.ShowDialog();
    }
    /// <summary>
    /// Makes the window topmost so it appears above other windows, then clears Topmost on its first
    /// ContentRendered so it does not stay pinned.
    /// </summary>
    void BringToFront(Window win)
    {
      if (win == null)
        return;
      win.Topmost = true;
      win.Activate();
      win.Focus();
      win.ContentRendered += (sender, args) =>
      {
        Window window = sender as Window;
        if (window == null) return;
        window.Topmost = false;
      };
    }
    void CloseWindows(object sender, System.ComponentModel.CancelEventArgs e)
    {
      _windowsClosed = true;
      _systemTestView.Close();
    }

    /// <summary>
    /// The completion handler is attached before RunTest so a result raised during the run is not
    /// missed.
    /// </summary>
    void StartBackgroundMode(SystemTestSuite suite)
    {
      _engine = new Engine();
      _engine.TestCompleteEvent += OnTestCompleteEventRaised;

      _engine.SelectTest(suite);
      _engine.RunTest();
    }

    void StartNewEngine(string input)
    {
      try
      {
        if (string.IsNullOrEmpty(input))
        {
          Logger.Error("_input argument is not specified");
        }

        // The using block disposes the engine as soon as Start returns, yet the field keeps
        // referring to it.
        using (_newEngine = new OpsConsoleEngine())
        {
          _newEngine.Initialize(input);
          _newEngine.Start();
        }
      }
      catch (Exception e)
      {
        Logger.Error("RunOpsConsoleCommand.StartNewEngine() failed with this message: \"{0}\"", e.Message);
      }
      // Completion, with empty lists, is raised whether the engine succeeded or threw. If the
      // constructor threw, _newEngine may still be null; then sender and field are both null and
      // the check in OnTestCompleteEventRaised still passes.
      OnTestCompleteEventRaised(_newEngine, new TestCompleteEventArgs(new DisplayableList(), new DisplayableList(), "", "", false));
    }

    void OnTestCompleteEventRaised(object sender, TestCompleteEventArgs e)
    {
      // Forwards completion only from the current background or OpsConsole engine, re-raising it
      // with this proxy as sender.
      if (sender == _engine || sender == _newEngine)
      {
        var handler = TestCompleteEvent;
        if (handler != null)
          handler(this, e);
      }
    }

    private void SetupMasterCookieToUrl()
    {
      var sender = GetCommandLineArgument("_sender", string.Empty);
      // A manual start skips cookie setup entirely.
      if (sender == "MANUAL_START")
      {
        return;
      }
      this.Logger.Trace("SystemTestProxy.SetupMasterCookieToUrl(): Enter setting up master cookie.");

      try
      {
        string gatewayUrl = Kobra.GetKobraConfigPropertyValue("RDE_SSO_BASE_URL");
        string permissionUploadUrl = Kobra.GetKobraConfigPropertyValue("COMMON.WEBSERVICES.URL.ROUTINGSERVICE_UPLOADPERMISSION");
        string snapShotURL = Kobra.GetKobraConfigPropertyValue("DEX2.REQUESTURL");

        // All three config values are required. If any is missing, no cookie is set.
        if (string.IsNullOrEmpty(gatewayUrl) || string.IsNullOrEmpty(permissionUploadUrl) || string.IsNullOrEmpty(snapShotURL))
        {
          this.Logger.Error("SystemTestProxy.SetupMasterCookieToUrl(): Cannot get config from GatewayUrl, SnapShotURL or PermissionUploadURL");
          return;
        }

        string urlPermissionUpload = GetHttpUrlFromCpUrl(permissionUploadUrl);
        if (string.IsNullOrEmpty(urlPermissionUpload))
        {
          this.Logger.Error("SystemTestProxy.SetupMasterCookieToUrl(): Cannot translate CpUrl to HttpUrl from permissionUploadUrl");
          return;
        }

        string urlSnapShot = GetHttpUrlFromCpUrl(snapShotURL);
        if (string.IsNullOrEmpty(urlSnapShot))
        {
          this.Logger.Error("SystemTestProxy.SetupMasterCookieToUrl(): Cannot translate CpUrl to HttpUrl from SnapShotURL");
          return;
        }
        Uri snapShotHttpUri = new Uri(urlSnapShot);
        urlSnapShot = snapShotHttpUri.Scheme + "://" + snapShotHttpUri.Host;

        string cookiePro = Internet.GetiPlanetDirectoryPro();
        if (string.IsNullOrEmpty(cookiePro))
        {
          // An empty cookie is only logged, and the cookie calls below still run with it.
          this.Logger.Error("SystemTestProxy.SetupMasterCookieToUrl(): iPlanetDirectoryPro is null or empty");
        }

        try
        {
          PInvokeWininet.InternetSetCookie(gatewayUrl, "iPlanetDirectoryPro", cookiePro);
          PInvokeWininet.InternetSetCookie(urlPermissionUpload, "iPlanetDirectoryPro", cookiePro);
          PInvokeWininet.InternetSetCookie(urlSnapShot, "iPlanetDirectoryPro", cookiePro);

          this.Logger.Trace("SystemTestProxy.SetupMasterCookieToUrl(): Done setting up master cookie");
        }
        catch (System.Exception e)
        {
          this.Logger.Error("SystemTestProxy.SetupMasterCookieToUrl(): PInvokeWininet.InternetSetCookie exception - {0}", e.Message);
        }
      }
      catch (System.Exception ex)
      {
        this.Logger.Error("SystemTestProxy.SetupMasterCookieToUrl(): Error while setting up master cookie - {0}", ex.Message);
      }
    }

    /// <summary>
    /// Returns null instead of throwing when Kobra cannot convert the URL; callers treat null or
    /// empty as failure.
    /// </summary>
    private string GetHttpUrlFromCpUrl(string cpUrl)
    {
      try
      {
        return Kobra.CpUrlToHttpUrl(cpUrl);
      }
      catch (Exception ex)
      {
        this.Logger.Error("SystemTestProxy.GetHttpUrlFromCpUrl: {0}", ex.ToString());
      }
      return null;
    }

    public string GetRunningDedicatedGroupName()
    {
      // Returns an empty string when no OpsConsole engine has been created.
      if (_newEngine == null)
        return "";
      return _newEngine.GetDedicatedGroupName();
    }
  }

  public class PInvokeWininet
  {
    /// <summary>
    /// SetLastError lets callers read the Win32 error after a false return.
    /// </summary>
    [DllImport("wininet.dll", SetLastError = true)]
    public static extern bool InternetSetCookie(string lpszUrl, string lpszCookieName, string lpszCookieData);
  }
}
