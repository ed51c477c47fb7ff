using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// The Command to uninstall all files and registry keys of the Datastream for Office add-on
    /// </summary>
    internal class UninstallDFOCommand : ICommand
    {
        /// <summary>
        /// Retrieves the command key.
        /// </summary>
        /// <returns>Command key</returns>
        public string GetName()
        {
            return "UninstallDFO";
        }

        /// <summary>
        /// Retrieves the command help.
        /// </summary>
        /// <returns>Command help</returns>
        public string GetHelp()
        {
            return "Uninstalls all files and registry keys of the Datastream for Office add-on.";
        }

        /// <summary>
        /// Retrieves the command example.
        /// </summary>
        /// <returns>Command example</returns>
        public string GetExample()
        {
            return "EikonDM.exe _silentMode=1 _execute=UNINSTALLDFO";
        }

        /// <summary>
        /// Exports the command as xml.
        /// </summary>
        /// <returns>Command as xml.</returns>
        public string ExportToXML()
        {
            return string.Empty;
        }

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
        /// Runs the add-on uninstaller on the DFO add-on: without _stringId or ADDONID the
        /// add-on id prefix "DFO" is the target.
        /// </summary>
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (new BlocLog("UninstallDFOCommand.Execute"))
            {
                if (theEikonDM == null || theUIObject == null)
                {
                    return AutomatedInstallManager.INVALID_PARAMETER;
                }

                var parameters = ObjectProvider.GetInstance<IParameters>();
                if (string.IsNullOrEmpty(parameters.GetValue("_stringId")) && string.IsNullOrWhiteSpace(parameters.GetValue("ADDONID")))
                {
                    parameters.SetValue("ADDONID", "DFO");
                }

                // assign UI object, which shows the DFO texts
                ObjectProvider.RegisterFactoryFunc<IUIObject>(args => theUIObject, typeof(IUIObject), true);
                theUIObject.SetData("UNINSTALLDFO", "");

                // The PackageInstaller runs on the new class mapping (cleanup and recovery managers).
                NewEikonDmCode.InitializeNewClassMapping();
                PackageInstaller packageInstaller = PackageInstallerManager.GetAddonUninstaller();
                if (packageInstaller != null)
                {
                    return packageInstaller.Run();
                }

                theUIObject.FinishExecution(1, 1, AutomatedInstallManager.INVALID_PARAMETER);
                return AutomatedInstallManager.SUCC;
            }
        }
    }
}
