using QUADARIO.EikonDM.Configuration;

namespace QUADARIO.EikonDM.Command
{
    ///<summary>
    ///RDMC Task when the RDMC module is internal
    ///</summary>
    public class RDMCCommand : ICommand
    {
        private IEikonDM theEikonDM;

        ///<summary>
        ///Name of command line in XML
        ///</summary>
        ///<returns></returns>
        public string GetName()
        {
            return "RDMC Command";
        }
        
        ///<summary>
        ///Print parameter details
        ///</summary>
        ///<returns></returns>
        public string GetHelp()
        {
            return "";
        }

        ///<summary>
        ///Print a sample command line that can use to this library
        ///</summary>
        ///<returns></returns>
        public string GetExample()
        {
            return "";
        }

        ///<summary>
        ///Export to XML Information about the current session
        ///</summary>
        ///<returns></returns>
        public string ExportToXML()
        {
            return "";
        }

        ///<summary>
        ///Exec
        ///</summary>
        ///<returns></returns>
        public int Exec(IEikonDM theEikonDM)
        {
            //Dummy implement
            return 0;
        }

        /// <summary>
        /// A null host leaves any earlier host in place.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            if (theEikonDM != null)
            {
                this.theEikonDM = theEikonDM;
            }
        }

        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            if (theEikonDM != null)
            {
                Initialize(theEikonDM);
            }

            // A null host throws here, since the stored field is not consulted.
            theEikonDM.logger.Trace("Call RDMC.dll to perform an action.");

            // Forwards the whole current command line to the RDMC module and returns its code
            // unchanged.
            return RDMC.Instance.Execute(Parameters.Instance.GetCommandLine());
        }
    }
}
