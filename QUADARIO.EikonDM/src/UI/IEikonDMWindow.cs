/*
 * A window built on IUIObject. Initialize takes the IEikonDM and a command, Display shows the
 * window, and GetExitCode reports the result.
 */
using System.Windows;
using QUADARIO.EikonDM.Command;

namespace QUADARIO.EikonDM.UI
{
    public interface IEikonDMWindow : IUIObject
    {
        int GetExitCode();
        void Initialize(IEikonDM theEikonDM, ICommand command);
        void Display();
    }
}
