using System.Windows;
using System.Windows.Controls;
using CyvaVio.Desktop.SDK.UI;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Small window with a throbber and the title, shown while a pending installation starts the
    /// product.
    /// </summary>
    internal class AnimationDialog : IAnimationDialog
    {
        private readonly EikonDM _eikonDM;
        private Window _window;
        private string _title = string.Empty;

        public AnimationDialog(EikonDM eikonDM)
        {
            _eikonDM = eikonDM;
        }

        public void SetTitle(string title)
        {
            _title = title;
            if (_window != null)
            {
                _window.Title = title;
            }
        }

        public void Show()
        {
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = _title, Margin = new Thickness(0, 0, 0, 10), HorizontalAlignment = HorizontalAlignment.Center });
            panel.Children.Add(new Throbber());
            _window = new Window
            {
                Title = _title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true
            };
            _window.Show();
            _eikonDM.logger.Trace("Startup animation shown: {0}", _title);
        }

        public void Close()
        {
            if (_window != null)
            {
                _window.Close();
                _window = null;
            }
        }
    }
}
