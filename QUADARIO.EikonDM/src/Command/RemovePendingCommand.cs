/*
 * Removes the current pending elements by delegating to RemoveCurrentPendingElementTaskNoThrow,
 * and returns that task's Run result as the command result. The command keeps no state, needs no
 * Initialize call, and reports empty name, help and example strings.
 */
using System.Reflection;

using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.RemovePendingElements;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Removes the current pending elements
    /// </summary>
    public class RemovePendingCommand : ICommand
    {
        /// <summary>
        /// Retrieves the command key.
        /// </summary>
        /// <returns>Command key</returns>
        public string GetName()
        {
            // Every descriptive string of this command is empty, so it shows no name, help or
            // example text.
            return string.Empty;
        }

        /// <summary>
        /// Retrieves the command help.
        /// </summary>
        /// <returns>Command help</returns>
        public string GetHelp()
        {
            return string.Empty;
        }

        /// <summary>
        /// Retrieves the command example.
        /// </summary>
        /// <returns>Command example</returns>
        public string GetExample()
        {
            return string.Empty;
        }

        /// <summary>
        /// Exports the Info, Error code, CommandLine parameters and task parameters
        /// from the command as xml.
        /// </summary>
        /// <returns>Command as xml.</returns>
        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Execute the command (Multi-threaded).
        /// Before 'Exercution', you need to call 'Initialize()'.
        /// This function will block the thread that calls it until it is done.
        /// </summary>
        /// <returns>Command's execute result</returns>
        public int Exec(IEikonDM theEikonDM)
        {
            //NOT USED
            return AutomatedInstallManager.SUCC;
        }

        /// <summary>
        /// Nothing to prepare; Execute works without it.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
        }

        /// <summary>
        /// Execute the command (Single-threaded).
        /// </summary>
        /// <param name="theEikonDM">The EikonDM instance</param>
        /// <param name="theUIObject">The UI instance</param>
        /// <returns>
        /// Execution result(true for succ or false for fail)
        /// </returns>
        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            // The log scope name is built at run time from the type and method, giving
            // 'RemovePendingCommand.Execute'.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                // A new task is created on each call, so nothing carries over between executions.
                var task = new RemoveCurrentPendingElementTaskNoThrow();
                return task.Run();   
            }
        }
    }
}
