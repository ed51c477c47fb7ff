/*
 * Rolls the installation back to the backup product through the package installer chosen by
 * PackageInstallerManager. Constructing the command resolves IEikonUpdater and initializes it, so
 * that work happens before Execute. Execute registers the given UI object with ObjectProvider and
 * checks that IProductManager reports a backup product and that a rollback installer exists. It
 * then returns the installer's Run result; otherwise it reports APP_NOT_FOUND to the UI and
 * returns it.
 */
using System;

using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Updater;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Rollback
    /// </summary>
    internal class RollbackCommandEx : ICommand
    {
        /// <summary>
        /// Creating this command initializes the updater from ObjectProvider, even if Execute never
        /// runs.
        /// </summary>
        public RollbackCommandEx()
        {
            IEikonUpdater eikonUpdater = ObjectProvider.GetInstance<IEikonUpdater>();
            eikonUpdater.Initialize();
        }

        /// <summary>
        /// Retrieves the command key.
        /// </summary>
        /// <returns>Command key</returns>
        public string GetName()
        {
            return "Rollback";
        }

        /// <summary>
        /// Retrieves the command help.
        /// </summary>
        /// <returns>Command help</returns>
        public string GetHelp()
        {
            return "This is the Rollback command.";
        }

        /// <summary>
        /// Retrieves the command example.
        /// </summary>
        /// <returns>Command example</returns>
        public string GetExample()
        {
            return "_execute=ROLLBACK";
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
            using (new BlocLog("RollbackCommandEx.Execute"))
            {
                // Both arguments are required; a null one returns INVALID_PARAMETER without
                // notifying the UI.
                if (theEikonDM == null || theUIObject == null)
                {
                    return AutomatedInstallManager.INVALID_PARAMETER;
                }

                // assign UI object
                ObjectProvider.RegisterFactoryFunc<IUIObject>(args => theUIObject, typeof(IUIObject), true);

                // The UI object registered just above is what ObjectProvider hands out for
                // IUIObject from here on, before any installer is looked up.
                var productManager = ObjectProvider.GetInstance<IProductManager>();

                Product backupProduct = productManager.GetBackupProduct();
                if (backupProduct != null)
                {
                    // A missing backup and a null installer both fall through to the same error.
                    var installer = PackageInstallerManager.GetInstallerForRollback();
                    if (installer != null)
                    {
                        return installer.Run();
                    }
                }
                ObjectProvider.GetInstance<ILogger>().Error("There is no backup product");
                // The UI receives APP_NOT_FOUND through FinishExecution before the same code is
                // returned.
                theUIObject.FinishExecution(1, 1, AutomatedInstallManager.APP_NOT_FOUND);
                return AutomatedInstallManager.APP_NOT_FOUND;
            }
        }
    }
}
