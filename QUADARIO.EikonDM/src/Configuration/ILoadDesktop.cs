/*
 * Declares one operation that takes the main EikonDM object and a UI object and returns an int.
 */
namespace QUADARIO.EikonDM.Configuration
{
    using System.ServiceProcess;

    public interface ILoadDesktop
    {
        int LoadDesktopAll(IEikonDM theEikonDM, UI.IUIObject theUIObject);
    }
}
