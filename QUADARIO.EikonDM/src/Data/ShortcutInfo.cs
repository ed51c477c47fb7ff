/*
 * Declares ShortcutInfo as a subclass of ControlPanelInfo with no members of its own.
 */
namespace QUADARIO.EikonDM.Data
{
    class ShortcutInfo : ControlPanelInfo
    {
    }
}
