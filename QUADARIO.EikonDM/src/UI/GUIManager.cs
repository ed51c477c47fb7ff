/*
 * Two singleton UI managers run a command and return its exit code, or -2 when the command is
 * null. The console manager gives each call a new ConsoleUIObject and returns whatever the
 * command's own Execute returns. The GUI manager picks a window for the command, first by its type
 * and then by its name. It initializes the window with the EikonDM object and the command,
 * displays it, and then reads the exit code from the window. If no window matches, it logs an
 * error and returns -2.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Pages;

namespace QUADARIO.EikonDM.UI
{
    public class ConsoleUIManager : IUIManager
    {
        private static ConsoleUIManager _Instance = null;

        private ConsoleUIManager() { }

        public static ConsoleUIManager Instance
        {
            get { return _Instance == null ? _Instance = new ConsoleUIManager() : _Instance; }
        }

        public int Execute(ICommand command,IEikonDM theEikonDM)
        {
            // Stays -2 when the command is null, because nothing runs.
            int exitCode = -2;
            if (command != null)
            {
                ConsoleUIObject consoleObject = new ConsoleUIObject();
                exitCode = command.Execute(theEikonDM,consoleObject);
            }
            return exitCode;
        }
    }

    public class GUIManager : IUIManager
    {
        #region singleton
        private static GUIManager _instance = null;

        private GUIManager() { }

        public static GUIManager Instance
        {
            get { return _instance ?? (_instance = new GUIManager()); }
        }
        #endregion

        #region IUIManager Members

        public int Execute(ICommand command, IEikonDM theEikonDM)
        {
            int exitCode = -2;
            if (command == null)
            {
                return exitCode;
            }

            IEikonDMWindow window = GetWindowForCommand(command);
            if (window != null)
            {
                // Initialize has to come before Display, and GetExitCode is read only after
                // Display has returned.
                window.Initialize(theEikonDM, command);
                window.Display();
                exitCode = window.GetExitCode();
            }
            else if (theEikonDM != null)
            {
                // Console add-on action are not available in UI
                theEikonDM.logger.Error("This action is not available in UI mode.");
            }
            return exitCode;
        }

        #endregion

        #region private methods

        private static IEikonDMWindow GetWindowForCommand(ICommand command)
        {
            if (command == null)
            {
                return null;
            }

            // The type check runs before the name switch, so an InstallCommandEx gets
            // InstallationWindowEx whatever its name is.
            if (command is InstallCommandEx)
            {
                return new InstallationWindowEx();
            }

            switch (command.GetName())
            {
                case "Install":
                    // The flag picks the Ex window for Install, UninstallAddOn and Rollback. The
                    // cast gives both branches of the conditional a common type.
                    return NewEikonDmCode.ShouldBeActivatedForInstallation ? new InstallationWindowEx() : (IEikonDMWindow)new InstallationWindow();
                case "Uninstall":
                    return new UninstallationWindow();
                case "UninstallAddOn":
                    return NewEikonDmCode.ShouldBeActivatedForInstallation ? new UninstallAddonWindowEx() : (IEikonDMWindow)new UninstallAddonWindow();
                case "Rollback":
                    return NewEikonDmCode.ShouldBeActivatedForInstallation ? new RollbackWindowEx() : (IEikonDMWindow)new RollbackWindow();
                case "Help":
                    return new HelpWindow();
                    // Add-on actions
                case "Install Localization Addon":
                    // These add-on names always map to the same window, whatever the flag says.
                    return new InstallationWindow();
                case "Process Viewer":
                    return new ProcessesViewerWindow();
                case "Restart product":
                    return new RestartWindowWrapper();
                case "UninstallDFO":
                    return new UninstallAddonWindow();
                case "SUPPORTTOOL":
                    return new SupportToolWindowWrapper();
            }

            // An unmatched name returns null, and Execute then logs the error and returns -2.
            return null;
        }
        #endregion
    }
}
