using System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Contract for one command-line command. Besides running, a command can describe itself for
    /// help output and export itself as XML for an Eikon.xml file.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Get Name Of This Command
        /// </summary>
        /// <returns>String Name Of This Command</returns>
        string GetName();

        /// <summary>
        /// Get the help Text to display on Command Line
        /// </summary>
        /// <returns>String Help Text</returns>
        string GetHelp();
        
        /// <summary>
        /// Get an Example of How to use this command
        /// </summary>
        /// <returns>String Example Text</returns>
        string GetExample();

        /// <summary>
        /// This method export this command to an Eikon.xml
        /// </summary>
        /// <returns>String XML Data</returns>
        string ExportToXML();
        
        /// <summary>
        /// Execute This Command
        /// </summary>
        /// <param name="theEikonDM">A Reference to the EikonDM Main Object</param>
        /// <returns>0 if OK</returns>
        int Exec(IEikonDM theEikonDM);

        /// <summary>
        /// Initialize any parameter you want
        /// </summary>
        /// <param name="theEikonDM">A Reference to the EikonDM Main Object</param>
        void Initialize(IEikonDM theEikonDM);

        /// <summary>
        /// Execute this command
        /// </summary>
        /// <param name="theEikonDM">A Reference to the EikonDM Main Object</param>
        /// <param name="theUIObject"> UI Object</param>
        /// <returns>0 if OK</returns>
        int Execute(IEikonDM theEikonDM, IUIObject theUIObject);
    }
}
