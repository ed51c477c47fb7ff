/*
 * Implements IEikonDMWindow without a window of its own. Display runs the command on a worker
 * thread, and only when IEikonDM reports a re-run does it show a RestartWindow modally in the
 * meantime. Progress and message callbacks do nothing and every failure may continue, so the
 * command affects the dialog only through SetData, which retitles or closes it. ShowDialog returns
 * once the dialog closes, for example on CLOSE_ANIMATION, and Display then waits for the task so
 * that ExitCode holds the command's result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUADARIO.EikonDM.UI;
using System.Windows.Threading;
using System.Threading;
using QUADARIO.EikonDM.Command;
using System.Threading.Tasks;
using CyvaVio.Desktop.SDK.UI;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Runs a command and shows the restart dialog while a re-run is in progress
    /// </summary>
    public class RestartWindowWrapper:IEikonDMWindow
    {
        private IEikonDM theEikonDM = null;
        /// <summary>
        /// Holds -2 until Execute returns inside Display.
        /// </summary>
        private int ExitCode = -2;
        private readonly AutoResetEvent theEvent = new AutoResetEvent(false);
        private QUADARIO.EikonDM.Command.ICommand theCommand;
        /// <summary>
        /// Created only on a re-run; while it is null, SetData's null checks make the animation
        /// messages do nothing.
        /// </summary>
        private RestartWindow _dialog;
        public Int32 GetExitCode()
        {
            return this.ExitCode;
        }
        public void Initialize(IEikonDM theEikonDm, QUADARIO.EikonDM.Command.ICommand command)
        {
            theEikonDM = theEikonDm;
            theCommand = command;
        }

        public void Display()
        {
            var isReRun = theEikonDM.IsReRun();
            if(isReRun)
                _dialog = new RestartWindow(theEikonDM);
            var task = Task.Factory.StartNew(() =>
            {
                ExitCode = theCommand.Execute(theEikonDM, this);
                theEvent.Set();
            });
            if (isReRun && _dialog!= null)
             _dialog.ShowDialog();
            // Without a re-run this is the only wait, so Display returns as soon as Execute does.
            Task.WaitAll(new Task[] { task });
            
        }

        public bool ShouldContinueWhenFailed(string stepName, Int32 errorCode)
        {
                // Every failed step is allowed to continue.
                return true;
        }

       

        public void SetProgressText(string message, bool setAsInformation = true)
        {

        }

        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {

        }

        public void StartProcessing(Int32 currentStep, Int32 totalSteps, string description)
        {

        }

        public void FinishExecution(Int32 currentStep, Int32 totalSteps, Int32 errorCode)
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

        public void SetData(string name, Object data)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                switch (name)
                {
                    // SHOW_ANIMATION and HIDE_ANIMATION are accepted but change nothing.
                    case "SHOW_ANIMATION":
                        break;
                    case "SET_ANIMATION_TITLE":
                        if (_dialog != null) _dialog.Dispatcher.Invoke(new Action(() =>
                        {
                            // Non-string data yields null, which clears the label.
                            var lblText = data as string;
                            _dialog.AnimationLabel.Content = lblText;
                        }));
                        break;
                    case "HIDE_ANIMATION":
                        break;
                    case "CLOSE_ANIMATION":
                        if (_dialog != null) _dialog.Dispatcher.Invoke(new Action(() =>
                        {
                            // Closing the dialog ends its ShowDialog in Display, which then waits
                            // for the task.
                            _dialog.Close();
                        }));
                        break;
                   
                }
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
