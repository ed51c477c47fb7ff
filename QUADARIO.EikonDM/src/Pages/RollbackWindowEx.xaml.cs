/*
 * Shows a dialog while a command runs on a background task, and lets that task pause for the
 * user's answer when a step fails. Display starts the command's Execute on a worker task while
 * ShowDialog blocks the UI thread. The command calls back into the progress, message, failure and
 * finish methods, which change the UI through Dispatcher.Invoke. ShouldContinueWhenFailed parks
 * the worker on an AutoResetEvent until Exit or Continue signals it. Closing is cancelled while
 * finishFlag is false, so the window closes only after Exit_Click, FinishExecution or the CLOSE
 * data key has set it. A timer rotates the slide image until FinishExecution disables it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using QUADARIO.EikonDM.Data;
using System.ServiceProcess;
using QUADARIO.SystemTest;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Wraps a DisplayableList in a CollectionViewSource so that XAML bindings can get a view over
    /// the list through the TestResults property.
    /// </summary>
    internal class ViewModelEx
    {
        public CollectionViewSource TestResults { get; set; }

        public ViewModelEx(DisplayableList data)
        {
            TestResults = new CollectionViewSource { Source = data };
        }
    }

    public partial class RollbackWindowEx : Window, IEikonDMWindow
    {
        private IEikonDM theEikonDM;
        /// <summary>
        /// Starts at -2 in the constructor and is replaced by the command's return value when the
        /// worker task finishes; GetExitCode reads it after Display returns.
        /// </summary>
        int ExitCode;
        private QUADARIO.EikonDM.Command.ICommand theCommand;

        public RollbackWindowEx()
        {
            this.ExitCode = -2;
            // Step numbers are 1-based; the progress formulas subtract 1 so that step 1 starts at
            // zero. StartProcessing overwrites this value.
            this._currentStep = 1;
            this.shouldContinue = true;
            // Created unsignalled, so a worker that reaches WaitOne in ShouldContinueWhenFailed
            // stays blocked until Exit_Click or ContinueButton_Click calls Set.
            this.theEvent = new AutoResetEvent(false);
            // These fixed margins are reused by CheckProcess and FinishExecution to place Exit and
            // Continue side by side or alone.
            this.marginButtonLeft = new System.Windows.Thickness(325, 408, 0, 0);
            this.marginButtonLeftwithProcess = new System.Windows.Thickness(207, 408, 0, 0);
            this.marginButtonRight = new System.Windows.Thickness(443, 408, 40, 0);
            this.marginProcess = new System.Windows.Thickness(57, 190, 57, 65);
            // Top-level Information lines in the details panel are drawn with this brush; nested
            // lines are gray instead.
            this.brush = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
            this.brush2 = new BrushConverter().ConvertFromString("#353535") as SolidColorBrush;
            this.brush3 = new BrushConverter().ConvertFromString("#F1F1F1") as SolidColorBrush;
            InitializeComponent();

            // init progress bar
            this.theProgressBar.Value = 0;//Value need to reset,after restart,value still lastest
            this.theProgressText.Visibility = System.Windows.Visibility.Visible;
            this.theProgressBar.Visibility = System.Windows.Visibility.Hidden;

            // Lets the user drag the window by pressing the left mouse button anywhere on it.
            this.MouseLeftButtonDown += delegate
            {
                this.DragMove();
            };
            // System.Timers.Timer raises Elapsed on a thread-pool thread every 6000 ms, so
            // timer_Elapsed has to marshal the image change onto the dispatcher.
            timer = new System.Timers.Timer(6000);
            timer.Start();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ClosedWindow);
            // XAML bindings resolve against the window's own properties.
            this.DataContext = this;
        }
        private bool finishFlag = false;
        /// <summary>
        /// Cancels every close request, including the title-bar button and Alt+F4, until finishFlag
        /// is set. Without this the user could close the dialog while the worker is still running
        /// or is blocked on theEvent.
        /// </summary>
        public void ClosedWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.finishFlag)
            {
                e.Cancel = true;
            }
        }
        private int picNumber = 0;
        private System.Timers.Timer timer;

        private System.Windows.Thickness marginButtonLeft;
        private System.Windows.Thickness marginButtonLeftwithProcess;
        private System.Windows.Thickness marginButtonRight;
        private System.Windows.Thickness marginProcess;
        private void LoadImage()
        {
            // Cycles through the slide numbers 2 to 6. Traced from 0: 0→2, 2→4, 4→6, 6→3 (6%5=1,
            // +2), 3→5, 5→2 (5%5=0, +2), and then the cycle repeats.
            picNumber = picNumber % 5 + 2;
            Uri uri = new Uri(string.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide0{0}.png", picNumber));
            this.AdsImage.Source = new BitmapImage(uri);
        }
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => { LoadImage(); }));
        }

        public int GetExitCode()
        {
            return this.ExitCode;
        }

        /// <summary>
        /// Execute runs on a worker task while ShowDialog blocks here until the window closes.
        /// WaitAll then waits for the command to return, so ExitCode holds its result when Display
        /// returns. Initialize must be called first: if theCommand is null, the task faults and
        /// WaitAll throws an AggregateException.
        /// </summary>
        public void Display()
        {
            Task task = Task.Factory.StartNew(() => this.ExitCode = theCommand.Execute(this.theEikonDM,this));
            this.ShowDialog();
            Task.WaitAll(task);
        }

        /// <summary>
        /// Stores the controller and the command that Display will run. It hides the finish buttons
        /// until FinishExecution shows them, and labels the details expander according to whether
        /// it is expanded.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM, QUADARIO.EikonDM.Command.ICommand command)
        {
            this.theEikonDM = theEikonDM;
            theCommand = command;
            this.ExitButton.Visibility = System.Windows.Visibility.Hidden;
            this.StartProduct.Visibility = System.Windows.Visibility.Hidden;
            if (this.ShowDetails.IsExpanded == true)
            {
                this.ShowDetailTextBlock.Text = this.theEikonDM.GetMessage("InstallationHideDetails_MSG");
            }
            else
            {
                this.ShowDetailTextBlock.Text = this.theEikonDM.GetMessage("InstallationShowDetails_MSG");
            }
        }

        int _allTotalSteps;
        int _currentStep;

        int progressLevel = 0;

        bool shouldContinue;

        AutoResetEvent theEvent;

        private bool toSwitchLater = false;

        /// <summary>
        /// Sets shouldContinue to false so that a worker waiting in ShouldContinueWhenFailed
        /// receives false. It sets finishFlag so that ClosedWindow lets the close go through. Set
        /// releases that worker. FinishExecution also calls this with null arguments when the error
        /// code is 10.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.shouldContinue = false;
            this.finishFlag = true;
            this.theEvent.Set();
            this.Close();
        }

        /// <summary>
        /// Runs on the worker thread. Two steps block it on theEvent until the user clicks Exit
        /// (the step returns false) or Continue (it returns true). DOWNLOAD_PACKAGE always returns
        /// false, and any other step name returns true. It must not run on the UI thread, because
        /// the buttons that signal the event are handled there.
        /// </summary>
        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {
            bool result = true;
            switch (stepName)
            {
                case "PREREQUISITES_CHECK":
                    // The default answer is to stop, so only ContinueButton_Click can turn the
                    // result into true.
                    this.shouldContinue = false;
                    // Reset discards a signal left over from an earlier click, so WaitOne waits
                    // for a fresh answer.
                    this.theEvent.Reset();
                    this.theEvent.WaitOne();
                    result = this.shouldContinue;
                    break;
                case "DOWNLOAD_PACKAGE":
                    result = false;
                    break;
                case "PROCESS_CHECK":
                    this.shouldContinue = false;
                    // CheckProcess uses a synchronous Invoke, so the process list and buttons are
                    // visible before the worker starts waiting.
                    this.CheckProcess();
                    this.theEvent.Reset();
                    this.theEvent.WaitOne();
                    result = this.shouldContinue;
                    break;
                default:
                    break;
            }
            return result;
        }

        public void CheckProcess()
        {
            // Replaces the progress view with the process panel and puts Exit and Continue next to
            // each other.
            Dispatcher.Invoke(new Action(() =>
            {
                this.ProcessPanel.Visibility = System.Windows.Visibility.Visible;
                this.theProgressBar.Visibility = System.Windows.Visibility.Hidden;
                this.ShowDetails.Visibility = System.Windows.Visibility.Hidden;
                this.AdsLabel.Visibility = System.Windows.Visibility.Hidden;
                this.ExitButton.Visibility = System.Windows.Visibility.Visible;
                this.ExitButton.Margin = marginButtonLeftwithProcess;
                this.ContinueButton2.Visibility = System.Windows.Visibility.Visible;
                this.myProcessUserControlView.RefreshProcessList();
            }));
        }

        /// <summary>
        /// Before the command finishes, this releases the waiting worker with a true answer. After
        /// FinishExecution has set finishFlag, the same button instead rechecks the running
        /// processes, which can finish the dialog again with a new error code.
        /// </summary>
        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.finishFlag)
            {
                ReCheckProcesses();
                return;
            }
            this.shouldContinue = true;
            this.theEvent.Set();
        }

        /// <summary>
        /// When setAsInformation is true, the message is also added to the details log.
        /// FinishExecution passes false, so its final status line shows only in the progress text.
        /// </summary>
        public void SetProgressText(string message, bool setAsInformation = true)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                this.theProgressText.Text = message;
                if (setAsInformation) this.Information(message);
            }));

        }

        /// <summary>
        /// Example with Maximum 100, _allTotalSteps 4, _currentStep 2, valueStep 1 and
        /// subtotalSteps 3: onceStepValue is 25 and currentValue is 25 + 1 × (25/3) ≈ 33.3.
        /// </summary>
        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
            //valueStep/subtotalSteps is a subProgressBar .
            //last step dosen't notify finish and progressBar should show all already finish except last step.
            //Eg:valueStep=1,subtotalSteps=3, 
            //(1/3)*(theProgressBar.Maximum / _allTotalSteps)+(_currentStep - 1) * (theProgressBar.Maximum / _allTotalSteps)
            Dispatcher.Invoke(new Action(() =>
            {
                // Clamps valueStep into the range 0 to subtotalSteps, so a sub-step never moves
                // the bar past the end of its own step.
                if (valueStep > subtotalSteps)
                {
                    valueStep = subtotalSteps;
                }
                else if (valueStep < 0)
                {
                    valueStep = 0;   //still to 0%
                }
                // This is double division, so it does not throw on zero. If _allTotalSteps is
                // still 0 and _currentStep is 1, the result is 0 × Infinity = NaN, and the last
                // branch leaves the bar unchanged. If subtotalSteps is 0, valueStep is clamped to
                // 0, giving 0 × Infinity = NaN, which is also skipped.
                double onceStepValue = theProgressBar.Maximum / _allTotalSteps;
                double currentValue = (_currentStep - 1) * (onceStepValue) + valueStep * (onceStepValue / subtotalSteps);

                if (currentValue > theProgressBar.Maximum)
                {
                    theProgressBar.Value = theProgressBar.Maximum;
                }
                else if (currentValue < theProgressBar.Minimum)
                {
                    theProgressBar.Value = theProgressBar.Minimum;
                }
                else if (!double.IsNaN(currentValue))
                {
                    theProgressBar.Value = currentValue;
                }
            }));
        }

        /// <summary>
        /// Records the step counts that SetProgressValueSubStep divides by, and moves the bar to
        /// the start of the current step. For example, step 3 of 4 with Maximum 100 gives 2 × 25 =
        /// 50.
        /// </summary>
        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                _allTotalSteps = totalSteps;
                _currentStep = currentStep;
                theProgressBar.Value = (currentStep - 1) * (theProgressBar.Maximum / (totalSteps));
            }));
        }


        /// <summary>
        /// Can be called from the worker or from ReCheckProcesses on the UI thread. finishFlag,
        /// errorCode and the timer are set before the dispatch, so Closing and
        /// ShowDetails_Collapsed see the final state. The branches are checked in order: pending
        /// switch-later first, then success (10 closes the window at once), then specific negative
        /// codes, then a generic failure.
        /// </summary>
        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            IMessagesManager msgMgr = Factory.ObjectProvider.GetInstance<IMessagesManager>();
            this.finishFlag = true;
            this.errorCode = errorCode;
            this.timer.Enabled = false;
            Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.AdsLabel.Visibility = Visibility.Hidden;
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.theProgressBar.Visibility = Visibility.Hidden;
                this.ShowDetails.Margin = new System.Windows.Thickness(60, 185, 60, 65);
                this.theProgressLabel.Height = 45;

                // toSwitchLater is set by the SWITCHLATER data key, or by ReCheckProcesses when
                // processes are still running. In that case the error code is ignored and the
                // process panel is shown with Exit, Close All and Continue.
                if (toSwitchLater)
                {
                    this.ProcessPanel.Margin = new System.Windows.Thickness(60, 190, 60, 65);
                    this.theProgressLabel.Height = 45;
                    this.SetProgressText(theEikonDM.GetMessage("CLOSE_PROCESS_ROLLBACK_MSG"), false);
                    this.AdsLabel.Visibility = Visibility.Hidden;
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ProcessPanel.Visibility = Visibility.Visible;
                    this.ExitButton.Margin = marginButtonLeft;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.CloseAllProcessesButton.Margin = marginButtonLeftwithProcess;
                    this.ContinueButton2.Visibility = Visibility.Visible;
                    this.ContinueButton2.Margin = marginButtonRight;
                    this.ContinueButton2.Focusable = true;
                    Keyboard.Focus(this.ContinueButton2);
                    return;
                }

                if (errorCode >= 0)
                {
                    this.ContinueButton2.Visibility = Visibility.Hidden;
                    Uri uri = new Uri(string.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide07.png"));
                    this.AdsImage.Source = new BitmapImage(uri);
                    this.AdsLabel.Visibility = Visibility.Visible;
                    this.ShowDetails.Visibility = Visibility.Visible;
                    // Code 10 closes the dialog directly through Exit_Click, which also releases
                    // any waiting worker with a false answer.
                    if (errorCode == 10)
                    {
                        this.Exit_Click(this, null);
                        return;
                    }
                    // For this configuration the version in the success message comes from
                    // MSIProductVersion. Otherwise it is read from the registration file and
                    // formatted as "{FriendlyVersionName} (v{ProductVersion})", and the Start
                    // button is offered next to Exit.
                    if (theEikonDM.PreEikon4Config.IsRollback)
                    {
                        this.SetProgressText(this.theEikonDM.GetMessage1("SUCCESS_INSTALL_MSG", new object[1] { this.theEikonDM.PreEikon4Config.MSIProductVersion }), false);
                        this.ExitButton.Margin = marginButtonRight;
                        this.ExitButton.Visibility = Visibility.Visible;
                        this.ExitButton.Focusable = true;
                        Keyboard.Focus(this.ExitButton);
                        return;
                    }
                    IPackageInstallationInfo packageInstallationInfo = Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    EikonDMProductInfomation eikonDmProductInfomation = EikonDMProductInfomation.InitializeFromRegFilePath(packageInstallationInfo.Path.EikonRegistrationFile, "");
                    string label = string.Format("{0} (v{1})", eikonDmProductInfomation.FriendlyVersionName, eikonDmProductInfomation.ProductVersion);
                    this.SetProgressText(this.theEikonDM.GetMessage1("SUCCESS_INSTALL_MSG", new object[1] { label }), false);
                    this.ExitButton.Margin = marginButtonLeft;
                    this.StartProduct.Visibility = Visibility.Visible;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.StartProduct.Focusable = true;
                    Keyboard.Focus(this.StartProduct);
                    return;
                }
                // Each known negative code shows its own message, if any, and offers only Exit.
                // The details panel is hidden because the message is the whole explanation.
                if (errorCode == -951)
                {
                    this.SetProgressText(msgMgr.GetMessage("NoBackup_MSG"), false);
                    this.theProgressBar.Visibility = Visibility.Hidden;
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.ExitButton.Focusable = true;
                    Keyboard.Focus(this.ExitButton);
                    return;
                }
                // These two codes share the same not-admin message.
                if (errorCode == -501 || errorCode == -954)
                {
                    this.SetProgressText(msgMgr.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"), false);
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.ExitButton.Focusable = true;
                    Keyboard.Focus(this.ExitButton);
                    return;
                }
                // No new text is set, so whatever progress text was last shown stays visible.
                if (errorCode == -950)
                {
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.ExitButton.Focusable = true;
                    Keyboard.Focus(this.ExitButton);
                    return;
                }
                if (errorCode == -801)
                {
                    this.SetProgressText(msgMgr.GetMessage("ERROR_WHILE_RERUN"), false);
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.ExitButton.Focusable = true;
                    Keyboard.Focus(this.ExitButton);
                    return;
                }
                // This sets the text directly instead of calling SetProgressText, so the message
                // is not logged and is shown even though the call is already inside the
                // dispatcher.
                if (errorCode == -10)
                {
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.ExitButton.Focusable = true;
                    Keyboard.Focus(this.ExitButton);
                    this.theProgressText.Text = theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG");
                    return;
                }
                // Any other negative code, such as -401 reaching here with toSwitchLater false,
                // ends with a generic failure. The details are expanded so that the logged
                // messages are visible.
                this.SetProgressText(this.theEikonDM.GetMessage("FAILED_ROLLBACK_MSG"), false);
                this.ShowDetails.IsExpanded = true;
                this.ShowDetails.Visibility = Visibility.Visible;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ExitButton.Focusable = true;
                Keyboard.Focus(this.ExitButton);
            }));

        }
        /// <summary>
        /// Stays 0 until FinishExecution stores the real code; ShowDetails_Collapsed checks it to
        /// decide whether to bring the slide back.
        /// </summary>
        private int errorCode;

        #region information messages

        public void Error(string message)
        {
            this.AddMessageToShowDetailsPanel(message, System.Windows.Media.Brushes.Red);
        }

        public void Warning(string message)
        {
            this.AddMessageToShowDetailsPanel(message, System.Windows.Media.Brushes.Yellow);
        }

        public void Information(string message)
        {
            // Messages at nesting level 0 use the light brush, and deeper levels are gray.
            this.AddMessageToShowDetailsPanel(message, progressLevel > 0 ? System.Windows.Media.Brushes.Gray : brush);
        }

        /// <summary>
        /// Whitespace-only messages are dropped. Each message becomes its own paragraph indented by
        /// progressLevel × 10, so level 2 gives 20 units of left padding. progressLevel is read
        /// when the dispatched action runs.
        /// </summary>
        private void AddMessageToShowDetailsPanel(string message, SolidColorBrush color)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }
                Paragraph newParagraph = new Paragraph();
                if (progressLevel > 0)
                {
                    newParagraph.Padding = new System.Windows.Thickness((progressLevel * 10), 0, 0, 0);
                }

                Run newRun = new Run(message);
                newRun.Foreground = color;
                newParagraph.Inlines.Add(newRun);
                this.DetailsInformation.Blocks.Add(newParagraph);
            }));

        }

        /// <summary>
        /// Start is only made visible on the success path, after finishFlag is set, so this Close
        /// is not cancelled.
        /// </summary>
        private void StartProduct_Click(object sender, RoutedEventArgs e)
        {
            this.theEikonDM.StartProductFromButton();
            this.Close();

        }

        private void ShowDetails_Expanded(object sender, RoutedEventArgs e)
        {
            this.ShowDetailTextBlock.Text = this.theEikonDM.GetMessage("InstallationHideDetails_MSG");
            this.AdsLabel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The slide comes back only when the progress bar is hidden and the error code is not
        /// negative. This also holds before FinishExecution runs, because errorCode starts at 0 and
        /// the bar starts hidden.
        /// </summary>
        private void ShowDetails_Collapsed(object sender, RoutedEventArgs e)
        {
            this.ShowDetailTextBlock.Text = this.theEikonDM.GetMessage("InstallationShowDetails_MSG");
            if (this.theProgressBar.Visibility == System.Windows.Visibility.Hidden && this.errorCode >= 0)
            {
                this.AdsLabel.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Takes string keys from the command; unknown keys are ignored. Keys that change the UI go
        /// through the dispatcher, while SWITCHLATER and ROLLBACK3X only set flags that are read
        /// later by FinishExecution and ReCheckProcesses.
        /// </summary>
        public void SetData(string name, object data)
        {

            switch (name)
            {
                case "EIKON_INFO":
                    IEikonDM _theEikonDM = data as IEikonDM;
                    if (_theEikonDM != null)
                    {
                        SetInstallationInfo(_theEikonDM);
                    }
                    break;
                case "SHOW_DETAILS":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        InstallationInfo.Visibility = System.Windows.Visibility.Hidden;
                        ShowDetails.Visibility = System.Windows.Visibility.Visible;
                        ShowDetails.IsExpanded = true;
                    }));

                    break;
                case "HIDE_DETAILS":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        InstallationInfo.Visibility = System.Windows.Visibility.Hidden;
                        ShowDetails.Visibility = System.Windows.Visibility.Hidden;
                        ShowDetails.IsExpanded = false;
                    }));
                    break;
                case "CLOSE":
                    // finishFlag has to be set first, or ClosedWindow would cancel this Close.
                    this.Dispatcher.Invoke(new Action(() => { finishFlag = true; Close(); }));
                    break;
                case "SHOW_PROGRESSBAR":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressBar.Visibility = System.Windows.Visibility.Visible;
                        // With the progress bar visible, the panels start 27 units lower (219
                        // instead of 192) so that they do not overlap it.
                        ShowDetails.Margin = new System.Windows.Thickness(49, 219, 37, 63);
                        InstallationInfo.Margin = new System.Windows.Thickness(49, 219, 37, 63);
                        ProcessPanel.Margin = new System.Windows.Thickness(49, 219, 37, 63);
                    }));
                    break;
                case "HIDE_PROGRESSBAR":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        ShowDetails.Margin = new System.Windows.Thickness(49, 192, 37, 63);
                        InstallationInfo.Margin = new System.Windows.Thickness(49, 192, 37, 63);
                        ProcessPanel.Margin = new System.Windows.Thickness(49, 192, 37, 63);
                    }));
                    break;
                case "PROCESS_RUNNING":
                    ReCheckProcesses();
                    break;
                case "SWITCHLATER":
                    this.toSwitchLater = true;
                    break;
                case "CONTINUE":
                    ReCheckProcesses();
                    break;
                case "ROLLBACK3X":
                    this.rollback3X = true;
                    break;
                case "HIDE_PROCESS_RUNNING":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ExitButton.Visibility = System.Windows.Visibility.Hidden;
                        ContinueButton2.Visibility = System.Windows.Visibility.Hidden;
                        ProcessPanel.Visibility = System.Windows.Visibility.Hidden;
                        ContinueButton2.Visibility = System.Windows.Visibility.Hidden;

                        ExitButton.Visibility = System.Windows.Visibility.Hidden;
                        AdsLabel.Visibility = System.Windows.Visibility.Visible;
                        theProgressBar.Visibility = System.Windows.Visibility.Visible;
                        theProgressText.Visibility = System.Windows.Visibility.Visible;
                    }));
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// When rollback3X is true, this only refreshes the list and, if the command has not
        /// finished, releases the worker as if Continue had been clicked. Otherwise it asks
        /// ISystemTool for running processes. An empty result finishes with code 0 (success); any
        /// result keeps the switch-later view by finishing with -401.
        /// </summary>
        private void ReCheckProcesses()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (rollback3X)
                {
                    this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                    this.ProcessPanel.Margin = new System.Windows.Thickness(60, 190, 60, 65);
                    this.myProcessUserControlView.RefreshProcessList();
                    if (!this.finishFlag)
                        this.ContinueButton_Click(null, null);
                    return;
                }
                // This runs inside a dispatcher action, so FinishExecution's own Invoke runs
                // inline on the UI thread.
                string runningProcesses = Factory.ObjectProvider.GetInstance<ISystemTool>().GetRunningProcesses(string.Empty, true, true);
                if (string.IsNullOrEmpty(runningProcesses))
                {
                    this.toSwitchLater = false;
                    this.ProcessPanel.Visibility = System.Windows.Visibility.Hidden;
                    this.FinishExecution(0, 0, 0);
                }
                else
                {
                    this.toSwitchLater = true;
                    this.myProcessUserControlView.RefreshProcessList();
                    this.FinishExecution(0, 0, -401);
                }
            }));
        }

        /// <summary>
        /// Each call appends another "name (version)" paragraph to InstallInformation; nothing is
        /// cleared beforehand.
        /// </summary>
        private void SetInstallationInfo(IEikonDM theEikonDM)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                this.InstallationInfo.Visibility = System.Windows.Visibility.Visible;
                String _theInstallationVersion = "";

                Paragraph newParagraph = new Paragraph();
                _theInstallationVersion = theEikonDM.ProductName + " " + "(" + theEikonDM.CurrentVersion + ")";
                Run newRun = new Run(_theInstallationVersion);
                newParagraph.Inlines.Add(newRun);
                this.InstallInformation.Blocks.Add(newParagraph);
            }));


        }

        #region Private Member Variables

        private SolidColorBrush brush;
        private SolidColorBrush brush2;
        private SolidColorBrush brush3;

        #endregion

        /// <summary>
        /// The nesting level sets both the indent and the colour of later detail messages. Each
        /// increase should be matched by a DecreaseProgressLevel call.
        /// </summary>
        public void IncreaseProgressLevel()
        {
            this.progressLevel++;
        }

        public void DecreaseProgressLevel()
        {
            // Never goes below zero, so an extra decrease has no effect.
            if (progressLevel > 0)
            {
                this.progressLevel--;
            }
        }

        #region Link click events

        /// <summary>
        /// Each link handler opens the matching link from the controller with IExplore.exe through
        /// systemUtilities.
        /// </summary>
        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.CustomerZoneLink);
        }

        private void MySolneto_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.MySolnetoLink);
        }
        private void Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.HelpLink);
        }

        private void ContactUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.ContactUsLink);

        }
        private void AboutUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.AboutUsLink);
        }


        #endregion

        /// <summary>
        /// The cursor is set on the whole window, so the hand remains until MouseLeave resets it.
        /// </summary>
        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Hand;
            }));
        }

        private void TextBlock_MouseLeave_1(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Arrow;
            }));
        }


        /// <summary>
        /// Closes the listed processes through the process view; the user then presses Continue to
        /// recheck.
        /// </summary>
        private void CloseAllProcesses_Click(object sender, RoutedEventArgs e)
        {
            myProcessUserControlView.KillAllProcesses();
        }


        /// <summary>
        /// Set through the ROLLBACK3X data key. When true, ReCheckProcesses skips its own process
        /// query and hands control back to the worker.
        /// </summary>
        public bool rollback3X { get; set; }
    }
}
