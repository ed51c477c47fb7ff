using System.Windows;
using CyvaVio.Desktop.SDK.UI;

namespace QUADARIO.SystemTest.Page
{
    /// <summary>
    /// Hosts the select-country dialog when the host gives no window of its own.
    /// </summary>
    public class SelectCountryWindow : EikonFrameWindow
    {
        public SelectCountryWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
