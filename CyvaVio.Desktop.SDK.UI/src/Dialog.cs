using System.Windows;

namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// Base window of the modal dialogs: fixed size, sized by the dialog itself.
    /// </summary>
    public class Dialog : Window
    {
        public Dialog()
        {
            ResizeMode = ResizeMode.NoResize;
        }
    }
}
