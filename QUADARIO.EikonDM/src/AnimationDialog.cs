/*
 * Puts a topmost, fixed-size window with the title text and a Throbber on a dedicated STA thread
 * that runs its own dispatcher loop. Show blocks until that window is on screen. SetTitle and
 * Close then marshal their work onto the window's thread through its dispatcher. The _window
 * reference is the only state the two threads share: null means the window is not yet shown or is
 * already closed. Closing the window shuts down its dispatcher, which ends the loop and lets the
 * thread finish.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CyvaVio.Desktop.SDK.UI;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Small window with a throbber and the title, shown while a pending installation starts the
    /// product. It runs on a UI thread of its own, as the starter's thread pumps no messages.
    /// </summary>
    internal class AnimationDialog : IAnimationDialog
    {
        private readonly EikonDM _eikonDM;
        /// <summary>
        /// The dialog thread signals this event once the window is shown. The event is never reset.
        /// </summary>
        private readonly ManualResetEvent _shown = new ManualResetEvent(false);
        private Window _window;
        /// <summary>
        /// A title set before Show is kept here and used when the window is built.
        /// </summary>
        private string _title = string.Empty;

        public AnimationDialog(EikonDM eikonDM)
        {
            _eikonDM = eikonDM;
        }

        public void SetTitle(string title)
        {
            _title = title;
            // Copying the field to a local means that a Close on another thread, which nulls
            // _window, cannot leave this method calling through a null reference after the check.
            var window = _window;
            if (window != null)
            {
                // WPF objects may only be changed on the thread that created them. Invoke is
                // synchronous, so the title has changed by the time SetTitle returns.
                window.Dispatcher.Invoke(new Action(() => window.Title = title));
            }
        }

        public void Show()
        {
            var thread = new Thread(() =>
            {
                // The panel, the text and the window are all created inside the new thread so that
                // this thread owns them and its dispatcher can reach them.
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
                // InvokeShutdown stops the Dispatcher.Run call below, so closing the window also
                // ends the thread.
                _window.Closed += (sender, e) => ((Window)sender).Dispatcher.InvokeShutdown();
                _window.Show();
                // The event is signalled only after _window is assigned and shown, so once Show
                // returns, SetTitle and Close can see the window.
                _shown.Set();
                // This call pumps the window's messages and returns only when the Closed handler
                // shuts the dispatcher down.
                Dispatcher.Run();
            });
            // WPF windows require a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // As a background thread, it does not keep the process alive if the window is never
            // closed.
            thread.IsBackground = true;
            thread.Start();
            _shown.WaitOne();
            _eikonDM.logger.Trace("Startup animation shown: {0}", _title);
        }

        public void Close()
        {
            var window = _window;
            if (window != null)
            {
                // Invoke runs Close on the window's own thread and waits for it. The field is
                // cleared afterwards, so later calls to SetTitle and Close do nothing.
                window.Dispatcher.Invoke(new Action(window.Close));
                _window = null;
            }
        }
    }
}
