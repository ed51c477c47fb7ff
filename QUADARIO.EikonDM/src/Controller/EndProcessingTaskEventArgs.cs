/*
 * Event data that carries a workflow task and the integer return code it finished with.
 */
using System;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller
{
    class EndProcessingTaskEventArgs : EventArgs
    {
        public InstallWorkflowTask Task;
        public int ReturnCode;
    }
}
