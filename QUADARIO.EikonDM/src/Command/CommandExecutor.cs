/*
 * Runs a comma-separated list of command names in order. Each distinct name becomes a command
 * through CommandFactory, is initialized with the given IEikonDM, and is executed through its UI
 * manager. Processing stops at the first nonzero result.
 */
namespace QUADARIO.EikonDM.Command
{
    using QUADARIO.EikonDM.UI;
    using System.Collections.Generic;

    internal class CommandExecutor
    {
        private static CommandExecutor _instance = null;

        private CommandExecutor()
        {
        }

        public static CommandExecutor Instance 
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new CommandExecutor();
                }

                return _instance;
            }
        }

        public int ExecuteCommandString(string commandString, IEikonDM theEikonDM)
        {
            IUIManager _theUIManager = theEikonDM.uiManager;
            int ret = 0;

            // Split keeps spaces and empty entries, so "CONFIG, INSTALL" yields " INSTALL", which
            // matches no factory name and is skipped.
            string[] param = commandString.Split(',');
            if (param.Length > 0)
            {
                List<string> commands = new List<string>();
                for (int i = 0; i < param.Length; i++)
                {
                    // duplicate detection
                    if (!commands.Contains(param[i]))
                    {
                        // The name is recorded before creation, so in "CONFIG,CONFIG" the second
                        // entry is ignored, and unknown names are also recorded.
                        commands.Add(param[i]);

                        ICommand command = CommandFactory.Instance.CreateCommand(param[i]);
                        if (command != null)
                        {
                            command.Initialize(theEikonDM);

                            // Only a recognised name reaches this call, so ret changes only when a
                            // command actually runs.
                            ret = _theUIManager.Execute(command, theEikonDM);

                            // do not procceed any further if error is occured
                            if (ret != 0)
                                break;
                        }
                    }
                }
            }

            // Result of the last executed command, or 0 when no name was recognised.
            return ret;
        }

    }
}
