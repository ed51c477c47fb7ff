/*
 * Drives the installer's main window while a command runs on a background task. Display starts the
 * command and passes it this window, whose public methods (StartProcessing,
 * SetProgressValueSubStep, SetProgressText, SetData, ShouldContinueWhenFailed, FinishExecution)
 * can then be called from that task; the ones that change the UI marshal their work onto the
 * dispatcher thread. Prompts for failed prerequisites or running processes block the caller of
 * ShouldContinueWhenFailed on an AutoResetEvent until a button handler sets it. Closing is refused
 * until _finishFlag is set, which FinishExecution and the Exit, StartProduct and localization
 * Continue paths do. FinishExecution picks the final layout and message from the code it receives.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Factory;
using ISystemTool = QUADARIO.EikonDM.Tools.System.ISystemTool;
using ICommand = QUADARIO.EikonDM.Command.ICommand;
using Timer = System.Timers.Timer;
using QUADARIO.SystemTest;
using QUADARIO.EikonDM.SystemTest;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Pages
{
    public partial class InstallationWindowEx : IEikonDMWindow
    {
        /// <summary>
        /// Engine object passed to Initialize; its flags, links and configuration decide which
        /// messages and buttons FinishExecution and the prompts show.
        /// </summary>
        private IEikonDM _theEikonDM;
        /// <summary>
        /// Result of the command run by Display; stays -2 until that command returns, and
        /// GetExitCode reports it.
        /// </summary>
        private int _exitCode;
        /// <summary>
        /// Command run once on a background task by Display; it is stored by Initialize, which
        /// therefore has to be called first.
        /// </summary>
        private ICommand _theCommand;
        /// <summary>
        /// Full prerequisite list, rendered by ShowHideDetail_MouseDown when the details are shown.
        /// </summary>
        private DisplayableList _allList;
        /// <summary>
        /// Filtered prerequisite list, shown by default and restored when the details are hidden
        /// again.
        /// </summary>
        private DisplayableList _showList;
        /// <summary>
        /// Answer handed back by ShouldContinueWhenFailed; button handlers write it before setting
        /// _theEvent, so the waiting thread reads their choice once released.
        /// </summary>
        private bool _shouldContinue;
        /// <summary>
        /// Handshake between the waiting thread and the UI: ShouldContinueWhenFailed resets and
        /// waits on it, and Exit_Click and ContinueButton_Click set it; as an AutoResetEvent each
        /// Set releases one waiter.
        /// </summary>
        private readonly AutoResetEvent _theEvent;
        /// <summary>
        /// Step number and step count set by StartProcessing and used by SetProgressValueSubStep to
        /// place the bar inside the current step's share of the maximum.
        /// </summary>
        private int _currentStep;
        private int _allTotalSteps;
        /// <summary>
        /// Nesting depth of detail messages, changed by IncreaseProgressLevel and
        /// DecreaseProgressLevel; each level indents a message by 10 and makes Information text
        /// grey.
        /// </summary>
        private int _progressLevel;
        /// <summary>
        /// Set when processes still have to be closed (SWITCHLATER, or ReCheckProcesses finding
        /// some); makes FinishExecution show the close-processes prompt instead of a result.
        /// </summary>
        private bool _toSwitchLater;
        /// <summary>
        /// Gates closing in ClosedWindow and tells ContinueButton_Click whether the run has
        /// finished; CheckProcess clears it again while its prompt is shown.
        /// </summary>
        private bool _finishFlag;
        /// <summary>
        /// Number of the current slide image; LoadImage moves it through 2, 4, 6, 3, 5 and back to
        /// 2.
        /// </summary>
        private int _picNumber;
        /// <summary>
        /// Fires every six seconds on a thread-pool thread once SetData receives
        /// START_RANDOM_IMAGE; FinishExecution disables it.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// Fixed button positions along the bottom of the window: a left slot, a right slot, and a
        /// further-left slot used by Exit and the close-all button on the process prompts.
        /// </summary>
        private readonly Thickness _marginButtonLeft;
        private readonly Thickness _marginButtonRight;
        private readonly Thickness _marginButtonLeftwithProcess;
        /// <summary>
        /// Colour of top-level Information text in the details panel, made from _ProgressTextColor.
        /// </summary>
        private readonly SolidColorBrush _brush;
        /// <summary>
        /// Last code passed to FinishExecution; it starts at -2, so ShowDetails_Collapsed cannot
        /// bring the ads back before a finish with a non-negative code.
        /// </summary>
        private int _errorCode;
        /// <summary>
        /// Product names listed by the -505 finish screen; replaced through SetData
        /// LEGACY_PRODUCTS.
        /// </summary>
        private List<string> _legacyProducts;
        /// <summary>
        /// Services resolved from ObjectProvider at the end of the constructor.
        /// </summary>
        private readonly IMessagesManager _messagesManager;
        private readonly ISystemTool _system;
        private readonly ILogger _logger;
        private readonly IProductManager _productManager;

        /// <summary>
        /// Hex colour for progress and finish text, reapplied by CheckProcess and FinishExecution
        /// so the text reverts after HIDE_PROCESS_RUNNING greyed it or a failure turned it red.
        /// </summary>
        private static string _ProgressTextColor = "#EAEAEA";

        public InstallationWindowEx()
        {
            // Both codes start at -2 so no result is reported and no success layout is assumed
            // before the command ends.
            _exitCode = -2;
            _shouldContinue = true;
            _theEvent = new AutoResetEvent(false);
            _marginButtonLeft = new Thickness(325, 408, 0, 0);
            _marginButtonRight = new Thickness(443, 408, 40, 0);
            _marginButtonLeftwithProcess = new Thickness(207, 408, 0, 0);
            _brush = new BrushConverter().ConvertFromString(_ProgressTextColor) as SolidColorBrush;
            _errorCode = -2;
            _legacyProducts = new List<string>();
            InitializeComponent();

            // Clears any view model before DataContext is set to the window itself below, so
            // bindings point at this window until prerequisite results are rendered.
            Render(null);

            // Lets the window be dragged by pressing the left button anywhere on it.
            MouseLeftButtonDown += (_, __) => DragMove();
            // Six-second slide timer; it stays stopped until SetData START_RANDOM_IMAGE starts it.
            _timer = new Timer(6 * 1000);
            _timer.Stop();
            _timer.Elapsed += timer_Elapsed;

            // Routes every close request through ClosedWindow, which cancels it until the run has
            // finished.
            Closing += ClosedWindow;
            DataContext = this;

            _messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
            _system = ObjectProvider.GetInstance<ISystemTool>();
            _logger = LogManager.GetLogger("");

            _productManager = ObjectProvider.GetInstance<IProductManager>();
        }

        /// <summary>
        /// Closing handler that cancels the close unless _finishFlag is set, so the window cannot
        /// be closed mid-run; Exit_Click, StartProduct_Click and the localization Continue path set
        /// the flag before calling Close.
        /// </summary>
        public void ClosedWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_finishFlag)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Advances _picNumber with n % 5 + 2 and loads slide0n from the application's Images
        /// resources; starting at 0 the sequence is 2, 4, 6, 3, 5 and then repeats, so slides 02 to
        /// 06 rotate while slide07 is only set by the success finish.
        /// </summary>
        private void LoadImage()
        {
            _picNumber = _picNumber%5 + 2;
            string path = string.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide0{0}.png", _picNumber);
            AdsImage.Source = new BitmapImage(new Uri(path));
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread here, so the image change is
        /// marshalled onto the UI thread.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(LoadImage));
        }

        /// <summary>
        /// Returns the command's result once Display has finished, or -2 if the command has not
        /// returned.
        /// </summary>
        public int GetExitCode()
        {
            return _exitCode;
        }

        /// <summary>
        /// Runs the command on a background task and shows the window modally; it returns only
        /// after the window has closed and the task has ended.
        /// </summary>
        public void Display()
        {
            // The command receives this window so it can report progress and ask questions through
            // its public methods; its return value becomes the exit code.
            Task task = Task.Factory.StartNew(() =>
                                              { _exitCode = _theCommand.Execute(_theEikonDM, this); });
            ShowDialog();
            // The window can close while the command still runs (Exit or Continue at a prompt), so
            // dispatcher work keeps being processed until it ends, also once closing the last
            // window has started the application's shutdown.
            var frame = new System.Windows.Threading.DispatcherFrame(false);
            task.ContinueWith(t => { frame.Continue = false; });
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            // The task has ended by this point; waiting on it rethrows any exception the command
            // threw, wrapped in an AggregateException.
            Task.WaitAll(task);
        }

        /// <summary>
        /// Must run before Display, which executes the command stored here; starts the window on
        /// top and hides Exit and StartProduct until the run decides which of them to show.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM, ICommand command)
        {
            Topmost = true;
            _theEikonDM = theEikonDM;
            _theCommand = command;

            ExitButton.Visibility = Visibility.Hidden;
            StartProduct.Visibility = Visibility.Hidden;
            // Labels the details expander to match its starting state.
            ShowDetailTextBlock.Text = _messagesManager.GetMessage(
                ShowDetails.IsExpanded ? "InstallationHideDetails_MSG" : "InstallationShowDetails_MSG");
        }

        /// <summary>
        /// Ends the run from any prompt: marks it finished so ClosedWindow lets the close through,
        /// and releases a thread waiting in ShouldContinueWhenFailed with a stop answer.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            _finishFlag = true;
            _shouldContinue = false;
            _theEvent.Set();
            Close();
        }

        /// <summary>
        /// Blocks the calling thread on _theEvent for the two prompt steps and returns the answer
        /// set by the button that released it; PROCESS_CHECK first shows the process panel.
        /// DOWNLOAD_PACKAGE returns false at once, and any other step name returns true without
        /// waiting. _shouldContinue is cleared first, so a release by Exit means stop.
        /// </summary>
        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {
            var isContinue = true;
            switch (stepName)
            {
                case "PREREQUISITES_CHECK":
                    _shouldContinue = false;
                    // Discards a signal left over from an earlier Set, so the wait only ends on a
                    // new button press.
                    _theEvent.Reset();
                    _theEvent.WaitOne();
                    isContinue = _shouldContinue;
                    break;
                case "PROCESS_CHECK":
                    _shouldContinue = false;
                    CheckProcess();
                    _theEvent.Reset();
                    _theEvent.WaitOne();
                    isContinue = _shouldContinue;
                    break;
                case "DOWNLOAD_PACKAGE":
                    isContinue = false;
                    break;
            }

            return isContinue;
        }

        /// <summary>
        /// Shows the running-process prompt: hides progress and ads, puts Exit in the
        /// left-with-process slot next to ContinueButton2, and clears _finishFlag so
        /// ContinueButton_Click treats a press as an answer to the waiting step rather than a
        /// recheck.
        /// </summary>
        public void CheckProcess()
        {
            // Invoke blocks until the prompt is fully shown, so the caller's Reset and WaitOne
            // happen after the user can see it.
            Dispatcher.Invoke(new Action(delegate
            {
                // Reloads the list of processes shown in the prompt.
                myProcessUserControlView.RefreshProcessList();

                theProgressBar.Visibility = Visibility.Hidden;
                AdsLabel.Visibility = Visibility.Hidden;
                // Drops always-on-top so other windows can come in front while the prompt is open.
                Topmost = false;
                theProgressText.Foreground = new BrushConverter().ConvertFromString(_ProgressTextColor) as SolidColorBrush;
                _finishFlag = false;
                ExitButton.Visibility = Visibility.Visible;
                ExitButton.Margin = _marginButtonLeftwithProcess;
                ContinueButton2.Visibility = Visibility.Visible;
                ContinueButton2.Focusable = true;
                Keyboard.Focus(ContinueButton2);
                ShowDetails.Visibility = Visibility.Hidden;
                ProcessPanel.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Sets the main status line from any thread; by default the same text is also appended to
        /// the details panel, which the success messages skip by passing false.
        /// </summary>
        public void SetProgressText(string message, bool setAsInformation = true)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                theProgressText.Text = message;
                if (setAsInformation)
                {
                    Information(message);
                }
            }));
        }

        /// <summary>
        /// Moves the bar within the current step: each step owns Maximum / _allTotalSteps, and
        /// valueStep out of subtotalSteps fills that share after valueStep is clamped to
        /// 0..subtotalSteps. Example with Maximum 100, 4 steps, step 2, valueStep 3 of 6: share 25,
        /// value 25 + 3 * (25 / 6) = 37.5.
        /// </summary>
        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // With subtotalSteps 0, valueStep is forced to 0 and the sub-step term becomes 0
                // times infinity, which is NaN, so the call changes nothing.
                if (valueStep > subtotalSteps)
                    valueStep = subtotalSteps;
                else if (valueStep < 0)
                    valueStep = 0;

                // Relies on StartProcessing having set _allTotalSteps; with 0 the share is
                // infinite and the result is NaN or above Maximum, both handled below.
                var valueStepSize = theProgressBar.Maximum / _allTotalSteps;
                var progressValue = (((_currentStep - 1) * valueStepSize) +
                                     (valueStep * (valueStepSize / subtotalSteps)));

                // avoid any anomaly cases
                if (double.IsNaN(progressValue))
                    return;
                if (progressValue > theProgressBar.Maximum)
                {
                    theProgressBar.Value = theProgressBar.Maximum;
                    return;
                }
                if (progressValue < theProgressBar.Minimum)
                {
                    theProgressBar.Value = theProgressBar.Minimum;
                    return;
                }

                // Keeps the bar from moving backwards: when the computed value is below where the
                // bar already is, the room left up to the end of the current step is split into
                // subtotalSteps parts instead. Example: bar at 40, step 2 of 4 with Maximum 100
                // (step ends at 50), valueStep 3 of 6 gives 40 + 3 * (10 / 6) = 45.
                if (progressValue < theProgressBar.Value)
                {
                    progressValue = theProgressBar.Value + (valueStep * ((_currentStep * valueStepSize - theProgressBar.Value) / subtotalSteps));
                    theProgressBar.Value = progressValue;
                    return;
                }
                theProgressBar.Value = progressValue;
            }));
        }

        /// <summary>
        /// Starts a step: records the counters SetProgressValueSubStep needs and snaps the bar to
        /// the step's start, with steps counted from 1; e.g. Maximum 100, 4 steps, step 3 puts it
        /// at 50.
        /// </summary>
        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Topmost = false;
                _allTotalSteps = totalSteps;
                _currentStep = currentStep;
                theProgressBar.Value = (currentStep - 1) * (theProgressBar.Maximum / totalSteps);
            }));
        }

        /// <summary>
        /// Shows the end of the run for errorCode. A few codes get their own message and Exit
        /// button and return; otherwise, if the window is visible, codes 0 and above get the
        /// success layout, -70 a restart prompt, and the rest the failure layout with a per-code
        /// text. _finishFlag is set first so the window can be closed from then on, and any
        /// exception is only traced. ReCheckProcesses calls this again with 0 or -401.
        /// </summary>
        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            try
            {
                _finishFlag = true;
                _errorCode = errorCode;
                _timer.Enabled = false;
                // Compared with errorCode in the success branch as 500, the case that reports the
                // target version rather than the product version.
                const string errorCodeCore = "500";

                // Common reset for every outcome: ads and the progress bar are hidden and both
                // text colours restored to the default.
                Dispatcher.Invoke(new Action(() =>
                {
                    Topmost = false;
                    AdsLabel.Visibility = Visibility.Hidden;
                    theProgressText.Foreground = new BrushConverter().ConvertFromString(_ProgressTextColor) as SolidColorBrush;
                    theFinishText.Foreground = new BrushConverter().ConvertFromString(_ProgressTextColor) as SolidColorBrush;
                    theProgressBar.Visibility = Visibility.Hidden;
                    theProgressTextLabel.Height = 50;
                }));

                // -503 shows a long message built from the older installation's configuration in a
                // larger, top-aligned label, with only Exit offered.
                if (errorCode == -503)
                {
                    Dispatcher.Invoke(new Action(() =>
                                                  {
                                                      theProgressTextLabel.Height = 200;
                                                      theProgressTextLabel.Width = 470;
                                                      theProgressTextLabel.VerticalContentAlignment =
                                                          VerticalAlignment.Top;
                                                      theProgressTextLabel.Margin = new Thickness(10, 15, 0, 0);
                                                      theProgressText.Text = _messagesManager
                                                          .GetMessage(
                                                              "UPGRADINGNOTSUPPORTED_MSG",
                                                              "4",
                                                              _theEikonDM.PreEikon4Config.EikonMajorVersionFriendlyName,
                                                              _theEikonDM.PreEikon4Config.MSIProductVersion);
                                                      theProgressBar.Visibility = Visibility.Hidden;
                                                      // Exit takes StartProduct's position, so on the
                                                      // error screens it sits where the main action button
                                                      // would be.
                                                      ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                                                        StartProduct.Margin.Top,
                                                                                        StartProduct.Margin.Right,
                                                                                        StartProduct.Margin.Bottom);
                                                      ExitButton.Visibility = Visibility.Visible;
                                                      ExitButton.Focusable = true;
                                                      Keyboard.Focus(ExitButton);
                                                  }));
                    _system.Sleep(100);
                    return;
                }

                // -502 shows the already-installed message; for administrators its version is the
                // older product's MSI version, else the current version, else a text without a
                // version when neither is known.
                if (errorCode == -502)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theFinishTextLabel.Height = 60;
                        if (_theEikonDM.UserIsAdmin)
                        {
                            string version;
                            if (_theEikonDM.IsEikon3xInstalled)
                            {
                                version = _theEikonDM.PreEikon4Config.MSIProductVersion;
                                theFinishText.Text = _messagesManager
                                    .GetMessage(
                                        "CHECK_ALREADY_INSTALLED_PER_USER_MSG",
                                        version);
                            }
                            else if (!string.IsNullOrEmpty(_theEikonDM.CurrentVersion))
                            {
                                version = _theEikonDM.CurrentVersion;
                                theFinishText.Text = _messagesManager
                                    .GetMessage(
                                        "CHECK_ALREADY_INSTALLED_PER_USER_MSG",
                                        version);
                            }
                            else
                            {
                                theFinishText.Text = _messagesManager
                                    .GetMessage(
                                        "CHECK_ALREADY_INSTALLED_PER_USERS_MSG");
                            }
                        }
                        else
                        {
                            // Non-administrators get the for-all message with the older product's
                            // version if that product is installed, else the current version.
                            theFinishText.Text = _messagesManager
                                .GetMessage(
                                    "CHECK_ALREADY_INSTALLED_FOR_ALL_MSG",
                                    _theEikonDM.IsEikon3xInstalled
                                        ? _theEikonDM.PreEikon4Config.MSIProductVersion
                                        : _theEikonDM.CurrentVersion);
                        }


                        // Reveals the finish text and the details area that SetFinishPanel fills
                        // for OTHER_INSTALL_INSTANCES.
                        FinishScroll.Visibility = Visibility.Visible;
                        FinishDetails.Visibility = Visibility.Visible;
                        theFinishTextLabel.Visibility = Visibility.Visible;
                        theFinishText.Visibility = Visibility.Visible;

                        theProgressBar.Visibility = Visibility.Hidden;
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                          StartProduct.Margin.Top,
                                                          StartProduct.Margin.Right,
                                                          StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    _system.Sleep(100);
                    return;
                }

                // -501 and -250 show the same not-admin text; like the other simple error screens
                // below, it goes through SetProgressText, so it is also written to the details
                // panel.
                if (errorCode == -501)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 60;
                        theProgressBar.Visibility = Visibility.Hidden;
                        ShowDetails.Visibility = Visibility.Hidden;
                        SetProgressText(_messagesManager
                            .GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"));

                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                          StartProduct.Margin.Top,
                                                          StartProduct.Margin.Right,
                                                          StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    _system.Sleep(100);
                    return;
                }

                // -954 shows the aborted message and, unlike the other error screens, puts the
                // window back on top.
                if (errorCode == -954)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Topmost = true;
                        theProgressTextLabel.Height = 60;

                        theProgressBar.Visibility = Visibility.Hidden;
                        ShowDetails.Visibility = Visibility.Hidden;
                        SetProgressText(_messagesManager
                            .GetMessage("ADMIN_ABORTED"));

                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                          StartProduct.Margin.Top,
                                                          StartProduct.Margin.Right,
                                                          StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    _system.Sleep(100);
                    return;
                }

                if (errorCode == -250)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 60;

                        theProgressBar.Visibility = Visibility.Hidden;
                        ShowDetails.Visibility = Visibility.Hidden;
                        SetProgressText(_messagesManager
                            .GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"));

                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                          StartProduct.Margin.Top,
                                                          StartProduct.Margin.Right,
                                                          StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    _system.Sleep(100);
                    return;
                }

                // 1000 is non-negative but is handled here, before the success branch, with the
                // no-update message.
                if (errorCode == 1000)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 60;

                        theProgressBar.Visibility = Visibility.Hidden;
                        ShowDetails.Visibility = Visibility.Hidden;
                        SetProgressText(_messagesManager
                            .GetMessage("NO_UPDATE_ON_SERVER"));

                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                          StartProduct.Margin.Top,
                                                          StartProduct.Margin.Right,
                                                          StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    _system.Sleep(100);
                    return;
                }

                // -505 lists _legacyProducts as bullets inside the message; e.g. the names A and B
                // become "\r\r• A\r• B".
                if (errorCode == -505)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 200;
                        theProgressBar.Visibility = Visibility.Hidden;
                        ShowDetails.Visibility = Visibility.Hidden;
                        string products = "\r";
                        for (int i = 0; i < _legacyProducts.Count; i++)
                        {
                            products += "\r• " + _legacyProducts[i];
                        }
                        theProgressTextLabel.Margin = new Thickness(0, 20, 0, 0);
                        theProgressTextLabel.VerticalContentAlignment = VerticalAlignment.Top;
                        SetProgressText(_messagesManager
                            .GetMessage("LEGACY_PRODUCTS_INSTALLED_MSG", products));

                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                          StartProduct.Margin.Top,
                                                          StartProduct.Margin.Right,
                                                          StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    _system.Sleep(100);
                    return;
                }

                // The remaining outcomes are shown only while the window is visible; otherwise
                // only the common reset above has run.
                if (IsVisible)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        var version = string.Empty;


                        // Processes still running: show the close-processes prompt instead of a
                        // result. _finishFlag is already true, so ContinueButton runs
                        // ReCheckProcesses, which calls this method again with 0 when none remain
                        // or -401 when some still do.
                        if (_toSwitchLater)
                        {
                            theProgressTextLabel.Height = 50;
                            myProcessUserControlView.RefreshProcessList();

                            theProgressBar.Visibility = Visibility.Hidden;
                            var message = _messagesManager
                                .GetMessage("CLOSE_PROCESS_INSTALL_MSG");
                            AdsLabel.Visibility = Visibility.Hidden;
                            theProgressText.Text = message;
                            ShowDetails.Visibility = Visibility.Hidden;
                            ProcessPanel.Visibility = Visibility.Visible;
                            ExitButton.Margin = _marginButtonLeft;
                            ExitButton.Visibility = Visibility.Visible;
                            CloseAllProcessesButton.Margin = _marginButtonLeftwithProcess;
                            ContinueButton.Visibility = Visibility.Visible;
                            ContinueButton.Margin = _marginButtonRight;
                            ContinueButton.Focusable = true;
                            Keyboard.Focus(ContinueButton);
                            return;
                        }

                        // Success: shows the final slide and picks one message from what was
                        // installed, using the core and add-on lists of the package installation
                        // info.
                        if (errorCode >= 0)
                        {
                            theProgressBar.Visibility = Visibility.Hidden;
                            var path = string.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide07.png");
                            AdsImage.Source = new BitmapImage(new Uri(path));
                            AdsLabel.Visibility = Visibility.Visible;

                            var installWorkflowsInfos = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                            // Add-ons of the workflow; a name and version are only taken when
                            // there is exactly one.
                            var listAddons = installWorkflowsInfos.InstallWorkflowsInfos.GetAddonList("");
                            var addonCoreExists =
                                installWorkflowsInfos.InstallWorkflowsInfos.GetCoreList().Count > 0;
                            var listAddonsCount = listAddons.Count;
                            var addonName = string.Empty;
                            var addonVersion = string.Empty;
                            if (listAddonsCount == 1)
                            {
                                addonName = listAddons[0].PackageName;
                                addonVersion = listAddons[0].PackageVersion;
                            }

                            var productVersion = string.Empty;
                            // Product version text in the form "name (vversion)": read from the
                            // Eikon XML file when any package needs its files copied, otherwise
                            // from the current product; a failed load leaves it empty.
                            if (addonCoreExists)
                            {
                                if (installWorkflowsInfos.EikInfos.Any(p => p.IsCopyFilesRequired))
                                {
                                    var xmlSerizalizer = ObjectProvider.GetInstance<IXmlSerializer>();
                                    EikonXml eikonXml;
                                    if (
                                        xmlSerizalizer != null &&
                                        xmlSerizalizer.TryLoad(installWorkflowsInfos.Path.EikonXmlFile, out eikonXml))
                                    {
                                        productVersion = string.Format("{0} (v{1})", eikonXml.FriendlyVersionName,
                                                                       eikonXml.MsiProductVersion);
                                    }
                                }
                                else
                                {
                                    var currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                                    productVersion = string.Format("{0} (v{1})", currentProduct.EikonXml.FriendlyVersionName,
                                        currentProduct.EikonXml.MsiProductVersion);
                                }
                            }

                            // The first matching case wins: core with add-ons, one add-on without
                            // core, several add-ons without core, code 500 with the target
                            // version, then code 0 with the product version; other non-negative
                            // codes keep the text already shown.
                            if (addonCoreExists && listAddonsCount > 0)
                            {
                                version = productVersion;
                                var message = _messagesManager
                                    .GetMessage("SUCCESS_INSTALL_WITH_ADDON_MSG", version);
                                SetProgressText(message, false);
                            }
                            else if (!addonCoreExists && listAddonsCount == 1)
                            {
                                // Single add-on without core: the add-on's name and version joined
                                // by a space.
                                version = addonName + " " + addonVersion;
                                var message = _messagesManager
                                    .GetMessage("SUCCESS_INSTALL_ADDON_MSG", version);
                                SetProgressText(message, false);
                            }
                            else if (!addonCoreExists && listAddonsCount > 1)
                            {
                                version = addonName;
                                var message = _messagesManager
                                    .GetMessage("SUCCESS_INSTALL_ADDONS_MSG", version);
                                SetProgressText(message, false);
                            }
                            else if (errorCode == int.Parse(errorCodeCore))
                            {
                                var targetVersion = new Version(installWorkflowsInfos.TargetVersion);
                                version = new Version(targetVersion.Major, targetVersion.Minor, targetVersion.Build).ToString();

                                var message = _messagesManager
                                    .GetMessage("SUCCESS_INSTALL_MSG", version);
                                SetProgressText(message, false);
                            }
                            else if (errorCode == 0)
                            {
                                version = productVersion;
                                var message = _messagesManager
                                    .GetMessage("SUCCESS_INSTALL_MSG", version);
                                SetProgressText(message, false);
                            }

                            // A pending reboot replaces the text just set with the success message
                            // plus a restart question, and offers RestartNow and RestartLater
                            // instead of Exit.
                            if (_theEikonDM.IsNeedReboot())
                            {
                                theProgressText.Text = _messagesManager
                                    .GetMessage("SUCCESS_INSTALL_MSG", version)
                                    + Environment.NewLine
                                    + _messagesManager
                                          .GetMessage("DoYouWantToRestart_MSG");
                                RestartLater.Visibility = Visibility.Visible;
                                RestartNow.Visibility = Visibility.Visible;
                                ShowDetails.Visibility = Visibility.Visible;
                                RestartNow.Focusable = true;
                                Keyboard.Focus(RestartNow);
                                return;
                            }
                            // Localization add-on runs relabel Exit as Continue and move it to the
                            // right slot; StartProduct is not offered.
                            if (_theEikonDM.isCmdInstallLocalizationAddOn)
                            {
                                theProgressText.Text = _messagesManager.GetMessage("SUCCESS_INSTALL_LOCALIZATION", _theEikonDM.LocalizePackageName);
                                ExitButton.Visibility = Visibility.Visible;
                                ExitButton.Margin = _marginButtonRight;
                                ExitButton.Content = "Continue";
                                ExitButton.Focusable = true;
                                Keyboard.Focus(ExitButton);
                                ShowDetails.Visibility = Visibility.Visible;
                                return;
                            }
                            else
                            {
                                // Ordinary success: Exit on the left with StartProduct beside it,
                                // and focus on StartProduct.
                                ExitButton.Margin = _marginButtonLeft;
                                ExitButton.Visibility = Visibility.Visible;
                                StartProduct.Visibility = Visibility.Visible;
                                ShowDetails.Visibility = Visibility.Visible;
                                StartProduct.Focusable = true;
                                Keyboard.Focus(StartProduct);                            
                                return;                            
                            }
                        }
                        
                        // -70 asks for a restart with RestartNow and RestartLater.
                        if (errorCode == -70)
                        {
                            theProgressText.Text = _messagesManager
                                .GetMessage("PleaseRestart_MSG");
                            RestartLater.Visibility = Visibility.Visible;
                            RestartNow.Visibility = Visibility.Visible;
                            ShowDetails.Visibility = Visibility.Visible;
                            RestartNow.Focusable = true;
                            Keyboard.Focus(RestartNow);
                            return;
                        }

                        // Failure layout shared by the remaining codes: details visible and moved
                        // up, Exit in StartProduct's place; the switch below then only sets the
                        // text.
                        ShowDetails.Visibility = Visibility.Visible;
                        AdsLabel.Visibility = Visibility.Hidden;
                        theProgressBar.Visibility = Visibility.Hidden;
                        ShowDetails.Margin = new Thickness(60, 180, 60, 65);
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left,
                                                            StartProduct.Margin.Top,
                                                            StartProduct.Margin.Right,
                                                            StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                        
                        switch (errorCode)
                            {
                                // -120 and -115 share the incomplete-install message.
                                case -120:
                                case -115:
                                    SetProgressText(
                                        _messagesManager.GetMessage("INCOMPLETE_INSTALL_MSG"));
                                    break;

                                case -401:
                                    theProgressText.Text = _messagesManager
                                        .GetMessage("InstallationStopped_MSG");
                                    break;

                                // -953 offers StartProduct only when a fresh
                                // PreEikon4Configuration does not report the older product
                                // installed and no rollback is flagged; otherwise Exit moves to
                                // the right slot alone.
                                case -953:
                                    theProgressText.Text = _messagesManager
                                        .GetMessage("DoRecover_MSG");
                                    var preEikon4Confing = new PreEikon4Configuration();
                                    if (preEikon4Confing.IsProductInstalled || _theEikonDM.PreEikon4Config.IsRollback)
                                    {
                                        StartProduct.Visibility = Visibility.Hidden;
                                        ExitButton.Margin = _marginButtonRight;
                                    }
                                    else
                                    {
                                        ExitButton.Margin = _marginButtonLeft;
                                        StartProduct.Visibility = Visibility.Visible;
                                    }
                                    break;

                                // -10 hides the details and shows the deployment-running message.
                                case -10:
                                    ShowDetails.Visibility = Visibility.Hidden;
                                    theProgressText.Text = _messagesManager
                                        .GetMessage("DEPLOYMENT_RUNNING_MSG");
                                    break;

                                // -506 keeps whatever text was already shown.
                                case -506:
                                    break;

                                // Any other code: red failure text, also added in red to the
                                // details panel.
                                default:
                                    theProgressText.Text = _messagesManager
                                        .GetMessage("FAILURE_INSTALL_MSG");
                                    theProgressText.Foreground = Brushes.Red;
                                    Error(_messagesManager.GetMessage("FAILURE_INSTALL_MSG"));
                                    break;
                            }
                    }));
                }
            }
            catch (Exception exception)
            {
                _logger.Trace("Exception:{0}", exception.Message);
            }
        }

        /// <summary>
        /// Adds a red line to the details panel; marshalling to the UI thread happens inside
        /// AddMessageToShowDetailsPanel.
        /// </summary>
        public void Error(string message)
        {
            AddMessageToShowDetailsPanel(message, Brushes.Red);
        }

        /// <summary>
        /// Adds a yellow line to the details panel.
        /// </summary>
        public void Warning(string message)
        {
            AddMessageToShowDetailsPanel(message, Brushes.Yellow);
        }

        /// <summary>
        /// Adds a line coloured by nesting: grey when _progressLevel is above 0, the default text
        /// colour at the top level.
        /// </summary>
        public void Information(string message)
        {
            Dispatcher.Invoke(new Action(() =>AddMessageToShowDetailsPanel(message , _progressLevel > 0 ? Brushes.Gray : _brush)));
        }

        /// <summary>
        /// Appends one paragraph to the details document, indented 10 units per progress level
        /// (level 2 gives a left padding of 20); does nothing while the window is hidden or for
        /// empty or blank messages.
        /// </summary>
        private void AddMessageToShowDetailsPanel(string message, SolidColorBrush color)
        {
            if (!IsVisible)
            {
                return;
            }
            Dispatcher.Invoke(new Action(() =>
                                         {
                                             if (string.IsNullOrWhiteSpace(message))
                                             {
                                                 return;
                                             }
                                             Paragraph p = new Paragraph() ;
                                             if (_progressLevel > 0)
                                             {
                                                 p.Padding = new Thickness(_progressLevel * 10, 0, 0, 0);
                                             }
                                             Run r = new Run(message)
                                                         {
                                                             Foreground = color
                                                         };
                                             p.Inlines.Add(r);
                                             DetailsInformation.Blocks.Add(p);
                                         }));
        }

        /// <summary>
        /// Sets the finish flag before Close so ClosedWindow lets the close through, and refreshes
        /// product data before launching the product.
        /// </summary>
        private void StartProduct_Click(object sender, RoutedEventArgs e)
        {
            _finishFlag = true;
            _productManager.UpdateProducts();
            _productManager.StartProductFromButton();
            Close();
        }

        /// <summary>
        /// Shows prerequisite results: renders the filtered list and keeps both lists for the
        /// details toggle. FINISHED_WITH_FAIL offers only ExitButton2;
        /// FINISHED_WITH_SUCCESS_EXCEPT_OPTIONALS also offers ContinueButton; focus goes to
        /// ExitButton2 in both. Any other summary shows the list and toggle without changing the
        /// buttons.
        /// </summary>
        private void SetPrerequisiteResult(DisplayableList list, TestStatus summaryResult, DisplayableList allList)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                AdsLabel.Visibility = Visibility.Hidden;
                Render(list);
                _allList = allList;
                _showList = list;
                ShowHideDetail.Content =
                        _messagesManager.GetMessage("CheckingPrerequisitesShowDetails_MSG");

                scrollViewer1.Visibility = Visibility.Visible;
                ShowHideDetail.Visibility = Visibility.Visible;

                switch (summaryResult)
                {
                    case TestStatus.FINISHED_WITH_FAIL:
                        theProgressText.Visibility = Visibility.Hidden;
                        theProgressBar.Visibility = Visibility.Hidden;
                        thePrerequisiteText.Text =
                            _messagesManager.GetMessage("CheckingPrerequisitesAlert_MSG");
                        ExitButton2.Visibility = Visibility.Visible;
                        ExitButton2.Focusable = true;
                        Keyboard.Focus(ExitButton2);
                        break;

                    case TestStatus.FINISHED_WITH_SUCCESS_EXCEPT_OPTIONALS:
                        theProgressBar.Visibility = Visibility.Hidden;
                        theProgressText.Visibility = Visibility.Hidden;
                        thePrerequisiteText.Text =
                            _messagesManager.GetMessage("CheckingPrerequisitesAlert_MSG");
                        ContinueButton.Visibility = Visibility.Visible;
                        ExitButton2.Visibility = Visibility.Visible;
                        ExitButton2.Focusable = true;
                        Keyboard.Focus(ExitButton2);
                        break;
                }
            }));
        }

        /// <summary>
        /// View model bound to the prerequisite list; a new one is made on every Render.
        /// </summary>
        private ViewModelEx ViewModel { get; set; }

        /// <summary>
        /// Binds the window to a new ViewModelEx over data, or clears the binding when data is
        /// null.
        /// </summary>
        private void Render(DisplayableList data)
        {
            if (data == null)
            {
                ViewModel = null;
                DataContext = null;
                return;
            }

            ViewModel = new ViewModelEx(data);
            DataContext = ViewModel;
        }

        /// <summary>
        /// Before the finish this answers the waiting prompt: continue, or in a localization add-on
        /// run stop and close. After the finish it rechecks running processes instead, which calls
        /// FinishExecution again.
        /// </summary>
        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            if (_finishFlag)
            {
                ReCheckProcesses();
            }
            else
            {
                if (!_theEikonDM.isCmdInstallLocalizationAddOn)
                {
                    _shouldContinue = true;
                    _theEvent.Set();
                }
                else
                {
                    _shouldContinue = false;
                    _finishFlag = true;
                    _theEvent.Set();
                    Close();
                }
            }
        }

        /// <summary>
        /// Toggles between the filtered and full prerequisite lists, using the localized label text
        /// as the current state.
        /// </summary>
        private void ShowHideDetail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ShowHideDetail.Content.ToString() ==
                _messagesManager.GetMessage("CheckingPrerequisitesShowDetails_MSG"))
            {
                ShowHideDetail.Content =
                    _messagesManager.GetMessage("CheckingPrerequisitesHideDetails_MSG");
                Render(_allList);
            }
            else
            {
                ShowHideDetail.Content =
                     _messagesManager.GetMessage("CheckingPrerequisitesShowDetails_MSG");
                Render(_showList);
            }
        }

        /// <summary>
        /// Same as Exit; no reboot is requested.
        /// </summary>
        private void RestartLater_Click(object sender, RoutedEventArgs e)
        {
            Exit_Click(sender, e);
        }

        /// <summary>
        /// Marks the run finished and closes before asking the system tool to reboot.
        /// </summary>
        private void RestartNow_Click(object sender, RoutedEventArgs e)
        {
            Exit_Click(sender, e);
            _system.Reboot();
        }

        /// <summary>
        /// Hides the ads while the details are expanded.
        /// </summary>
        private void ShowDetails_Expanded(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
                                         {
                                             ShowDetailTextBlock.Text =
                                                 _messagesManager.GetMessage("InstallationHideDetails_MSG");
                                             AdsLabel.Visibility = Visibility.Hidden;
                                         }));
        }

        private void ShowDetails_Collapsed(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
                                          {
                                              ShowDetailTextBlock.Text =
                                                  _messagesManager.GetMessage("InstallationShowDetails_MSG");
                                              // Ads come back only after a finish with a
                                              // non-negative code, when the bar is hidden;
                                              // _errorCode starts at -2, so collapsing earlier
                                              // never shows them.
                                              if (theProgressBar.Visibility == Visibility.Hidden && _errorCode >= 0)
                                              {
                                                  AdsLabel.Visibility = Visibility.Visible;
                                              }
                                          }));
        }

        /// <summary>
        /// Same label switch for the second details expander, which SetFinishPanel makes visible.
        /// </summary>
        private void ShowDetails2_Expanded(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ShowDetail2TextBlock.Text =
                        _messagesManager.GetMessage("InstallationHideDetails_MSG");
            }));
        }

        private void ShowDetails2_Collapsed(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ShowDetail2TextBlock.Text = _messagesManager.GetMessage("InstallationShowDetails_MSG");
            }));
        }

        /// <summary>
        /// Entry point for named notifications; names not listed are ignored. Some only store state
        /// on the caller's thread, while UI changes are marshalled.
        /// </summary>
        public void SetData(string name, object data)
        {
            switch (name)
            {
                // Data that is not an ISystemTestResult is ignored.
                case "PREREQUISTIES_RESULT":
                    var prerequisitesResult = data as ISystemTestResult;
                    if (prerequisitesResult != null)
                    {
                        SetPrerequisiteResult(prerequisitesResult.List, prerequisitesResult.SummaryResult,
                                              prerequisitesResult.AllList);
                    }
                    break;
                // Before the finish a recheck only updates _toSwitchLater and the process panel,
                // apart from the older-product case handled in ReCheckProcesses.
                case "PROCESS_RUNNING":
                    ReCheckProcesses();
                    break;
                case "OTHER_INSTALL_INSTANCES":
                    var messages = data as string;
                    SetFinishPanel(messages);
                    break;
                // Makes the next FinishExecution show the close-processes prompt.
                case "SWITCHLATER":
                    _toSwitchLater = true;
                    break;
                case "START_RANDOM_IMAGE":
                    _timer.Start();
                    break;
                case "CONTINUE":
                    ReCheckProcesses();
                    break;
                case "LEGACY_PRODUCTS":
                    _legacyProducts = data as List<string>;
                    break;
                case "SHOW_ADS":
                    Dispatcher.Invoke(new Action(() =>
                    {
                        AdsLabel.Visibility = Visibility.Visible;
                    }));
                    break;
                // Leaves the prompts and returns to plain progress: hides every prompt control and
                // shows the bar and the greyed status text again.
                case "HIDE_PROCESS_RUNNING":
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressText.Foreground = Brushes.Gray;
                        ExitButton2.Visibility = Visibility.Hidden;
                        ContinueButton.Visibility = Visibility.Hidden;
                        ShowHideDetail.Visibility = Visibility.Hidden;
                        scrollViewer1.Visibility = Visibility.Hidden;
                        ProcessPanel.Visibility = Visibility.Hidden;
                        ContinueButton2.Visibility = Visibility.Hidden;
                        ExitButton.Visibility = Visibility.Hidden;
                        thePrerequisiteText.Visibility = Visibility.Hidden;
                        thePrerequisiteText.Visibility = Visibility.Hidden;
                        theProgressBar.Visibility = Visibility.Visible;
                        theProgressText.Visibility = Visibility.Visible;
                    }));
                    break;

                // Closes as if Exit were clicked, on the UI thread, which also releases a waiting
                // prompt with a stop answer.
                case "CLOSE_UI":
                    Dispatcher.Invoke(new Action(() => Exit_Click(null, null)));
                    break;

            }
        }

        /// <summary>
        /// Reads the running processes as one string and updates _toSwitchLater and the process
        /// panel; after the finish it reruns FinishExecution with 0 when none are left, or with
        /// -401 and a refreshed list when some remain.
        /// </summary>
        private void ReCheckProcesses()
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    var theSystem = ObjectProvider.GetInstance<ISystemTool>();
                    var runningProcesses = theSystem.GetRunningProcesses(string.Empty, true, true);
                    // Before the finish, when the older product is installed and this one is not,
                    // the running-process check is skipped and the flow continues as if Continue
                    // had been clicked.
                    if (_theEikonDM.IsEikon3xInstalled && !_theEikonDM.IsInstalled && !_finishFlag)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            ContinueButton_Click(null, null);
                            ContinueButton2.Visibility = Visibility.Hidden;
                        }));
                        return;
                    }

                    // An empty string from GetRunningProcesses means nothing is left to close.
                    if (string.IsNullOrEmpty(runningProcesses))
                    {
                        _toSwitchLater = false;
                        ProcessPanel.Visibility = Visibility.Hidden;
                        if (_finishFlag)
                            FinishExecution(0, 0, 0);
                    }
                    else
                    {
                        _toSwitchLater = true;
                        if (_finishFlag)
                        {
                            myProcessUserControlView.RefreshProcessList();
                            FinishExecution(0, 0, -401);
                        }
                    }
                }));
        }

        /// <summary>
        /// Fills the second details area: with no names, the for-all details message with the
        /// version; otherwise the per-users details followed by the names, with each '|' turned
        /// into a bullet, e.g. "a|b" becomes "a\r• b".
        /// </summary>
        private void SetFinishPanel(string messages)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    string detailsPerUsersMessageAdded;
                    if (string.IsNullOrEmpty(messages))
                    {
                        detailsPerUsersMessageAdded = _messagesManager.GetMessage(
                            "CHECK_ALREADY_INSTALLED_FOR_ALL_DETAILS_MSG",
                            _theEikonDM.IsEikon3xInstalled
                                ? _theEikonDM.PreEikon4Config.MSIProductVersion
                                : _theEikonDM.CurrentVersion);
                    }
                    else
                    {
                        detailsPerUsersMessageAdded = _messagesManager.GetMessage(
                            "CHECK_ALREADY_INSTALLED_PER_USERS_DETAILS_MSG");
                        messages = messages.Replace("|", "\r• ");
                    }

                    FinishDetails.Text = detailsPerUsersMessageAdded + messages;
                    ShowDetails2.Visibility = Visibility.Visible;
                    AdsLabel.Visibility = Visibility.Hidden;
                }));
        }


        /// <summary>
        /// Nests later detail messages one level deeper.
        /// </summary>
        public void IncreaseProgressLevel()
        {
            _progressLevel++;
        }

        /// <summary>
        /// Unnests one level, never below 0, so an extra call cannot make the indent negative.
        /// </summary>
        public void DecreaseProgressLevel()
        {
            if (_progressLevel > 0)
            {
                _progressLevel--;
            }
        }
        /// <summary>
        /// Opens url in IExplore.exe through the system tool; the link handlers below pass links
        /// held by the engine object.
        /// </summary>
        private void StartInternetExplorer(string url)
        {
            _system.StartProcess("IExplore.exe", url);
        }

        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StartInternetExplorer(_theEikonDM.CustomerZoneLink);
        }

        private void MySolneto_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StartInternetExplorer(_theEikonDM.MySolnetoLink);
        }
        private void Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StartInternetExplorer(_theEikonDM.HelpLink);
        }

        private void ContactUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StartInternetExplorer(_theEikonDM.ContactUsLink);
        }

        private void AboutUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StartInternetExplorer(_theEikonDM.AboutUsLink);
        }

        /// <summary>
        /// Hand cursor over the clickable text, arrow again when the pointer leaves.
        /// </summary>
        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => { Cursor = Cursors.Hand; }));
        }

        private void TextBlock_MouseLeave_1(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => { Cursor = Cursors.Arrow; }));
        }

        /// <summary>
        /// Ends every process listed in the process view.
        /// </summary>
        private void CloseAllProcesses_Click(object sender, RoutedEventArgs e)
        {
            myProcessUserControlView.KillAllProcesses();
        }

    }
}
