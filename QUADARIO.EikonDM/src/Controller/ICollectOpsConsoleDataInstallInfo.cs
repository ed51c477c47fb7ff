/*
 * Declares bookkeeping for each installation step, keyed by step name. Each step has a timer that
 * is started and stopped, and a status string. Results can be written for one step or for all
 * steps, and one call sets a status and writes it at once.
 */
namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Times and statuses of the installation steps, written to OpsConsole.
    /// </summary>
    internal interface ICollectOpsConsoleDataInstallInfo
    {
        void StartCollectTimeForProcess(string stepToBeCollected);
        void StopCollectTimeForProcess(string stepToBeCollected);
        string GetStepStatus(string stepToBeCollected);
        void SetStepStatus(string stepToBeCollected, string status);
        void WriteStatResultToOpsConsole(string stepToBeCollected);
        void SetAndWriteStatResultToOpsConsole(string stepToBeCollected, string status);
        void StopCollectTimeForAllSteps();
        void WriteStatResultToOpsConsoleForAllSteps();
        void SetStatus(string stepToBeCollected, string status);
        void FlushStatus();
    }
}
