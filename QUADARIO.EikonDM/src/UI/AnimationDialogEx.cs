using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using QUADARIO.EikonDM.Pages;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Tools
{
    /// <summary>
    /// The startup animation: a busy window with the title beside its throbber, run on a UI
    /// thread of its own so the start goes on while it spins. Close ends the window and its thread.
    /// </summary>
    internal class AnimationDialogEx : IAnimationDialog
    {
        private readonly ManualResetEvent _shown = new ManualResetEvent(false);
        private Window _window;
        private string _title;

        public void SetTitle(string title)
        {
            _title = title;
        }

        public void Show()
        {
            var thread = new Thread(() =>
            {
                _window = CreateWindow(_title);
                _window.Closed += (sender, e) => _window.Dispatcher.InvokeShutdown();
                _window.Show();
                _shown.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // Returns once the window is up, so Close always finds it.
            _shown.WaitOne();
        }

        public void Close()
        {
            if (_window != null)
            {
                _window.Dispatcher.Invoke(new Action(_window.Close));
            }
        }

        private static Window CreateWindow(string title)
        {
            var window = new RestartWindowEx();
            window.AnimationLabel.Content = title;
            return window;
        }
    }
}
