using System.Management;
using System.Reflection;
using System.Timers;

namespace QUADARIO.EikonDM.Command
{
    ///<summary>
    ///Display processes that may help to continue (ex : EikonDesktop.exe, Excel.exe etc.) the install/upgrade
    ///</summary>
    class ProcessesViewerCommand : ICommand
    {
        /// <summary>
        /// Set by Initialize; Execute calls Initialize lazily when it has not run.
        /// </summary>
        private bool _initialized;

        ///<summary>
        ///Initializes a new instance of the <see cref="ProcessesViewerCommand" /> class.
        ///</summary>
        public ProcessesViewerCommand() : this(string.Empty)
        {
        }

        /// <summary>
        /// The command parameter.
        /// </summary>
        protected string CmdParam = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessesViewerCommand"/> class.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        public ProcessesViewerCommand(string param)
        {
            CmdParam = param;
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        /// <param name="theEikonDm">theEikonDm</param>
        public void Initialize(IEikonDM theEikonDm)
        {
            _initialized = true;
        }

        /// <summary>
        /// Exec this instance.
        /// </summary>
        /// <param name="theEikonDm">theEikonDm</param>
        /// <returns></returns>
        public int Exec(IEikonDM theEikonDm)
        {
            return 0;
        }

        /// <summary>
        /// Gets the example.
        /// </summary>
        /// <returns>
        /// The example
        /// </returns>
        public string GetExample()
        {
            return "EikonDM.exe _execute=PROCESSVIEWER";
        }

        /// <summary>
        /// Gets the help.
        /// </summary>
        /// <returns>The help</returns>
        public string GetHelp()
        {
            return string.Empty;
        }

        /// <summary>
        /// Inits the XML.
        /// </summary>
        /// <returns>string</returns>
        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Executes the specified the eikon dm.
        /// </summary>
        /// <param name="theEikonDm">theEikonDm</param>
        /// <param name="theUiObject">The UI object.</param>
        /// <returns>
        /// The status
        /// </returns>
        public int Execute(IEikonDM theEikonDm, UI.IUIObject theUiObject)
        {
            using (var log = new Log.BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Both the host and the UI object are required; -2 is returned before any work.
                if (theEikonDm == null || theUiObject == null)
                {
                    return -2;
                }
                var shouldContinue = true;

                if (!_initialized)
                {
                    Initialize(theEikonDm);
                }

                // Only the silent mode with kill requested ends processes without asking; the
                // result of the kill is returned as is.
                if (theEikonDm.parameters.GetValue("_killDependentProcesses") == "1" &&
                    theEikonDm.parameters.GetValue("_silentMode") == "1")
                {
                    return theEikonDm.systemUtilities.ForceKillDependentProcesses();
                }

                /*
                 * Loop so that the process viewer works properly even if the user is viewing the
                 * subject process using Process Viewer Dialog and closing them.
                 * For this case "Process_Running" will contains "Process1"(Fake : Not running anymore)
                 * but in the user interface (subject process viewer) the process will be packed.
                 */
                while (shouldContinue)
                {
                    // The process list is re-sent on every pass so that processes closed from the
                    // viewer drop out before the next check.
                    theUiObject.SetData("PROCESS_RUNNING", CmdParam);
                    // Loops until the UI says not to continue; the method then always returns 0,
                    // whatever the user chose.
                    shouldContinue = theUiObject.ShouldContinueWhenFailed("PROCESS_CHECK", 0);
                }

                return 0;
            }            
        }

        /// <summary>
        /// Getting a name of command.
        /// </summary>
        /// <returns>Obsolete</returns>
        public string GetName()
        {
            return "Process Viewer";
        }
    }
}
