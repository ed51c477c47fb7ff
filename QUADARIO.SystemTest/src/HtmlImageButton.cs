using System.Windows;
using System.Windows.Input;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Implementes an HTML Button
    /// </summary>
    public class HtmlImageButton : System.Windows.Controls.Image
    {
        /// <summary>
        /// The URL property.
        /// </summary>
        public static DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(HtmlImageButton), new UIPropertyMetadata("Url", OnUrlChanged));

        /// <summary>
        /// The URL opened by the button
        /// </summary>
        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        /// <summary>
        /// Called when [URL changed].
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public static void OnUrlChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered with the default "Url", so the handler is attached only
            // once a different value is set.
            HtmlImageButton DataObject = (HtmlImageButton)s;
            // Removing the handler before adding it keeps exactly one subscription, so repeated
            // Url changes never open the page twice per click.
            DataObject.MouseLeftButtonUp -= sender_MouseLeftButtonUp;
            DataObject.MouseLeftButtonUp += sender_MouseLeftButtonUp;
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the sender control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private static void sender_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            HtmlImageButton image = sender as HtmlImageButton;
            if (image == null)
            {
                return;
            }
            // The Url is read when the button is clicked, not when the handler is attached, so the
            // latest value is always used.
            HyperlinkUtils.OpenUrl(image.Url);
        }


    }
}
