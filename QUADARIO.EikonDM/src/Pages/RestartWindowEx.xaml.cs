/*
 * A draggable restart dialog: pressing the left mouse button anywhere starts a window drag, and on
 * load the window gets a tool-window style through its native handle and a medium throbber.
 */
namespace QUADARIO.EikonDM.Pages
{
    using System.Windows;
    using System.Windows.Interop;
    using QUADARIO.EikonDM.Utilities;

    public partial class RestartWindowEx : Window
    {
        public RestartWindowEx()
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += (o, e) => { DragMove(); };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var helper = new WindowInteropHelper(this);
            SystemUtilities.SetToolWindowStyle(helper.Handle);

            // If setting the throbber size fails, the exception is ignored so that loading still
            // completes.
            try
            {
                Loading_Throbber.ThrobberSize = CyvaVio.Desktop.SDK.UI.ThrobberSize.MEDIUM;
            }
            catch (System.Exception)
            {
            }
        }
    }
}
