using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Sends update results to the deployment service.
    /// </summary>
    internal interface IDeploymentPortal
    {
        bool SendData(UpdatesData updatesData);
    }
}
