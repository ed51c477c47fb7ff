using System.Windows;
using QUADARIO.EikonDM.Pages;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// The startup animation of the legacy code: the same dialog on the RestartWindow, which takes
    /// its tool-window style from the EikonDM's system utilities.
    /// </summary>
    internal class AnimationDialog : Tools.AnimationDialogEx
    {
        private readonly IEikonDM _theEikonDM;

        public AnimationDialog(IEikonDM theEikonDM)
        {
            _theEikonDM = theEikonDM;
        }

        protected override Window CreateWindow(string title)
        {
            var window = new RestartWindow(_theEikonDM);
            window.AnimationLabel.Content = title;
            return window;
        }
    }
}
