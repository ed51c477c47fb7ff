/*
 * Declares four phases for both the core and a named add-on: prepare for a fresh install from one
 * setup folder, prepare for an upgrade from a current and a target folder, install, and uninstall.
 * Each phase returns a bool. Preparing addresses an add-on by component name, while installing and
 * uninstalling use its string ID and isPerMachine.
 */
namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// The Control Panel properties of the core and the add-ons, prepared from the setup folder.
    /// </summary>
    internal interface IControlPanelManagerEx
    {
        bool PrepareCorePropertiesForFresh(string setupFolder);
        bool PrepareAddOnPropertiesForFresh(string setupFolder, string componentName);
        bool PrepareCorePropertiesForUpgrade(string currentSetupFolder, string targetSetupFolder);
        bool PrepareAddOnPropertiesForUpgrade(string currentSetupFolder, string targetSetupFolder, string componentName);
        bool InstallCoreProperties(string installfolder, string setupFolder, bool isPerMachine);
        bool InstallAddOnProperties(string installfolder, string setupFolder, string stringId, bool isPerMachine);
        bool UninstallCoreProperties(string installFolder, string setupFolder, bool isPerMachine);
        bool UninstallAddOnProperties(string installFolder, string setupFolder, string stringId, bool isPerMachine);
    }
}
