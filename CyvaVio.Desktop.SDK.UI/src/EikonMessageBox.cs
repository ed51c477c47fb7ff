using System.Windows;

namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// Shows a message box over the window that holds a given element.
    /// </summary>
    public static class EikonMessageBox
    {
        /// <summary>
        /// Shows the message box owned by the window of <paramref name="owner"/>, or unowned when
        /// that element is in no window, and returns the button chosen.
        /// </summary>
        public static MessageBoxResult Show(DependencyObject owner, string text, string caption, MessageBoxButton button)
        {
            Window window = owner == null ? null : Window.GetWindow(owner);
            if (window == null)
            {
                return MessageBox.Show(text, caption, button);
            }
            return MessageBox.Show(window, text, caption, button);
        }
    }
}
