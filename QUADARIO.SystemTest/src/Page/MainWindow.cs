using System.Windows;

namespace QUADARIO.SystemTest.Page
{
    /// <summary>
    /// Hosts the tests view when the host gives no window of its own.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            Width = 800d;
            Height = 600d;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
