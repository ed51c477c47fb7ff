/*
 * Dispatches a run from the process command line: it resolves the environment, asks the task
 * analyzer for a matching task, and returns that task's result code.
 */
using System.Security.Principal;
using System.Windows;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.Task;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM
{
    class NewEikonDMStarter
    {
        /// <summary>
        /// - entry point of new EikonDM
        /// </summary>
        /// <returns></returns>
        internal int Start()
        {
            IEnvironment environment = ObjectProvider.GetInstance<IEnvironment>();
            EikonDMTask eikonDMTask = EikonDMTaskAnalyzer.GetTask(environment.CommandLine);
            if (null != eikonDMTask)
            {
                return eikonDMTask.Run();
            }

            // -2 is the result when the analyzer finds no task for the command line.
            return -2;
        }

      
    }



   
}
