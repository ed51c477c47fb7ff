using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Threading;
using System.Globalization;
using System.Xml.Linq;

using CyvaVio.Desktop.SDK.UI;

using QUADARIO.SystemTest.Utils;
using QUADARIO.SystemTest.Watchdog;
using QUADARIO.SystemTest.Messages;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Interaction logic for TestsView.xaml
    /// </summary>
    public partial class TestsView : UserControl
    {
        // Toggle MouseLeftButtonDown event
        public static bool NumPassSelected = false;
        public static bool NumAlertSelected = false;
        public static bool NumWarningSelected = false;
        public static bool NumFailSelected = false;
        public static bool NumInfoSelected = false;
        public static bool NumUnknownSelected = false;
        public static string listStatus = "";

        // Key Scroll Delta
        public const int KEYSCROLLDELTA = 10;
        private ViewModel _viewModel { get; set; }

        public const string COMMON_REGIONAL_SETTINGS_UI_LANGUAGE = "COMMON/REGIONAL_SETTINGS/UI_LANGUAGE";

        private Engine _engine = null;
        private readonly SystemTestSuite _selectedTestSuite;

        // for mouse scrolling context 
        ScrollViewer _scvViewer;

        // Initially setting the SortType as By Group
        private readonly SortType _currentSortType = SortType.ByGroup;
        public bool IsFxtTest
        {
            get
            {
                return SystemTestProxy.Instance.SystemTestRunningMode == SystemTestMode.SystemTestForFXT;
            }
        }

        public TestsView(SystemTestSuite suite = SystemTestSuite.CompleteTestSuite,
                         EventHandler<TestCompleteEventArgs> onTestCompleteEventHandler = null)
        {
            // Localization runs before InitializeComponent, so localized resources are resolved
            // with the chosen culture.
            this.DoLocalization();
            this.InitializeComponent();

            _currentSortType = SortType.ByGroup;

            _selectedTestSuite = suite;

            if (!string.IsNullOrEmpty(SystemTestProxy.Instance.DataCenter))
                this._lblUpdateSite.Text = SystemTestProxy.Instance.DataCenter;
            else
            {
                this._lblMyHomeSite.Text = ""; // nothing
                this._lblUpdateSite.Text = ""; // nothing
                this._txbSentTestResult.Visibility = Visibility.Hidden;
            }

            // Stop stays disabled and dimmed until the realtime initialization event enables it.
            this._viewDetailBtn.IsEnabled = false;
            this._viewDetailBtn.Opacity = 0.25;
            this._saveTestResultBtn.IsEnabled = false;
            this._copyToClipboardBtn.IsEnabled = false;
            this._reLuanchTestBtn.IsEnabled = false;

            // The wait cursor also marks the view as busy. The hover handlers check it and ignore
            // mouse events while it is set.
            this.Cursor = Cursors.Wait;

            this.descriptionDetailRichTextBox.DataContext = this;

            // Launch
            this.RunTestEngine(onTestCompleteEventHandler);
        }

        private void DoLocalization()
        {
            var currentLocale = Kobra.GetKobraConfigPropertyValue(COMMON_REGIONAL_SETTINGS_UI_LANGUAGE);

            // Only zh-cn and ja-jp change the UI culture. Any other value keeps the thread's
            // current culture.
            if (currentLocale.ToLower() == "zh-cn")
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
            }
            else if (currentLocale.ToLower() == "ja-jp")
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ja-JP");
            }
        }

        private void RunTestEngine(EventHandler<TestCompleteEventArgs> onTestCompleteEventHandler)
        {
            NumTestPanel.Visibility = Visibility.Hidden;

            if (_engine == null)
            {
                _engine = new Engine();
            }
            else
            {
                // Handlers are detached before they are attached again below, so a re-run does not
                // call each handler twice. Removing a freshly created delegate works because
                // delegates compare equal by target and method.
                _engine.InitBootstrapCompleteEvent -= new EventHandler<EventArgs>(OnInitBootstrapCompleteEventRaised);
                _engine.InitRealtimeCompleteEvent -= new EventHandler<EventArgs>(OnInitRealtimeCompleteEventRaised);
                _engine.TestCompleteEvent -= new EventHandler<TestCompleteEventArgs>(OnTestCompleteEventRaised);
                if (onTestCompleteEventHandler != null)
                {
                    _engine.TestCompleteEvent -= onTestCompleteEventHandler;
                }
                _engine.TestProgressEvent -= OnTestProgressEventRaised;
                _engine.TestStartEvent -= OnTestStartEventRaised;

                // Reset UI
                Render(null);
                // The view's DataContext is dropped before the engine is cleared, so the UI does
                // not stay bound to a list that is being emptied.
                _engine.Clear();
            }

            _engine.InitBootstrapCompleteEvent += new EventHandler<EventArgs>(OnInitBootstrapCompleteEventRaised);
            _engine.InitRealtimeCompleteEvent += new EventHandler<EventArgs>(OnInitRealtimeCompleteEventRaised);
            _engine.TestCompleteEvent += new EventHandler<TestCompleteEventArgs>(OnTestCompleteEventRaised);
            if (onTestCompleteEventHandler != null)
            {
                _engine.TestCompleteEvent += onTestCompleteEventHandler;
            }
            _engine.TestProgressEvent += OnTestProgressEventRaised;
            _engine.TestStartEvent += OnTestStartEventRaised;

            _engine.SelectTest(_selectedTestSuite);

            // The same ternary appears in several places. Both branches stay in step with
            // _currentSortType, which is readonly and always ByGroup.
            Render((_currentSortType == SortType.ByGroup) ? _engine.DisplayableTestList(SortType.ByGroup) : _engine.DisplayableTestList(SortType.ByStatus));

            _engine.RunTest();
        }

        /// <summary>
        /// Reset all the test result
        /// </summary>
        public void Reset()
        {
            _engine.Reset();
            Render(null);
        }
        /// <summary>
        /// Close the engine
        /// </summary>
        public void Close()
        {
            // ReleaseWait runs after Cancel.
            _engine.Cancel();
            _engine.ReleaseWait();
        }

        /// <summary>
        /// Display based on ViewModel
        /// </summary>
        /// <param name="data"></param>
        private void Render(DisplayableList data)
        {
            // Passing null clears the bindings, so the list shows nothing.
            if (data == null)
            {
                _viewModel = null;
                this.DataContext = null;
                return;
            }

            _viewModel = new ViewModel(data);
            this.DataContext = _viewModel;
        }

        private void OnTestStartEventRaised(object sender, TestStartEventArgs e)
        {
            // Events from any engine other than the current one are ignored.
            if (sender != _engine)
            {
                return;
            }

            InvokeStartProgress method = new InvokeStartProgress(StartProgress);
            // The bar gets one step more than the number of tests, so 12 tests give a Maximum of
            // 13. Progress() adds one per progress event and EndProgress hides the bar, so a run
            // that reports fewer steps never visibly reaches the end.
            this.Dispatcher.BeginInvoke(method, e.TestListSortByGroup.Count + 1);

        }

        private void StartProgress(int steps)
        {
            _progressBarContainer.Visibility = Visibility.Visible;
            _progressBar.Minimum = 0;
            _progressBar.Maximum = steps;
            _progressBar.Value = 0;
        }


        private void OnTestProgressEventRaised(object sender, TestProgressEventArgs e)
        {
            if (sender != _engine)
            {
                return;
            }

            InvokeProgress method = new InvokeProgress(Progress);
            this.Dispatcher.BeginInvoke(method, e.Title);
        }

        private void Progress(string doing)
        {
            _progressBarText.Content = doing;
            _progressBar.Value++;
        }

        private void OnTestCompleteEventRaised(object sender, TestCompleteEventArgs e)
        {
            if (sender != _engine)
            {
                return;
            }

            InvokeEndProgress method = new InvokeEndProgress(EndProgress);
            this.Dispatcher.BeginInvoke(method, e.ResultSortByStatus, e.ResultSortByGroup);

            // Update Result sending test
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!SystemTestProxy.Instance.EikonDMInfo.IsRunningSystemtestStandalone)
                {
                    // An empty TestID or "0" is treated as a failed send of the results. Any other
                    // value is shown to the user as the result id.
                    if (!string.IsNullOrEmpty(e.TestID) && e.TestID != "0")//success
                    {
                        // After a user cancel, no send message is shown in either case.
                        if (!Engine.CancelByUser)
                        {
                            _runSentTestResult1.Text = Messages.Messages.messageSentResult_MSG1;
                            _runSentTestResultResult.Text = e.TestID;
                            _runSentTestResult2.Text = Messages.Messages.messageSentResult_MSG2;
                            _txbSentTestResult.Visibility = Visibility.Visible;
                        }
                        else
                            _txbSentTestResult.Visibility = Visibility.Hidden;
                    }
                    else//there is a error connection
                    {
                        if (!Engine.CancelByUser)
                        {
                            _runSentTestResult1.Text = Messages.Messages.errorMessageSentResult_ERRMSG;
                            _runSentTestResultResult.Text = null;
                            _runSentTestResult2.Text = null;
                            _txbSentTestResult.Visibility = Visibility.Visible;
                        }
                        else
                            _txbSentTestResult.Visibility = Visibility.Hidden;
                    }
                }

                // Render all needed buttons on the UI
                _saveTestResultBtn.IsEnabled = true;
                _Reset_Color(_saveTestResultBtn);
                _copyToClipboardBtn.IsEnabled = true;
                _Reset_Color(_copyToClipboardBtn);
                _reLuanchTestBtn.IsEnabled = true;
                _Reset_Color(_reLuanchTestBtn);
                _viewDetailBtn.IsEnabled = false;
                _viewDetailBtn.Opacity = 0.25;

                // update the Test Result Summary after the completion of the Test
                var DisplayableTestListSortByGroup = _engine.DisplayableTestList(SortType.ByGroup);
                var numAll = DisplayableTestListSortByGroup.CountTest();

                NumTestPanel.Visibility = Visibility.Visible;
                _lblNumAll.Content = numAll;

                _lblNumPass.Content = Test.numPass.ToString();
                _lblNumAlert.Content = Test.numAlert.ToString();
                _lblNumWarning.Content = Test.numWarning.ToString();
                _lblNumFail.Content = Test.numFail.ToString();
                _lblNumInfo.Content = Test.numInfo.ToString();

                if (e.IsCalcel == true)
                {
                    // On a cancelled run, tests that never reported count as Unknown, taken as
                    // whatever the other five counters leave over. For example, 20 tests with 8
                    // Pass, 1 Alert, 0 Fail, 2 Info and 1 Warning show 8 Unknown.
                    _lblNumUnknown.Content = numAll - Test.numPass - Test.numAlert - Test.numFail - Test.numInfo - Test.numWarning;
                }
                else
                {
                    _lblNumUnknown.Content = Test.numUnknown.ToString();
                }

                // After each run the All filter is shown as selected.
                _Set_Border(_tbNumAll);

                if (Test.numFail > 0)
                {
                    if (SystemTestProxy.Instance.SystemTestRunningMode == SystemTestMode.SystemTestForFXT)
                    {
                        _lblStoptext.Text = Messages.Messages.messageDescription0_MSG + "\n" + Messages.Messages.messageDescription1_Fxt_MSG;
                    }
                    else
                    {
                        _lblStoptext.Text = Messages.Messages.messageDescription0_MSG + "\n" + Messages.Messages.messageDescription1_MSG;
                    }
                }

                // The Test counters are static and are only read above. Zeroing them here, after
                // the labels have been filled, makes the next run start from zero. Moving this
                // block earlier would show zeros.
                Test.numAlert = 0;
                Test.numFail = 0;
                Test.numInfo = 0;
                Test.numPass = 0;
                Test.numWarning = 0;
                Test.numUnknown = 0;

                this.Cursor = Cursors.Arrow;
            }));
        }

        private void OnInitBootstrapCompleteEventRaised(object sender, EventArgs e)
        {
            if (sender != _engine)
            {
                return;
            }

            // The data center is read from configuration only when none is set yet. It is stored
            // upper-cased and shown on the UI thread.
            if (string.IsNullOrEmpty(SystemTestProxy.Instance.DataCenter))
            {
                string dataCenter = Kobra.GetKobraConfigPropertyValue("Rde_sso_data_center");

                this.Dispatcher.Invoke(new Action(() =>
                {
                    SystemTestProxy.Instance.DataCenter = dataCenter.ToUpper();
                    this._lblUpdateSite.Text = SystemTestProxy.Instance.DataCenter;
                    this._lblMyHomeSite.Text = Messages.Messages.messageDescriptionDataCenter_MSG;
                }));
            }
        }

        private void OnInitRealtimeCompleteEventRaised(object sender, EventArgs e)
        {
            if (sender != _engine)
            {
                return;
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                this._viewDetailBtn.IsEnabled = true;
                this._viewDetailBtn.Opacity = 1;
                this.Cursor = Cursors.Arrow;
            }));
        }

        private void EndProgress(DisplayableList resultSortByStatus, DisplayableList resultSortByGroup)
        {
            _progressBarContainer.Visibility = Visibility.Collapsed;

            // Render based on user specific sort type
            Render((_currentSortType == SortType.ByGroup) ? resultSortByGroup : resultSortByStatus);
        }

        // Keep track of ScrollViewer Offsets
        private Point capturePoint { get; set; }
        private double capturedVerticalOffset { get; set; }

        private void _scrlVwr_PreviewMouseWheel_1(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer backgroundScrollViewer = (ScrollViewer)sender;

            // This remembers the viewer so _Set_Border and _Reset_Border can scroll it to the top.
            // It stays null until the user has scrolled with the wheel or keys once.
            _scvViewer = backgroundScrollViewer;

            // One wheel notch usually gives a Delta of 120, so the offset moves by 120 units.
            // Marking the event handled keeps the inner controls from scrolling as well.
            backgroundScrollViewer.ScrollToVerticalOffset(backgroundScrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void _scrlVwr_PreviewKeyDown_1(object sender, KeyEventArgs e)
        {
            ScrollViewer backgroundScrollViewer = (ScrollViewer)sender;
            _scvViewer = backgroundScrollViewer;

            switch (e.Key)
            {
                case Key.Home:
                    backgroundScrollViewer.ScrollToTop();
                    break;
                case Key.End:
                    backgroundScrollViewer.ScrollToBottom();
                    break;
                case Key.Up:
                    // Arrow keys move by KEYSCROLLDELTA, which is 10 units. Left and Right are
                    // deliberately left with no action.
                    backgroundScrollViewer.ScrollToVerticalOffset(backgroundScrollViewer.VerticalOffset - KEYSCROLLDELTA);
                    break;
                case Key.Down:
                    backgroundScrollViewer.ScrollToVerticalOffset(backgroundScrollViewer.VerticalOffset + KEYSCROLLDELTA);
                    break;
                case Key.PageUp:
                    backgroundScrollViewer.PageUp();
                    break;
                case Key.PageDown:
                    backgroundScrollViewer.PageDown();
                    break;
                case Key.Right:
                    break;
                case Key.Left:
                    break;
            }
        }

        /// <summary>
        /// Set border colour for selected label
        /// </summary>
        /// <param name="label">Selected label</param>
        private void _Set_Border(Label label)
        {
            // Besides drawing the border, this scrolls the list to the top, so every filter click
            // starts at the first result.
            label.BorderThickness = new Thickness(1);
            label.BorderBrush = Brushes.Orange;
            // Auto scroll test results to top after sort
            if (_scvViewer != null)
            {
                _scvViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// Reset label border
        /// </summary>
        /// <param name="label">Selected label</param>
        private void _Reset_Border(Label label)
        {
            label.BorderThickness = new Thickness(0);
            label.BorderBrush = null;
            // Auto scroll test results to top after sort
            if (_scvViewer != null)
            {
                _scvViewer.ScrollToTop();
            }

        }

        /// <summary>
        /// Change colour of the highlighted summary
        /// </summary>
        /// <param name="label">label</param>
        private void _Set_Color(Label label)
        {
            if (label.IsEnabled)
                label.Foreground = System.Windows.Media.Brushes.Orange;
        }

        /// <summary>
        /// Changes the color of the normal summary.
        /// </summary>
        /// <param name="label">label</param>
        private void _Reset_Color(Label label)
        {
            if (label.IsEnabled)
                label.Foreground = System.Windows.Media.Brushes.White;
        }

        /// <summary>
        /// change the color of the button on mouse over
        /// </summary>
        /// <param name="txt"></param>
        private void _Set_Color(TextBlock txt)
        {
            if (txt.IsEnabled)
                txt.Foreground = System.Windows.Media.Brushes.Orange;
        }
        /// <summary>
        /// reset the color of the button on mouse leave
        /// </summary>
        /// <param name="txt"></param>
        private void _Reset_Color(TextBlock txt)
        {
            // A disabled button is shown in gray, so enabling or disabling has to be followed by a
            // call to this to refresh the color.
            if (txt.IsEnabled)
            {
                txt.Foreground = System.Windows.Media.Brushes.White;
            }
            else
            {
                txt.Foreground = System.Windows.Media.Brushes.Gray;
            }
        }

        /// <summary>
        /// All Sort.
        /// </summary>
        private void _NumAll_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Choosing All clears every status flag and border before the full list is rendered
            // again.
            _Reset_Border(_tbNumAlert);
            _Reset_Border(_tbNumFail);
            _Reset_Border(_tbNumPass);
            _Reset_Border(_tbNumUnknown);
            _Reset_Border(_tbNumWarning);
            _Reset_Border(_tbNumInfo);

            // Reset all the buttons bool value 
            TestsView.NumPassSelected = false;
            TestsView.NumAlertSelected = false;
            TestsView.NumWarningSelected = false;
            TestsView.NumFailSelected = false;
            TestsView.NumInfoSelected = false;
            TestsView.NumUnknownSelected = false;

            _Set_Border(_tbNumAll);
            Render((_currentSortType == SortType.ByGroup) ? _engine.DisplayableTestList(SortType.ByGroup) : _engine.DisplayableTestList(SortType.ByStatus));
        }

        /// <summary>
        /// Test Result Filter - Getting the rendered List and sort it based on the selected Test Status
        /// </summary>
        private void _NumPass_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // initially sorting based on Group.
            _Reset_Border(_tbNumAll);

            // If the Test Result Summary Click event is triggered once, then set the bool true else false
            TestsView.NumPassSelected = !TestsView.NumPassSelected;
            // Each status label toggles its own flag. The list is then rebuilt from the engine's
            // status view, which uses those static flags.
            if (TestsView.NumPassSelected)
            {
                _Set_Border(_tbNumPass);
            }
            else
            {
                _Reset_Border(_tbNumPass);
            }
            // Get from the Render List and sort based on the Test Status
            Render(_engine.DisplayableTestListByStatus());
        }

        /// <summary>
        /// Test Result Filter - Getting the rendered List and sort it based on the selected Test Status
        /// </summary>
        private void _NumAlert_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // initially sorting based on Group.
            _Reset_Border(_tbNumAll);

            // If the Test Result Summary Click event is triggered once, then set the bool true else false
            TestsView.NumAlertSelected = !TestsView.NumAlertSelected;
            if (TestsView.NumAlertSelected)
            {
                _Set_Border(_tbNumAlert);
            }
            else
            {
                _Reset_Border(_tbNumAlert);
            }
            // Get from the Render List and sort based on the Test Status
            Render(_engine.DisplayableTestListByStatus());
        }

        /// <summary>
        /// Test Result Filter - Getting the rendered List and sort it based on the selected Test Status
        /// </summary>
        private void _NumWarning_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // initially sorting based on Group.
            _Reset_Border(_tbNumAll);

            // If the Test Result Summary Click event is triggered once, then set the bool true else false
            TestsView.NumWarningSelected = !TestsView.NumWarningSelected;
            if (TestsView.NumWarningSelected)
            {
                _Set_Border(_tbNumWarning);
            }
            else
            {
                _Reset_Border(_tbNumWarning);
            }
            // Get from the Render List and sort based on the Test Status
            Render(_engine.DisplayableTestListByStatus());

        }

        /// <summary>
        /// Test Result Filter - Getting the rendered List and sort it based on the selected Test Status
        /// </summary>
        private void _NumFail_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // initially sorting based on Group.
            _Reset_Border(_tbNumAll);

            // If the Test Result Summary Click event is triggered once, then set the bool true else false
            TestsView.NumFailSelected = !TestsView.NumFailSelected;
            if (TestsView.NumFailSelected)
            {
                _Set_Border(_tbNumFail);
            }
            else
            {
                _Reset_Border(_tbNumFail);
            }
            // Get from the Render List and sort based on the Test Status
            Render(_engine.DisplayableTestListByStatus());
        }

        /// <summary>
        /// Test Result Filter - Getting the rendered List and sort it based on the selected Test Status
        /// </summary>
        private void _NumInfo_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // initially sorting based on Group.
            _Reset_Border(_tbNumAll);

            // If the Test Result Summary Click event is triggered once, then set the bool true else false
            TestsView.NumInfoSelected = !TestsView.NumInfoSelected;
            if (TestsView.NumInfoSelected)
            {
                _Set_Border(_tbNumInfo);
            }
            else
            {
                _Reset_Border(_tbNumInfo);
            }
            // Get from the Render List and sort based on the Test Status
            Render(_engine.DisplayableTestListByStatus());
        }

        /// <summary>
        /// Test Result Filter - Getting the rendered List and sort it based on the selected Test Status
        /// </summary>
        private void _NumUnknown_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // initially sorting based on Group.
            _Reset_Border(_tbNumAll);

            // If the Test Result Summary Click event is triggered once, then set the bool true else false
            TestsView.NumUnknownSelected = !TestsView.NumUnknownSelected;
            if (TestsView.NumUnknownSelected)
            {
                _Set_Border(_tbNumUnknown);
            }
            else
            {
                _Reset_Border(_tbNumUnknown);
            }
            // Get from the Render List and sort based on the Test Status
            Render(_engine.DisplayableTestListByStatus());
        }

        /// <summary>
        /// Mouse Hover event that highlights the summary test status based on the mouse enter and mouse leave event
        /// </summary>
        private void _Summary_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // avoid to mis-trigger to mouseEvent when loadComplete
            if (this.Cursor == Cursors.Wait)
            {
                return;
            }

            this.Cursor = Cursors.Hand;
            if (sender.GetType() == typeof(Label))
            {
                _Set_Color((Label)sender);
            }
        }

        /// <summary>
        /// Changes back to normal color when the mouse leaves the sent test summary
        /// </summary>
        private void _Summary_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // avoid to mis-trigger to mouseEvent when loadComplete
            if (this.Cursor == Cursors.Wait)
            {
                return;
            }

            this.Cursor = Cursors.Arrow;
            if (sender.GetType() == typeof(Label))
            {
                _Reset_Color((Label)sender);
            }
        }

        /// <summary>
        /// Method to Rerun the Test - First reset the UI elements based on the Mousecick event, then invokes the Engines Test Execution method
        /// </summary>
        public void ReRunTest()
        {
            // Set to display All as default when re run test
            _Set_Border(_tbNumAll);
            _Reset_Border(_tbNumAlert);
            _Reset_Border(_tbNumFail);
            _Reset_Border(_tbNumPass);
            _Reset_Border(_tbNumUnknown);
            _Reset_Border(_tbNumWarning);
            _Reset_Border(_tbNumInfo);

            // Reset all the buttons bool value 
            TestsView.NumPassSelected = false;
            TestsView.NumAlertSelected = false;
            TestsView.NumWarningSelected = false;
            TestsView.NumFailSelected = false;
            TestsView.NumInfoSelected = false;
            TestsView.NumUnknownSelected = false;

            // Show DataCenter when Re-running th test
            if (!string.IsNullOrEmpty(SystemTestProxy.Instance.DataCenter))
                this._lblUpdateSite.Text = SystemTestProxy.Instance.DataCenter;
            else
            {
                this._lblMyHomeSite.Text = ""; // nothing
                this._lblUpdateSite.Text = ""; // nothing
            }

            EventHandler<TestCompleteEventArgs> onTestCompleteEventHandler = null; // unused for now.

            // Create the testresultwatchdog.xml file at the start of the test.
            TestResultWatchDog.Instance.CreateTestResultWatchdogFile();

            // Re-Launch
            this.RunTestEngine(onTestCompleteEventHandler);
        }

        /// <summary>
        /// Method to Strip HTML from the Test Result
        /// </summary>
        public static string StripHTML(string HTMLText)
        {
            Regex reg = new Regex("<[^>]+>", RegexOptions.IgnoreCase);
            return reg.Replace(HTMLText, "");
        }

        private void OnSendMail(object sender, RoutedEventArgs e)
        {
            SendByEMail();
        }

        private void OnSaveTestResults(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog opens in the log folder, with a file name the engine proposes.
                // RestoreDirectory keeps the process working directory unchanged.
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
                {
                    InitialDirectory = SystemTestProxy.Instance.EikonDMInfo.LogPath,
                    RestoreDirectory = true,
                    FileName = _engine.GenerateSaveTestResultFileName(),
                    Filter = "XML Document (*.xml)|*.xml"
                };

                // Get Save File Path
                if (dlg.ShowDialog() == true)
                {
                    // Save File
                    _engine.SaveTestResult(dlg.FileName);
                }
            }
            catch (Exception exc)
            {
                // Any failure while picking the file or saving is logged in full and shown to the
                // user as a short message.
                Logger.Error("[Testview] OnSaveTestResults() error, " + exc.Message);
                Logger.Error("Error Detail: " + exc.ToString());
                MessageBox.Show("Cannot save test result");
            }
        }

        private void OnReLaunch(object sender, RoutedEventArgs e)
        {
            // return to false when start run test by re-launch
            Engine.CancelByUser = false;

            // Reset all the Buttons to have false property
            _saveTestResultBtn.IsEnabled = false;
            _Reset_Color(_saveTestResultBtn);
            _copyToClipboardBtn.IsEnabled = false;
            _Reset_Color(_copyToClipboardBtn);
            _reLuanchTestBtn.IsEnabled = false;
            _Reset_Color(_reLuanchTestBtn);
            _viewDetailBtn.IsEnabled = true;
            _viewDetailBtn.Opacity = 1;

            // This will remove the previous unable to complete message on stop text
            _lblStoptext.Text = "";

            // This will release the datacenter status from stop message
            _lblUpdateSite.Text = "";

            // This will reset the progress bar to "Initializing" message on canceled test
            _progressBarText.Content = Messages.Messages.Initializing_MSG;

            // Reset the visibility of sentTestResult to hidden
            this._txbSentTestResult.Visibility = Visibility.Hidden;

            // Set the Mouse Cursor back to default state
            this.Cursor = Cursors.Arrow;

            this.ReRunTest();
        }

        /// <summary>
        /// Copy To ClipBoard method 
        /// </summary>
        private void OnCopyToClipboard(object sender, RoutedEventArgs e)
        {
            Logger.Enter("[CopyToClipboard]");
            // The clipboard report and the e-mail report are written to the same TestResult.html
            // in the log folder, each call overwriting the file.
            string reportFilePath = Path.Combine(SystemTestProxy.Instance.EikonDMInfo.LogPath, "TestResult.html");
            Logger.Trace("[CopyToClipboard] reportFilePath: [{0}]", reportFilePath);

            // Get test result
            XDocument xdoc = _engine.TestResultXML();
            bool bCreateReport = false;

            // Create html report file            
            bCreateReport = XMLTools.TransformTestResultToReport(xdoc, reportFilePath);

            if (bCreateReport == true)
            {
                Logger.Trace("[CopyToClipboard] Getting html content to clipboard");
                string _htmlReportContents = File.ReadAllText(reportFilePath);
                // This expects the generated report to contain a literal "<body>" and "</body>".
                // Only the text between them is kept.
                string[] _htmlReportContentsXml = Regex.Split(_htmlReportContents, "<body>");
                string[] _htmlReportContentsXmlBody = Regex.Split(_htmlReportContentsXml[1], "</body>");
                string _bodyReportContents = _htmlReportContentsXmlBody[0];

                // Line breaks and cell ends become newlines before the tags are stripped. After
                // stripping, each cell stands on its own line.
                _bodyReportContents = _bodyReportContents.Replace("<br />", "\n");
                _bodyReportContents = _bodyReportContents.Replace("</td>", "\n");
                // Entities are decoded here, so that "&amp;" in a group name reads as "&" for the
                // "Certificates & Registry Keys" heading below.
                _bodyReportContents = WebUtility.HtmlDecode(_bodyReportContents);
                // The class name sits inside a tag. Replacing it with text that closes that tag
                // and opens a new one puts the dashed rule outside any tag, so it survives
                // StripHTML. The column names below use the same trick for their bracketed labels.
                _bodyReportContents = _bodyReportContents.Replace("groupTitle1", "\">\n---------------------------------------\n<\"");
                _bodyReportContents = _bodyReportContents.Replace(">Prerequisites", ">Prerequisites\n---------------------------------------");
                _bodyReportContents = _bodyReportContents.Replace(">Information", ">Information\n---------------------------------------");
                _bodyReportContents = _bodyReportContents.Replace(">Network", ">Network\n---------------------------------------");
                _bodyReportContents = _bodyReportContents.Replace(">Certificates & Registry Keys", ">Certificates & Registry Keys\n---------------------------------------");
                _bodyReportContents = _bodyReportContents.Replace("colTitle", "\">[Description] <\"");
                _bodyReportContents = _bodyReportContents.Replace("colRecommendation", "\">[Recommendation] <\"");
                _bodyReportContents = _bodyReportContents.Replace("colValue", "\">[Value] <\"");

                _bodyReportContents = StripHTML(_bodyReportContents);

                // Label-only lines are removed in place. i is stepped back after each RemoveAt so
                // the line that moved into slot i is still checked.
                List<string> lines = new List<string>(_bodyReportContents.Split('\n'));
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].Equals("[Description] "))
                    {
                        lines.RemoveAt(i);
                        i--;
                        continue;
                    }
                    else if (lines[i].Equals("[Recommendation] "))
                    {
                        lines.RemoveAt(i);
                        i--;
                        continue;
                    }
                    else if (lines[i].Contains("[Value]"))
                    {
                        lines.RemoveAt(i);
                        i--;
                        continue;
                    }
                    // Leading spaces are removed one at a time, so the status words below compare
                    // exactly.
                    while (lines[i].IndexOf(' ') == 0)
                    {
                        lines[i] = lines[i].Substring(1);
                    }
                    // Before a status word, a blank line is added after the preceding line unless
                    // it is already empty. The line right after the status is dropped.
                    if (lines[i].Equals("Pass") || lines[i].Equals("Info") || lines[i].Equals("Fail") || lines[i].Equals("Alert") || lines[i].Equals("Warning") || lines[i].Equals("Unknown"))
                    {
                        if(!lines[i - 1].Equals(""))
                            lines[i - 1] += "\r\n";
                        if (i + 1 < lines.Count)
                            lines.RemoveAt(i + 1);
                    }
                }
                // The lines are joined with CRLF so the text pastes as separate lines on Windows.
                _bodyReportContents = string.Join("\r\n", lines);
                _bodyReportContents = _bodyReportContents.Trim();

                try
                {
                    // SetText can throw while another process holds the clipboard. That case is
                    // logged and reported instead of escaping the handler.
                    System.Windows.Clipboard.SetText(_bodyReportContents);
                }
                catch (Exception exc)
                {
                    Logger.Warning("OnCopyToClipboard() - Cannot copy test results to clipboard.  Exception Message: {0}. Inner Exception: {1}.",
                        exc.Message,
                        exc.InnerException == null ? "None" : exc.InnerException.Message);

                    EikonMessageBox.Show(this, "Clipboard is not available at the moment, please try again later.", "Clipboard is not available at the moment.", MessageBoxButton.OK);
                }
            }
            else
            {
                Logger.Error("[CopyToClipboard] Cannot create html report");
                EikonMessageBox.Show(this, "An error occurred while trying to create test report, please try again later.", "Error Creating Test Report", MessageBoxButton.OK);
            }

            Logger.Leave("[CopyToClipboard]");
        }

        private void btnViewDetail_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor set here suppresses hover effects until completion restores the
            // arrow.
            this.Cursor = Cursors.Wait;
            this._viewDetailBtn.IsEnabled = false;
            this._viewDetailBtn.Opacity = 0.25;
            this.Focus();
            // The flag is static, so it is set before Cancel and is then visible to the completion
            // handler.
            Engine.CancelByUser = true;
            _progressBarText.Content = Messages.Messages.Uninitializing_MSG;
            // Stop Wait Event Handling Process in Engine
            _engine.Cancel();

            _lblStoptext.Text = Messages.Messages.messageStop_UnableToComplete;
        }

        /// <summary>
        /// Send By Email method
        /// </summary>
        private void SendByEMail()
        {
            try
            {
                Logger.Enter("[SendByEMail]");
                string reportFilePath = Path.Combine(SystemTestProxy.Instance.EikonDMInfo.LogPath, "TestResult.html");
                Logger.Trace("[SendByEMail] reportFilePath: [{0}]", reportFilePath);

                // Get test result
                XDocument xdoc = _engine.TestResultXML();
                bool bCreateReport = false;

                // Create html report file            
                bCreateReport = XMLTools.TransformTestResultToReport(xdoc, reportFilePath);

                if (bCreateReport == true)
                {
                    Logger.Trace("[SendByEMail] Getting status subject");
                    string status = "";

                    // The subject status takes the worst case: any fail gives "Failed", otherwise
                    // any warning or alert gives "Warnings", and anything else, including no test
                    // cases at all, gives "Passed".
                    if (GetTestsCounter(xdoc, "//testCase[valid='fail']") > 0)
                    {
                        status = "Failed";
                    }
                    else if (GetTestsCounter(xdoc, "//testCase[valid='warning' or valid='alert']") > 0)
                    {
                        status = "Warnings";
                    }
                    else
                    {
                        status = "Passed";
                    }

                    string localDateTime = GetTestsValue(xdoc, "//localDateTime");

                    if (string.IsNullOrEmpty(localDateTime))
                    {
                        // When the result has no timestamp, the local time is used in the form
                        // yyyy-MM-ddTHH:mm:ss followed by the UTC offset as +hh:mm.
                        localDateTime = DateTime.Now.ToString(@"yyyy\-MM\-dd\THH\:mm\:sszzz");
                    }

                    string hostName = GetTestsValue(xdoc, "//testCase[title='Computer Name:']/value");
                    // When the result lacks a computer name, the BIOS host name is used instead.
                    hostName = string.IsNullOrEmpty(hostName) ? ComputerInfoUtils.GetBiosHostName() : hostName;

                    string osInfo = GetTestsValue(xdoc, "//testCase[title='Operating System:']/description");

                    // GetTestsValue returns "" rather than null when nothing matches. The OS part
                    // is then empty and the subject ends with "()".
                    string subject = string.Format(@"[System Test: {0}] at {1} on computer {2} ({3})", status, localDateTime, hostName, (osInfo == null) ? "" : osInfo.Trim());

                    Logger.Trace("[SendByEMail] subject: [{0}]", subject);

                    // The generated HTML file is passed along as the report for the mail.
                    MailAPI email = new MailAPI("", "", subject, reportFilePath);

                    if (!email.Start())
                    {
                        Logger.Error("[SendByEMail] Cannot send Email");
                        MessageBox.Show("Cannot send Email");
                    }
                }
                else
                {
                    Logger.Error("[SendByEMail] Cannot create html report");
                    MessageBox.Show("Cannot create html report");
                }

                Logger.Leave("[SendByEMail]");
            }
            catch (Exception ex)
            {
                Logger.Error("[SendByEMail] Error while trying to send mail. " + ex.ToString());
                MessageBox.Show("Cannot create html report");
            }
        }

        /// <summary>
        /// TestResult xml to generate properties
        /// </summary>
        private int GetTestsCounter(XDocument xdoc, string filterExpression)
        {
            // This counts every element matching the expression, and gives 0 for no match.
            return xdoc.XPathSelectElements(filterExpression).Count();
        }

        /// <summary>
        /// TestResult xml to generate properties
        /// </summary>
        private string GetTestsValue(XDocument xdoc, string filterExpression)
        {
            // Only the first match is taken. Later matches are ignored.
            XElement xml = xdoc.XPathSelectElement(filterExpression);
            if (xml != null)
            {
                return xml.Value;
            }
            else
            {
                return "";
            }
        }

        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            // avoid to mis-trigger to mouseEvent when loadComplete
            if (this.Cursor == Cursors.Wait)
            {
                return;
            }

            // These handlers already run on the UI thread, so Invoke runs the action directly.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Hand;
                if (sender.GetType() == typeof(TextBlock))
                {
                    _Set_Color((TextBlock)sender);
                }
            }));
        }

        private void TextBlock_MouseLeave_1(object sender, MouseEventArgs e)
        {
            // avoid to mis-trigger to mouseEvent when loadComplete
            if (this.Cursor == Cursors.Wait)
            {
                return;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Arrow;
                if (sender.GetType() == typeof(TextBlock))
                {
                    _Reset_Color((TextBlock)sender);
                }
            }));
        }

        private void RichTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C is accepted with either Ctrl key and copies from the read-only box that
            // raised the event.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.C)
                || (Keyboard.IsKeyDown(Key.RightCtrl) && e.Key == Key.C))
            {
                RichTextBox richTextBox = sender as RichTextBox;
                richTextBox.Copy();
            }
        }

        private delegate void InvokeEndProgress(DisplayableList resultSortByStatus, DisplayableList resultSortByGroup);
        private delegate void InvokeProgress(string doing);
        private delegate void InvokeStartProgress(int totalSteps);
    }
}
