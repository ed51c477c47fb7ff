using QUADARIO.EikonDM.Commands;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// A save config determinist to execute _execute=SAVECONFIG in EikonDM
    /// </summary>
    public class SaveConfigCommand : ICommand
    {
        ILogger logger = null;
        IEikonDM theEikonDM = null;
        IFileUtilities fileUtilities = null;
        ISystemUtilities systemUtilities = null;
        IXmlUtilities xmlUtilities = null;
        IParameters parameters = null;
        private string pathToDirectWorkflow = string.Empty;


        #region ICommand Members

        /// <summary>
        /// Initializes the specified the eikon DM.
        /// </summary>
        /// <param name="theEikonDM">The the eikon DM.</param>
        public void Initialize(IEikonDM theEikonDM)
        {
            logger = theEikonDM.logger;
            this.theEikonDM = theEikonDM;
            this.fileUtilities = theEikonDM.fileUtilities;
            this.systemUtilities = theEikonDM.systemUtilities;
            this.xmlUtilities = theEikonDM.xmlUtilities;
            this.parameters = theEikonDM.parameters;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns>Name of the command</returns>
        public string GetName()
        {
            return "SAVECONFIG";
        }

        /// <summary>
        /// Gets the help associated with the command.
        /// </summary>
        /// <returns>Help documentation</returns>
        public string GetHelp()
        {
            return "To save the configuration to file.";
        }

        /// <summary>
        /// Gets the example on how to use the command.
        /// </summary>
        /// <returns>Example</returns>
        public string GetExample()
        {
            return "_execute=SAVECONFIG _configFileName=\"[path_to_config_file]\"";
        }

        /// <summary>
        /// Exports to XML.
        /// </summary>
        /// <returns></returns>
        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Execute the process to save configuration to file
        /// </summary>
        /// <param name="theEikonDM">The EikonDM object.</param>
        /// <returns>
        /// Return 0 if save config successfully or another value if having error.
        /// </returns>
        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        /// <summary>
        /// To save configuration to file
        /// </summary>
        /// <param name="theEikonDM">The EikonDM object.</param>
        /// <param name="theUIObject">The UIObject object.</param>
        /// <returns>
        /// Return 0 if save config successfully or another value if having error.
        /// </returns>
        public int Execute(IEikonDM theEikonDM, QUADARIO.EikonDM.UI.IUIObject theUIObject)
        {
            using (BlocLog bloclog = new BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                int result = 0;

                // Execute can be called without a prior Initialize; the cached fields are filled
                // from the argument only the first time, so a later call with a different object
                // keeps the first one.
                if (this.theEikonDM == null)
                {
                    Initialize(theEikonDM);
                }
                // Saving a configuration needs an installed product, so the command stops before
                // it touches the file system.
                if (!theEikonDM.IsInstalled)
                {
                    logger.Warning("No product is installed on the machine.");
                    return (int)ErrorCode.GeneralError;
                }

                // The value is read under the key "_configFileName", as named by the usage text and
                // the error message. It is expanded in place, so an empty
                // result means the parameter is missing.
                string configFile = Parameters.Instance.GetValue("_configFileName", string.Empty);
                parameters.Expand(ref configFile);
                if (configFile != string.Empty)
                {
                    // Check if folder exists
                    if (!fileUtilities.FolderExists(fileUtilities.GetDirectoryName(configFile)))
                    {
                        // The target folder is created before the servers are contacted, so a path
                        // that cannot be created fails fast and skips the sign-on.
                        if (!fileUtilities.MakeDir(fileUtilities.GetDirectoryName(configFile)))
                        {
                            return (int)ErrorCode.GeneralError;
                        }
                    }

                    // The value is a single array element holding both switches. The same array is
                    // passed to connect and to disconnect, so the two calls agree.
                    string[] PLATFORM_SILENT_MODE_PARAM = { "_silentMode=1 _sso=1" };
                    bool isSignOnRequired = EikonDM.Instance.IsSignOnRequired;
                    if (Parameters.Instance.IsFrom("_sso") == Variable.FROMCOMMANDLINE)
                    {
                        logger.Trace("_sso from command line");
                    }
                    else
                    {
                        logger.Trace("_sso not from command line");
                    }
                    // The command signs on only when the product requires it and "_sso" came from
                    // the command line. Otherwise it relies on a session that is already open, or
                    // on none at all.
                    if (isSignOnRequired && Parameters.Instance.IsFrom("_sso") == Variable.FROMCOMMANDLINE)
                    {
                        int connectToPlatformReturnCode = -1;

                        logger.Information("Calling RDMC.ConnectToPlatform");
                        connectToPlatformReturnCode = RDMC.Instance.ConnectToPlatform(PLATFORM_SILENT_MODE_PARAM);
                        if (connectToPlatformReturnCode != 0)
                        {
                            logger.Information("Failed to connect to the platform with error code {0}", connectToPlatformReturnCode);
                            // The platform's own non-zero code is returned unchanged as the exit
                            // code instead of being mapped to GeneralError.
                            return connectToPlatformReturnCode;
                        }
                        // The flag is set only after a successful connect. It is cleared again
                        // below under the same condition, so it stays paired with the disconnect.
                        EikonDM.Instance.IsSignedOn = true;
                    }

                    //get data from servers
                    LoadDesktop.Instance.LoadDesktopAll(theEikonDM, theUIObject);
                    // The desktop data must be loaded from the servers before saving, or the file
                    // would hold only the local parameters.
                    if (parameters.SaveConfig(configFile) != 0)
                    {
                        logger.Error("Failed to save the config file: " + configFile);
                        result = (int)ErrorCode.GeneralError;
                    }
                    else
                    {
                        logger.Information("Save config file to: " + configFile);
                    }

                    // This condition repeats the one used for the connect. A failed save still
                    // reaches the disconnect, because the failure only sets the result and does
                    // not return early.
                    if (isSignOnRequired && Parameters.Instance.IsFrom("_sso") == Variable.FROMCOMMANDLINE)
                    {
                        RDMC.Instance.DisconnectFromPlatform(PLATFORM_SILENT_MODE_PARAM);
                        EikonDM.Instance.IsSignedOn = false;
                    }
                }
                else
                {
                    result = (int)ErrorCode.GeneralError;
                    logger.Error("Required parameter is missing: _configFileName");
                }
                return result;
            }

        }

        #endregion
    }
}
