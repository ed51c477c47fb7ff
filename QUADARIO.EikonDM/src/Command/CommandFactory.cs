/*
 * Maps an exact, case-sensitive command name to a new ICommand instance, which CommandExecutor
 * then initializes and runs. Several names choose between an older class and an "Ex" class,
 * depending on NewEikonDmCode.ShouldBeActivatedForInstallation, which is consulted on each call.
 * Some names share one class. A single lazily created instance serves all callers and holds no
 * other state.
 */
namespace QUADARIO.EikonDM.Command
{
    internal class CommandFactory
    {
        private static CommandFactory _instance = null;

        private CommandFactory()
        {
        }

        public static CommandFactory Instance
        {
            get
            {
                // Creates the instance on first read and returns the stored one afterwards; the
                // assignment inside the conditional both stores and yields the new object.
                return (_instance == null) ? _instance = new CommandFactory() : _instance;
            }
        }

        /// <summary>
        /// Returns a fresh object on every call, so runs never share a command instance; an
        /// unrecognised name, including a lowercase or padded spelling, gives null.
        /// </summary>
        public ICommand CreateCommand(string commandstring)
        {
            switch (commandstring)
            {
                case "CONFIG":
                    {
                        return new ConfigureCommand();
                    }
                case "INSTALL":
                    {
                        // The flag is checked at creation time, so the same name can produce a
                        // different class if the flag differs between calls.
                        if (NewEikonDmCode.ShouldBeActivatedForInstallation)
                            return new InstallCommandEx();
                        else
                            return new InstallCommand();
                    }
                case "UNINSTALL":
                    {
                        return new UninstallCommand();
                    }
                case "REGISTER_PRODUCT":
                    {
                        return new RegisterProductCommand();
                    }
                case "CHECKUPDATE":
                    {
                        if (NewEikonDmCode.ShouldBeActivatedForInstallation)
                            return new CheckUpdateCommandEx();
                        else
                            return new CheckUpdateCommand();
                    }
                // Manual and automatic update checks build the same class, and nothing passed to
                // the constructor tells them apart here.
                case "CHECKUPDATEMANUAL":
                    {
                        if (NewEikonDmCode.ShouldBeActivatedForInstallation)
                            return new CheckUpdateCommandEx();
                        else
                            return new CheckUpdateCommand();
                    }
                case "UNINSTALLADDON":
                    {
                        if (NewEikonDmCode.ShouldBeActivatedForInstallation)
                            return new UninstallAddonCommandEx();
                        else
                            return new UninstallAddonCommand();
                    }
                case "ROLLBACK":
                    {
                        // The Ex variant needs the flag set and IsBackupProduct3X false; for
                        // example, the flag true with IsBackupProduct3X true still gives
                        // RollbackCommand.
                        if (NewEikonDmCode.ShouldBeActivatedForInstallation && !NewEikonDmCode.IsBackupProduct3X)
                            return new RollbackCommandEx();
                        else
                            return new RollbackCommand();
                    }
                case "LISTUPDATE":
                    {
                        return new ListUpdateCommand();
                    }
                case "INSTALLUPDATE":
                    {
                        // Unlike INSTALL and CHECKUPDATE, this name yields the Ex class whatever
                        // the flag says.
                        return new InstallUpdateCommandEx();
                    }
                case "REMOVEBACKUP":
                    {
                        return new RemoveInactiveVersionCommand();
                    }
                case "REMOVEPENDING":
                    {
                        return new RemovePendingCommand();
                    }
                case "REGISTEREIKONOFFICE":
                    {
                        return new RegisterEikonOfficeCommand();
                    }
                case "HELP":
                    {
                        return new HelpCommand();
                    }
                // Both this name and SET_PLATFORM create an RDMCCommand with no argument, so
                // nothing here distinguishes them.
                case "SET_SSO_CONNECTIONMODE":
                    {
                        return new RDMCCommand();
                    }
                case "SAVECONFIG":
                    {
                        return new SaveConfigCommand();
                    }
                case "SET_PLATFORM":
                    {
                        return new RDMCCommand();
                    }
                case "INSTALL_LOCALIZATION_ADDON":
                    {
                        // INSTALL_LOCALIZATION_ADDON, CHECKRUNNINGPROCESSES and KILLPROCESSES
                        // likewise yield Ex classes without checking the flag.
                        return new InstallLocalizationAddonCommandEx();
                    }
                case "CHECKRUNNINGPROCESSES":
                    {
                        return new CheckRunningProcessesCommandEx();
                    }
                case "PROCESSVIEWER":
                    {
                        return new ProcessesViewerCommand();
                    }
                case "PROCESSVIEWERNOCLOSE":
                    {
                        // Same class as PROCESSVIEWER, but constructed with the "NOCLOSE"
                        // argument.
                        return new ProcessesViewerCommand("NOCLOSE");
                    }
                case "RESTARTPRODUCT":
                    {
                        return new RestartProductCommand();
                    }
                case "KILLPROCESSES":
                    {
                        return new KillProcessCommandEx();
                    }
                case "LISTPRODUCTUPDATE":
                    {
                        return new ListProductUpdateCommand();
                    }
                case "REGISTERINSERTLINK":
                    {
                        return new RegisterInsertlinkCommand();
                    }
                case "UNINSTALLDFO":
                    {
                        return new UninstallDFOCommand();
                    }
                case "SUPPORTTOOL":
                    {
                        return new LaunchSupportToolCommand();
                    }
                case "WRITE_MACHINE_CONFIG":
                    {
                        return new WriteMachineConfigCommand();
                    }
                case "FIXREGKEY_EXCEL":
                    {
                        return new FixRegKeyExcelCommand();
                    }
                default:
                    {
                        // Null here makes CommandExecutor skip the name without changing its
                        // result.
                        return null;
                    }
            }
        }
    }
}
