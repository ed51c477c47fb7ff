/*
 * Loads the SDK UI and reports success as a bool.
 */
namespace QUADARIO.EikonDM.Tools.SDKUI
{
    internal interface ISDKUITool
    {
        bool LoadSDKUI();
    }
}
