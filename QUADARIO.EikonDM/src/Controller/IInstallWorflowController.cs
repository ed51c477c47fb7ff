using System;

namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Runs an install workflow and reports its start and end and those of each task.
    /// </summary>
    internal interface IInstallWorflowController
    {
        event EventHandler<StartProcessingEventArgs> StartProcessing;
        event EventHandler<StartProcessingTaskEventArgs> StartProcessingTask;
        event EventHandler<EndProcessingTaskEventArgs> EndProcessingTask;
        event EventHandler<EndProcessingEventArgs> EndProcessing;
        int Install(Data.Xml.InstallWorkflow installWorkflow);
    }
}
