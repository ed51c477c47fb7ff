using System;

namespace QUADARIO.EikonDM.UI
{
	public interface IUIObject
	{
        /// <summary>
        /// Returns whether the work goes on after a failed step with this error code.
        /// </summary>
        bool ShouldContinueWhenFailed(String stepName, int errorCode);


		/// <summary>
		/// Sets the progress text.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="setAsInformation">if set to <c>true</c> [set as information].</param>
		void SetProgressText(String message, bool setAsInformation = true);

		/// <summary>
		/// Sets progress within a step, for example a valueStep of 2 with 4 subtotalSteps is half
		/// of the step.
		/// </summary>
		void SetProgressValueSubStep(int valueStep, int subtotalSteps);

		/// <summary>
		/// Starts the processing.
		/// </summary>
		/// <param name="currentStep">The current step.</param>
		/// <param name="totalSteps">The total steps.</param>
		/// <param name="description">The description.</param>
		void StartProcessing(int currentStep, int totalSteps, string description);

		/// <summary>
		/// Finishes the execution.
		/// </summary>
		/// <param name="currentStep">The current step.</param>
		/// <param name="totalSteps">The total steps.</param>
		/// <param name="errorCode">The error code.</param>
		void FinishExecution(int currentStep, int totalSteps, int errorCode);

		void Error(string message);
		void Warning(string message);
		void Information(string message);
        /// <summary>
        /// Data is stored under a name for the UI to read later.
        /// </summary>
        void SetData(String name, Object data = null);
		/// <summary>
		/// Increase and Decrease progress level must be called in pairs to keep the nesting depth
		/// balanced.
		/// </summary>
		void IncreaseProgressLevel();
        void DecreaseProgressLevel();
	}

}
