/*
 * Opens a URL through the operating system's shell, and provides a handler for WPF
 * Hyperlink.RequestNavigate that sends clicks down the same path. A null URL is ignored. Failures
 * are logged, and a Win32Exception, raised when no application handles the link, also shows the
 * user a message box.
 */
using System;
using System.Windows;
using System.Diagnostics;

namespace QUADARIO.SystemTest
{
    class HyperlinkUtils
    {
        public static void OpenUrl(string url)
        {
            if (url == null)
            {
                return;
            }

            try
            {
                Process.Start(new ProcessStartInfo(url));
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                Logger.Warning("Error when trying to open an url {0}, exception: {1}", url, exception.Message);
                System.Windows.MessageBox.Show("Application that handle link url does not exist. Please try to install a web browser and try again.", "Error while navigate the link", MessageBoxButton.OK);
            }
            catch (Exception exception)
            {
                Logger.Warning("Error when trying to open an url {0}, exception: {1}", url, exception.Message);
            }
        }
        public static void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            OpenUrl(e.Uri.AbsoluteUri); 
            // Stops the routed navigation event here once the link has been handed to the shell.
            e.Handled = true;
        }
    }
}
