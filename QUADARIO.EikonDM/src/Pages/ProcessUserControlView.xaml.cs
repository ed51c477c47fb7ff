/*
 * Code-behind for a WPF user control that hands process listing and killing to a
 * ProcessUserControlViewModel, which it creates with a reference to itself and binds as its
 * DataContext. After each kill, whether of one module or of all, it raises UserControlClicked so
 * the host can react.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.ViewModel;
using System.Windows.Markup;
using System.CodeDom.Compiler;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for ProcessUserControlView.xaml
    /// </summary>
    public partial class ProcessUserControlView : UserControl
    {
        private ProcessUserControlViewModel _viewModel;

        public event RoutedEventHandler UserControlClicked;

        public ProcessUserControlView()
        {
            InitializeComponent();
            _viewModel = new ProcessUserControlViewModel(this);
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// This overload passes true for the close-button flag and returns the view model's result
        /// unchanged.
        /// </summary>
        public int RefreshProcessList()
        {
            return _viewModel.RefreshProcessRunning(true);
        }

        public int RefreshProcessList(bool IsVisibleCloseBtn)
        {
            return _viewModel.RefreshProcessRunning(IsVisibleCloseBtn);
        }

        public void KillAllProcesses()
        {
            _viewModel.KillAllProcess();
            GenerateUserControlClickedEvent();
        }

        private void newBtn_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag carries the module name, so every button wired to this
            // handler needs a non-null Tag or ToString throws.
            string ModuleName = ((Button)sender).Tag.ToString();
            _viewModel.KillOneProcess(ModuleName);
            GenerateUserControlClickedEvent();
        }

        public void GenerateUserControlClickedEvent()
        {
            if (UserControlClicked != null)
            {
                UserControlClicked(this, new RoutedEventArgs());
            }
        }
    }
}
