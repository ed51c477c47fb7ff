/*
 * Runs a command on a background task and, in rerun mode, shows a modal restart dialog on the
 * calling thread at the same time. The command gets this wrapper as its window and drives the
 * dialog through SetData, which runs label updates and closing on the dialog's dispatcher.
 * Initialize must supply the command before Display runs. Display returns only after the command
 * has finished, and GetExitCode then gives its result.
 */
namespace QUADARIO.EikonDM.Pages
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using QUADARIO.EikonDM.Configuration;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.UI;

    public class RestartWindowExWrapper : IEikonDMWindow
    {
        /// <summary>
        /// GetExitCode returns -2 if it is called before the command finishes.
        /// </summary>
        private int ExitCode = -2;
        private Command.ICommand theCommand;
        private RestartWindowEx _dialog;

        private readonly AutoResetEvent theEvent = new AutoResetEvent(false);

        public int GetExitCode()
        {
            return this.ExitCode;
        }

        public void Initialize(IEikonDM theEikonDm, Command.ICommand command)
        {
            this.theCommand = command;
        }

        public void Display()
        {
            var param = ObjectProvider.GetInstance<IParameters>();
            // The dialog is created only when the "_rerun" parameter is exactly "1".
            bool needToInitDialog = param.GetValue("_rerun") == "1";
            if (needToInitDialog)
            {
                this._dialog = new RestartWindowEx();
            }

            // The command runs off the calling thread because ShowDialog below blocks until the
            // window is closed, for example through CLOSE_ANIMATION in SetData.
            var ui_task = Task.Factory.StartNew(() =>
            {
                this.ExitCode = this.theCommand.Execute(null, this);
                this.theEvent.Set();
            });
            
            if (needToInitDialog && _dialog != null)
            {
                _dialog.ShowDialog();
            }

            // This wait also runs when no dialog was shown, so ExitCode is set by the time Display
            // returns.
            Task.WaitAll(ui_task);
        }

        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {
            // Every failed step is reported as one to continue past.
            return true;
        }

        public void SetProgressText(string message, bool setAsInformation = true)
        {
        }

        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
        }

        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
        }

        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
        }


        public void Error(string message)
        {
        }

        public void Warning(string message)
        {
        }

        public void Information(string message)
        {
        }

        public void SetData(string name, object data)
        {
            // Null, empty or whitespace names are ignored, and unknown names match no case and
            // have no effect.
            if (String.IsNullOrWhiteSpace(name)) return;
            switch (name)
            {
                case "SHOW_ANIMATION":
                    break;
                case "SET_ANIMATION_TITLE":
                    // Outside rerun mode there is no dialog, so the request is dropped; Invoke
                    // moves the update onto the dialog's UI thread because the command runs on a
                    // background task.
                    if (_dialog != null)
                        _dialog.Dispatcher.Invoke(new Action(delegate
                        {
                            // If data is not a string, it becomes null and clears the label.
                            var str = data as string;
                            _dialog.AnimationLabel.Content = str;
                        }));
                    break;
                case "HIDE_ANIMATION":
                    break;
                case "CLOSE_ANIMATION":
                    if (_dialog != null)
                        _dialog.Dispatcher.Invoke(new Action(_dialog.Close));
                    break;
            }
        }

        public void IncreaseProgressLevel()
        {
        }

        public void DecreaseProgressLevel()
        {
        }
    }
}
