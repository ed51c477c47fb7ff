/*
 * Provides a modal dialog that implements the IEikonDMWindow callbacks, plus a small view model
 * that exposes a DisplayableList through a CollectionViewSource. A caller passes in the IEikonDM
 * and the command with Initialize. It then shows the dialog with Display or SetData("SHOW") and
 * closes it with SetData("CLOSE"). Progress and message callbacks each go through the window's
 * dispatcher, so a worker thread can call them. The nesting depth kept by IncreaseProgressLevel
 * and DecreaseProgressLevel decides which brush Information uses.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.UI;
using QUADARIO.SystemTest;
using QUADARIO.EikonDM.Command;

namespace QUADARIO.EikonDM.Pages
{
    internal class ViewModel
    {
        /// <summary>
        /// Wraps the list in a new CollectionViewSource, so bindings to TestResults see a view over
        /// data rather than the list object itself.
        /// </summary>
        public ViewModel(DisplayableList data)
        {
            TestResults = new CollectionViewSource();
            TestResults.Source = data;
        }

        public CollectionViewSource TestResults { get; set; }
    }

    /// <summary>
    /// Interaction logic for LoadingWindow.xaml
    /// </summary>
    public partial class LoadingWindow : Window, IEikonDMWindow
    {
        /// <summary>
        /// Returned by GetExitCode; nothing in this class assigns it after initialization.
        /// </summary>
        private int ExitCode = -2;
        private IEikonDM theEikonDM = null;
        private AutoResetEvent theEvent = new AutoResetEvent(false);
        private QUADARIO.EikonDM.Command.ICommand theCommand;
        /// <summary>
        /// Message nesting depth: IncreaseProgressLevel raises it, and DecreaseProgressLevel lowers
        /// it but never below zero.
        /// </summary>
        private int progressLevel = 0;

        private Thickness marginButtonLeft = new Thickness(325, 408, 0, 0);
        private Thickness marginButtonRight = new Thickness(443, 408, 40, 0);
        private SolidColorBrush brush = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;

        public LoadingWindow()
        {
            InitializeComponent();
        }

        public Int32 GetExitCode()
        {
            return this.ExitCode;
        }

        public void Display()
        {
            // ShowDialog blocks its caller until the window closes, which is why SetData queues
            // this call with BeginInvoke rather than Invoke.
            ShowDialog();
        }
        public void Initialize(IEikonDM theEikonDM, QUADARIO.EikonDM.Command.ICommand command)
        {
            this.theEikonDM = theEikonDM;
            this.theCommand = command;
        }

        public bool ShouldContinueWhenFailed(string stepName, Int32 errorCode)
        {
            // Every failed step may continue; neither the step name nor the error code is
            // consulted.
            bool shouldContinue = true;

            return shouldContinue;
        }

        public void SetProgressText(string message, bool setAsInformation = true)
        {
            // Dispatcher.Invoke runs the action on the UI thread and waits for it, so a worker
            // calling this blocks until the UI thread has handled it.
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
            }
            ));
        }

        public void FinishExecution(Int32 currentStep, Int32 totalSteps, Int32 errorCode)
        {
            Dispatcher.Invoke(new Action(() =>
            {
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
            // Nested messages (progressLevel above zero) are gray; top-level ones use the brush
            // field.
            AddMessageToShowDetailsPanel(message, progressLevel > 0 ? System.Windows.Media.Brushes.Gray : brush);
        }

        private void AddMessageToShowDetailsPanel(string message, System.Windows.Media.SolidColorBrush color)
        {
            Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        public void SetData(string name, Object data)
        {
            switch (name)
            {
                case "CLOSE":
                    // Invoke waits until Close has run on the UI thread before SetData returns.
                    Dispatcher.Invoke(new Action(() => Close()));
                    break;
                case "SHOW":
                    // BeginInvoke only queues Display, so SetData returns at once instead of
                    // blocking until the modal dialog is dismissed.
                    Dispatcher.BeginInvoke(new Action(() => Display()));
                    break;
            };
        }

        public void IncreaseProgressLevel()
        {
            progressLevel++;
        }

        public void DecreaseProgressLevel()
        {
            // Keeps the level at zero when decreases outnumber increases.
            if (progressLevel > 0)
            {
                progressLevel--;
            }
        }
    }
}
