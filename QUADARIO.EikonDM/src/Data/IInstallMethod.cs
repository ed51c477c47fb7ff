/*
 * Holds how a product was installed, settable directly or from a workflow path, readable from
 * update history, with a display message.
 */
namespace QUADARIO.EikonDM.Data
{
    internal interface IInstallMethod
    {
        InstallationMethod InstallationMethod { get; set; }
        string GetDisplayMessage();
        void SetInstallMethod(string installWorkflowPath);
        InstallationMethod GetInstallationMethodFromUpdateHistory();
    }
}
