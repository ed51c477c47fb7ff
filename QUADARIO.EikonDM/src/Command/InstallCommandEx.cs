/*
 * Runs the Install command: the constructor initializes the updater and system-test services, and
 * Execute registers the caller's UI object with the object provider, loads the current and then
 * the input configuration, and hands control to the package installer. It returns the installer's
 * Run result, or -2 when either argument is null or no installer is available.
 */
using System;

namespace QUADARIO.EikonDM.Command
{
    internal class InstallCommandEx : ICommand
    {
        public InstallCommandEx()
        {
            var eikonUpdater = Factory.ObjectProvider.GetInstance<Updater.IEikonUpdater>();
            eikonUpdater.Initialize();

            var systemTest = Factory.ObjectProvider.GetInstance<SystemTest.ISystemTest>();
            systemTest.Initialize();
        }

        public string GetName()
        {
            return "Install";
        }

        public string GetHelp()
        {
            return "This is the Install command.";
        }

        public string GetExample()
        {
            return "_execute=INSTALL";
        }

        public string ExportToXML()
        {
            return string.Empty;
        }

        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        public void Initialize(IEikonDM theEikonDM)
        {
        }

        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            using (var log = new Log.BlocLog("InstallCommandEx.Execute"))
            {
                if (theEikonDM == null ||
                    theUIObject == null)
                {
                    // Returns before the UI object is registered and without calling
                    // FinishExecution, because the UI object may be the null argument.
                    return (-2);
                }

                // The factory ignores its arguments and returns this call's UI object, so later
                // lookups of IUIObject resolve to the caller's instance.
                Func<Object[], object> function = args => theUIObject;
                Factory.ObjectProvider.RegisterFactoryFunc<UI.IUIObject>(function, typeof(UI.IUIObject), true);

                var configuration = Factory.ObjectProvider.GetInstance<Configuration.IConfigurationManager>();
                configuration.LoadCurrentConfiguration();
                configuration.LoadInputConfiguration();

                var installer = Controller.PackageInstaller.PackageInstallerManager.GetInstaller();
                if (installer != null)
                {
                    return installer.Run();
                }

                // With no installer, the UI is told the run finished at step 1 of 1 with code -2,
                // which matches the return value.
                theUIObject.FinishExecution(1, 1, -2);

                return (-2);
            }
        }
    }
}
