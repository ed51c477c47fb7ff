/*
 * Implements the CheckRunningProcesses command through IEikonDM. Exec does nothing and returns OK.
 * Execute does the work: it first initializes from the IEikonDM it is given if needed. It then
 * adds the dependent processes to the pending updates file and returns that result, or returns -2
 * when no product is installed.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    public class CheckRunningProcessesCommand : ICommand
    {
        private ILogger logger = null;
        private IEikonDM theEikonDM = null;

        /// <summary>
        /// Copies the logger and IEikonDM into fields. Execute calls it only while theEikonDM is
        /// still null.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            this.logger = theEikonDM.logger;
            this.theEikonDM = theEikonDM;
        }

        #region ICommand implementation
        /// <summary>
        /// To handle command name.
        /// </summary>
        public string GetName()
        {
            return "CheckRunningProcesses";
        }

        /// <summary>
        /// To access help message.
        /// </summary>
        public string GetHelp()
        {
            return "To get the dependent running processes.";
        }

        /// <summary>
        /// To provide command example.
        /// </summary>
        public string GetExample()
        {
            // The _excludeProcesses value is a list separated by pipes.
            return "_execute=CHECKRUNNINGPROCESSES _silentMode=1 _excludeProcesses=eikon.exe|eikonbox.exe";
        }

        /// <summary>
        /// To build up element for export to installation xml.
        /// </summary>
        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// To execute itself.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            // Does no work and always reports OK; Execute holds the real logic.
            return (int)UpdateDialogReturnCode.OK;
        }

        #endregion
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (new BlocLog("CheckRunningProcessesCommand.Execute()"))
            {
                if (this.theEikonDM == null)
                {
                    Initialize(theEikonDM);
                }

                // Reads IsInstalled from the IEikonDM given to this call, not from the field.
                if (theEikonDM.IsInstalled == true)
                {
                    // those processes will be included into the given processes list which should be closed before product getting updated/maintained.
                    return theEikonDM.AddDependentProcessesToPendingUpdatesFile();
                }
                else
                {
                    logger.Warning("No product is installed on the machine.");
                }

                // Reached only when no product is installed; -2 is returned after the warning.
                return -2;
            }
        }
    }
}
