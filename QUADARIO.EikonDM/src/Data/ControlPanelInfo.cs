/*
 * Plain data holder for a product's install and setup folders, string id and per-machine flag.
 */
namespace QUADARIO.EikonDM.Data
{
    class ControlPanelInfo
    {
        public string InstallFolder;
        public string SetupFolder;
        public string StringId;
        public bool IsPerMachine;
    }
}
