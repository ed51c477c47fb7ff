using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CheckRunningProcess
{
    /// <summary>
    /// Process check whose pending elements come from CreatePendingElementsTaskPU, with the base
    /// no-op start hook.
    /// </summary>
    class CheckRunningProcessesTaskPU : CheckRunningProcessesTask
    {
        protected override CreatePendingElementsTask GetCreatePendingElementsTask()
        {
            return new CreatePendingElementsTaskPU();
        }
    }
}
