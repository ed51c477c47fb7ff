/*
 * Event data that carries a workflow task, its current index and the total number of tasks.
 */
using System;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller
{
    class StartProcessingTaskEventArgs : EventArgs
    {
        public InstallWorkflowTask Task;
        public int CurrentTaskIndex;
        public int NumberOfTasks;
    }
}
