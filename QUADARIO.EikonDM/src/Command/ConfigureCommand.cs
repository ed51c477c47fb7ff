using System;
using System.Reflection;

using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    #region ConfigureCommand

    /// <summary>
    /// Configuration command class 
    /// </summary>
    public class ConfigureCommand :ICommand
    {
        private IEikonDM theEikonDM;

        #region ICommand Members

        /// <summary>
        /// Get command name
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return String.Empty;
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
        /// <param name="theEikonDM">System interface main bus</param>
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
        /// Execute command method
        /// </summary>
        /// <param name="theEikonDM">System interface main bus</param>
        /// <returns>An int return status</returns>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            // Initialize keeps the first non-null bus it is given, but every check below reads the
            // theEikonDM parameter rather than the field, so a null argument throws here even when
            // the field is already set.
            using (BlocLog Bl = new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // check input
                if (this.theEikonDM == null)
                {
                    Initialize(theEikonDM);
                }

                // check if something is already installed
                if (!theEikonDM.IsInstalled)
                {
                    // nothing to configure
                    theEikonDM.logger.Error("No product is installed on the machine.");
                    // The exit codes are fixed numbers, -2 for an install failure and -501 for a
                    // missing admin right, so callers can match on them.
                    return (int)InstallUpdateStatus.DM_ERR_INSTALL;    // -2
                }
                else if (theEikonDM.PerMachine && !theEikonDM.UserIsAdmin)
                {
                    theEikonDM.logger.Error(theEikonDM.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"));
                    return (int)InstallUpdateStatus.DM_ERR_NOT_ADMIN;    // -501
                }

                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();

                // Shortcuts
                IParameters Params = ObjectProvider.GetInstance<IParameters>();
                IShortcutManager Sm = null;
                // Shortcuts are handled here only for a non-MSI install and only when the
                // _shortcuts parameter is set. If either service is missing from the provider,
                // this step is skipped without an error.
                if (productManager != null && Params != null && productManager.GetCurrentUseMsi() == CurrentUseMsiValue.NoMsi && !String.IsNullOrEmpty(Params.GetValue("_shortcuts")))
                {
                    Sm = ObjectProvider.GetInstance<IShortcutManager>();
                    // A missing shortcut manager is skipped, but a failed ManageShortcuts call
                    // ends the command before the desktop is changed.
                    if (Sm != null && !Sm.ManageShortcuts("DESKTOP"))
                    {
                        theEikonDM.logger.Error("Failed to configure shortcuts.");
                        return (int)InstallUpdateStatus.DM_ERR_INSTALL;    // -2
                    }
                }

                // Modify desktop
                LoadDesktop.Instance.LoadDesktopAll(theEikonDM, theUIObject);
                // LoadInputConfiguration returns 0 on success. Any other value ends the command
                // with -2, and ConfigureAll's status is returned as given.
                if (theEikonDM.configurationManager.LoadInputConfiguration()==0)
                {
                    return theEikonDM.configurationManager.ConfigureAll(theUIObject);
                }
                else
                {
                    theEikonDM.logger.Error("No input configuration is provided.");
                    return (int)InstallUpdateStatus.DM_ERR_INSTALL;    // -2
                }
            }
        }

        #endregion
    }
    #endregion
}
