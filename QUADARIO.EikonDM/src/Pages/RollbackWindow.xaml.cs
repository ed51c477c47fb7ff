/*
 * Shows the progress of a command that runs on a worker task and lets the user answer its
 * questions. Display runs the command's Execute on a thread-pool task, shows the window modally,
 * and waits for the task once the window closes. The command calls back through public methods
 * such as StartProcessing, SetProgressValueSubStep, SetProgressText, SetData,
 * ShouldContinueWhenFailed and FinishExecution, and those methods reach the controls through
 * Dispatcher.Invoke. ShouldContinueWhenFailed blocks the worker on theEvent until a Continue or
 * Exit click sets it, and shouldContinue carries the answer back. The window cannot be closed
 * until finishFlag is set, and Initialize must run before Display.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.UI;
using Timer = System.Timers.Timer;
using ICommand = QUADARIO.EikonDM.Command.ICommand;

namespace QUADARIO.EikonDM.Pages
{
  public partial class RollbackWindow : Window, IEikonDMWindow, IUIObject
  {
    private IEikonDM theEikonDM;
    /// <summary>
    /// Stays -2 when Execute never returns a value, for example when it throws.
    /// </summary>
    private int ExitCode = -2;
    private ICommand theCommand;
    private int _allTotalSteps;
    /// <summary>
    /// Starts at 1 so that the step offset, (_currentStep - 1) times the step width, is 0 until
    /// StartProcessing sets the real step.
    /// </summary>
    private int _currentStep = 1;
    /// <summary>
    /// Nesting depth for detail messages: it indents them and turns Information text gray.
    /// DecreaseProgressLevel keeps it from going below 0.
    /// </summary>
    private int progressLevel;
    /// <summary>
    /// Written on the UI thread by button clicks and read by the worker after theEvent releases it.
    /// </summary>
    private bool shouldContinue;
    /// <summary>
    /// Created unsignalled, so a worker that waits on it blocks until a click or ReCheckProcesses
    /// calls Set.
    /// </summary>
    private AutoResetEvent theEvent;
    /// <summary>
    /// When true, FinishExecution shows the running-process panel instead of the result.
    /// SWITCHLATER and ReCheckProcesses set it.
    /// </summary>
    private bool toSwitchLater;
    /// <summary>
    /// Set by FinishExecution, Exit_Click and the CLOSE command. Until then ClosedWindow cancels
    /// every close attempt, and ContinueButton_Click releases the worker instead of rechecking
    /// processes.
    /// </summary>
    private bool finishFlag = false;
    /// <summary>
    /// Starts at 0, so the first call to LoadImage shows slide 2.
    /// </summary>
    private int picNumber;
    private Timer timer;
    private Thickness marginButtonLeft;
    private Thickness marginButtonLeftwithProcess;
    private Thickness marginButtonRight;
    /// <summary>
    /// Copy of the last FinishExecution code, kept so ShowDetails_Collapsed knows whether the run
    /// succeeded.
    /// </summary>
    private int errorCode;
    private Thickness marginProcess;
    private SolidColorBrush brush;
    private SolidColorBrush brush2;
    private SolidColorBrush brush3;

    public RollbackWindow()
    {
      this.shouldContinue = true;
      this.theEvent = new AutoResetEvent(false);
      this.marginButtonLeft = new Thickness(325.0, 408.0, 0.0, 0.0);
      this.marginButtonLeftwithProcess = new Thickness(207.0, 408.0, 0.0, 0.0);
      this.marginButtonRight = new Thickness(443.0, 408.0, 40.0, 0.0);
      this.marginProcess = new Thickness(57.0, 190.0, 57.0, 65.0);
      this.brush = new System.Windows.Media.BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
      this.brush2 = new System.Windows.Media.BrushConverter().ConvertFromString("#353535") as SolidColorBrush;
      this.brush3 = new System.Windows.Media.BrushConverter().ConvertFromString("#F1F1F1") as SolidColorBrush;
      this.InitializeComponent();
      this.theProgressBar.Value = 0.0;
      this.theProgressText.Visibility = Visibility.Visible;
      this.theProgressBar.Visibility = Visibility.Hidden;
      // A left press that no control handles drags the window.
      this.MouseLeftButtonDown += (param1, param2) => this.DragMove();
      // System.Timers.Timer raises Elapsed on a thread-pool thread, so timer_Elapsed has to
      // marshal onto the dispatcher. The handler is attached after Start, but the first tick comes
      // only after 6 seconds.
      this.timer = new Timer(6000.0);
      this.timer.Start();
      this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.ClosedWindow);
      this.DataContext = this;
    }

    /// <summary>
    /// Cancels the close while the command is still running, because Display waits for the worker
    /// task after ShowDialog returns.
    /// </summary>
    public void ClosedWindow(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (!this.finishFlag)
        e.Cancel = true;
    }

    private void LoadImage()
    {
      // Cycles through 2, 4, 6, 3, 5 and back to 2: for example 6 % 5 + 2 = 3. Slide 7 is set only
      // by FinishExecution.
      this.picNumber = this.picNumber % 5 + 2;
      string uriString = string.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide0{0}.png", this.picNumber);
      this.AdsImage.Source = new BitmapImage(new Uri(uriString));
    }

    private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      this.Dispatcher.Invoke(new System.Action(() => this.LoadImage()), new object[0]);
    }

    public int GetExitCode()
    {
      return this.ExitCode;
    }

    /// <summary>
    /// Blocks the caller twice: first in ShowDialog until the window closes, then in WaitAll until
    /// Execute returns, so GetExitCode gives the final code. If the task faulted, WaitAll rethrows
    /// its exception wrapped in an AggregateException.
    /// </summary>
    public void Display()
    {
      System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
      {
        this.ExitCode = this.theCommand.Execute(this.theEikonDM, this);
      }));
      this.ShowDialog();
      System.Threading.Tasks.Task.WaitAll(new System.Threading.Tasks.Task[1]
      {
        task
      });
    }

    /// <summary>
    /// Must run before Display, because Display executes theCommand. The caption of the details
    /// expander follows its current state.
    /// </summary>
    public void Initialize(IEikonDM theEikonDM, ICommand command)
    {
      this.theEikonDM = theEikonDM;
      this.theCommand = command;
      this.ExitButton.Visibility = Visibility.Hidden;
      this.StartProduct.Visibility = Visibility.Hidden;
      if (this.ShowDetails.IsExpanded)
        this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
      else
        this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
    }

    /// <summary>
    /// Answers no to a waiting worker and sets finishFlag before Close, so that ClosedWindow lets
    /// the window close.
    /// </summary>
    private void Exit_Click(object sender, RoutedEventArgs e)
    {
      this.shouldContinue = false;
      this.finishFlag = true;
      this.theEvent.Set();
      this.Close();
    }

    /// <summary>
    /// Called on the worker thread. PREREQUISITES_CHECK and PROCESS_CHECK block until the user
    /// answers, DOWNLOAD_PACKAGE returns false at once, and a null or any other step returns true.
    /// Calling it on the UI thread would block the dispatcher, and no click could then release it.
    /// </summary>
    public bool ShouldContinueWhenFailed(string stepName, int errorCode)
    {
      bool flag = true;
      string str = stepName;
      if (str != null)
      {
        if (!(str == "PREREQUISITES_CHECK"))
        {
          if (!(str == "DOWNLOAD_PACKAGE"))
          {
            if (str == "PROCESS_CHECK")
            {
              // Defaults to no, so the result is true only if a Continue click or ReCheckProcesses
              // sets it to true before the release.
              this.shouldContinue = false;
              this.CheckProcess();
              // Clears a Set left over from an earlier click that no worker consumed. Without it,
              // WaitOne would return at once with an old answer.
              this.theEvent.Reset();
              this.theEvent.WaitOne();
              return this.shouldContinue;
            }
          }
          else
            return false;
        }
        else
        {
          this.shouldContinue = false;
          this.theEvent.Reset();
          this.theEvent.WaitOne();
          return this.shouldContinue;
        }
      }
      return flag;
    }

    /// <summary>
    /// Swaps the progress view for the process list and offers Exit, moved to the left, and
    /// Continue.
    /// </summary>
    public void CheckProcess()
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        ProcessPanel.Visibility   = Visibility.Visible;
        theProgressBar.Visibility = Visibility.Hidden;
        ShowDetails.Visibility    = Visibility.Hidden;
        AdsLabel.Visibility       = Visibility.Hidden;
        ExitButton.Visibility     = Visibility.Visible;
        ExitButton.Margin         = marginButtonLeftwithProcess;
        ContinueButton2.Visibility = Visibility.Visible;
        myProcessUserControlView.RefreshProcessList();
      }), new object[0]);
    }

    /// <summary>
    /// While the command runs, this answers yes to ShouldContinueWhenFailed. After FinishExecution,
    /// the same button asks ReCheckProcesses to look again.
    /// </summary>
    private void ContinueButton_Click(object sender, RoutedEventArgs e)
    {
      if (this.finishFlag)
      {
        this.ReCheckProcesses();
      }
      else
      {
        this.shouldContinue = true;
        this.theEvent.Set();
      }
    }

    /// <summary>
    /// The message is also added to the details log as Information unless setAsInformation is
    /// false.
    /// </summary>
    public void SetProgressText(string message, bool setAsInformation = true)
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        theProgressText.Text = message;
        if (setAsInformation == false)
          return;
        Information(message);
      }), new object[0]);
    }

    /// <summary>
    /// Maps a sub-step inside the current step onto the bar. With Maximum 100, 4 total steps,
    /// current step 2 and sub-step 3 of 6: the step width is 25, and the value is 25 + 3 × (25 / 6)
    /// = 37.5.
    /// </summary>
    public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        if (valueStep > subtotalSteps)
          valueStep = subtotalSteps;
        else if (valueStep < 0)
          valueStep = 0;
        // _allTotalSteps is set by StartProcessing. Before that it is 0 and the division yields
        // infinity, which makes the value below NaN.
        double num1 = this.theProgressBar.Maximum / (double) this._allTotalSteps;
        // A subtotalSteps of 0 makes this NaN too. NaN fails both range checks, and the bar,
        // which rejects it, keeps its value.
        double num2 = (double) (this._currentStep - 1) * num1 + (double) valueStep * (num1 / (double) subtotalSteps);
        // Clamps a result that falls outside the bar's range to the nearest limit.
        if (num2 > this.theProgressBar.Maximum)
          this.theProgressBar.Value = this.theProgressBar.Maximum;
        else if (num2 < this.theProgressBar.Minimum)
          this.theProgressBar.Value = this.theProgressBar.Minimum;
        else if (!double.IsNaN(num2))
          this.theProgressBar.Value = num2;
      }), new object[0]);
    }

    /// <summary>
    /// Moves the bar to the start of the given step. With Maximum 100, step 3 of 4 gives 2 × 25 =
    /// 50. It also stores the step and total used by SetProgressValueSubStep.
    /// </summary>
    public void StartProcessing(int currentStep, int totalSteps, string description)
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        Topmost = false;
        _allTotalSteps = totalSteps;
        _currentStep = currentStep;
        theProgressBar.Value = (double) (currentStep - 1) * (theProgressBar.Maximum / (double) totalSteps);
      }), new object[0]);
    }

    /// <summary>
    /// Sets finishFlag and stops the slide timer before it updates the UI, so the window can close
    /// and slide 7 is not replaced. The branches are checked in order: a pending process switch
    /// comes first, then success, then the specific negative codes, then the general failure.
    /// </summary>
    public void FinishExecution(int currentStep, int totalSteps, int errorCode)
    {
      this.finishFlag = true;
      this.errorCode = errorCode;
      this.timer.Enabled = false;
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        Topmost                              = false;
        AdsLabel.Visibility                  = Visibility.Hidden;
        theProgressText.Foreground           = new System.Windows.Media.BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
        theProgressBar.Visibility            = Visibility.Hidden;
        ShowDetails.Margin                   = new Thickness(60d, 185d, 60d, 65d);
        theProgressLabel.Height              = 45.0;

        // Takes priority over errorCode. ReCheckProcesses passes -401 after setting this flag, so
        // it reaches this panel and not the failure branch.
        if (toSwitchLater)
        {
          ProcessPanel.Margin = new Thickness(60.0, 190.0, 60.0, 65.0);
          theProgressLabel.Height = 45.0;
          this.SetProgressText(theEikonDM.GetMessage("CLOSE_PROCESS_ROLLBACK_MSG"), false);
          AdsLabel.Visibility = Visibility.Hidden;
          ShowDetails.Visibility = Visibility.Hidden;
          ProcessPanel.Visibility = Visibility.Visible;
          ExitButton.Margin = marginButtonLeft;
          ExitButton.Visibility = Visibility.Visible;
          CloseAllProcessesButton.Margin = marginButtonLeftwithProcess;
          ContinueButton2.Visibility = Visibility.Visible;
          ContinueButton2.Margin = marginButtonRight;
          ContinueButton2.Focusable = true;
          System.Windows.Input.Keyboard.Focus(ContinueButton2);
        }
        else if (errorCode >= 0)
        {
          ContinueButton2.Visibility = Visibility.Hidden;
          string uriString = string.Format("pack://application:,,,/QUADARIO.EikonDM;component/Images/slide07.png");
          AdsImage.Source = new BitmapImage(new Uri(uriString));
          AdsLabel.Visibility = Visibility.Visible;

          ShowDetails.Visibility = Visibility.Visible;
          // A rollback reports the MSI product version and offers only Exit. Otherwise the target
          // version is reported and a start-product button is shown as well.
          if (theEikonDM.PreEikon4Config.IsRollback)
          {
            this.SetProgressText(theEikonDM.GetMessage1("SUCCESS_INSTALL_MSG", theEikonDM.PreEikon4Config.MSIProductVersion), true);
            ExitButton.Margin = marginButtonRight;
            ExitButton.Visibility = Visibility.Visible;
            ExitButton.Focusable = true;
            System.Windows.Input.Keyboard.Focus(ExitButton);
          }
          else
          {
            this.SetProgressText(theEikonDM.GetMessage1("SUCCESS_INSTALL_MSG", theEikonDM.GetFriendlyName1(theEikonDM.GetFriendlyVersion(theEikonDM.TargetVersion))), false);
            ExitButton.Margin = marginButtonLeft;
            StartProduct.Visibility = Visibility.Visible;
            ExitButton.Visibility = Visibility.Visible;
            StartProduct.Focusable = true;
            System.Windows.Input.Keyboard.Focus(StartProduct);
          }
        }
        else if (errorCode == -951)
        {
          // Unlike the codes below, this one replaces the progress text. -501, -950 and -801 keep
          // the last text and only offer Exit.
          this.SetProgressText(theEikonDM.GetMessage("NoBackup_MSG"), false);
          theProgressBar.Visibility = Visibility.Hidden;

          ShowDetails.Visibility = Visibility.Hidden;
          ExitButton.Visibility = Visibility.Visible;
          ExitButton.Focusable = true;
          System.Windows.Input.Keyboard.Focus(ExitButton);
        }
        else if (errorCode == -501)
        {
          ShowDetails.Visibility = Visibility.Hidden;
          ExitButton.Visibility = Visibility.Visible;
          ExitButton.Focusable = true;
          System.Windows.Input.Keyboard.Focus(ExitButton);
        }
        else if (errorCode == -950)
        {
          ShowDetails.Visibility = Visibility.Hidden;
          ExitButton.Visibility = Visibility.Visible;
          ExitButton.Focusable = true;
          System.Windows.Input.Keyboard.Focus(ExitButton);
        }
        else if (errorCode == -801)
        {
          ShowDetails.Visibility = Visibility.Hidden;
          ExitButton.Visibility = Visibility.Visible;
          ExitButton.Focusable = true;
          System.Windows.Input.Keyboard.Focus(ExitButton);
        }
        else if (errorCode == -10)
        {
          ShowDetails.Visibility = Visibility.Hidden;
          ExitButton.Visibility = Visibility.Visible;
          ExitButton.Focusable = true;
          System.Windows.Input.Keyboard.Focus(ExitButton);
          // Set directly, so this message is not added to the details log.
          theProgressText.Text = theEikonDM.GetMessage("DEPLOYMENT_RUNNING_MSG");
        }
        else
        {
          // Any other negative code expands the details, so the logged errors are visible.
          this.SetProgressText(theEikonDM.GetMessage("FAILED_ROLLBACK_MSG"), false);
          ShowDetails.IsExpanded = true;
          ShowDetails.Visibility = Visibility.Visible;
          ExitButton.Visibility = Visibility.Visible;
          ExitButton.Focusable = true;
          System.Windows.Input.Keyboard.Focus(ExitButton);
        }
      }), new object[0]);
    }

    public void Error(string message)
    {
      this.AddMessageToShowDetailsPanel(message, Brushes.Red);
    }

    public void Warning(string message)
    {
      this.AddMessageToShowDetailsPanel(message, Brushes.Yellow);
    }

    /// <summary>
    /// Nested messages, where progressLevel &gt; 0, are gray. Top-level messages use the #EAEAEA
    /// brush.
    /// </summary>
    public void Information(string message)
    {
      this.AddMessageToShowDetailsPanel(message, this.progressLevel > 0 ? System.Windows.Media.Brushes.Gray : this.brush);
    }

    /// <summary>
    /// Blank or whitespace-only messages are dropped. Each level indents by 10, so level 2 gives a
    /// left padding of 20.
    /// </summary>
    private void AddMessageToShowDetailsPanel(string message, SolidColorBrush color)
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        if (string.IsNullOrWhiteSpace(message))
          return;
        Paragraph paragraph = new Paragraph();
        if (progressLevel > 0)
          paragraph.Padding = new Thickness((double) (progressLevel * 10), 0.0, 0.0, 0.0);
        Run run = new Run(message);
        run.Foreground = color;
        paragraph.Inlines.Add(run);
        DetailsInformation.Blocks.Add(paragraph);
      }), new object[0]);
    }

    /// <summary>
    /// This button is shown only by FinishExecution, which has already set finishFlag, so this
    /// Close is not cancelled.
    /// </summary>
    private void StartProduct_Click(object sender, RoutedEventArgs e)
    {
      this.theEikonDM.StartProductFromButton();
      this.Close();
    }

    private void ShowDetails_Expanded(object sender, RoutedEventArgs e)
    {
      this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationHideDetails_MSG");
      this.AdsLabel.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// The ad image comes back only on the success screen, where the bar is hidden and errorCode is
    /// not negative.
    /// </summary>
    private void ShowDetails_Collapsed(object sender, RoutedEventArgs e)
    {
      this.ShowDetailTextBlock.Text = theEikonDM.GetMessage("InstallationShowDetails_MSG");
      if (this.theProgressBar.Visibility == Visibility.Hidden && this.errorCode >= 0)
        this.AdsLabel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Takes string commands from the running command. A null name or an unknown name does nothing,
    /// and EIKON_INFO is ignored unless data is an IEikonDM.
    /// </summary>
    public void SetData(string name, object data)
    {
      string str = name;
      if (str == null)
        return;
      switch (str)
      {
        case "EIKON_INFO":
          IEikonDM eikonInfo = data as IEikonDM;
          if (eikonInfo == null)
            break;
          this.SetInstallationInfo(eikonInfo);
          break;
        case "SHOW_DETAILS":
          this.Dispatcher.Invoke(new System.Action(() =>
          {
            InstallationInfo.Visibility = Visibility.Hidden;
            ShowDetails.Visibility = Visibility.Visible;
            ShowDetails.IsExpanded = true;
          }), new object[0]);
          break;
        case "HIDE_DETAILS":
          this.Dispatcher.Invoke(new System.Action(() =>
          {
            InstallationInfo.Visibility = Visibility.Hidden;
            ShowDetails.Visibility = Visibility.Hidden;
            ShowDetails.IsExpanded = false;
          }), new object[0]);
          break;
        // Sets finishFlag first, so that ClosedWindow does not cancel this close.
        case "CLOSE":
          this.Dispatcher.Invoke(new System.Action(() =>
          {
            finishFlag = true;
            Close();
          }), new object[0]);
          break;
        case "SHOW_PROGRESSBAR":
          this.Dispatcher.Invoke(new System.Action(() =>
          {
            theProgressBar.Visibility = Visibility.Visible;
            ShowDetails.Margin = new Thickness(49.0, 219.0, 37.0, 63.0);
            InstallationInfo.Margin = new Thickness(49.0, 219.0, 37.0, 63.0);
            ProcessPanel.Margin = new Thickness(49.0, 219.0, 37.0, 63.0);
          }), new object[0]);
          break;
        case "HIDE_PROGRESSBAR":
          this.Dispatcher.Invoke(new System.Action(() =>
          {
            theProgressBar.Visibility = Visibility.Hidden;
            ShowDetails.Margin = new Thickness(49.0, 192.0, 37.0, 63.0);
            InstallationInfo.Margin = new Thickness(49.0, 192.0, 37.0, 63.0);
            ProcessPanel.Margin = new Thickness(49.0, 192.0, 37.0, 63.0);
          }), new object[0]);
          break;
        case "PROCESS_RUNNING":
          this.ReCheckProcesses();
          break;
        // Only changes how the next FinishExecution call lays out the window.
        case "SWITCHLATER":
          this.toSwitchLater = true;
          break;
        case "CONTINUE":
          this.ReCheckProcesses();
          break;
        // Selects the branch that ReCheckProcesses takes.
        case "ROLLBACK3X":
          this.rollback3X = true;
          break;
        case "HIDE_PROCESS_RUNNING":
          this.Dispatcher.Invoke(new System.Action(() =>
          {
            ExitButton.Visibility = Visibility.Hidden;
            ContinueButton2.Visibility = Visibility.Hidden;
            ProcessPanel.Visibility = Visibility.Hidden;
            AdsLabel.Visibility = Visibility.Visible;
            theProgressBar.Visibility = Visibility.Visible;
            theProgressText.Visibility = Visibility.Visible;
          }), new object[0]);
          break;
      }
    }

    /// <summary>
    /// In rollback3X mode, it refreshes the process list and then lets the waiting worker continue.
    /// Otherwise it asks systemUtilities for processes. An empty closedProcesses finishes with code
    /// 0, and a non-empty one sets toSwitchLater and finishes with -401, so the process panel is
    /// shown again.
    /// </summary>
    private void ReCheckProcesses()
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        if (rollback3X)
        {
          theProgressText.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;
          ProcessPanel.Margin = new Thickness(60.0, 190.0, 60.0, 65.0);
          myProcessUserControlView.RefreshProcessList();
          // Passes null sender and args, which ContinueButton_Click never reads. After the run
          // has finished there is no waiting worker to release, and the click would call back here.
          if (!finishFlag)
            ContinueButton_Click(null, null);
        }
        else
        {
          string closedProcesses = string.Empty;
          this.theEikonDM.systemUtilities.CheckForProcess(true, true, ref closedProcesses, "");
          if (string.IsNullOrEmpty(closedProcesses))
          {
            toSwitchLater                 = false;
            ProcessPanel.Visibility = Visibility.Hidden;
            FinishExecution(0, 0, 0);
          }
          else
          {
            toSwitchLater = true;
            myProcessUserControlView.RefreshProcessList();
            FinishExecution(0, 0, -401);
          }
        }
      }), new object[0]);
    }

    /// <summary>
    /// Each call appends another "ProductName (CurrentVersion)" line; earlier lines are not
    /// replaced.
    /// </summary>
    private void SetInstallationInfo(IEikonDM theEikonDM)
    {
      this.Dispatcher.Invoke(new System.Action(() =>
      {
        InstallationInfo.Visibility = Visibility.Visible;
        string text = "";
        string str    = text + theEikonDM.ProductName + " (" + theEikonDM.CurrentVersion + ")";
        Paragraph paragraph = new Paragraph();
        Run run = new Run(str);
        paragraph.Inlines.Add(run);
        InstallInformation.Blocks.Add(paragraph);
      }), new object[0]);
    }

    /// <summary>
    /// Has no upper bound. Pair each call with DecreaseProgressLevel, or later messages stay
    /// indented.
    /// </summary>
    public void IncreaseProgressLevel()
    {
      ++this.progressLevel;
    }

    public void DecreaseProgressLevel()
    {
      if (this.progressLevel <= 0)
        return;
      --this.progressLevel;
    }

    /// <summary>
    /// Each of these link handlers starts an external process with the matching link from
    /// theEikonDM.
    /// </summary>
    private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
    {
      this.theEikonDM.systemUtilities.StartProcess("IExplore.exe", this.theEikonDM.CustomerZoneLink);
    }

    private void MySolneto_MouseDown(object sender, MouseButtonEventArgs e)
    {
      this.theEikonDM.systemUtilities.StartProcess("IExplore.exe", this.theEikonDM.MySolnetoLink);
    }

    private void Help_MouseDown(object sender, MouseButtonEventArgs e)
    {
      this.theEikonDM.systemUtilities.StartProcess("IExplore.exe", this.theEikonDM.HelpLink);
    }

    private void ContactUs_MouseDown(object sender, MouseButtonEventArgs e)
    {
      this.theEikonDM.systemUtilities.StartProcess("IExplore.exe", this.theEikonDM.ContactUsLink);
    }

    private void AboutUs_MouseDown(object sender, MouseButtonEventArgs e)
    {
      this.theEikonDM.systemUtilities.StartProcess("IExplore.exe", this.theEikonDM.AboutUsLink);
    }

    /// <summary>
    /// Changes the cursor of the whole window, and the MouseLeave handler changes it back to the
    /// arrow.
    /// </summary>
    private void TextBlock_MouseEnter_1(object sender, System.Windows.Input.MouseEventArgs e)
    {
      this.Dispatcher.Invoke(new System.Action(() => this.Cursor = System.Windows.Input.Cursors.Hand), new object[0]);
    }

    private void TextBlock_MouseLeave_1(object sender, System.Windows.Input.MouseEventArgs e)
    {
      this.Dispatcher.Invoke(new System.Action(() => this.Cursor = System.Windows.Input.Cursors.Arrow), new object[0]);
    }

    /// <summary>
    /// Ends the listed processes through the process control. The user then presses Continue to
    /// recheck.
    /// </summary>
    private void CloseAllProcesses_Click(object sender, RoutedEventArgs e)
    {
      this.myProcessUserControlView.KillAllProcesses();
    }

    /// <summary>
    /// Set through the ROLLBACK3X command and read only by ReCheckProcesses.
    /// </summary>
    public bool rollback3X { get; set; }
  }
}
