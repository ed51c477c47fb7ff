/*
 * Defines the contract for workflow task executors. Callers set the InstallWorkflow and Task
 * properties, then call Execute, which each concrete executor overrides to return an integer code.
 */
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.Executor
{
    public interface IInstallWorkflowTaskExecutor
    {
        InstallWorkflow InstallWorkflow { get; set; }
        InstallWorkflowTask Task { get; set; }
        int Execute();
    }

    abstract class InstallWorkflowTaskExecutor : IInstallWorkflowTaskExecutor
    {
        public InstallWorkflow InstallWorkflow { get; set; }
        public InstallWorkflowTask Task { get; set; }

        protected InstallWorkflowTaskExecutor()
        {
        }

        public abstract int Execute();
    }
}
