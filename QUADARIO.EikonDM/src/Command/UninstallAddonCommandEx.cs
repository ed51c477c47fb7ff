/*
 * Uninstalls an add-on through the uninstaller returned by
 * PackageInstallerManager.GetAddonUninstaller. Execute needs both the IEikonDM and the UI object,
 * registers the UI object with ObjectProvider so later lookups of IUIObject get it, and returns
 * the uninstaller's Run result. Initialize and Exec do nothing, so Execute is the only working
 * entry point.
 */
using System;

using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// The Command to uninstall all files and registry keys of the add-on
    /// </summary>
    internal class UninstallAddonCommandEx : ICommand
    {
        /// <summary>
        /// Retrieves the command key.
        /// </summary>
        /// <returns>Command key</returns>
        public string GetName()
        {
            return "UninstallAddOn";
        }

        /// <summary>
        /// Retrieves the command help.
        /// </summary>
        /// <returns>Command help</returns>
        public string GetHelp()
        {
            return "Uninstalls all files and registry keys of the add-on.";
        }

        /// <summary>
        /// Retrieves the command example.
        /// </summary>
        /// <returns>Command example</returns>
        public string GetExample()
        {
            return "EikonDM.exe _silentMode=1 _execute=UNINSTALLADDON";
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
        /// Initializes the command
        /// </summary>
        /// <param name="theEikonDM">The EikonDM instance</param>
        public void Initialize(IEikonDM theEikonDM)
        {
            //NOT USED
        }

        /// <summary>
        /// Execute the command (Single-threaded).
        /// </summary>
        /// <param name="theEikonDM">The EikonDM instance</param>
        /// <param name="theUIObject">The UI instance</param>
        /// <returns>
        /// Execution result(true for succ or false for fail)
        /// </returns>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (new BlocLog("UninstallAddonCommandEx.Execute"))
            {
                // A null argument returns INVALID_PARAMETER without notifying the UI.
                if (theEikonDM == null || theUIObject == null)
                {
                    return AutomatedInstallManager.INVALID_PARAMETER;
                }

                // assign UI object
                ObjectProvider.RegisterFactoryFunc<IUIObject>(args => theUIObject, typeof(IUIObject), true);

                //Get the package installer w.r.t. the current state
                PackageInstaller packageInstaller = PackageInstallerManager.GetAddonUninstaller();

                //If state is defined, install packages
                if (packageInstaller != null)
                {
                    // The uninstaller's own result becomes the command result.
                    return packageInstaller.Run();
                }

                // Without an uninstaller, the UI receives INVALID_PARAMETER through
                // FinishExecution while the method returns SUCC.
                theUIObject.FinishExecution(1, 1, AutomatedInstallManager.INVALID_PARAMETER);
                return AutomatedInstallManager.SUCC;
            }
        }
    }
}
