/*
 * View model for the message dialog: Mode picks which buttons show. The dialog code writes Title,
 * Content and Mode before binding, and writes Result when the dialog closes. The four visibility
 * getters read Mode on each call and return Visible or Collapsed, so a hidden button takes no
 * layout space.
 */
using System.Windows;

namespace QUADARIO.EikonDM.Pages
{
    public class MessageDialogViewModel : BaseViewModel
    {

        public MessageBoxButton Mode { get; set; }

        public MessageBoxResult Result { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// OK shows for OK and OKCancel only; YesNo and YesNoCancel hide it.
        /// </summary>
        public Visibility OkButtonVisibility
        {
            get
            {
                if (Mode == MessageBoxButton.OK || Mode == MessageBoxButton.OKCancel)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility YesButtonVisibility
        {
            get
            {
                if (Mode == MessageBoxButton.YesNo || Mode == MessageBoxButton.YesNoCancel)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Shows under the same two modes as the Yes button, so Yes and No always appear together.
        /// </summary>
        public Visibility NoButtonVisibility
        {
            get
            {
                if (Mode == MessageBoxButton.YesNo || Mode == MessageBoxButton.YesNoCancel)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Cancel appears only beside OK or beside Yes and No, never alone; for OK or YesNo it is
        /// collapsed.
        /// </summary>
        public Visibility CancelButtonVisibility
        {
            get
            {
                if (Mode == MessageBoxButton.OKCancel || Mode == MessageBoxButton.YesNoCancel)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

    }
}
