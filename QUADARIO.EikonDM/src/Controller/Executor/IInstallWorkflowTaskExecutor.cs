/*
 * Declares an executor that gets its workflow and task through settable properties, then returns
 * an int from Execute.
 */
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.Executor
{
    internal interface IInstallWorkflowTaskExecutor
    {
         InstallWorkflow InstallWorkflow { get; set; }
         InstallWorkflowTask Task { get; set; }
         int Execute();
    }
}
