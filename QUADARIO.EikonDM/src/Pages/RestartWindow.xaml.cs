/*
 * Shows a draggable restart dialog that, once loaded, asks IEikonDM's system utilities to apply a
 * tool-window style to its native handle and shrinks its throbber.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using CyvaVio.Desktop.SDK.UI;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for RestartWindow.xaml
    /// </summary>
    public partial class RestartWindow : Window
    {
        IEikonDM theEikonDM = null;
        public RestartWindow(IEikonDM theEikonDm)
        {
            theEikonDM = theEikonDm;
            InitializeComponent();
            this.MouseLeftButtonDown += (param0, param1) => this.DragMove();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an IEikonDM, loading stops before the handle or the throbber is touched.
            if (this.theEikonDM == null)
            {
                return;
            }
            // By the Loaded event the native window exists, so Handle is a real window handle.
            var interopHelper = new System.Windows.Interop.WindowInteropHelper(this);
            theEikonDM.systemUtilities.SetToolWindowStyle(interopHelper.Handle);
            // Any exception from setting the throbber size is swallowed, so loading still
            // completes.
            try
            {
                Loading_Throbber.ThrobberSize = ThrobberSize.Small;
            }
            catch (Exception){}
        }
    }
}
