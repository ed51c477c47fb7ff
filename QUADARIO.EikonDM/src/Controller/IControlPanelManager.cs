namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// The Control Panel declaration of a product or add-on (by string ID).
    /// </summary>
    internal interface IControlPanelManager
    {
        bool Install(string stringID = "DESKTOP");
        bool Uninstall(string stringID = "DESKTOP");
        bool PrepareCustomizedFile(string stringID = "DESKTOP");
    }
}
