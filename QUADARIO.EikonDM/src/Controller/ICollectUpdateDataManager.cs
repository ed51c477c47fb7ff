using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Collects check-update and installation data and sends it to the deployment service.
    /// </summary>
    internal interface ICollectUpdateDataManager
    {
        InstallationInformation InstallInfo { get; set; }
        void CollectOfficeAddInRegistryKeys();
        void SendCheckupdateDataToServer(CheckupdateInformation checkupdateInformation);
        void SendInstallationDataToServer();
    }
}
