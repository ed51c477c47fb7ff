using System.ComponentModel;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Base for the view models that views bind to: tells the bindings when a property changed.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
