using System;
using System.Reflection;

using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    #region HelpCommand

    /// <summary>
    /// Help command class 
    /// </summary>
    public class HelpCommand : ICommand
    {
        /// <summary>
        /// This field is set only by Initialize and is never read in this class.
        /// </summary>
        private IEikonDM theEikonDM;

        #region ICommand Members

        /// <summary>
        /// Get Command Name
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return "Help";
        }

        /// <summary>
        /// Get command help
        /// </summary>
        /// <returns></returns>
        public string GetHelp()
        {
            return String.Empty;
        }

        /// <summary>
        /// Get an example of command
        /// </summary>
        /// <returns></returns>
        public string GetExample()
        {
            return String.Empty;
        }

        /// <summary>
        /// Export command execution status to XML file
        /// </summary>
        /// <returns></returns>
        public string ExportToXML()
        {
            return String.Empty;
        }

        /// <summary>
        /// Low level command execution
        /// </summary>
        /// <param name="theEikonDM">EikonDM intereface main bus</param>
        /// <returns>An int return status</returns>
        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        /// <summary>
        /// Module Initialization
        /// </summary>
        /// <param name="theEikonDM">System interface main bus</param>
        public void Initialize(IEikonDM theEikonDM)
        {
            if (theEikonDM != null)
            {
                this.theEikonDM = theEikonDM;
            }
        }
        
        /// <summary>
        /// Execution
        /// </summary>
        /// <param name="theEikonDM">EikonDM interface main bus</param>
        /// <returns>An int return status</returns>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Help does no work of its own. It only closes the UI execution and reports success.
            using (BlocLog Bl = new BlocLog("HelpCommand.Execute"))
            {
                // check input
                if (this.theEikonDM == null)
                {
                    // Initialize keeps only a non-null bus, so a null argument leaves the field
                    // unset and does not throw here.
                    Initialize(theEikonDM);
                }

                // Without a UI object nothing is shown, and 0 is still returned.
                if (theUIObject != null)
                {
                    // The values 1, 1, 0 are passed to report the single step as finished with no
                    // error status.
                    theUIObject.FinishExecution(1, 1, 0);
                }

                return (int)InstallUpdateStatus.NO_ERROR;   // 0
            }
        }

        #endregion
    }
    #endregion
}
