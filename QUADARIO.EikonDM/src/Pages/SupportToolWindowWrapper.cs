/*
 * Windowless implementation of the EikonDM window interface. Initialize stores the EikonDM and the
 * command. Display runs the command synchronously with this wrapper as its window, and GetExitCode
 * returns the result.
 */
using QUADARIO.EikonDM;

namespace QUADARIO.EikonDM.Pages
{
    public class SupportToolWindowWrapper : UI.IEikonDMWindow
    {
        IEikonDM theEikonDM;
        Command.ICommand theCommand;

        /// <summary>
        /// Stays -2 until Display has returned, so reading it earlier yields -2.
        /// </summary>
        private int ExitCode = -2;

        public int GetExitCode()
        {
            return this.ExitCode;
        }

        public void Initialize(IEikonDM theEikonDM, Command.ICommand command)
        {
            this.theEikonDM = theEikonDM;
            this.theCommand = command;
        }

        public void Display()
        {
            // Initialize must run first; otherwise theCommand is null and this call throws
            // NullReferenceException.
            this.ExitCode = theCommand.Execute(theEikonDM, this);
        }

        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {            
            // Answers false for every step and error code, without any prompt.
            return false;
        }

        /// <summary>
        /// This and the progress, message and data callbacks below are empty, so whatever the
        /// command reports through them is discarded.
        /// </summary>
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
        }

        public void IncreaseProgressLevel()
        {
        }

        public void DecreaseProgressLevel()
        {
        }
    }
}
