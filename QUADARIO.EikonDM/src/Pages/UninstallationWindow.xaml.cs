/*
 * A modal uninstall dialog that runs an injected command on a worker task while the UI thread
 * shows the window, and passes itself to the command so progress, messages and prompts come back
 * through its public methods. Those methods wrap their work in Dispatcher.Invoke, so the worker
 * can call them. ShouldContinueWhenFailed blocks the worker on an AutoResetEvent until Continue,
 * Uninstall or Exit sets it, and the shouldContinue field carries the answer across threads.
 * Initialize must run before Display, because Display uses the command and the IEikonDM instance
 * that it stores. finishFlag decides whether the Closing handler lets the window close.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.ComponentModel;
using System.Threading.Tasks;
using QUADARIO.EikonDM.Command;
using ICommand = QUADARIO.EikonDM.Command.ICommand;
using QUADARIO.EikonDM.UI;
using System.Xaml;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for UninstallationWindow.xaml
    /// </summary>
    public partial class UninstallationWindow : Window, IEikonDMWindow, IUIObject
    {
        private IEikonDM theEikonDM;
        private int ExitCode;
        private ICommand theCommand;
        private int _allTotalSteps;
        private int _currentStep;
        private int progressLevel;

        private bool shouldContinue;
        private AutoResetEvent theEvent;
        private Thickness marginButtonLeft;
        private Thickness marginButtonLeftwithProcess;
        private Thickness marginButtonRight;
        private Thickness marginProcess;

        private SolidColorBrush brush;
        private SolidColorBrush brush2;
        private SolidColorBrush brush3;

        private bool finishFlag;

        public UninstallationWindow()
        {
            // GetExitCode returns -2 if the command never assigns ExitCode, for instance when it
            // throws.
            this.ExitCode = -2;
            // Starting at step 1 puts the first step's slice of the progress bar at zero before
            // StartProcessing has been called.
            this._currentStep = 1;
            this.shouldContinue = true;
            // The event starts unsignaled, so the first WaitOne blocks the worker until a button
            // handler calls Set.
            theEvent = new AutoResetEvent(false);
            // These fixed margins swap the buttons between the confirm layout (Exit left,
            // Uninstall right), the process-check layout (Exit further left to make room for
            // Continue) and the final layout (Exit alone on the right).
            marginButtonLeft = new Thickness(325, 408, 0, 0);
            marginButtonLeftwithProcess = new Thickness(207, 408, 0, 0);
            marginButtonRight = new Thickness(443, 408, 40, 0);
            marginProcess = new Thickness(57, 190, 57, 65);


            // brush colors Information messages at progress level 0; nested messages use gray
            // instead.
            brush = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;

            brush2 = new BrushConverter().ConvertFromString("#353535") as SolidColorBrush;

            brush3 = new BrushConverter().ConvertFromString("#F1F1F1") as SolidColorBrush;

            this.InitializeComponent();
            // Insert code required on object creation below this point.
            theProgressBar.Value = 0;
            this.theProgressText.Visibility = Visibility.Visible;
            this.theProgressBar.Visibility = Visibility.Hidden;
            this.ExitButton.Margin = marginButtonLeft;
            this.UninstallButton.Margin = marginButtonRight;
            this.ContinueButton.Margin = marginButtonRight;
            // Pressing the left mouse button anywhere on the window starts a drag.
            this.MouseLeftButtonDown += (param0, param1) => DragMove();
            this.Closing += new CancelEventHandler(ClosedWindow);
            DataContext = this;
        }

        /// <summary>
        /// Closing is cancelled until finishFlag is set. Exit_Click, FinishExecution and the CLOSE
        /// command of SetData set it.
        /// </summary>
        public void ClosedWindow(object sender, CancelEventArgs e)
        {
            if (!finishFlag)
            {
                e.Cancel = true;
            }
        }

        public int GetExitCode()
        {
            return this.ExitCode;
        }

        /// <summary>
        /// ShowDialog blocks the UI thread and pumps messages, so the worker's Dispatcher.Invoke
        /// calls can run while the dialog is open. Display returns only after the dialog closes and
        /// the worker ends.
        /// </summary>
        public void Display()
        {
            Task taskWorker = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The command gets this window as its UI object, and its calls back into the
                    // public methods below happen on the worker thread.
                    ExitCode = theCommand.Execute(theEikonDM, this);
                }
                catch (Exception)
                {
                    // Shows the failure screen so Exit is offered and the dialog can close.
                    FinishExecution(_currentStep, _allTotalSteps, -1);
                    // The rethrown exception makes the task faulted, and Task.WaitAll rethrows it
                    // to Display's caller inside an AggregateException.
                    throw;
                }
            });
            this.ShowDialog();
            // The dialog may close before the command finishes, for example after Exit during a
            // prompt, so this wait keeps Display from returning early.
            Task.WaitAll(taskWorker);
        }
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM, ICommand command)
        {
            this.theEikonDM = theEikonDM;
            this.theCommand = command;
            this.ExitButton.Visibility = Visibility.Hidden;

            // Sets the expander's header text to match whatever expanded state the XAML gives at
            // startup.
            if (this.ShowDetails.IsExpanded)
                this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
            else
                this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // finishFlag must be true before Close, or ClosedWindow cancels the close.
            this.finishFlag = true;
            // Answers a pending prompt with false, and Set releases the worker waiting in
            // ShouldContinueWhenFailed.
            this.shouldContinue = false;
            this.theEvent.Set();
            // call exit.
            this.Close();
        }

        /// <summary>
        /// Runs on the worker thread and must not be called from the UI thread: WaitOne would block
        /// the dispatcher, and the click that releases it could never arrive. Only the two named
        /// steps prompt the user; any other step name returns true at once.
        /// </summary>
        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {

            bool _ShouldContinueWhenFailed = true;

            switch (stepName)
            {
                case "PROCESS_CHECK":
                    // Defaulting to false means the prompt answers true only if Continue or
                    // Uninstall runs before the event is set.
                    shouldContinue = false;
                    this.CheckProcess();
                    // Reset clears a signal left by a Set that had no waiter, such as an earlier
                    // click or a CONTINUE command, so WaitOne waits for a fresh answer.
                    theEvent.Reset();
                    theEvent.WaitOne();
                    _ShouldContinueWhenFailed = shouldContinue;
                    break;
                case "CONFIRM_UNINSTALL":
                    shouldContinue = false;
                    this.ConfirmUninstall();
                    theEvent.Reset();
                    theEvent.WaitOne();
                    _ShouldContinueWhenFailed = shouldContinue;
                    break;
            }

            return _ShouldContinueWhenFailed;
        }

        /// <summary>
        /// Shows the confirmation layout. Uninstall_Click answers true and Exit_Click answers
        /// false.
        /// </summary>
        public void ConfirmUninstall()
        {
            // Changing the control of the thread safe window.

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.Topmost = false;
                this.ContinueButton.Visibility = Visibility.Hidden;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = marginButtonLeft;
                this.UninstallButton.Margin = marginButtonRight;
                this.UninstallButton.Visibility = Visibility.Visible;
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.InstallationInfo.Visibility = Visibility.Visible;
                this.UninstallButton.Focusable = true;
                Keyboard.Focus(this.UninstallButton);
            })
            );
        }

        public void CheckProcess()
        {
            // Changing the control of the thread safe window.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                // Clearing finishFlag keeps the window open while the running-process list is
                // shown, even if an earlier FinishExecution set the flag.
                this.finishFlag = false;
                this.ExitButton.Visibility = Visibility.Visible;
                this.ContinueButton.Visibility = Visibility.Visible;
                this.ExitButton.Margin = marginButtonLeftwithProcess;
                this.ContinueButton.Focusable = true;
                Keyboard.Focus(this.ContinueButton);
                this.ShowDetails.Visibility = Visibility.Hidden;
                this.ProcessPanel.Visibility = Visibility.Visible;
            })
            );
        }


        /// <summary>
        /// With setAsInformation true, the same message is also appended to the details panel. The
        /// nested Invoke inside Information runs directly because it is already on the UI thread.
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
            })
            );
        }

        /// <summary>
        /// Each step owns an equal slice of the bar, and the sub-step moves the bar within the
        /// current slice. Example: Maximum 100, 4 total steps, current step 2, sub-step 1 of 2
        /// gives 25 + 1 * 12.5 = 37.5.
        /// </summary>
        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Clamps valueStep to the range 0 to subtotalSteps, so an overshoot cannot spill
                // into the next step's slice.
                if (valueStep > subtotalSteps)
                {
                    valueStep = subtotalSteps;
                }
                else if (valueStep < 0)
                {
                    valueStep = 0;
                }

                // Before StartProcessing, _allTotalSteps is 0, so this double division gives
                // Infinity (or NaN when Maximum is 0).
                double valueForTask = theProgressBar.Maximum / _allTotalSteps;
                // A subtotalSteps of zero adds no sub-step share, so the bar stays at the start of
                // the step's slice.
                double value = (_currentStep - 1) * valueForTask + (subtotalSteps != 0 ? valueStep * (valueForTask / subtotalSteps) : 0);

                // An infinite value is clamped to Maximum. A NaN value, such as 0 * Infinity on
                // step 1, fails every comparison and leaves the bar unchanged.
                if (value > theProgressBar.Maximum)
                {
                    theProgressBar.Value = theProgressBar.Maximum;
                }
                else if (value < theProgressBar.Minimum)
                {
                    theProgressBar.Value = theProgressBar.Minimum;
                }
                else if (!double.IsNaN(value))
                {
                    theProgressBar.Value = value;
                }
            })
            );
        }

        /// <summary>
        /// Starts the processing.
        /// Initializes the progress bar.
        /// </summary>
        /// <param name="currentStep">The current step.</param>
        /// <param name="totalSteps">The total steps.</param>
        /// <param name="description">The description.</param>
        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Topmost = false;
                // Stores the totals that later SetProgressValueSubStep calls rely on, and moves
                // the bar to the start of this step's slice. Example: step 3 of 4 with Maximum 100
                // gives 50.
                this._allTotalSteps = totalSteps;
                this._currentStep = currentStep;
                this.theProgressBar.Value = (currentStep - 1) * (this.theProgressBar.Maximum / totalSteps);
            }));
        }

        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            // This is set before the Invoke so the Closing handler already permits closing by the
            // time the Exit button becomes visible.
            this.finishFlag = true;

            // Changing the control of the thread safe window.
            this.Dispatcher.Invoke(new Action(() =>
            {

                this.Topmost = false;
                this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.ExitButton.Content = "Exit";
                this.ExitButton.Margin = marginButtonRight;
                this.theProgressBar.Visibility = Visibility.Hidden;
                this.ShowDetails.Margin = new Thickness(60, 185, 60, 65);

                // Non-negative codes count as success. The message is not echoed into the details
                // panel because setAsInformation is false.
                if (errorCode >= 0)
                {
                    this.SetProgressText(theEikonDM.GetMessage1("SUCCESS_UNINSTALL_MSG", theEikonDM.ProductName), false);
                    // Enable Show Details button
                    this.ShowDetails.Visibility = Visibility.Visible;
                    this.ExitButton.Visibility = Visibility.Visible;
                }
                else if (errorCode == -701)
                {
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                }
                else if (errorCode == -801)
                {
                    this.ShowDetails.Visibility = Visibility.Visible;
                    this.ExitButton.Visibility = Visibility.Visible;
                }
                else if (errorCode == -501)
                {
                    // The elevation message is also logged to the details panel, because
                    // setAsInformation defaults to true.
                    this.SetProgressText(theEikonDM.GetMessage("ELEVATION_REQUIRED_UNINSTALL"));
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.ExitButton.Visibility = Visibility.Visible;
                }
                else if (errorCode == -10)
                {
                    this.ShowDetails.Visibility = Visibility.Hidden;
                    this.theProgressText.Text = theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG");
                    this.ExitButton.Visibility = Visibility.Visible;
                }
                else
                {
                    // Any other code, including the -1 passed by Display's catch block, shows the
                    // failure text in red and expands the details so the logged errors are
                    // visible.
                    this.theProgressText.Text = theEikonDM.GetMessage("FAILED_UNINSTALL_MSG");
                    this.theProgressText.Foreground = Brushes.Red;
                    this.ShowDetails.IsExpanded = true;
                    this.ShowDetails.Visibility = Visibility.Visible;
                    this.ExitButton.Visibility = Visibility.Visible;
                }
                this.ExitButton.Focusable = true;
                Keyboard.Focus(this.ExitButton);
            })
            );
        }

        /// <summary>
        /// Adds the progress message to the 'Show Details' panel as an error.
        /// </summary>
        /// <param name="message">The progress message sent.</param>
        public void Error(string message)
        {
            AddMessageToShowDetailsPanel(message, Brushes.Red);
        }

        /// <summary>
        /// Adds the progress message to the 'Show Details' panel as a warning.
        /// </summary>
        /// <param name="message">The progress message sent.</param>
        public void Warning(string message)
        {
            AddMessageToShowDetailsPanel(message, Brushes.Yellow);
        }

        /// <summary>
        /// Adds the progress message to the 'Show Details' panel.
        /// </summary>
        /// <param name="message">The progress message sent.</param>
        public void Information(string message)
        {
            // While progressLevel is above 0, messages are gray; otherwise they use the light
            // brush from the constructor.
            AddMessageToShowDetailsPanel(message, (progressLevel > 0) ? Brushes.Gray : brush);
        }

        private void AddMessageToShowDetailsPanel(string message, SolidColorBrush color)
        {
            // Changing the control of the thread safe window.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Null, empty or whitespace-only messages are dropped without adding a paragraph.
                if (String.IsNullOrWhiteSpace(message))
                {
                    return;
                }
                Paragraph localParagraph = new Paragraph();

                if (progressLevel > 0)
                {
                    // Indents by 10 units per level. Level 2, for example, gives a left padding of
                    // 20.
                    localParagraph.Padding = new Thickness(progressLevel * 10, 0, 0, 0);
                }

                Run newLine = new Run(message);
                newLine.Foreground = color;
                localParagraph.Inlines.Add(newLine);
                // Each call appends a new paragraph; nothing here ever removes earlier ones.
                this.DetailsInformation.Blocks.Add(localParagraph);
            })
            );
        }

        /// <summary>
        /// Handles the Click event of the Continue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            // just set yes to the flag
            this.shouldContinue = true;
            // Clearing finishFlag keeps the window open while the worker resumes. Set releases
            // ShouldContinueWhenFailed with a true answer.
            this.finishFlag = false;
            this.theEvent.Set();
        }

        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            // Hiding both buttons before Set means the prompt cannot be answered twice; the text
            // is greyed while uninstalling runs.
            this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#9c9c9c") as SolidColorBrush;
            this.shouldContinue = true;
            this.UninstallButton.Visibility = Visibility.Hidden;
            this.ExitButton.Visibility = Visibility.Hidden;
            this.theEvent.Set();
        }

        private void ShowDetails_Expanded(object sender, RoutedEventArgs e)
        {
            this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
        }

        private void ShowDetails_Collapsed(object sender, RoutedEventArgs e)
        {
            this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
        }

        public void SetData(string name, object data)
        {
            // Handles named commands, usually sent from the worker thread. Names not listed here
            // are ignored.
            switch (name)
            {
                case "EIKON_INFO":
                    // EIKON_INFO acts only when data is an IEikonDM; any other data is skipped.
                    IEikonDM localEikonDM = data as IEikonDM;
                    if (localEikonDM != null)
                    {
                        SetInstallationInfo(localEikonDM);
                    }
                    break;
                case "SHOW_DETAILS":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        InstallationInfo.Visibility = Visibility.Hidden;
                        ShowDetails.Visibility = Visibility.Visible;
                        ShowDetails.IsExpanded = true;
                    })
                    );
                    break;
                case "HIDE_DETAILS":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        InstallationInfo.Visibility = Visibility.Hidden;
                        ShowDetails.Visibility = Visibility.Hidden;
                        ShowDetails.IsExpanded = false;
                    })
                    );
                    break;

                case "CLOSE":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Setting finishFlag first lets Close pass the Closing handler.
                        this.finishFlag = true;
                        Close();
                    })
                    );
                    break;

                case "SHOW_PROGRESSBAR":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressBar.Visibility = Visibility.Visible;
                        ShowDetails.Margin = new Thickness(49, 219, 37, 63);
                        InstallationInfo.Margin = new Thickness(49, 219, 37, 63);
                    })
                    );
                    break;
                case "HIDE_PROGRESSBAR":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressBar.Visibility = Visibility.Hidden;
                        ShowDetails.Margin = new Thickness(49, 192, 37, 63);
                        InstallationInfo.Margin = new Thickness(49, 192, 37, 63);

                    })
                    );
                    break;

                case "PROCESS_RUNNING":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ProcessPanel.Visibility = Visibility.Visible;
                        // This nested call runs straight away, because Dispatcher.Invoke on the UI
                        // thread executes synchronously.
                        this.SetData("HIDE_PROGRESSBAR", "");
                        // RefreshProcessList's return value is discarded here.
                        this.myProcessUserControlView.RefreshProcessList();
                    })
                    );
                    break;

                case "CONTINUE":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Acts like a Continue click with null arguments, releasing a worker that
                        // is waiting in ShouldContinueWhenFailed with a true answer.
                        this.Continue_Click(null, null);

                    })
                    );
                    break;
                case "HIDE_PROCESS_RUNNING":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ContinueButton.Visibility = Visibility.Hidden;
                        this.ContinueButton.ForceCursor = true;
                        this.ExitButton.Visibility = Visibility.Hidden;
                        this.ProcessPanel.Visibility = Visibility.Hidden;
                        this.theProgressText.Foreground = new BrushConverter().ConvertFromString("#9c9c9c") as SolidColorBrush;

                    })
                    );
                    break;
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name. Each call appends another line of the
        /// form ProductName (vX.Y.Z) to InstallInformation without clearing earlier lines.
        /// </summary>
        private void SetInstallationInfo(IEikonDM theEikonDM)
        {
            // Changing the control of the thread safe window.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.InstallationInfo.Visibility = Visibility.Visible;
                String versionString = "";
                Paragraph localParagraph = new Paragraph();
                versionString = theEikonDM.ProductName + " (v"
                    + theEikonDM.GetThreePartVersion(theEikonDM.CurrentVersion) + ")";

                Run newLine = new Run(versionString);
                localParagraph.Inlines.Add(newLine);

                this.InstallInformation.Blocks.Add(localParagraph);

            })
            );
        }

        /// <summary>
        /// The level affects only later Information messages and paragraph indentation. It is a
        /// plain field, not marshalled to the UI thread.
        /// </summary>
        public void IncreaseProgressLevel()
        {
            progressLevel++;
        }

        public void DecreaseProgressLevel()
        {
            // Calls beyond level 0 are ignored, so the level never goes negative.
            if (progressLevel > 0)
            {
                progressLevel--;
            }
        }

        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts the named executable with this link through the systemUtilities helper. The
            // four handlers below do the same with their own links.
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

        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Switches the cursor to a hand while the pointer is over a link text block, and
                // MouseLeave switches it back to an arrow.
                this.Cursor = System.Windows.Input.Cursors.Hand;

            })
            );
        }

        private void TextBlock_MouseLeave_1(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            })
            );
        }

        private void CloseAllProcesses_Click(object sender, RoutedEventArgs e)
        {
            // KillAllProcesses on the control also raises its UserControlClicked event.
            this.myProcessUserControlView.KillAllProcesses();
        }
    }
}
