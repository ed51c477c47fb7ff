using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Pages;

namespace QUADARIO.EikonDM.ViewModel
{
    /// <summary>
    /// The processes that keep the installation from going on, as ProcessUserControlView lists
    /// them (one line of the process list a row), and the closing of one or all of them.
    /// </summary>
    public class ProcessUserControlViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// One row of the list; ModuleName is the process as the process check names it.
        /// </summary>
        public class ProcessItem
        {
            public string ModuleName { get; set; }
            public Visibility CloseButtonVisibility { get; set; }
        }

        private readonly ProcessUserControlModel _model = new ProcessUserControlModel();

        /// <summary>
        /// The view binds to this model through its DataContext.
        /// </summary>
        public ProcessUserControlViewModel(ProcessUserControlView view)
        {
            Processes = new List<ProcessItem>();
        }

        public List<ProcessItem> Processes { get; private set; }

        /// <summary>
        /// Reads the running processes again and returns how many there are. The close buttons
        /// of the rows show only when closing is allowed.
        /// </summary>
        public int RefreshProcessRunning(bool isVisibleCloseBtn)
        {
            Processes = _model.ProcessListString
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .Select(line => new ProcessItem
                {
                    ModuleName = line.Trim(),
                    CloseButtonVisibility = isVisibleCloseBtn ? Visibility.Visible : Visibility.Collapsed
                })
                .ToList();
            OnPropertyChanged("Processes");
            return Processes.Count;
        }

        public void KillAllProcess()
        {
            EikonDM.Instance.systemUtilities.KillEikonProcessesAndExternal();
        }

        public void KillOneProcess(string moduleName)
        {
            EikonDM.Instance.systemUtilities.KillOneProcess(moduleName);
        }
    }
}
