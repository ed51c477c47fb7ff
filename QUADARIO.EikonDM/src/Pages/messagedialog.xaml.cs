/*
 * Modal message box built on the base Dialog class. The static ShowMessageDialog builds the view
 * model, sizes the dialog to its text and calls the instance ShowMessageDialog. That method sets
 * the owner, shows the window modally and returns the pressed button as a MessageBoxResult. Static
 * fields shared by all dialogs hold the topmost flag, the owner and the dialog currently open,
 * which CloseOpeningDialog can cancel from outside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CyvaVio.Desktop.SDK.UI;
using System.Globalization;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : Dialog
    {
        /// <summary>
        /// Applies to every later dialog until SetShowTopmost changes it.
        /// </summary>
        private static bool _isShowTopmost = false;

        public static void SetShowTopmost(bool isShowTopmost) 
        {
            _isShowTopmost = isShowTopmost;
        }

        /// <summary>
        /// Points at the dialog being shown from just before ShowDialog until it returns; null
        /// otherwise.
        /// </summary>
        private static MessageDialog _openingDialog;

        public static void CloseOpeningDialog()
        {
            // Closes with Cancel as the result; any exception from closing is swallowed and the
            // reference is cleared either way.
            try
            {
                if (_openingDialog != null)
                {
                    _openingDialog.CloseDialog(MessageBoxResult.Cancel);
                }
            }
            catch (Exception) { }
            finally
            {
                _openingDialog = null;
            }
        }

        private static Window _owerWindow;

        /// <summary>
        /// Falls back to the application's main window when no owner is stored. The static
        /// ShowMessageDialog assigns this on every call, so a call without an owner also drops any
        /// owner from a previous call.
        /// </summary>
        private static Window OwnerWindow 
        {
            get
            {
                if(_owerWindow == null)
                {
                    return Application.Current.MainWindow;
                }
                return _owerWindow;
            }
            set
            {
                _owerWindow = value;
            }
        }

        private MessageBoxResult ShowMessageDialog()
        {
            Window owner = MessageDialog.OwnerWindow;
            // Assigning an owner can throw, for example for a window that was never shown; the
            // dialog then opens without an owner instead of failing.
            try 
            {
                this.Owner = owner;
            }
            catch 
            {
                this.Owner = null;
            }
            
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _openingDialog = this;
            try
            {
                this.Topmost = MessageDialog._isShowTopmost;

                // Blocks until the window closes; only CloseDialog sets DialogResult to true, so
                // closing any other way returns Cancel.
                bool? dialogResult = this.ShowDialog();
                var dialogViewModel = this.DataContext as MessageDialogViewModel;
                if (dialogResult == true)
                {
                    return dialogViewModel.Result;
                }
                else
                {
                    return MessageBoxResult.Cancel;
                }
            }
            finally
            {
                _openingDialog = null;
                this.Owner = null;
            }
        }

        public static MessageBoxResult Show(string content)
        {
            return ShowMessageDialog(null, null, content, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string content, string title)
        {
            return ShowMessageDialog(null, title, content, MessageBoxButton.OK);
        }
        public static MessageBoxResult Show(string content, string title, MessageBoxButton mode)
        {
            return ShowMessageDialog(null, title, content, mode);
        }

        
        public static MessageBoxResult Show(Window owner, string content)
        {
            return ShowMessageDialog(owner, null, content, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(Window owner, string content, string title, MessageBoxButton mode)
        {
            return ShowMessageDialog(owner, title, content, mode);
        }

        /// <summary>
        /// content must not be null, because FormattedText rejects a null string.
        /// </summary>
        public static MessageBoxResult ShowMessageDialog(Window owner, string title, string content, MessageBoxButton mode)
        {
            MessageDialog dialog = new MessageDialog();
            MessageDialogViewModel viewModel = new MessageDialogViewModel();
            viewModel.Title = title;
            viewModel.Content = content;
            viewModel.Mode = mode;
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            OwnerWindow = owner;

            //dynamically calculate info text width            
            TextBlock infoTextBlock = dialog.Info;
            // Measures the content as a single line in the Info text block's font to choose a
            // width.
            FormattedText ft = new FormattedText(content, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(infoTextBlock.FontFamily, infoTextBlock.FontStyle, infoTextBlock.FontWeight, infoTextBlock.FontStretch), infoTextBlock.FontSize, infoTextBlock.Foreground);
            double infoTextBlockWidth = ft.Width;

            // Clamps the width to 268–518, and the dialog is 32 wider: a text measuring 150 gives
            // 268 and a dialog of 300, 400 gives 400 and 432, and 700 gives 518 and 550.
            if (infoTextBlockWidth < 268)
                infoTextBlockWidth = 268;
            if (infoTextBlockWidth > 518)
                infoTextBlockWidth = 518;

            dialog.Info.Width = infoTextBlockWidth;
            dialog.Width = infoTextBlockWidth + 32;
            // Width stays fixed while the height grows to fit the content.
            dialog.SizeToContent = SizeToContent.Height;

            return dialog.ShowMessageDialog();
        }

        public MessageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the result before setting DialogResult, because setting it to true closes the
        /// modal window and ShowMessageDialog then reads Result.
        /// </summary>
        private void CloseDialog(MessageBoxResult result)
        {
            var viewModel = this.DataContext as MessageDialogViewModel;
            if (viewModel != null)
            {
                viewModel.Result = result;
            }
            this.DialogResult = true;
        }

        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            CloseDialog(MessageBoxResult.OK);
        }

        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            CloseDialog(MessageBoxResult.Yes);
        }

        private void NoButtonClick(object sender, RoutedEventArgs e)
        {
            CloseDialog(MessageBoxResult.No);
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            CloseDialog(MessageBoxResult.Cancel);
        }

        /// <summary>
        /// Escape is marked handled and closes with Cancel, so it returns Cancel even in OK or
        /// YesNo mode, where no Cancel button is shown.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //feature inhibition of escape key
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                CloseDialog(MessageBoxResult.Cancel);
            }
        }
    }
}
