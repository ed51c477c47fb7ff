/*
 * Removes a product's control panel properties as a cleanup step. The manager comes from
 * ObjectProvider at Run time, and StringId on the stored info decides whether the core entry or
 * one add-on entry is removed.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Controller.Cleanup
{
    internal class CleanupTaskForControlPanel : ICleanupTask
    {
        private readonly ControlPanelInfo _info;

        internal CleanupTaskForControlPanel(ControlPanelInfo info)
        {
            _info = info;
        }

        public void Run()
        {
            IControlPanelManagerEx controlPanelManager = ObjectProvider.GetInstance<IControlPanelManagerEx>();

            // A null, empty or whitespace StringId selects the core properties. Any other value is
            // passed on so that only that add-on's properties are removed.
            if (string.IsNullOrWhiteSpace(_info.StringId))
            {
                controlPanelManager.UninstallCoreProperties(_info.InstallFolder, _info.SetupFolder, _info.IsPerMachine);
            }
            else
            {
                controlPanelManager.UninstallAddOnProperties(_info.InstallFolder, _info.SetupFolder, _info.StringId, _info.IsPerMachine);
            }
        }

        public bool IsForRecovery { get; set; }
    }
}
