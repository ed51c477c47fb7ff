using System.Linq;
using System.Windows;
using CyvaVio.Desktop.SDK.UI.Properties;
using System.Windows.Controls;

namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// An extension of the TitleBarButton to provide a pre-set close button.
    /// </summary>
    internal class CloseButton : TitleBarButton
    {
        /// <summary>
        /// Initializes static members of the <see cref="CloseButton"/> class.
        /// </summary>
        static CloseButton()
        { 
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseButton), new FrameworkPropertyMetadata(typeof(CloseButton)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseButton"/> class.
        /// </summary>
        public CloseButton()
        {
            // The tooltip is read from resources once, at construction.
            ToolTip = Properties.Resources.Close;

            // Setup the images from the sprites.
            // Default
            Background = SpriteHelper.CloseButtonDefaultBrush;

            // Mouse Over
            MouseOverBackground = SpriteHelper.CloseButtonMouseOverBrush;

            // Mouse Down
            PressedBackground = SpriteHelper.CloseButtonPressedBrush;
        }

        /// <summary>
        /// Lets the parent window know that it should close.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            // base.OnClick runs first, so Click handlers and any Command execute before the window
            // closes.
            SystemCommands.CloseWindow(Window.GetWindow(this));
        }
    }
}
