using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// A titlebar button allowing for a custom mouseover and mousedown background.
    /// </summary>
    internal abstract class TitleBarButton : Button
    {
        /// <summary>
        /// Gets or sets a value indicating the mouse over background.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty = DependencyProperty.Register("MouseOverBackground", typeof(Brush), typeof(TitleBarButton), new UIPropertyMetadata(new SolidColorBrush(Colors.Green)));

        /// <summary>
        /// Gets or sets a value indicating the mouse down background.
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundProperty = DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(TitleBarButton), new UIPropertyMetadata(new SolidColorBrush(Colors.Orange)));

        /// <summary>
        /// Initializes static members of the <see cref="TitleBarButton"/> class.
        /// </summary>
        static TitleBarButton()
        {
            // A subclass must override this key itself, as CloseButton does, or it gets the
            // TitleBarButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleBarButton), new FrameworkPropertyMetadata(typeof(TitleBarButton)));
        }

        /// <summary>
        /// Gets or sets a value indicating the mouse over background.
        /// </summary>
        [SuppressMessage("Gendarme.Rules.Performance", "AvoidUncalledPrivateCodeRule", Justification = "This code is called in the XAML.")]
        public Brush MouseOverBackground
        {
            // Only the default style reads these two brushes; nothing here applies them. When
            // unset, they fall back to the green and orange metadata defaults, one instance shared
            // by every button.
            get { return (Brush)GetValue(MouseOverBackgroundProperty); }
            set { SetValue(MouseOverBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the mouse down background.
        /// </summary>
        [SuppressMessage("Gendarme.Rules.Performance", "AvoidUncalledPrivateCodeRule", Justification = "This code is called in the XAML.")]
        public Brush PressedBackground
        {
            get { return (Brush)GetValue(PressedBackgroundProperty); }
            set { SetValue(PressedBackgroundProperty, value); }
        }
    }
}
