/*
 * Runs the base direct-workflow resolution unchanged, adding no behavior of its own.
 */
namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDirectWorkflow
{
    internal class ManageDirectWorkflowUpgrade3XTask : ManageDirectWorkflowTask 
    {
    }
}
