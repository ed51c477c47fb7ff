/*
 * Base view model that adds three close-related events to NotifyPropertyChanged. Derived classes
 * raise each one through its protected method, which does nothing when no handler is attached.
 * When handlers are attached, the method passes the view model itself as sender and empty event
 * arguments.
 */
using System;
using System.Windows;

namespace QUADARIO.EikonDM.Pages
{
    public class BaseViewModel : NotifyPropertyChanged
    {
        public event EventHandler RequestClose;

        protected void OnRequestClose()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }
        public event EventHandler BeforeClose;

        protected void OnBeforeClose()
        {
            if (BeforeClose != null)
            {
                BeforeClose(this, EventArgs.Empty);
            }
        }

        public event EventHandler CancelClose;

        protected void OnCancelClose()
        {
            if (CancelClose != null)
            {
                CancelClose(this, EventArgs.Empty);
            }
        }
    }
}
