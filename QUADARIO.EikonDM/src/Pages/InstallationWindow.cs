/*
 * Runs an install command on a background task and shows its progress, prompts and final result in
 * a modal window. Display starts the command, opens the dialog, and keeps the dispatcher running
 * until the command ends. The command calls back into the window from its own thread through
 * StartProcessing, SetProgressValueSubStep, SetProgressText, SetData, ShouldContinueWhenFailed and
 * FinishExecution, and the UI changes these make go through Dispatcher.Invoke.
 * ShouldContinueWhenFailed blocks the command thread on an AutoResetEvent until a button handler
 * sets shouldContinue and signals the event. The Closing handler cancels every close until a
 * finish or exit path sets finishFlag, and FinishExecution picks the final screen from the error
 * code and the host's package lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.SystemTest;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.SystemTestWrapper;
using Timer = System.Timers.Timer;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for InstallationWindow.xaml
    /// </summary>
    public partial class InstallationWindow : Window, IEikonDMWindow
    {
        /// <summary>
        /// The host object that supplies messages, package lists, flags, the logger and system
        /// utilities. Initialize sets it, so Initialize must run before Display or any callback,
        /// because nearly every method below dereferences it.
        /// </summary>
        private IEikonDM theEikonDM;
        /// <summary>
        /// Stays -2 until the command's Execute returns on the background task started in Display,
        /// so GetExitCode returns -2 if it is called before that.
        /// </summary>
        private int ExitCode = -2;

        /// <summary>
        /// The command that Display runs. It receives the host and this window, so the public
        /// callbacks below are called from the command's pool thread, not from the UI thread.
        /// </summary>
        private QUADARIO.EikonDM.Command.ICommand theCommand;

        /// <summary>
        /// The full prerequisite list. ShowHideDetail_MouseDown renders it when the user asks for
        /// details.
        /// </summary>
        private DisplayableList allList;

        /// <summary>
        /// The shorter prerequisite list that is rendered by default. ShowHideDetail_MouseDown
        /// switches back to it when details are hidden.
        /// </summary>
        private DisplayableList showList;

        /// <summary>
        /// The answer handed back to a command thread waiting in ShouldContinueWhenFailed. Button
        /// handlers write it on the UI thread before they signal theEvent, so it is already written
        /// when the waiting thread reads it.
        /// </summary>
        private bool shouldContinue = true;

        /// <summary>
        /// Handshake between the UI and the command thread. ShouldContinueWhenFailed resets it and
        /// waits; Exit_Click and ContinueButton_Click set it. Because it is auto-reset, one Set
        /// releases one wait and the event drops back to unsignalled.
        /// </summary>
        private System.Threading.AutoResetEvent theEvent = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Step count set by StartProcessing. SetProgressValueSubStep divides the bar into this
        /// many equal slices. While it is still 0, the division yields infinity and the bar is left
        /// unchanged.
        /// </summary>
        private int _allTotalSteps = 0;
        /// <summary>
        /// The 1-based index of the current slice. It starts at 1, so the first slice begins at the
        /// bar's minimum.
        /// </summary>
        private int _currentStep = 1;

        /// <summary>
        /// Nesting depth for detail messages. Each level indents a new paragraph by 10 units and
        /// turns informational text gray. DecreaseProgressLevel keeps it at zero or above.
        /// </summary>
        private int progressLevel = 0;

        /// <summary>
        /// Set when running processes are reported, through SetData "SWITCHLATER" or
        /// ReCheckProcesses. While it is true, the visible-window path of FinishExecution shows the
        /// process panel instead of the success or failure screen.
        /// </summary>
        private bool toSwitchLater = false;

        /// <summary>
        /// Gate for closing the window: ClosedWindow cancels every close while this is false.
        /// FinishExecution and the exit, start and localization-continue handlers set it;
        /// CheckProcess clears it again.
        /// </summary>
        private bool finishFlag = false;

        /// <summary>
        /// Index of the rotating slide. It starts at 0, and LoadImage advances it on each timer
        /// tick.
        /// </summary>
        private int picNumber;
        /// <summary>
        /// Created stopped in the constructor. SetData "START_RANDOM_IMAGE" starts it, and
        /// FinishExecution disables it.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Fixed button and panel placements that FinishExecution and CheckProcess reuse when they
        /// rearrange the layout.
        /// </summary>
        private Thickness marginButtonLeft = new Thickness(325, 408, 0, 0);
        private Thickness marginButtonRight = new Thickness(443, 408, 40, 0);
        private Thickness marginPrerequisiteTop = new Thickness(57, 210, 57, 65);
        private Thickness marginPrerequisiteBottom = new Thickness(57, 150, 57, 96);
        private Thickness marginButtonLeftwithProcess = new Thickness(207, 408, 0, 0);
        /// <summary>
        /// Brush for informational detail text at nesting level zero; Information uses gray for
        /// deeper levels.
        /// </summary>
        SolidColorBrush brush = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
        /// <summary>
        /// Last code passed to FinishExecution. ShowDetails_Collapsed brings the slide area back
        /// only when this is zero or above.
        /// </summary>
        private int errorCode = -2;
        /// <summary>
        /// Names listed by the -505 branch of FinishExecution. SetData "LEGACY_PRODUCTS" replaces
        /// the whole list.
        /// </summary>
        private List<String> legacyProducts = new List<string>();

        public InstallationWindow()
        {
            InitializeComponent();
            //For the default content
            Render(null);
            // Lets the user drag the borderless window by pressing the left mouse button anywhere
            // on it.
            this.MouseLeftButtonDown += (sender, e) => DragMove();
            // System.Timers.Timer raises Elapsed on a pool thread every 6000 ms. That is why
            // timer_Elapsed sends its work to the dispatcher.
            timer = new Timer(6000);
            timer.Stop();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
            // Every close goes through ClosedWindow, including this.Close() from the button
            // handlers. Those handlers therefore set finishFlag before they call Close.
            this.Closing += new System.ComponentModel.CancelEventHandler(ClosedWindow);
            // Binds the window to itself. Render later replaces this with a prerequisite view
            // model, or with null when it is given no list.
            this.DataContext = this;
        }

        /// <summary>
        /// Canceling while finishFlag is false keeps the window open during the command. The
        /// dialog's ShowDialog in Display cannot return, and so cannot move on to waiting for the
        /// task, until a finish or exit path has set the flag.
        /// </summary>
        public void ClosedWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!finishFlag)
            {
                e.Cancel = true;
            }
        }

        private void LoadImage()
        {
            // Starting from 0, the sequence is 2, 4, 6, 3, 5 and then 2 again. Slides 02 to 06 are
            // shown in rotation, and slide 07, which FinishExecution sets, is never part of the
            // cycle.
            picNumber = (picNumber % 5) + 2;
            String address = String.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide0{0}.png", picNumber);
            AdsImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(address));
        }

        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Invoke blocks the timer's pool thread until the image has been changed on the UI
            // thread, because BitmapImage and AdsImage belong to that thread.
            Dispatcher.Invoke(new Action(() => { LoadImage(); }));
        }

        /// <summary>
        /// Return the execute result
        /// </summary>
        public int GetExitCode()
        {
            return ExitCode;
        }

        /// <summary>
        /// Open the installation window and execute
        /// </summary>
        public void Display()
        {
            // The command runs off the UI thread so the dialog can keep handling input while its
            // callbacks marshal updates back. Its return value lands in ExitCode only when Execute
            // finishes.
            Task myWindow = Task.Factory.StartNew(() =>
            {
                ExitCode = theCommand.Execute(theEikonDM, this);
            });
            ShowDialog();//Open installation window ,and diplay ExitCode
            // Keep processing dispatcher work while the command finishes, so its UI updates can run,
            // also once closing the last window has started the application's shutdown.
            System.Windows.Threading.DispatcherFrame frame = new System.Windows.Threading.DispatcherFrame(false);
            // Runs once the task has ended, whether it succeeded or failed, and stops the frame so
            // PushFrame returns.
            myWindow.ContinueWith(t => { frame.Continue = false; });
            // Blocks this call while still dispatching queued work, such as the command's
            // Dispatcher.Invoke calls, so the command cannot hang waiting for a UI thread that is
            // not pumping.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            // The task has already completed by now, so this returns at once. If Execute threw,
            // WaitAll rethrows that exception wrapped in an AggregateException.
            Task.WaitAll(myWindow);
        }



        /// <summary>
        /// Initialize a window ,include reset text and data context
        /// </summary>
        public void Initialize(IEikonDM theEikonDM, QUADARIO.EikonDM.Command.ICommand command)
        {
            // The window starts on top. StartProcessing, CheckProcess and most FinishExecution
            // screens turn that off again.
            this.Topmost = true;
            this.theEikonDM = theEikonDM;
            this.theCommand = command;
            // The finish buttons stay hidden until FinishExecution or CheckProcess chooses which
            // of them to reveal.
            ExitButton.Visibility = Visibility.Collapsed;
            StartProduct.Visibility = Visibility.Collapsed;
            // Sets the caption to match the expander's initial state; after that, the Expanded and
            // Collapsed handlers keep the caption in sync.
            if (ShowDetails.IsExpanded)
            {
                ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
            }
            else
            {
                ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
            }
        }

        /// <summary>
        /// finishFlag is set before Close so that ClosedWindow lets the close through.
        /// shouldContinue is cleared before the signal, so a command thread waiting in
        /// ShouldContinueWhenFailed wakes up and is told to stop.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            finishFlag = true;
            shouldContinue = false;
            theEvent.Set();
            this.Close();
        }

        /// <summary>
        /// When happens error ,you need stop the command or not
        /// </summary>
        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {
            // Step names not listed below continue after a failure without asking the user.
            bool v = true;
            switch (stepName)
            {
                // This case must run off the UI thread, because WaitOne blocks the caller until
                // Continue or Exit signals. Until one of them does, the answer is preset to stop.
                case "PREREQUISITES_CHECK":
                    shouldContinue = false;
                    // Reset drops a signal left over from an earlier click, so the wait below
                    // needs a fresh button press.
                    theEvent.Reset();
                    theEvent.WaitOne();
                    v = shouldContinue;
                    break;
                // A failed download always stops the command, without any prompt.
                case "DOWNLOAD_PACKAGE":
                    v = false;
                    break;
                case "PROCESS_CHECK":
                    shouldContinue = false;
                    // CheckProcess shows the running-process panel before the wait. The user then
                    // answers with Continue or Exit, as in the prerequisite case.
                    CheckProcess();
                    theEvent.Reset();
                    theEvent.WaitOne();
                    v = shouldContinue;
                    break;
                default:
                    break;
            }
            return v;
        }

        /// <summary>
        /// If there are running processes, show the running processes window , hide processbar and localization information
        /// </summary>
        public void CheckProcess()
        {
            // Replaces the progress view with the process list and the Continue and Exit buttons.
            // It clears finishFlag so the window cannot be closed while the command waits for the
            // answer.
            Dispatcher.Invoke(new Action(() =>
            {
                myProcessUserControlView.RefreshProcessList();
                theProgressBar.Visibility = Visibility.Collapsed;
                AdsLabel.Visibility = Visibility.Collapsed;
                Topmost = false;
                theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                this.finishFlag = false;
                ExitButton.Visibility = Visibility.Visible;
                ExitButton.Margin = marginButtonLeftwithProcess;
                ContinueButton2.Visibility = Visibility.Visible;
                ContinueButton2.Focusable = true;
                Keyboard.Focus(ContinueButton2);
                ShowDetails.Visibility = Visibility.Collapsed;
                ProcessPanel.Visibility = Visibility.Visible;
            }));
        }

        /// <param name="message"></param>
        /// <param name="setAsInformation">Set as detail information or not</param>
        public void SetProgressText(string message, bool setAsInformation = true)
        {
            // The status line always changes. The text is also appended to the details log unless
            // setAsInformation is false; the success messages in FinishExecution pass false.
            Dispatcher.Invoke(new Action(() =>
            {
                theProgressText.Text = message;
                if (setAsInformation)
                {
                    Information(message);
                }
            }));
        }

        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
            // Worked example with a bar maximum of 100, 4 total steps, current step 2, and
            // sub-step 3 of 6: each slice is 25, so the value is 25 + 3 × (25 / 6) = 37.5.
            Dispatcher.Invoke(new Action(() =>
            {
                // Clamps the sub-step to the range 0 to subtotalSteps, so a slice never spills
                // into the next one.
                if (valueStep > subtotalSteps)
                {
                    valueStep = subtotalSteps;
                }
                else if (valueStep < 0)
                {
                    valueStep = 0;
                }

                // If subtotalSteps or _allTotalSteps is 0, a zero or infinite factor produces NaN.
                // NaN fails both range tests and the IsNaN test, so the bar keeps its current
                // value.
                double valueOfStep = theProgressBar.Maximum / _allTotalSteps;
                double valueOfCurrentProcess = (_currentStep - 1) * valueOfStep + valueStep * (valueOfStep / subtotalSteps);
                if (valueOfCurrentProcess > theProgressBar.Maximum)
                {
                    theProgressBar.Value = theProgressBar.Maximum;
                }
                else if (valueOfCurrentProcess < theProgressBar.Minimum)
                {
                    theProgressBar.Value = theProgressBar.Minimum;
                }
                else if (!double.IsNaN(valueOfCurrentProcess))
                {
                    // When the bar already stands past the computed point, it does not move back.
                    // It moves on through the rest of the current slice instead: with the bar at
                    // 40 in the example above, the value becomes 40 + 3 × ((50 − 40) / 6) = 45.
                    if (valueOfCurrentProcess < theProgressBar.Value)
                    {
                        valueOfCurrentProcess = theProgressBar.Value + valueStep * ((_currentStep * valueOfStep - theProgressBar.Value) / subtotalSteps);
                        theProgressBar.Value = valueOfCurrentProcess;
                    }
                    else
                    {
                        theProgressBar.Value = valueOfCurrentProcess;
                    }
                }
            }));
        }

        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
            // Records the step counts that SetProgressValueSubStep uses and jumps the bar to the
            // start of the new slice, discarding any progress already shown inside the slice.
            Dispatcher.Invoke(new Action(() =>
            {
                Topmost = false;
                _allTotalSteps = totalSteps;
                _currentStep = currentStep;
                // With a maximum of 100, step 3 of 4 puts the bar at 2 × 25 = 50.
                theProgressBar.Value = (currentStep - 1) * (theProgressBar.Maximum / totalSteps);
            }));
        }

        /// <summary>
        /// According to error code to show UI and hide process bar
        /// </summary>
        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            try
            {
                // The flag is set first, before any UI work, so the user can close the window even
                // if a later step throws into the catch block below.
                this.finishFlag = true;
                this.errorCode = errorCode;
                // Stops the slide rotation so that it cannot overwrite the result screens; the
                // success path sets its own fixed slide.
                this.timer.Enabled = false;

                // Common reset for every outcome: the slides, the progress bar and the window's
                // on-top state go away, and the status text gets the light brush.
                Dispatcher.Invoke(new Action(() =>
                {
                    Topmost = false;
                    AdsLabel.Visibility = Visibility.Collapsed;
                    theProgressText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                    theFinishText.Foreground = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
                    theProgressBar.Visibility = Visibility.Collapsed;
                    theProgressTextLabel.Height = 50;
                }));

                //Upgrading detection failed
                if (errorCode == -503)
                {
                    // Shows a long, top-aligned message with the Exit button only.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 200;
                        theProgressTextLabel.Width = 470;
                        theProgressTextLabel.VerticalContentAlignment = VerticalAlignment.Top;
                        theProgressTextLabel.Margin = new Thickness(10, 15, 0, 0);
                        // The message is formatted with three arguments: a fixed "4", then the
                        // name and version read from the configuration object on the host.
                        theProgressText.Text = theEikonDM.GetMessage1("UPGRADINGNOTSUPPORTED_MSG", new string[] { "4", theEikonDM.PreEikon4Config.EikonMajorVersionFriendlyName, theEikonDM.PreEikon4Config.MSIProductVersion }); ;
                        theProgressBar.Visibility = Visibility.Collapsed;
                        // Exit takes over the Start button's position, since Start stays hidden on
                        // this screen.
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    theEikonDM.systemUtilities.Sleeps(100);
                }
                else if (errorCode == -903)
                {
                    // Same layout as the -503 screen, but with the message stored under
                    // UPDATE_SERVICE_ACCOUNT_INVILD_MSG.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 200;
                        theProgressTextLabel.Width = 470;
                        theProgressTextLabel.VerticalContentAlignment = VerticalAlignment.Top;
                        theProgressTextLabel.Margin = new Thickness(10, 15, 0, 0);
                        theProgressText.Text = theEikonDM.GetMessage("UPDATE_SERVICE_ACCOUNT_INVILD_MSG"); ;
                        theProgressBar.Visibility = Visibility.Collapsed;
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    theEikonDM.systemUtilities.Sleeps(100);
                }
                else if (errorCode == -502)//only support current user upgrade 
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theFinishTextLabel.Height = 60;
                        // For administrators, the version shown comes from the host's
                        // configuration when the host's 3x-install flag is set, or otherwise from
                        // CurrentVersion. If neither applies, a message without a version is used.
                        // Non-administrators get the for-all message, with the version chosen by
                        // the same flag.
                        if (theEikonDM.UserIsAdmin)
                        {
                            if (theEikonDM.IsEikon3xInstalled)
                            {
                                var msiProductVersion = theEikonDM.PreEikon4Config.MSIProductVersion;
                                theFinishText.Text = theEikonDM.GetMessage1("CHECK_ALREADY_INSTALLED_PER_USER_MSG", new string[] { msiProductVersion });
                            }
                            else if (!string.IsNullOrEmpty(theEikonDM.CurrentVersion))
                            {
                                var msiProductVersion = theEikonDM.CurrentVersion;
                                theFinishText.Text = theEikonDM.GetMessage1("CHECK_ALREADY_INSTALLED_PER_USER_MSG", new string[] { msiProductVersion });
                            }
                            else
                            {
                                theFinishText.Text = theEikonDM.GetMessage("CHECK_ALREADY_INSTALLED_PER_USERS_MSG");
                            }
                        }
                        else
                        {
                            theFinishText.Text = theEikonDM.GetMessage1("CHECK_ALREADY_INSTALLED_FOR_ALL_MSG", new string[] { theEikonDM.IsEikon3xInstalled ? theEikonDM.PreEikon4Config.MSIProductVersion : theEikonDM.CurrentVersion });
                        }

                        // This outcome writes to the finish text area rather than the progress
                        // text, so that area is made visible here.
                        FinishScroll.Visibility = Visibility.Visible;
                        FinishDetails.Visibility = Visibility.Visible;
                        theFinishTextLabel.Visibility = Visibility.Visible;
                        theFinishText.Visibility = Visibility.Visible;
                        theProgressBar.Visibility = Visibility.Collapsed;
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    theEikonDM.systemUtilities.Sleeps(100);
                    return;
                }
                //no permisson
                else if (errorCode == -501)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 60;

                        theProgressBar.Visibility = Visibility.Collapsed;
                        ShowDetails.Visibility = Visibility.Collapsed;
                        // SetProgressText is called here from code already on the UI thread. Its
                        // own Dispatcher.Invoke then runs synchronously, and the message is also
                        // added to the details log.
                        SetProgressText(theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"), true);
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    theEikonDM.systemUtilities.Sleeps(100);

                    return;
                }
                else if (errorCode == -954)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Unlike the other outcomes, this one puts the window back on top after
                        // the common reset turned that off.
                        this.Topmost = true;
                        theProgressTextLabel.Height = 60;
                        theProgressBar.Visibility = Visibility.Collapsed;
                        ShowDetails.Visibility = Visibility.Collapsed;
                        SetProgressText(theEikonDM.GetMessage("ADMIN_ABORTED"), true);
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);

                    }));
                    theEikonDM.systemUtilities.Sleeps(100);
                    return;
                }
                else if (errorCode == -250)
                {
                    // Uses the same screen and message as -501.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 60;

                        theProgressBar.Visibility = Visibility.Collapsed;
                        ShowDetails.Visibility = Visibility.Collapsed;
                        SetProgressText(theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"), true);
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    theEikonDM.systemUtilities.Sleeps(100);

                    return;
                }
                else if (errorCode == 1000)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        theProgressTextLabel.Height = 60;
                        theProgressBar.Visibility = Visibility.Collapsed;
                        ShowDetails.Visibility = Visibility.Collapsed;
                        string currentVersion = string.Empty;

                        // The version stays empty when the product manager has no current product,
                        // so the message is formatted with an empty string.
                        Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                        if (currentProduct != null)
                        {
                            currentVersion = currentProduct.ProductInfo.Version;
                        }
                        SetProgressText(ObjectProvider.GetInstance<IMessagesManager>().GetMessage("NO_UPDATE_ON_SERVER", currentVersion), true);
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);

                    }));
                    theEikonDM.systemUtilities.Sleeps(100);
                    return;
                }
                //Legacy 
                else if (errorCode == -505)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // The taller label and top alignment make room for the list of names built
                        // below.
                        theProgressTextLabel.Height = 200;
                        theProgressBar.Visibility = Visibility.Collapsed;
                        ShowDetails.Visibility = Visibility.Collapsed;
                        // This local shadows the field; the loop reads the field through
                        // this.legacyProducts. For the names A and B the text becomes "\r\r• A\r•
                        // B", so each name appears on its own bulleted line.
                        string legacyProducts = "\r";
                        for (int i = 0; i < this.legacyProducts.Count; i++)
                        {
                            legacyProducts = legacyProducts + "\r• " + this.legacyProducts[i];
                        }
                        theProgressTextLabel.Margin = new Thickness(0, 20, 0, 0);
                        theProgressTextLabel.VerticalContentAlignment = VerticalAlignment.Top;
                        SetProgressText(theEikonDM.GetMessage1("LEGACY_PRODUCTS_INSTALLED_MSG", new string[] { legacyProducts }), true);
                        ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                        ExitButton.Visibility = Visibility.Visible;
                        ExitButton.Focusable = true;
                        Keyboard.Focus(ExitButton);
                    }));
                    theEikonDM.systemUtilities.Sleeps(100);
                    return;
                }
                else if (this.IsVisible)
                {
                    // The remaining outcomes are drawn only while the window is shown. Any other
                    // code that arrives while the window is hidden only gets the common reset
                    // above.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Running processes were found earlier. The process list is refreshed and
                        // shown with Continue, which after the finish calls ReCheckProcesses, and
                        // with Exit, in place of the result.
                        if (toSwitchLater)
                        {
                            theProgressTextLabel.Height = 50;
                            this.myProcessUserControlView.RefreshProcessList();
                            this.theProgressBar.Visibility = Visibility.Collapsed;

                            string productName = string.Empty;
                            int productsNumber = 0;
                            int addOnsNumber = 0;
                            var successcount = theEikonDM.InstalledPackages.Count;
                            for (int i = 0; i < successcount; i++)
                            {
                                productName = theEikonDM.InstalledPackages[i];
                                if (productName.Contains("Solneto Eikon"))
                                {
                                    productsNumber++;
                                }
                                else
                                {
                                    addOnsNumber++;
                                }
                            }

                            string addonpackageName = string.Empty;
                            // This message replaces the status text; nothing else about the result
                            // is shown until the processes are rechecked.
                            string processRunningMessage = theEikonDM.GetMessage("CLOSE_PROCESS_INSTALL_MSG");

                            AdsLabel.Visibility = Visibility.Collapsed;
                            this.theProgressText.Text = processRunningMessage;
                            this.ShowDetails.Visibility = Visibility.Collapsed;
                            this.ProcessPanel.Visibility = Visibility.Visible;
                            ExitButton.Margin = marginButtonLeft;
                            ExitButton.Visibility = Visibility.Visible;
                            this.CloseAllProcessesButton.Margin = marginButtonLeftwithProcess;
                            ContinueButton.Visibility = Visibility.Visible;
                            ContinueButton.Margin = marginButtonRight;
                            ContinueButton.Focusable = true;
                            Keyboard.Focus(ContinueButton);
                        }
                        else if (errorCode >= 0)
                        {
                            // Success path: any code of zero or above that did not match a special
                            // code above.
                            theProgressBar.Visibility = Visibility.Collapsed;
                            int productsNumber = 0;
                            int addOnsNumber = 0;
                            string productName = string.Empty;
                            string address = String.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide07.png");
                            AdsImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(address));
                            AdsLabel.Visibility = Visibility.Visible;
                            // The success list is preferred. When it is empty, the code falls back
                            // to InstalledPackages and logs a warning that it did so.
                            int successcount = theEikonDM.InstalledSuccessPackages.Count;

                            if (successcount > 0)
                            {
                                for (int i = 0; i < successcount; i++)
                                {
                                    productName = theEikonDM.InstalledSuccessPackages[i];
                                    // A package counts as a product when its name contains the
                                    // fixed product string; every other package counts as an
                                    // add-on.
                                    if (productName.Contains("Solneto Eikon"))
                                    {
                                        productsNumber++;
                                    }
                                    else
                                    {
                                        addOnsNumber++;
                                    }
                                }
                            }
                            else
                            {
                                successcount = theEikonDM.InstalledPackages.Count;
                                theEikonDM.logger.Warning("Using values from  theEikonDM.InstalledPackages");
                                for (int i = 0; i < successcount; i++)
                                {
                                    productName = theEikonDM.InstalledPackages[i];
                                    if (productName.Contains("Solneto Eikon"))
                                    {
                                        productsNumber++;
                                    }
                                    else
                                    {
                                        addOnsNumber++;
                                    }
                                }
                            }
                            string packageName = string.Empty;
                            string successInstallMessage = string.Empty;

                            // Examples: one product and two add-ons gives the with-add-on message.
                            // Two add-ons and no product gives the add-ons message, naming the
                            // last add-on, because productName holds the last name the loop saw.
                            // Products with no add-ons give the plain message only when the code
                            // is exactly 0; otherwise no message is set.
                            if (productsNumber > 0 && addOnsNumber > 0)
                            {
                                packageName = theEikonDM.GetFriendlyName1(theEikonDM.GetFriendlyVersion(theEikonDM.TargetVersion));
                                successInstallMessage = theEikonDM.GetMessage1("SUCCESS_INSTALL_WITH_ADDON_MSG", new string[] { packageName });
                                SetProgressText(successInstallMessage, false);
                            }
                            else if (productsNumber == 0 && addOnsNumber == 1)
                            {
                                packageName = productName;
                                successInstallMessage = theEikonDM.GetMessage1("SUCCESS_INSTALL_ADDON_MSG", new string[] { packageName });
                                SetProgressText(successInstallMessage, false);
                            }
                            else if (productsNumber == 0 && addOnsNumber > 1)
                            {
                                packageName = productName;
                                successInstallMessage = theEikonDM.GetMessage1("SUCCESS_INSTALL_ADDONS_MSG", new string[] { packageName });
                                SetProgressText(successInstallMessage, false);
                            }
                            else if (errorCode == 0)
                            {
                                packageName = theEikonDM.GetFriendlyName1(theEikonDM.GetFriendlyVersion(theEikonDM.TargetVersion));
                                successInstallMessage = theEikonDM.GetMessage1("SUCCESS_INSTALL_MSG", new string[] { packageName });
                                SetProgressText(successInstallMessage, false);
                            }
                            // When a reboot is needed, the status is overwritten with the plain
                            // success message and a restart question, whatever the choice above
                            // was. packageName may be empty if no branch above set it.
                            if (theEikonDM.IsNeedReboot())
                            {
                                theProgressText.Text = theEikonDM.GetMessage1("SUCCESS_INSTALL_MSG", new string[] { packageName }) + Environment.NewLine + theEikonDM.GetMessage("DoYouWantToRestart_MSG");
                                RestartLater.Visibility = Visibility.Visible;
                                RestartNow.Visibility = Visibility.Visible;
                                ShowDetails.Visibility = Visibility.Visible;
                                RestartNow.Focusable = true;
                                Keyboard.Focus(RestartNow);
                            }
                            else
                            {
                                // In localization add-on mode there is no Start button. Exit is
                                // relabelled Continue and closes the window through Exit_Click.
                                if (theEikonDM.isCmdInstallLocalizationAddOn)
                                {
                                    theProgressText.Text = theEikonDM.GetMessage1("SUCCESS_INSTALL_LOCALIZATION", new string[] { theEikonDM.LocalizePackageName });
                                    this.ExitButton.Visibility = Visibility.Visible;
                                    this.ExitButton.Margin = marginButtonRight;
                                    this.ExitButton.Content = "Continue";
                                    this.ExitButton.Focusable = true;
                                    Keyboard.Focus(ExitButton);
                                    ShowDetails.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    ExitButton.Margin = marginButtonLeft;
                                    ExitButton.Visibility = Visibility.Visible;
                                    StartProduct.Visibility = Visibility.Visible;
                                    ShowDetails.Visibility = Visibility.Visible;
                                    StartProduct.Focusable = true;
                                    Keyboard.Focus(StartProduct);
                                }
                            }
                        }
                        else
                        {
                            // Failure path for negative codes not handled above. Exit is shown in
                            // Start's position, and details stay available.
                            ShowDetails.Visibility = Visibility.Visible;
                            AdsLabel.Visibility = Visibility.Collapsed;
                            theProgressBar.Visibility = Visibility.Collapsed;
                            ShowDetails.Margin = new Thickness(60, 180, 60, 65);
                            ExitButton.Margin = new Thickness(StartProduct.Margin.Left, StartProduct.Margin.Top, StartProduct.Margin.Right, StartProduct.Margin.Bottom);
                            ExitButton.Visibility = Visibility.Visible;
                            ExitButton.Focusable = true;
                            Keyboard.Focus(ExitButton);

                            // These two codes use the incomplete-install message, which is also
                            // written to the details log.
                            if (errorCode == -120 || errorCode == -115)
                            {
                                SetProgressText(theEikonDM.GetMessage("INCOMPLETE_INSTALL_MSG"), true);
                            }
                            else if (errorCode == -401)
                            {
                                theProgressText.Text = theEikonDM.GetMessage("InstallationStopped_MSG");
                            }
                            else if (errorCode == -953)
                            {
                                theProgressText.Text = theEikonDM.GetMessage("DoRecover_MSG");
                                // A newly built configuration object is asked whether the product
                                // is installed. If it is, or if the host's configuration reports a
                                // rollback, Start stays hidden; otherwise Start is offered next to
                                // Exit.
                                IPreEikon4Configuration pec = null;
                                pec = new PreEikon4Configuration();
                                if (pec.IsProductInstalled || theEikonDM.PreEikon4Config.IsRollback)
                                {
                                    StartProduct.Visibility = Visibility.Collapsed;
                                    ExitButton.Margin = marginButtonRight;
                                }
                                else
                                {
                                    ExitButton.Margin = marginButtonLeft;
                                    StartProduct.Visibility = Visibility.Visible;
                                }
                            }
                            else if (errorCode == -10)
                            {
                                // For this code, the details expander is hidden again and only the
                                // status text is shown.
                                ShowDetails.Visibility = Visibility.Collapsed;
                                theProgressText.Text = theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG");
                            }
                            else if (errorCode == -506 && theEikonDM.InstalledSuccessPackages.Count == 1)
                            {
                                string isInstallPackage = theEikonDM.InstalledSuccessPackages[0];
                                theProgressText.Text = theEikonDM.GetMessage1("AnotherVersion_IsAlreadyInstall_MSG", new string[] { isInstallPackage });
                            }
                            else
                            {
                                // The generic failure message is shown in red and is also added to
                                // the details log in red.
                                theProgressText.Text = theEikonDM.GetMessage("FAILURE_INSTALL_MSG");
                                theProgressText.Foreground = Brushes.Red;
                                Error(theEikonDM.GetMessage("FAILURE_INSTALL_MSG"));
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception is only traced and then swallowed. finishFlag is already set at
                // that point, so the user can still close the window.
                theEikonDM.logger.Trace("Exception:{0}", ex.Message);
            }

        }

        /// <summary>
        ///  Show Error detail information
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message)
        {
            // Unlike Information, this does not wrap the call in its own Invoke;
            // AddMessageToShowDetailsPanel marshals the change itself.
            AddMessageToShowDetailsPanel(message, Brushes.Red);
        }

        /// <summary>
        /// Show Warning detail information
        /// </summary>
        /// <param name="message"></param>
        public void Warning(string message)
        {
            AddMessageToShowDetailsPanel(message, Brushes.Yellow);
        }

        /// <summary>
        /// Shwo normal detail information
        /// </summary>
        /// <param name="message"></param>
        public void Information(string message)
        {
            // Nested messages, where progressLevel is above 0, are gray; top-level messages use
            // the light brush field.
            Dispatcher.Invoke(new Action(() =>
            {
                AddMessageToShowDetailsPanel(message, progressLevel > 0 ? Brushes.Gray : brush);
            }));
        }

        /// <summary>
        /// Add the message to show detail panel
        /// </summary>
        /// <param name="message"></param>
        /// <param name="color"></param>
        private void AddMessageToShowDetailsPanel(String message, SolidColorBrush color)
        {
            // Messages are dropped while the window is hidden, except the one message compared
            // here, which is added even then.
            if (this.IsVisible || message.Equals(theEikonDM.GetMessage("NOT_SUPPORT_UPGRADE_USEMSI_DETAIL_MSG")))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // Empty and whitespace-only messages never create a paragraph.
                    if (string.IsNullOrWhiteSpace(message))
                        return;
                    Paragraph paragraph = new Paragraph();
                    // Each nesting level adds 10 units of left padding; at level 2, for example, a
                    // paragraph is indented by 20.
                    if (progressLevel > 0)
                        paragraph.Padding = new Thickness(progressLevel * 10, 0, 0, 0);
                    Run run = new Run(message);
                    run.Foreground = color;
                    paragraph.Inlines.Add(run);
                    DetailsInformation.Blocks.Add(paragraph);
                }));
            }
        }

        private void StartProduct_Click(object sender, RoutedEventArgs e)
        {
            // Sets the flag before Close so the close goes through, and starts the product before
            // the window closes.
            finishFlag = true;
            theEikonDM.StartProductFromButton();
            this.Close();
        }

        /// <summary>
        /// Set the pre-install check result and disable the install button if a Fail is found. 
        /// </summary>
        private void SetPrerequisiteResult(DisplayableList list, TestStatus summaryResult, DisplayableList allList)
        {
            // Receives the prerequisite results from SetData. It renders the short list and keeps
            // both lists so the details toggle can switch between them.
            Dispatcher.Invoke(new Action(() =>
            {
                AdsLabel.Visibility = Visibility.Collapsed;
                //Resort the items
                this.Render(list);
                this.allList = allList;
                this.showList = list;
                ShowHideDetail.Content = theEikonDM.GetMessage("CheckingPrerequisitesShowDetails_MSG");
                scrollViewer1.Visibility = Visibility.Visible;
                ShowHideDetail.Visibility = Visibility.Visible;
                // Fail offers only Exit, and Warn offers Continue as well as Exit. A pass shows
                // the list but adds no buttons, so the command keeps running.
                if (summaryResult == TestStatus.Fail)
                {
                    theProgressText.Visibility = Visibility.Collapsed;
                    theProgressBar.Visibility = Visibility.Collapsed;
                    thePrerequisiteText.Text = theEikonDM.GetMessage("CheckingPrerequisitesAlert_MSG");
                    ExitButton2.Visibility = Visibility.Visible;
                    ExitButton2.Focusable = true;
                    Keyboard.Focus(ExitButton2);
                }
                else if (summaryResult == TestStatus.Warn)
                {
                    theProgressBar.Visibility = Visibility.Collapsed;
                    theProgressText.Visibility = Visibility.Collapsed;
                    thePrerequisiteText.Text = theEikonDM.GetMessage("CheckingPrerequisitesAlert_MSG");
                    ContinueButton.Visibility = Visibility.Visible;
                    ExitButton2.Visibility = Visibility.Visible;
                    ExitButton2.Focusable = true;
                    Keyboard.Focus(ExitButton2);
                }
            }));
        }

        ///Show the pre-check result 
        private ViewModel _viewModel { get; set; }
        /// <summary>
        /// Passing null clears the DataContext, which the constructor uses to start with no
        /// prerequisite list. Any other list gets a new view model as the binding source.
        /// </summary>
        private void Render(DisplayableList data)
        {
            if (data == null)
            {
                _viewModel = null;
                DataContext = null;
                return;
            }
            _viewModel = new ViewModel(data);
            DataContext = _viewModel;
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // After the finish, Continue rechecks the running processes. Before it, Continue
            // answers a command thread waiting in ShouldContinueWhenFailed.
            if (this.finishFlag)
            {
                this.ReCheckProcesses();
            }
            else
            {
                if (!theEikonDM.isCmdInstallLocalizationAddOn)
                {
                    // The answer is written before the signal, so the waiting thread reads the new
                    // value when it wakes.
                    this.shouldContinue = true;
                    theEvent.Set();//Change Event status for pre-check 
                }
                else
                {
                    // In localization add-on mode, Continue stops the command and closes the
                    // window, exactly as Exit does.
                    shouldContinue = false;
                    finishFlag = true;
                    theEvent.Set();
                    this.Close();
                }

            }
        }

        private void ShowHideDetail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The current state is read from the label text itself, so the toggle depends on the
            // message lookup returning the same string each time.
            if (ShowHideDetail.Content.ToString() == theEikonDM.GetMessage("CheckingPrerequisitesShowDetails_MSG"))
            {
                ShowHideDetail.Content = theEikonDM.GetMessage("CheckingPrerequisitesHideDetails_MSG");
                Render(allList);
            }
            else
            {
                ShowHideDetail.Content = theEikonDM.GetMessage("CheckingPrerequisitesShowDetails_MSG");
                Render(showList);
            }
        }

        private void RestartLater_Click(object sender, RoutedEventArgs e)
        {
            // Restarting later simply exits the window.
            Exit_Click(sender, e);
        }

        private void RestartNow_Click(object sender, RoutedEventArgs e)
        {
            // Exit_Click runs first, so the command is told to stop and the window closes before
            // the reboot is requested.
            Exit_Click(sender, e);
            theEikonDM.systemUtilities.Reboot();
        }

        private void ShowDetails_Expanded(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
                AdsLabel.Visibility = Visibility.Collapsed;
            }));
        }

        private void ShowDetails_Collapsed(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
                // The slides come back only if the progress bar is Hidden rather than Collapsed
                // and the last finish code was zero or above.
                if (theProgressBar.Visibility == System.Windows.Visibility.Hidden && errorCode >= 0)
                {
                    AdsLabel.Visibility = Visibility.Visible;
                }
            }));
        }

        private void ShowDetails2_Expanded(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ShowDetail2TextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
            }));
        }

        private void ShowDetails2_Collapsed(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ShowDetail2TextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
            }));
        }

        public void SetData(string name, object data)
        {
            // A dispatcher keyed by name, so the command can drive steps that have no typed
            // callback. Unknown names are ignored.
            switch (name)
            {
                case "PREREQUISTIES_RESULT":
                    // Data that is not an ISystemTestResult is silently ignored, and no
                    // prerequisite result is shown.
                    ISystemTestResult systemTestResult = data as ISystemTestResult;
                    if (systemTestResult != null)
                    {
                        SetPrerequisiteResult(systemTestResult.list, systemTestResult.summaryResult, systemTestResult.allList);
                    }
                    break;
                case "PROCESS_RUNNING":
                    this.ReCheckProcesses();
                    break;
                case "OTHER_INSTALL_INSTANCES":
                    string others = data as string;
                    // SetFinishPanel handles a null or empty value by using the for-all wording.
                    SetFinishPanel(others);
                    break;
                case "SWITCHLATER":
                    this.toSwitchLater = true;
                    break;
                case "START_RANDOM_IMAGE":
                    // Starts the slide rotation; ticks then arrive every 6000 ms until
                    // FinishExecution disables the timer.
                    this.timer.Start();
                    break;
                case "CONTINUE":
                    this.ReCheckProcesses();
                    break;
                case "LEGACY_PRODUCTS":
                    // The cast yields null when the data is not a List<string>, and that null
                    // replaces the list.
                    this.legacyProducts = data as List<string>;
                    break;
                case "SHOW_ADS":
                    //When checking prerequists 
                    Dispatcher.Invoke(new Action(() =>
                    {
                        AdsLabel.Visibility = Visibility.Visible;
                    }));
                    break;
                case "HIDE_PROCESS_RUNNING":
                    //When compare version
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Returns the window from the prerequisite or process views to plain
                        // progress by hiding their panels and buttons and showing the bar and
                        // status text.
                        theProgressText.Foreground = Brushes.Gray;
                        ExitButton2.Visibility = Visibility.Collapsed;
                        ContinueButton.Visibility = Visibility.Collapsed;
                        ShowHideDetail.Visibility = Visibility.Collapsed;
                        scrollViewer1.Visibility = Visibility.Collapsed;
                        ProcessPanel.Visibility = Visibility.Collapsed;
                        ContinueButton2.Visibility = Visibility.Collapsed;
                        ExitButton.Visibility = Visibility.Collapsed;
                        thePrerequisiteText.Visibility = Visibility.Collapsed;
                        thePrerequisiteText.Visibility = Visibility.Collapsed;
                        theProgressBar.Visibility = Visibility.Visible;
                        theProgressText.Visibility = Visibility.Visible;
                    }));
                    break;
                default:
                    break;
            }
        }

        private void ReCheckProcesses()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                string message = string.Empty;
                // Later code treats an empty message as "nothing running" and any text as
                // "processes still running".
                this.theEikonDM.systemUtilities.CheckForProcess(true, true, ref  message, "");
                //Workaround for Eikon 3 to eikon 4 switch, as the infinity flow,theEikonDM.IsInstalled is not refreshed after switch Elektron -> Eikon
                if (theEikonDM.IsEikon3xInstalled && !theEikonDM.IsInstalled && !this.finishFlag)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // This simulates Continue, so the flow moves on without waiting for the
                        // user. Only before the finish: after it, Continue calls back here.
                        this.ContinueButton_Click(null, null);
                        ContinueButton2.Visibility = Visibility.Collapsed;
                    }));
                    // The return skips the process checks below, so toSwitchLater and the panel
                    // keep their earlier state.
                    return;
                }
                if (string.IsNullOrEmpty(message))
                {
                    this.toSwitchLater = false;
                    // Nothing is running, so the process panel is hidden. After the finish, the
                    // success screen is drawn again with code 0.
                    this.ProcessPanel.Visibility = Visibility.Collapsed;
                    if (this.finishFlag)
                    {
                        this.FinishExecution(0, 0, 0);//Don't need update the error code
                    }
                }
                else
                {
                    // Processes are still running, so the flag makes any later FinishExecution
                    // show the process panel.
                    this.toSwitchLater = true;
                    if (this.finishFlag)
                    {
                        myProcessUserControlView.RefreshProcessList();
                        // toSwitchLater is already true here, so FinishExecution takes the
                        // process-panel branch rather than the stopped message for -401. It also
                        // stores -401 as errorCode.
                        this.FinishExecution(0, 0, -401);
                    }
                }
            }));
        }

        /// <summary>
        /// Show previous installation information in finish panel
        /// </summary>
        /// <param name="messages"></param>
        private void SetFinishPanel(string messages)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                string alreadyInstallMessage = string.Empty;
                if (string.IsNullOrEmpty(messages))
                {
                    // No names supplied: the for-all message is used, with a version chosen by the
                    // host's 3x-install flag.
                    alreadyInstallMessage = theEikonDM.GetMessage1("CHECK_ALREADY_INSTALLED_FOR_ALL_DETAILS_MSG", new string[] { theEikonDM.IsEikon3xInstalled ? theEikonDM.PreEikon4Config.MSIProductVersion : theEikonDM.CurrentVersion });
                }
                else
                {
                    alreadyInstallMessage = theEikonDM.GetMessage("CHECK_ALREADY_INSTALLED_PER_USERS_DETAILS_MSG");
                    // Turns the separators into bulleted lines; "a|b" becomes "a\r• b", so the
                    // first name carries no bullet.
                    messages = messages.Replace("|", "\r• ");
                }
                FinishDetails.Text = alreadyInstallMessage + messages;
                ShowDetails2.Visibility = Visibility.Visible;
                AdsLabel.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// increase progress level and format it in the show detail panel
        /// </summary>
        public void IncreaseProgressLevel()
        {
            // Raises the nesting level, so later detail messages are indented and gray until
            // DecreaseProgressLevel lowers it.
            progressLevel++;
        }

        /// <summary>
        /// decrease progress level and format it in the show detail panel
        /// </summary>
        public void DecreaseProgressLevel()
        {
            // The guard keeps the level from going below zero, so unbalanced calls cannot produce
            // negative padding.
            if (progressLevel > 0)
                progressLevel--;
        }

        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the host's link in an external browser process; each of the link handlers
            // below follows the same pattern.
            theEikonDM.systemUtilities.StartProcess(@"IExplore.exe", theEikonDM.CustomerZoneLink);
        }

        private void MySolneto_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess(@"IExplore.exe", theEikonDM.MySolnetoLink);
        }

        private void Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess(@"IExplore.exe", theEikonDM.HelpLink);
        }

        private void ContactUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess(@"IExplore.exe", theEikonDM.ContactUsLink);
        }

        private void AboutUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess(@"IExplore.exe", theEikonDM.AboutUsLink);
        }

        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Switches to the hand cursor while the pointer is over a clickable text;
                // MouseLeave restores the arrow.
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

        private void CloseAllProcesses_Click(object sender, RoutedEventArgs e)
        {
            // Only ends the processes. The panel is updated when the user presses Continue, which
            // calls ReCheckProcesses after the finish.
            this.myProcessUserControlView.KillAllProcesses();
        }
    }
}
