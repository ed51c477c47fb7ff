/*
 * Shortcut operations driven by an XML description file. Set and Remove take that file's path and
 * report success as a bool.
 */
namespace QUADARIO.EikonDM.Tools.Shortcut
{
    interface IShortcutTool
    {
        bool Set(string shortcutXmlPath);
        bool Remove(string shortcutXmlPath);
        /// <summary>
        /// This overload adds a flag that chooses whether the root folder is deleted as well.
        /// </summary>
        bool Remove(string shortcutXmlPath, bool deleteRootFolder);
        string GetStartLink();
        string ReplaceIconFilePathToTarget(string existingIconPath);
        string ReplaceBinLocationToTarget(string binLocation);
        string ReplaceAddonStringIdForIconPath(string iconPath);

        void UpdateLinkProperties(LinkInformation source, LinkInformation destination);
    }
}
