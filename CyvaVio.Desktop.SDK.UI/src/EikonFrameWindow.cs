using System.Windows;
using System.Windows.Controls.Primitives;

namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// A window that draws its own frame (Themes/Generic.xaml): a title bar with the title, a
    /// maximize button and a close button, around the window content.
    /// </summary>
    public class EikonFrameWindow : Window
    {
        /// <summary>
        /// Whether the title bar shows the maximize button.
        /// </summary>
        public static readonly DependencyProperty IsMaximizeButtonVisibleProperty =
            DependencyProperty.Register("IsMaximizeButtonVisible", typeof(bool), typeof(EikonFrameWindow), new FrameworkPropertyMetadata(true));

        private ButtonBase _maximize;

        static EikonFrameWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EikonFrameWindow), new FrameworkPropertyMetadata(typeof(EikonFrameWindow)));
        }

        public bool IsMaximizeButtonVisible
        {
            get { return (bool)GetValue(IsMaximizeButtonVisibleProperty); }
            set { SetValue(IsMaximizeButtonVisibleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_maximize != null)
            {
                _maximize.Click -= Maximize_Click;
            }
            _maximize = GetTemplateChild("PART_Maximize") as ButtonBase;
            if (_maximize != null)
            {
                _maximize.Click += Maximize_Click;
            }
        }

        /// <summary>
        /// The maximize button toggles between maximized and normal.
        /// </summary>
        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                SystemCommands.RestoreWindow(this);
            }
            else
            {
                SystemCommands.MaximizeWindow(this);
            }
        }
    }
}
