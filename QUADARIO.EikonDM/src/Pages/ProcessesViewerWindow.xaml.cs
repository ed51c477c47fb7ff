/*
 * Shows a modal, draggable dialog while a command runs on a worker thread and reports back through
 * the IEikonDMWindow callbacks. Display starts the worker and then blocks in ShowDialog. When the
 * command reports a failed PROCESS_CHECK step, the worker lays out the Exit and Continue buttons
 * through CheckProcess and then waits on an AutoResetEvent. Exit_Click or closing the window sets
 * the shared shouldContinue flag and signals that event, which releases the worker with that
 * answer. SetData carries named messages from the command: close the window, refresh the process
 * list (optionally locking the continue button hidden), or attach a parent page that Exit then
 * notifies.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.UI;
using QUADARIO.SystemTest;
using QUADARIO.EikonDM.Command;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for ProcessesViewerWindow.xaml
    /// </summary>
    public partial class ProcessesViewerWindow : Window, IEikonDMWindow
    {
        private IEikonDM theEikonDM;
        /// <summary>
        /// Holds -2 until the worker's Execute call returns and stores the command's result here.
        /// </summary>
        private int ExitCode = -2;
        private QUADARIO.EikonDM.Command.ICommand theCommand;
        private int _allTotalSteps;
        private int _currentStep = 1;

        private int progressLevel = 0;
        /// <summary>
        /// Shared by the UI thread and the worker: whatever it holds when theEvent is set is the
        /// answer ShouldContinueWhenFailed returns.
        /// </summary>
        private bool shouldContinue = true;
        /// <summary>
        /// The worker blocks on this in ShouldContinueWhenFailed; Exit_Click and the end of Display
        /// set it to release the worker.
        /// </summary>
        private AutoResetEvent theEvent = new AutoResetEvent(false);

        private Thickness marginButtonLeft = new Thickness(325, 408, 0, 0);
        private Thickness marginButtonRight = new Thickness(443, 408, 40, 0);
        private SolidColorBrush brush1 = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
        private SolidColorBrush brush2 = new BrushConverter().ConvertFromString("#353535") as SolidColorBrush;
        private SolidColorBrush brush3 = new BrushConverter().ConvertFromString("#F1F1F1") as SolidColorBrush;
        /// <summary>
        /// Set only through SetData("PARENT_PAGE"); when present, Exit_Click sends it "CONTINUE".
        /// </summary>
        private IUIObject parentPage;
        /// <summary>
        /// Once a "NOCLOSE" refresh arrives this stays true, because nothing here clears it, so the
        /// continue button stays hidden from then on.
        /// </summary>
        private bool _isChkHideClosebtn = false;
        public ProcessesViewerWindow()
        {
            InitializeComponent();
            // Lets the user drag the borderless window by pressing the left button anywhere that
            // does not handle the event itself.
            this.MouseLeftButtonDown += (param0, param1) => this.DragMove();
        }

        public Int32 GetExitCode()
        {
            return this.ExitCode;
        }

        public void Display()
        {
            var task = Task.Factory.StartNew(() =>
            {
                // Execute runs on a pool thread while the UI thread sits in ShowDialog, so the
                // command's callbacks must reach the window through its dispatcher.
                ExitCode = theCommand.Execute(theEikonDM, this);
            });

            ShowDialog();

            // Release a worker still waiting for a choice when the window was closed another way.
            shouldContinue = false;
            theEvent.Set();

            // Waiting keeps Display from returning before ExitCode is assigned, so a later
            // GetExitCode reports the command's result.
            Task.WaitAll(new Task[] { task });
        }

        public void Initialize(IEikonDM theEikonDM, QUADARIO.EikonDM.Command.ICommand command)
        {
            this.theEikonDM = theEikonDM;
            this.theCommand = command;
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // When this window was opened from a parent page, that page is told to continue before
            // the window closes.
            if (parentPage != null)
            {
                parentPage.SetData("CONTINUE", "");
            }
            // Set flag to know one or more processes were closed and should be restarted at launcher
            theEikonDM.AddDependentProcessesToPendingUpdatesFile();

            // The flag is written before Set so that the woken worker reads false.
            shouldContinue = false;
            theEvent.Set();
            Close();
        }

        public bool ShouldContinueWhenFailed(string stepName, Int32 errorCode)
        {
            // This local shadows the field; step names other than PROCESS_CHECK return true at
            // once, without waiting.
            bool shouldContinue = true;

            switch (stepName)
            {
                case "PROCESS_CHECK":
                    // Cleared first so that a true left from initialization cannot be returned
                    // unless a handler sets it again.
                    this.shouldContinue = false;
                    CheckProcess();

                    // Wait until the user makes a choice
                    theEvent.Reset();
                    theEvent.WaitOne();

                    // Return the option that the user selected
                    shouldContinue = this.shouldContinue;
                    break;

            }

            return shouldContinue;
        }

        public void HideCloseButton()
        {
                // Touches the control directly, so callers must already be on the UI thread;
                // CheckProcess and SetData call it inside Dispatcher.Invoke.
                ContinueButton.Visibility = Visibility.Hidden;
        }

        public void ShowCloseButton()
        {
                ContinueButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Send a message to the view to set all in to check mode (Check Again + Exit) 
        /// </summary>
        public void CheckProcess()
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    // Already on the UI thread, so SetData's own Invoke runs inline: it refreshes
                    // the list and shows the continue button unless NOCLOSE was seen.
                    this.SetData("PROCESS_RUNNING", "");
                    this.ExitButton.Visibility = Visibility.Visible;
                    if (!_isChkHideClosebtn)
                    {
                        ShowCloseButton();
                        ContinueButton.Focusable = true;

                    }
                    // Set focus (colored button)
                    Keyboard.Focus(ExitButton);
                }
            ));
        }

        public void SetProgressText(string message, bool setAsInformation = true)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                }
            ));
        }

        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                }
            ));
        }

        public void StartProcessing(Int32 currentStep, Int32 totalSteps, string description)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    this.Topmost = false;
                    // Stores the step counters reported by the command; the dispatcher call keeps
                    // these writes on the UI thread.
                    this._allTotalSteps = totalSteps;
                    this._currentStep = currentStep;
                }
            ));
        }

        public void FinishExecution(Int32 currentStep, Int32 totalSteps, Int32 errorCode)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                 //Used to focus in the exit button when is finish execution Ex. Finish during check Exchange
                ExitButton.Focusable = true;
                Keyboard.Focus(ExitButton);
            }
            ));
        }

        public void Error(string message)
        {
            AddMessageToShowDetailsPanel(message, System.Windows.Media.Brushes.Red);
        }

        public void Warning(string message)
        {
            AddMessageToShowDetailsPanel(message, System.Windows.Media.Brushes.Yellow);
        }

        public void Information(string message)
        {
            // Nested messages are gray; top-level ones use brush1.
            AddMessageToShowDetailsPanel(message, progressLevel > 0 ? System.Windows.Media.Brushes.Gray : brush1);
        }

        private void AddMessageToShowDetailsPanel(string message, System.Windows.Media.SolidColorBrush color)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    // Blank or whitespace-only messages are dropped without creating a paragraph.
                    if (string.IsNullOrWhiteSpace(message)) return;

                    Paragraph para = new Paragraph();
                    if (progressLevel > 0)
                    {
                        // Indents 10 units per nesting level; for example, level 2 gives a left
                        // padding of 20.
                        para.Padding = new Thickness(progressLevel * 10, 0, 0, 0);
                    }
                    Run r = new Run(message);
                    r.Foreground = color as System.Windows.Media.Brush;
                    para.Inlines.Add(r);
                }
            ));
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    // Kills the listed processes and then refreshes the list; theEvent is not
                    // signaled, so a worker waiting for a choice stays blocked until Exit or
                    // close.
                    myProcessUserControlView.KillAllProcesses();
                    this.SetData("PROCESS_RUNNING", "");
                }
            ));
        }

        public void SetData(string name, Object data)
        {
            switch (name)
            {
                case "CLOSE":
                    Dispatcher.Invoke(new Action(() => Close()));
                    // Returning here behaves the same as break, since nothing follows the switch.
                    return;

                case "PROCESS_RUNNING":
                    {
                        object _data = data;
                        // Non-string data becomes null, which does not equal "NOCLOSE", so the
                        // close button is shown.
                        string processes = _data as string;
                            Dispatcher.Invoke(new Action(() =>
                            {
                                if (!_isChkHideClosebtn)
                                {
                                    // For example, SetData("PROCESS_RUNNING", "NOCLOSE") hides the
                                    // button for good, and later calls with "" leave it hidden.
                                    if (processes == "NOCLOSE")
                                    {
                                        _isChkHideClosebtn = true;
                                        HideCloseButton();
                                    }
                                    else
                                        ShowCloseButton();
                                }
                                // Passes false once NOCLOSE has been seen, true otherwise.
                                myProcessUserControlView.RefreshProcessList(!_isChkHideClosebtn);
                            }
                        ));
                    }
                    break;

                case "PARENT_PAGE":
                    Dispatcher.Invoke(new Action(() =>
                    {
                        parentPage = data as IUIObject;
                        // With a parent page attached, Exit hands control back to the parent page
                        // instead of only closing, so the button is relabeled.
                        this.ExitButton.Content = "Continue";
                    }));
                    break;


            }
        }

        public void IncreaseProgressLevel()
        {
            progressLevel++;
        }

        public void DecreaseProgressLevel()
        {
            if (progressLevel > 0)
            {
                progressLevel--;
            }
        }

        // Open the CustomerZone (IE explorer)
        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each link handler passes a link property of IEikonDM as the argument for
            // IExplore.exe, starting it through systemUtilities.
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.CustomerZoneLink);
        }

        // Open the MySolneto link (IE explorer)
        private void MySolneto_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.MySolnetoLink);
        }

        // Open the Help link (IE explorer)
        private void Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.HelpLink);
        }

        // Open the Contact Us link (IE explorer)
        private void ContactUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.ContactUsLink);
        }

        // Open the About Us link (IE explorer)
        private void AboutUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.AboutUsLink);
        }

        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // The hand cursor marks the link text as clickable; MouseLeave restores the arrow.
                this.Cursor = Cursors.Hand;
            }));
        }
        private void TextBlock_MouseLeave_1(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Arrow;
            }));
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Only refreshes the list, unlike Continue_Click, which kills the processes first.
                this.SetData("PROCESS_RUNNING", "");
            }));
        }
    }
}
