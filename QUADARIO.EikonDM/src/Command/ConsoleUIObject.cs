/*
 * Implements the UI callbacks with console output only. A step prints as "[current/total] text",
 * progress text is indented two spaces per progress level, and errors go to standard error.
 * Sub-step progress and SetData have no console form and do nothing.
 */
using System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// The UI object of the silent mode (_silentMode=1): texts go to the console, and with
    /// nobody to ask, a failed step never goes on.
    /// </summary>
    public class ConsoleUIObject : IUIObject
    {
        /// <summary>
        /// This is the nesting depth. Only the Increase and Decrease methods change it, and it
        /// never goes below zero.
        /// </summary>
        private int progressLevel;

        public bool ShouldContinueWhenFailed(String stepName, int errorCode)
        {
            Console.WriteLine("{0} failed with {1}.", stepName, errorCode);
            // Every failed step stops the run.
            return false;
        }

        public void SetProgressText(String message, bool setAsInformation = true)
        {
            // The indent is two spaces per level: at level 2, a message is printed after four
            // spaces. setAsInformation is ignored.
            Console.WriteLine(new string(' ', 2 * progressLevel) + message);
        }

        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
        }

        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
            Console.WriteLine("[{0}/{1}] {2}", currentStep, totalSteps, description);
        }

        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            Console.WriteLine("[{0}/{1}] Finished with {2}.", currentStep, totalSteps, errorCode);
        }

        public void Error(string message)
        {
            Console.Error.WriteLine(message);
        }

        public void Warning(string message)
        {
            Console.WriteLine(message);
        }

        public void Information(string message)
        {
            Console.WriteLine(message);
        }

        public void SetData(String name, Object data)
        {
        }

        public void IncreaseProgressLevel()
        {
            progressLevel++;
        }

        public void DecreaseProgressLevel()
        {
            // The guard keeps the level from going below zero after an extra Decrease call. A
            // negative level would make the string constructor in SetProgressText throw.
            if (progressLevel > 0)
            {
                progressLevel--;
            }
        }
    }
}
