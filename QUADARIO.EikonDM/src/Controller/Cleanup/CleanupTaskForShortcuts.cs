/*
 * Removes the shortcuts recorded as installed under a setup folder. It narrows to a per-add-on
 * subfolder when the info carries a string id.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.Cleanup
{
    internal class CleanupTaskForShortcuts : ICleanupTask
    {
        private readonly ShortcutInfo _info;

        internal CleanupTaskForShortcuts(ShortcutInfo info)
        {
            _info = info;
        }

        public void Run()
        {
            IShortcutManagerEx shortcutManager = ObjectProvider.GetInstance<IShortcutManagerEx>();
            IPath path = ObjectProvider.GetInstance<IPath>();
            
            string shortcutFolder = _info.SetupFolder;
            // Example: with StringId "A", the folder becomes SetupFolder combined with "A". A
            // null, empty or whitespace StringId keeps SetupFolder itself, which is the core
            // product's folder.
            if (!string.IsNullOrWhiteSpace(_info.StringId))
            {
                 shortcutFolder = path.Combine(_info.SetupFolder, _info.StringId);
            }
            shortcutManager.RemoveCurrentlyInstalledShortcuts(shortcutFolder);
        }

        public bool IsForRecovery { get; set; }
    }
}
