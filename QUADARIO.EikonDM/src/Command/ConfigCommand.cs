/*
 * Command object for a configuration entry: running it by either entry point only writes a console
 * line and reports no error, and its describing methods return fixed strings. A private helper
 * reloads the shared Parameters singleton from the file named by _configFileName when that file
 * exists.
 */
using System.Reflection;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// This is the configuration command.
    /// Usage:_execute=CONFIG
    /// </summary>
    class ConfigCommand  : ICommand
    {

       
        #region ICommand Content



        public void Initialize(IEikonDM theEikonDM)
        {
        }


        public int Exec(IEikonDM theEikonDM)
        {

            System.Console.WriteLine("From Config command.");
            return ErrorCode.NoError;
        }

        public string GetName()
        {
            return "Config";
        }

        public string  GetExample()
        {
            return "_execute=CONFIG";
        }

        public string GetHelp()
        {
            return "This is the configuration command.";
        }

        public string ExportToXML()
        {
            return "";
        }

        #endregion
        /// <summary>
        /// Execute this command for UI.
        /// </summary>
        /// <param name="theEikonDM"></param>
        /// <param name="theUIObject"></param>
        /// <returns></returns>
        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            // The UI object is ignored, so the UI path gives the same result as the console path.
            return Exec(theEikonDM);
        }

        /// <summary>
        /// This method refreshes the content of the CommandList of the parameter of configFileName, doesn't take care of command options.
        /// </summary>
        private void LoadFromConfigFile()
        {

            // The log block covers the whole method under the name
            // ConfigCommand.LoadFromConfigFile, built from the runtime type and reflection.
            using (Log.BlocLog bloc = new Log.BlocLog(this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                string fileName = Configuration.Parameters.Instance.GetValue("_configFileName", string.Empty);
                // An empty or absent _configFileName (GetValue falls back to string.Empty here)
                // skips loading with no trace; only a named file that is missing logs that
                // defaults are kept.
                if (fileName != string.Empty)
                {
                    if (Utilities.FileUtilities.FileExists(fileName))
                    {
                        Log.Logger.Instance.Trace("Use parameters from configuration file.");
                        // Loads into the same Parameters singleton that supplied the file name.
                        Configuration.Parameters.Instance.LoadConfigFile(fileName);
                    }
                    else
                    {
                        Log.Logger.Instance.Trace("Use default parameters");
                    }
                }
            }
        }

    }
}
