/*
 * Runs an uninstall command on a background task and shows its progress, prompts and final outcome
 * in a modal window. Display starts theCommand.Execute on a worker, passing the window itself, and
 * the public methods then change the UI through Dispatcher.Invoke so they can be called from that
 * worker. ShouldContinueWhenFailed parks the worker on theEvent until the Continue, Uninstall or
 * Exit handler stores an answer in shouldContinue and signals it. Closing is cancelled until
 * finishFlag is set by Exit_Click, FinishExecution or SetData("CLOSE"). Initialize must run before
 * Display, since Display uses theCommand and the handlers use theEikonDM.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;

using System.Windows.Documents;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace QUADARIO.EikonDM.Pages
{
    public partial class UninstallAddonWindowEx : Window, IEikonDMWindow, IUIObject
    {
        /// <summary>
        /// Source of localized messages, parameters, links and system utilities; assigned only in
        /// Initialize.
        /// </summary>
        private IEikonDM theEikonDM;
        /// <summary>
        /// Holds -2 until the command's Execute returns and its result is stored.
        /// </summary>
        private int ExitCode;
        private QUADARIO.EikonDM.Command.ICommand theCommand;
        /// <summary>
        /// Step count and current step that StartProcessing records and SetProgressValueSubStep
        /// reads to place the bar.
        /// </summary>
        private int _allTotalSteps;
        private int _currentStep;
        /// <summary>
        /// Nesting depth for details messages: each level adds 10 units of left padding and turns
        /// Information text gray; it never drops below zero.
        /// </summary>
        private int progressLevel;
        private string addonname;
        /// <summary>
        /// Answer returned by ShouldContinueWhenFailed; written by button handlers on the UI thread
        /// and read by the worker after theEvent is signalled.
        /// </summary>
        private bool shouldContinue;
        /// <summary>
        /// Starts unsignalled; as an AutoResetEvent it releases one waiting thread per Set and then
        /// resets itself.
        /// </summary>
        private AutoResetEvent theEvent;
        /// <summary>
        /// Button positions: Exit alone or Uninstall-paired on the left, Exit beside Continue when
        /// a process list is shown, and the right-hand slot.
        /// </summary>
        private Thickness marginButtonLeft;
        private Thickness marginButtonLeftwithProcess;
        private Thickness marginButtonRight;
        private SolidColorBrush brush;
        /// <summary>
        /// While false, every attempt to close the window is cancelled in ClosedWindow.
        /// </summary>
        private bool finishFlag;
        /// <summary>
        /// Selects the standalone messages and layout in FinishExecution; set from the "_execute"
        /// parameter or by SetData("UNINSTALLDFO").
        /// </summary>
        private bool isUninstallStandaloneDFO;


        public UninstallAddonWindowEx()
        {
            InitializeComponent();

            ExitCode = -2;
            // Starting at 1 makes the (currentStep - 1) term in the progress formulas zero before
            // StartProcessing runs.
            _currentStep = 1;
            addonname = string.Empty;
            shouldContinue = true;
            theEvent = new AutoResetEvent(false);

            marginButtonLeft = new Thickness(325, 408, 0, 0);
            marginButtonLeftwithProcess = new Thickness(207, 408, 0, 0);
            marginButtonRight = new Thickness(443, 408, 40, 0);

            // Parsed once and reused as the default colour of Information lines.
            brush = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;

            theProgressBar.Value = 0;
            theProgressText.Visibility = Visibility.Visible;
            // The bar stays hidden until the command sends SHOW_PROGRESSBAR.
            theProgressBar.Visibility = Visibility.Hidden;

            ExitButton.Margin = marginButtonLeft;
            UninstallButton.Margin = marginButtonRight;                    
            ContinueButton.Margin = marginButtonRight;

            // Lets the user drag the window by pressing anywhere on it.
            this.MouseLeftButtonDown += (param0, param1) => DragMove();
            this.Closing += new CancelEventHandler(ClosedWindow);

            // The window is its own binding source for the XAML.
            this.DataContext = this;
        }

        

        public void ClosedWindow(object sender, CancelEventArgs e)
        {
            // Cancelling here means the window can only close after one of the paths that set
            // finishFlag has run.
            if (!finishFlag)
            {
                e.Cancel = true;
            }
        }

        public int GetExitCode()
        {
            return ExitCode;
        }

        public void Display()
        {
            // Started before ShowDialog because ShowDialog blocks this thread until the window
            // closes; running Execute on a worker leaves the UI thread free to pump messages and
            // handle clicks while the command waits on theEvent.
            Task probeTask = Task.Factory.StartNew(() =>
            {
                ExitCode = theCommand.Execute(theEikonDM, this);
            });
            
            // Returns only after a Close that ClosedWindow did not cancel, so finishFlag is
            // already true here.
            this.ShowDialog();
            // Waits for the command to return so ExitCode holds its result, not the -2
            // placeholder, before GetExitCode is called. Messages keep being pumped meanwhile so the
            // worker's Dispatcher.Invoke calls can still run, also once closing the last window has
            // started the application's shutdown.
            DispatcherFrame waitFrame = new DispatcherFrame(false);
            probeTask.ContinueWith(t => waitFrame.Continue = false);
            Dispatcher.PushFrame(waitFrame);
            // If Execute threw, WaitAll rethrows its exception wrapped in an AggregateException.
            Task.WaitAll(probeTask);            
        }

        /// <summary>
        /// Stores the context and command used by Display and the handlers; the Exit button stays
        /// hidden until a prompt or FinishExecution shows it.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM, QUADARIO.EikonDM.Command.ICommand command)
        {
            this.theEikonDM = theEikonDM;
            this.theCommand = command;
            ExitButton.Visibility = Visibility.Hidden;
            // Matches the expander label to its initial state, using the same messages as the
            // Expanded and Collapsed handlers.
            if (this.ShowDetails.IsExpanded)
            {
                ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
            }
            else
            {
                ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
            }

            // Only the exact value "UNINSTALLDFO" turns on standalone mode; other values leave the
            // flag as it is, and SetData can still set it later.
            if (theEikonDM.parameters.GetValue("_execute") == "UNINSTALLDFO")
            {
                this.isUninstallStandaloneDFO = true;

                if (theEikonDM.parameters.GetValue("_standaloneProduct") == "Charting")
                {
                    this.txtBlockTitle.Text = theEikonDM.GetMessage("UNINSTALLCHARTING_WINDOWS_TITLE_MSG");
                }
                else
                {
                    this.txtBlockTitle.Text = theEikonDM.GetMessage("UNINSTALLDFO_WINDOWS_TITLE_MSG");
                }
            }            
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {            
            // Set before Close so ClosedWindow lets the window close.
            finishFlag = true;
            // A worker blocked in ShouldContinueWhenFailed wakes up and receives false.
            this.shouldContinue = false;
            this.theEvent.Set();
            Close();
        }

        /// <summary>
        /// Must be called from a thread other than the UI thread, because WaitOne blocks until a
        /// button handler running on the UI thread calls Set. Only the three named steps show a
        /// prompt and wait; any other step name returns true at once without touching the UI.
        /// </summary>
        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {            
            bool retVal = true;
            
            switch (stepName)
            {
                case "PROCESS_CHECK":
                    // Cleared first so the result is false unless Continue or Uninstall is
                    // clicked.
                    this.shouldContinue = false;
                    this.CheckProcess();
                    // Reset drops any leftover signal from an earlier click so WaitOne waits for
                    // an answer to this prompt.
                    this.theEvent.Reset();
                    this.theEvent.WaitOne();
                    retVal = this.shouldContinue;
                    break;
                case "PROCESS_CHECK_NO_CLOSE":
                    this.shouldContinue = false;
                    this.CheckProcessNoClose();
                    this.theEvent.Reset();
                    this.theEvent.WaitOne();
                    retVal = this.shouldContinue;
                    break;
                case "CONFIRM_UNINSTALL":
                    this.shouldContinue = false;
                    this.ConfirmUninstall();
                    this.theEvent.Reset();
                    this.theEvent.WaitOne();
                    retVal = this.shouldContinue;
                    break;
                default:
                    break;
            }
            
            return retVal;
        }

        /// <summary>
        /// Shows Exit on the left and Uninstall on the right; Uninstall_Click or Exit_Click then
        /// releases the waiting worker with true or false.
        /// </summary>
        public void ConfirmUninstall()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.ContinueButton.Visibility = Visibility.Hidden;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = marginButtonLeft;
                UninstallButton.Margin = marginButtonRight;
                this.UninstallButton.Visibility = Visibility.Visible;
                this.UninstallButton.Focusable = true;
                Keyboard.Focus(this.UninstallButton);     
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.InstallationInfo.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Shows the process panel with Exit and Continue side by side: Exit moves to left 207
        /// while Continue keeps the right slot at left 443.
        /// </summary>
        public void CheckProcess()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                // Uses the same colour string as the brush field.
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ContinueButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = marginButtonLeftwithProcess;
                this.ContinueButton.Focusable = true;
                Keyboard.Focus(ContinueButton);
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.ProcessPanel.Visibility = Visibility.Visible;
            }));
        }
               
        /// <summary>
        /// Same prompt as CheckProcess except that Exit uses the wider left margin, left 325.
        /// </summary>
        public void CheckProcessNoClose()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ContinueButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = marginButtonLeft;
                this.ContinueButton.Focusable = true;
                Keyboard.Focus(ContinueButton);
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.ProcessPanel.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Also appends the text to the details panel unless setAsInformation is false; calls made
        /// from inside another Invoke on the UI thread run at once.
        /// </summary>
        public void SetProgressText(string message, bool setAsInformation = true)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                theProgressText.Text = message;

                if (setAsInformation)
                {
                    this.Information(message);
                }
            }));            
        }

        /// <summary>
        /// Clamps valueStep to 0..subtotalSteps, then maps it into the slice of the bar that
        /// belongs to _currentStep.
        /// </summary>
        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (valueStep > subtotalSteps)
                    valueStep = subtotalSteps;
                else if (valueStep < 0)
                    valueStep = 0;

                // Example: Maximum 100, 4 total steps, step 2, sub-step 3 of 6 gives progressStep
                // 25 and 25 + 3 * (25 / 6) = 37.5.
                double progressStep = theProgressBar.Maximum / _allTotalSteps;
                // With subtotalSteps 0, valueStep is clamped to 0 and 0 * (progressStep / 0) is
                // NaN, so the final check leaves the bar unchanged.
                double stateProgress =  (_currentStep - 1) * progressStep + (valueStep) * (progressStep / subtotalSteps);

                if (stateProgress > theProgressBar.Maximum)
                    theProgressBar.Value = theProgressBar.Maximum;
                else if (stateProgress < theProgressBar.Minimum)
                    theProgressBar.Value = theProgressBar.Minimum;
                else if (!double.IsNaN(stateProgress))
                    theProgressBar.Value = stateProgress;
            }));
        }

        /// <summary>
        /// Records the step counts used by SetProgressValueSubStep and moves the bar to the start
        /// of the current step, e.g. step 3 of 4 with Maximum 100 gives 50.
        /// </summary>
        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                _allTotalSteps = totalSteps;
                _currentStep = currentStep;
                theProgressBar.Value = (currentStep - 1) * (theProgressBar.Maximum / totalSteps);
            }));
        }

        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            // Set on the calling thread before the Invoke, so later close requests are allowed
            // even if the code below never shows a button.
            this.finishFlag = true;

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                ExitButton.Content = "Exit";
                ExitButton.Margin = this.marginButtonRight;

                // The bar is filled and hidden only when the last step has finished.
                if (currentStep == totalSteps)
                {
                    theProgressBar.Value = theProgressBar.Maximum;
                    theProgressBar.Visibility = Visibility.Hidden;
                }

                // Negative codes place the details expander lower than other codes do.
                if (errorCode < 0)
                {
                    this.ShowDetails.Margin = new Thickness(60, 210, 60, 65);
                }
                else
                {
                    this.ShowDetails.Margin = new Thickness(60, 185, 60, 65);
                }

                // Codes 10 and 20 are tested before the general non-negative branch, so they never
                // reach it.
                if (errorCode == 10)
                {
                    // Closes the window through the normal Exit path; the handler does not read
                    // its arguments, so null is accepted.
                    this.Exit_Click(this, null);
                }
                else if (errorCode == 20)
                {
                    this.theLabelProgressText.Height = 90;
                    SetProgressText(theEikonDM.GetMessage("SUCCESS_UNINSTALLDFO_MSG"), true);
                    ShowDetails.Visibility = Visibility.Hidden;

                    ExitButton.Visibility = Visibility.Visible;
                    ExitButton.Focusable = true;
                    Keyboard.Focus(ExitButton);
                }
                else if (errorCode >= 0)
                {
                    if (!this.isUninstallStandaloneDFO)
                    {
                        // addonname comes from SetData("ADDON_PRODUCTNAME") and is empty if that
                        // was never sent.
                        SetProgressText(theEikonDM.GetMessage1("SUCCESS_UNINSTALL_MSG", this.addonname), setAsInformation: false);
                        ShowDetails.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.theLabelProgressText.Height = 90;
                        SetProgressText(theEikonDM.GetMessage("SUCCESS_UNINSTALLDFO_MSG"), setAsInformation: false);
                        ShowDetails.Visibility = Visibility.Hidden;
                    }

                    ExitButton.Visibility = Visibility.Visible;
                    ExitButton.Focusable = true;
                    Keyboard.Focus(ExitButton);
                }
                else if (errorCode == -701)
                {
                    ShowDetails.Visibility = Visibility.Hidden;
                    ExitButton.Visibility = Visibility.Visible;
                    ExitButton.Focusable = true;
                    Keyboard.Focus(ExitButton);
                }
                else if (errorCode == -801)
                {
                    ShowDetails.Visibility = Visibility.Visible;
                    ExitButton.Visibility = Visibility.Visible;
                    ExitButton.Focusable = true;
                    Keyboard.Focus(ExitButton);
                }
                else if (errorCode == -501 || errorCode == -954)
                {
                    // Codes -501 and -954 share this message, which is also logged to the details
                    // panel because setAsInformation defaults to true.
                    this.SetProgressText(theEikonDM.GetMessage("ELEVATION_REQUIRED_UNINSTALL"));
                    ShowDetails.Visibility = Visibility.Hidden;
                    ExitButton.Visibility = Visibility.Visible;
                    
                }
                else if (errorCode == -10)
                {
                    ShowDetails.Visibility = Visibility.Hidden;
                    // Sets the text directly, so this message is not added to the details panel.
                    theProgressText.Text = theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG");
                    ExitButton.Visibility = Visibility.Visible;
                }
                else
                {
                    // Any other negative code is a failure: the add-on case expands the details
                    // log, while the standalone case collapses the expander entirely.
                    if (!this.isUninstallStandaloneDFO)
                    {
                        SetProgressText(theEikonDM.GetMessage1("FAILED_UNINSTALLADDON_MSG", this.addonname), setAsInformation: false);
                        ShowDetails.IsExpanded = true;
                        ShowDetails.Visibility = Visibility.Visible;

                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }
                    else
                    {
                        SetProgressText(theEikonDM.GetMessage("FAILED_UNINSTALLDFO_MSG"), setAsInformation: false);
                        ShowDetails.IsExpanded = false;
                        ShowDetails.Visibility = Visibility.Collapsed;

                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }
                }
            }));   
        }          
        

        /// <summary>
        /// Error, Warning and Information differ only in the colour of the line they append to the
        /// details panel.
        /// </summary>
        public void Error(string message)
        {
            this.AddMessageToShowDetailsPanel(message, Brushes.Red);
        }

        public void Warning(string message)
        {
            this.AddMessageToShowDetailsPanel(message, Brushes.Yellow);
        }

        public void Information(string message)
        {
            // Nested messages are gray; top-level ones use the brush field.
            this.AddMessageToShowDetailsPanel(message, this.progressLevel > 0 ? Brushes.Gray : brush);
        }

        /// <summary>
        /// Runs on the UI thread, so it can be called from any thread. Blank or whitespace-only
        /// messages are dropped; otherwise one paragraph is appended, indented by progressLevel *
        /// 10, e.g. 20 units at level 2.
        /// </summary>
        private void AddMessageToShowDetailsPanel(string message, SolidColorBrush color)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                Paragraph paragraph = new Paragraph();

                if (this.progressLevel > 0)
                {
                    paragraph.Padding = new Thickness(this.progressLevel * 10, 0, 0, 0);
                }

                Run runText = new Run(message);

                runText.Foreground = color;
                paragraph.Inlines.Add(runText);

                this.DetailsInformation.Blocks.Add(paragraph);
            }));
        }

        /// <summary>
        /// Also reached through SetData("CONTINUE"); it wakes a worker waiting in
        /// ShouldContinueWhenFailed with true.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            this.shouldContinue = true;
            this.theEvent.Set();
        }

        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            this.shouldContinue = true;
            // Hides both answer buttons so no second answer can be given for this prompt.
            this.UninstallButton.Visibility = Visibility.Hidden;
            this.ExitButton.Visibility = Visibility.Hidden;
            this.theEvent.Set();
        }

        private void ShowDetails_Expanded(object sender, RoutedEventArgs e)
        {
            ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
        }

        private void ShowDetails_Collapsed(object sender, RoutedEventArgs e)
        {
            ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
        }

        /// <summary>
        /// Dispatches on the command name; unknown names are ignored, and EIKON_INFO with data that
        /// is not an IEikonDM does nothing.
        /// </summary>
        public void SetData(string name, object data)
        {
            switch (name)
            {
                case "EIKON_INFO":
                    IEikonDM theEikon = data as IEikonDM;

                    if (null != theEikon)
                    {
                        SetInstallationInfo(theEikon);
                    }
                    break;
                case "SHOW_DETAILS":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.InstallationInfo.Visibility = Visibility.Hidden;
                        this.ShowDetails.Visibility = Visibility.Visible;
                        this.ShowDetails.IsExpanded = true;
                    }));
                    break;
                case "HIDE_DETAILS":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.InstallationInfo.Visibility = Visibility.Hidden;
                        this.ShowDetails.Visibility = Visibility.Hidden;
                        this.ShowDetails.IsExpanded = false;
                    }));
                    break;
                case "CLOSE":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        finishFlag = true;
                        this.Close();
                    }));
                    break;
                case "SHOW_PROGRESSBAR":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.theProgressBar.Visibility = Visibility.Visible;
                        this.ShowDetails.Margin = new Thickness(49, 219, 37, 63);
                        this.InstallationInfo.Margin = new Thickness(49, 219, 37, 63);
                    }));
                    break;
                case "HIDE_PROGRESSBAR":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.theProgressBar.Visibility = Visibility.Hidden;
                        this.ShowDetails.Margin = new Thickness(49, 192, 37, 63);
                        this.InstallationInfo.Margin = new Thickness(49, 192, 37, 63);
                    }));
                    break;
                case "PROCESS_RUNNING":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ProcessPanel.Visibility = Visibility.Visible;
                        // This nested SetData already runs on the UI thread, so its own Invoke
                        // runs right away.
                        this.SetData("HIDE_PROGRESSBAR", "");
                        this.myProcessUserControlView.RefreshProcessList();
                    }));
                    break;

                case "PROCESS_RUNNING_NO_CLOSE":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ProcessPanel.Visibility = Visibility.Visible;
                        // This variant hides the close-all button and refreshes the list with
                        // false.
                        this.CloseAllProcessesButton.Visibility = Visibility.Collapsed;
                        this.SetData("HIDE_PROGRESSBAR", "");
                        this.myProcessUserControlView.RefreshProcessList(false);
                    }));
                    break;

                case "ADDON_PRODUCTNAME":
                    // Data that is not a string stores null.
                    this.addonname = data as string;
                    break;

                case "CONTINUE":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Continue_Click(null, null);
                    }));
                    break;

                case "HIDE_PROCESS_RUNNING":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ContinueButton.Visibility = Visibility.Hidden;
                        this.ContinueButton.ForceCursor = true;
                        this.ExitButton.Visibility = Visibility.Hidden;
                        this.ProcessPanel.Visibility = Visibility.Hidden;
                        this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#9c9c9c") as SolidColorBrush;
                    }));
                    break;

                case "UNINSTALLDFO":
                    // Only sets a field, so no Dispatcher call is needed.
                    this.isUninstallStandaloneDFO = true;

                    break;

                default:
                    break;
            }
        }        

        /// <summary>
        /// Appends one "ProductName (CurrentVersion)" paragraph and shows the info panel; each
        /// EIKON_INFO call adds another line rather than replacing the text.
        /// </summary>
        private void SetInstallationInfo(IEikonDM theEikonDM)
        {                
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.InstallationInfo.Visibility = Visibility.Visible;
                string strProductInfo = "";
                Paragraph paragraph = new Paragraph();
                strProductInfo = theEikonDM.ProductName + " (" + theEikonDM.CurrentVersion + ")";

                Run runText = new Run(strProductInfo);
                paragraph.Inlines.Add(runText);
                this.InstallInformation.Blocks.Add(paragraph);
            }));
        }

        /// <summary>
        /// Affects only messages added afterwards; existing paragraphs keep their indentation.
        /// </summary>
        public void IncreaseProgressLevel()
        {
            this.progressLevel++;
        }

        public void DecreaseProgressLevel()
        {
            // The guard keeps the level at zero when calls are unbalanced.
            if (this.progressLevel > 0)
            {
                this.progressLevel--;
            }
        }

        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each footer link handler starts the same executable with the matching link property
            // of theEikonDM.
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

        /// <summary>
        /// Shows the hand cursor over the clickable footer text, and the leave handler restores the
        /// arrow.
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

        private void CloseAllProcesses_Click(object sender, RoutedEventArgs e)
        {
            // Does not signal theEvent, so a waiting worker still needs Continue or Exit to
            // resume.
            myProcessUserControlView.KillAllProcesses();
        }
    }
}
