/*
 * Runs an uninstall command on a background task and shows its progress, log and prompts in a WPF
 * dialog. The command calls back into the window from its worker thread (StartProcessing,
 * SetProgressValueSubStep, SetProgressText, Error, Warning, Information, SetData,
 * FinishExecution), and each callback passes its UI work through Dispatcher.Invoke. When the
 * command needs a decision, ShouldContinueWhenFailed shows buttons and blocks the worker on an
 * AutoResetEvent. It stays blocked until a button handler stores an answer in shouldContinue and
 * signals the event. Initialize must run before Display, and the window refuses to close until
 * finishFlag is set by Exit, the CLOSE data item or FinishExecution.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Command;
using ICommand = QUADARIO.EikonDM.Command.ICommand;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for UninstallAddonWindow.xaml
    /// </summary>
    public partial class UninstallAddonWindow : Window, IEikonDMWindow
    {
        #region Define Variables
        /// <summary>
        /// Set by Initialize; every message text, parameter and link shown by this window comes
        /// from it.
        /// </summary>
        private IEikonDM theEikonDM;
        /// <summary>
        /// Stays -2 until the command's Execute returns inside the task started by Display, so a
        /// read before then yields -2.
        /// </summary>
        private int ExitCode = -2;   
        private ICommand theCommand;  
        /// <summary>
        /// Set by StartProcessing. While it is still 0, SetProgressValueSubStep computes Maximum/0
        /// as infinity, the result becomes NaN, and the bar is left as it is.
        /// </summary>
        int _allTotalSteps;
        int _currentStep = 1;
        /// <summary>
        /// Nesting depth for detail messages: it sets the left indent of each paragraph and picks
        /// gray over the default brush in Information.
        /// </summary>
        int progressLevel = 0;
        string addonname = String.Empty;
        /// <summary>
        /// Answer handed back to a worker blocked in ShouldContinueWhenFailed; each button handler
        /// writes it before calling theEvent.Set so the worker reads the new value.
        /// </summary>
        bool shouldContinue = true;
        /// <summary>
        /// Starts unsignaled; only the worker thread waits on it, and the button handlers on the UI
        /// thread release it.
        /// </summary>
        AutoResetEvent theEvent = new AutoResetEvent(false);
        /// <summary>
        /// Button slots: a normal left slot, a slot further left used while the process panel is
        /// shown, and a right slot.
        /// </summary>
        Thickness marginButtonLeft = new Thickness(325, 408, 0, 0);
        Thickness marginButtonLeftwithProcess = new Thickness(207, 408, 0, 0);
        Thickness marginButtonRight = new Thickness(443, 408, 40, 0);
        /// <summary>
        /// Default color for top-level Information messages; nested messages use gray instead.
        /// </summary>
        SolidColorBrush brush = new BrushConverter().ConvertFromString("#EAEAEA") as
     System.Windows.Media.SolidColorBrush;
        /// <summary>
        /// Closing is cancelled while this is false, so the window cannot be dismissed mid-command
        /// except through the Exit button.
        /// </summary>
        bool finishFlag = false;
        /// <summary>
        /// Chosen by Initialize from the _execute parameter or by the UNINSTALLDFO data item;
        /// FinishExecution uses it to choose between the add-on and standalone messages.
        /// </summary>
        bool isUninstallStandaloneDFO = false;

        #endregion
        public UninstallAddonWindow()
        {     

            this.InitializeComponent();
            // Starts with only the text visible; the SHOW_PROGRESSBAR data item reveals the bar
            // later.
            this.theProgressBar.Value = 0;
            this.theProgressText.Visibility = Visibility.Visible;
            this.theProgressBar.Visibility = Visibility.Hidden;

            this.ExitButton.Margin = marginButtonLeft;
            this.UninstallButton.Margin = marginButtonRight;
            this.ContinueButton.Margin = marginButtonRight;
            // Lets the user drag the borderless window by pressing the left button on any area
            // whose controls do not handle the click.
            MouseLeftButtonDown += (param0, param1) => DragMove();
            this.Closing += new CancelEventHandler(this.ClosedWindow);
            // Bindings declared in the markup resolve against the window itself.
            this.DataContext = this;
        }

        /// <summary>
        /// Cancelling here blocks the title-bar close and Alt+F4 while finishFlag is false; once it
        /// is true the close proceeds unchanged.
        /// </summary>
        public void ClosedWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.finishFlag)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Get Exit code if any
        /// </summary>
        /// <returns>Exit Code</returns>
        public int GetExitCode()
        {
            return ExitCode;
        }

        ///// <summary>
        ///// Display Windows
        ///// </summary>
        public void Display()
        {
            // Execute runs on a pool thread and gets this window as its callback target, which is
            // why every UI change below goes through the dispatcher.
            Task theTask1 = Task.Factory.StartNew(() => ExitCode = theCommand.Execute(theEikonDM, this));
            // Blocks the caller until the window closes, while the worker drives the window
            // through Dispatcher.Invoke.
            this.ShowDialog();
            // This waits for the command to end even after the dialog has gone, so GetExitCode
            // afterwards sees the command's result rather than -2. The dispatcher keeps running
            // meanwhile, also once closing the last window has started the application's shutdown,
            // so the worker's Dispatcher.Invoke calls can still complete.
            DispatcherFrame waitFrame = new DispatcherFrame(false);
            // If the task has already ended, the continuation still runs and clears Continue, so
            // PushFrame returns soon instead of waiting forever.
            theTask1.ContinueWith(t => waitFrame.Continue = false);
            Dispatcher.PushFrame(waitFrame);
            // The task has ended by now; if Execute threw, WaitAll rethrows it wrapped in an
            // AggregateException.
            Task.WaitAll(theTask1);
        }

        /// <summary>
        /// Must be called before Display, because the command and theEikonDM are read by the task
        /// and by the event handlers. The Exit button stays hidden until a prompt or
        /// FinishExecution shows it.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM, ICommand command)
        {
            this.theEikonDM = theEikonDM;
            this.theCommand = command;
            this.ExitButton.Visibility = Visibility.Hidden;

            // The expander label matches the expander's starting state; after this the Expanded
            // and Collapsed handlers keep it in step.
            if (ShowDetails.IsExpanded == true)
            {
                this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
            }
            else
            {
                this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
            }           

            //Initialize for UNINSTALLDFO case
            if (this.theEikonDM.parameters.GetValue("_execute") == "UNINSTALLDFO")
            {
                this.isUninstallStandaloneDFO = true;
                if (this.theEikonDM.parameters.GetValue("_standaloneProduct") == "Charting")
                {
                    this.txtBlockTitle.Text = theEikonDM.GetMessage("UNINSTALLCHARTING_WINDOWS_TITLE_MSG");
                }
                else
                {
                    this.txtBlockTitle.Text = theEikonDM.GetMessage("UNINSTALLDFO_WINDOWS_TITLE_MSG");
                }               
            }
        }

        #region Button Click Events
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Set first so the Close below is not cancelled by ClosedWindow.
            this.finishFlag = true;

            // A worker waiting in ShouldContinueWhenFailed wakes with false and can stop the
            // command.
            this.shouldContinue = false;
            theEvent.Set();
            this.Close();
        }

        #endregion

        #region Interact with Command

        /// <summary>
        /// Runs on the worker thread. For the three known step names it defaults the answer to
        /// false, shows the matching prompt and blocks until Continue, Uninstall, Exit or the
        /// CONTINUE data item signals. Any other step name returns true at once, and errorCode is
        /// not consulted.
        /// </summary>
        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {
            bool iscontinue = true;
            switch (stepName)
            {
                case "PROCESS_CHECK":
                    {
                        this.shouldContinue = false;
                        CheckProcess();

                        // Reset clears any signal left from an earlier click, so this wait only
                        // ends on a signal that comes after the reset.
                        theEvent.Reset();             
                        theEvent.WaitOne();
                        iscontinue = this.shouldContinue;
                        break;
                    }
                case "PROCESS_CHECK_NO_CLOSE":
                    {
                        this.shouldContinue = false;
                        CheckProcessNoClose();

                        theEvent.Reset();
                        theEvent.WaitOne();
                        iscontinue = this.shouldContinue;
                        break;
                    }
                case "CONFIRM_UNINSTALL":
                    {
                        this.shouldContinue = false;
                        ConfirmUninstall();

                        theEvent.Reset();
                        theEvent.WaitOne();
                        iscontinue = this.shouldContinue;
                        break;
                    }
            }
            return iscontinue;
        }        

        /// <summary>
        /// Swaps Continue for Uninstall in the right slot, shows Exit on the left, focuses
        /// Uninstall and replaces the details expander with the installation info panel.
        /// </summary>
        public void ConfirmUninstall()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.ContinueButton.Visibility = Visibility.Hidden;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = this.marginButtonLeft;
                this.UninstallButton.Margin = marginButtonRight;
                this.UninstallButton.Visibility = Visibility.Visible;
                this.UninstallButton.Focusable = true;
                Keyboard.Focus(this.UninstallButton);
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.InstallationInfo.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Shows the process panel with Exit moved to the further-left slot, so Exit and Continue
        /// both fit, and puts focus on Continue.
        /// </summary>
        public void CheckProcess()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ContinueButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = this.marginButtonLeftwithProcess;
                this.ContinueButton.Focusable = true;
                Keyboard.Focus(this.ContinueButton);
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.ProcessPanel.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Same prompt as CheckProcess except that Exit keeps the normal left slot.
        /// </summary>
        public void CheckProcessNoClose()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ContinueButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = this.marginButtonLeft;
                this.ContinueButton.Focusable = true;
                Keyboard.Focus(this.ContinueButton);
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.ProcessPanel.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// When setAsInformation is true the text is also logged to the details panel. That nested
        /// Invoke is already on the UI thread, so it runs inline.
        /// </summary>
        public void SetProgressText(string message, bool setAsInformation = true)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.theProgressText.Text = message;
                if (setAsInformation)
                {
                    Information(message);
                }
            }));
        }

        /// <summary>
        /// Maps a sub-step into the slice of the current main step. With Maximum 100, 4 total
        /// steps, step 2 and sub-step 3 of 6, each step is 25 wide and the value is 25 + 3 × 25/6 =
        /// 37.5. valueStep is clamped to the range 0 to subtotalSteps first.
        /// </summary>
        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (valueStep > subtotalSteps)
                {
                    valueStep = subtotalSteps;
                }
                else if (valueStep < 0)
                {
                    valueStep = 0;
                }

                double currentPercenStep = this.theProgressBar.Maximum / this._allTotalSteps;
                double progressValue = ((this._currentStep - 1) * currentPercenStep) + (valueStep * (currentPercenStep / subtotalSteps));

                if (progressValue > this.theProgressBar.Maximum)
                {
                    this.theProgressBar.Value = theProgressBar.Maximum;
                }
                else if (progressValue < this.theProgressBar.Minimum)
                {
                    this.theProgressBar.Value = theProgressBar.Minimum;
                }
                else if (!double.IsNaN(progressValue))
                {
                    this.theProgressBar.Value = progressValue;
                }
            }));
        }

        /// <summary>
        /// Records the step counts that sub-steps use and moves the bar to the start of the step:
        /// step 3 of 4 with Maximum 100 gives 2 × 25 = 50.
        /// </summary>
        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this._allTotalSteps = totalSteps;
                this._currentStep = currentStep;
                this.theProgressBar.Value = (currentStep - 1) * (this.theProgressBar.Maximum / totalSteps);

            }));
        }

        /// <summary>
        /// finishFlag is set before the UI work so the Exit button's Close succeeds as soon as it
        /// appears. The error code then chooses the message, the details visibility and the focus.
        /// </summary>
        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            this.finishFlag = true;

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.ExitButton.Content = "Exit";
                this.ExitButton.Margin = marginButtonRight;

                // The bar is filled and hidden only when the last step was reached; an early
                // finish leaves it where it stopped.
                if (currentStep == totalSteps)
                {
                    this.theProgressBar.Value = theProgressBar.Maximum;
                    this.theProgressBar.Visibility = Visibility.Hidden;
                }

                // Negative codes push the details expander lower (top 210 against 185).
                if (errorCode < 0)
                {
                    this.ShowDetails.Margin = new Thickness(60, 210, 60, 65);
                }
                else
                {
                    this.ShowDetails.Margin = new Thickness(60, 185, 60, 65);
                }

                // Code 20 is tested before the general non-negative branch that would otherwise
                // catch it. It always shows the standalone success text and, unlike the other
                // branches, also logs that text to the details panel.
                if (errorCode == 20)
                {
                    this.theLabelProgressText.Height = 90;
                    SetProgressText(theEikonDM.GetMessage("SUCCESS_UNINSTALLDFO_MSG"));
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.ExitButton.Focusable = true;
                    Keyboard.Focus(this.ExitButton);
                }
                else if (errorCode >= 0)
                {

                    // The add-on message is formatted with addonname, which the ADDON_PRODUCTNAME
                    // data item sets, and the details stay available; the standalone case uses a
                    // taller label and hides details.
                    if (!this.isUninstallStandaloneDFO)
                    {
                        var message = theEikonDM.GetMessage1("SUCCESS_UNINSTALL_MSG", new object[] { this.addonname });
                        SetProgressText(message, false);
                        this.ShowDetails.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.theLabelProgressText.Height = 90;
                        SetProgressText(theEikonDM.GetMessage("SUCCESS_UNINSTALLDFO_MSG"), false);
                        this.ShowDetails.Visibility = Visibility.Hidden;
                    }
                    
                    this.ExitButton.Visibility = Visibility.Visible;
                    this.ExitButton.Focusable = true;
                    Keyboard.Focus(this.ExitButton);
                }
                else 
                {                    

                    // -701 and -801 keep the current progress text and differ only in whether
                    // details stay visible.
                    if (errorCode == -701)
                    {
                        this.ShowDetails.Visibility = Visibility.Hidden;
                        this.ExitButton.Visibility = Visibility.Visible;
                        this.ExitButton.Focusable = true;
                        Keyboard.Focus(this.ExitButton);
                    }
                    else if (errorCode == -801)
                    {
                        this.ShowDetails.Visibility = Visibility.Visible;
                        this.ExitButton.Visibility = Visibility.Visible;
                        this.ExitButton.Focusable = true;
                        Keyboard.Focus(this.ExitButton);
                    }
                    else if (errorCode == -501)
                    {
                        this.SetProgressText(theEikonDM.GetMessage("ELEVATION_REQUIRED_UNINSTALL"));
                        this.ShowDetails.Visibility = Visibility.Hidden;
                        this.ExitButton.Visibility = Visibility.Visible;
                    }
                    else if (errorCode == -10)
                    {
                        this.ShowDetails.Visibility = Visibility.Hidden;
                        theProgressText.Text = theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG");
                        this.ExitButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //xf
                        if (!this.isUninstallStandaloneDFO)
                        {
                            var message = theEikonDM.GetMessage1("FAILED_UNINSTALLADDON_MSG", new object[] { this.addonname });
                            this.SetProgressText(message, false);                            
                            this.ShowDetails.IsExpanded = true;
                            this.ShowDetails.Visibility = Visibility.Visible;
                            this.ExitButton.Visibility = Visibility.Visible;
                            this.ExitButton.Focusable = true;
                            Keyboard.Focus(this.ExitButton);
                        } //dfo
                        else
                        {
                            var message = theEikonDM.GetMessage("FAILED_UNINSTALLDFO_MSG");
                            this.SetProgressText(message, false);
                            this.ShowDetails.IsExpanded = false;
                            this.ShowDetails.Visibility = Visibility.Collapsed;
                            this.ExitButton.Visibility = Visibility.Visible;
                            this.ExitButton.Focusable = true;
                            Keyboard.Focus(this.ExitButton);
                        }
                        
                    }
                    
                }

            }));

        }

        /// <summary>
        /// Error lines are red and Warning lines yellow; neither depends on progressLevel for its
        /// color, only for its indent.
        /// </summary>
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
            this.AddMessageToShowDetailsPanel(message, progressLevel > 0 ? System.Windows.Media.Brushes.Gray : brush);
        }

        /// <summary>
        /// Blank or whitespace-only messages are dropped. The indent is 10 per level, so level 2
        /// gives a left padding of 20. progressLevel is read when the dispatcher runs the action,
        /// not when the call was made.
        /// </summary>
        private void AddMessageToShowDetailsPanel(string message, SolidColorBrush color)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                Paragraph paragraphMessage = new Paragraph();
                if (progressLevel > 0)
                {
                    paragraphMessage.Padding = new Thickness(10 * progressLevel, 0, 0, 0);
                }

                Run runMessage = new Run(message);
                runMessage.Foreground = color;
                paragraphMessage.Inlines.Add(runMessage);
                this.DetailsInformation.Blocks.Add(paragraphMessage);
            }));
        }

        /// <summary>
        /// Releases the waiting worker with true. SetData's CONTINUE item also calls it, with null
        /// arguments.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            this.shouldContinue = true;
            theEvent.Set();
        }

        /// <summary>
        /// Hides both buttons before signalling so the user cannot give a second answer to the same
        /// prompt.
        /// </summary>
        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            this.shouldContinue = true;
            this.UninstallButton.Visibility = Visibility.Hidden;
            this.ExitButton.Visibility = Visibility.Hidden;
            theEvent.Set();
        }

        private void ShowDetails_Expanded(object sender, RoutedEventArgs e)
        {
            //show expander
            this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
        }

        private void ShowDetails_Collapsed(object sender, RoutedEventArgs e)
        {
            //collapse expander
            this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
        }

        /// <summary>
        /// Command-side channel keyed by name; unknown names do nothing. ADDON_PRODUCTNAME and
        /// UNINSTALLDFO only set fields and skip the dispatcher, and ADDON_PRODUCTNAME stores null
        /// if data is not a string.
        /// </summary>
        public void SetData(string name, object data)
        {
            switch (name)
            {
                case "SHOW_DETAILS":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.InstallationInfo.Visibility = Visibility.Hidden;
                            this.ShowDetails.Visibility = Visibility.Visible;
                            this.ShowDetails.IsExpanded = true;
                        }));
                        break;
                    }
                case "HIDE_DETAILS":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.InstallationInfo.Visibility = Visibility.Hidden;
                            this.ShowDetails.Visibility = Visibility.Hidden;
                            this.ShowDetails.IsExpanded = false;
                        }));
                        break;
                    }
                case "CLOSE":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Setting the flag inside the action keeps it in order with the Close,
                            // so ClosedWindow lets this close through.
                            this.finishFlag = true;
                            this.Close();
                        }));
                        break;
                    }
                case "SHOW_PROGRESSBAR":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.theProgressBar.Visibility = Visibility.Visible;
                            this.ShowDetails.Margin = new Thickness(49, 219, 37, 63);
                            this.InstallationInfo.Margin = new Thickness(49, 219, 37, 63);
                        }));
                        break;
                    }
                case "HIDE_PROGRESSBAR":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.theProgressBar.Visibility = Visibility.Hidden;
                            this.ShowDetails.Margin = new Thickness(49, 192, 37, 63);
                            this.InstallationInfo.Margin = new Thickness(49, 192, 37, 63);
                        }));
                        break;
                    }
                case "PROCESS_RUNNING":
                    {
                        // The nested SetData call runs on the UI thread, so its Invoke executes
                        // inline and moves the panels up before the process list refreshes.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.ProcessPanel.Visibility = Visibility.Visible;
                            SetData("HIDE_PROGRESSBAR", "");
                            myProcessUserControlView.RefreshProcessList();
                        }));
                        break;
                    }
                case "PROCESS_RUNNING_NO_CLOSE":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.ProcessPanel.Visibility = Visibility.Visible;
                            // Same as PROCESS_RUNNING but with the close-all button hidden.
                            CloseAllProcessesButton.Visibility = Visibility.Collapsed;
                            SetData("HIDE_PROGRESSBAR", "");
                            myProcessUserControlView.RefreshProcessList(false);
                        }));
                        break;
                    }
                case "ADDON_PRODUCTNAME":
                    {
                        this.addonname = data as string;
                        break;
                    }
                case "CONTINUE":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            Continue_Click(null, null);
                        }));
                        break;
                    }
                case "HIDE_PROCESS_RUNNING":
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Removes the process prompt and dims the progress text (#9c9c9c),
                            // undoing the brighter color that the check prompts set.
                            this.ContinueButton.Visibility = Visibility.Hidden;
                            this.ContinueButton.ForceCursor = true;
                            this.ExitButton.Visibility = Visibility.Hidden;
                            this.ProcessPanel.Visibility = Visibility.Hidden;
                            this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#9c9c9c") as SolidColorBrush;                         
                        }));
                        break;
                    }
                case "UNINSTALLDFO":
                    {
                        this.isUninstallStandaloneDFO = true;
                        break;
                    }
                case "EIKON_INFO":
                    {
                        // Ignored unless data is an IEikonDM.
                        IEikonDM objIEikonDM = data as IEikonDM;
                        if (objIEikonDM != null)
                        {
                            SetInstallationInfo(objIEikonDM);
                        }
                        
                        break;
                    }
            }
        }

        /// <summary>
        /// Appends one line made of the product name and the version in parentheses, such as "Name
        /// (1.2)". Repeated calls add more lines, because nothing clears the block first.
        /// </summary>
        private void SetInstallationInfo(IEikonDM theEikonDM)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.InstallationInfo.Visibility = Visibility.Visible;

                string successMessage = "";

                Paragraph successParagraph = new Paragraph();
                successMessage = theEikonDM.ProductName + " (" + theEikonDM.CurrentVersion + ")";

                Run successRun = new Run(successMessage);
                successParagraph.Inlines.Add(successRun);

                this.InstallInformation.Blocks.Add(successParagraph);

        }));
        }
        #endregion

        public void IncreaseProgressLevel()
        {
            progressLevel += 1;
        }

        /// <summary>
        /// Stops at zero so an extra decrease cannot produce a negative indent.
        /// </summary>
        public void DecreaseProgressLevel()
        {
            if (progressLevel > 0)
                progressLevel -= 1;
        }


        #region Change Cusor
        /// <summary>
        /// The link handlers pass the matching link from theEikonDM to
        /// systemUtilities.StartProcess.
        /// </summary>
        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // CALL INTERNET EXPLORER
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.CustomerZoneLink);
        }
        private void MySolneto_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // CALL INTERNET EXPLORER
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.MySolnetoLink);
        }
        private void Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // CALL INTERNET EXPLORER
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.HelpLink);
        }

        private void ContactUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // CALL INTERNET EXPLORER
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.ContactUsLink);
        }

        private void AboutUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // CALL INTERNET EXPLORER
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.AboutUsLink);
        }

        /// <summary>
        /// Hover over the link text shows a hand cursor and MouseLeave restores the arrow. These
        /// handlers already run on the UI thread, so Invoke executes inline.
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
        #endregion

        /// <summary>
        /// Only asks the process view to end the listed processes; it does not signal theEvent, so
        /// the worker keeps waiting until Continue or Exit is pressed.
        /// </summary>
        private void CloseAllProcesses_Click(object sender, RoutedEventArgs e)
        {
            myProcessUserControlView.KillAllProcesses();
        }
    }
}
