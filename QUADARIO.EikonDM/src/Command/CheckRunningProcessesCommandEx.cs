/*
 * Uses the same command name, help text and example as CheckRunningProcessesCommand. Execute gets
 * the product manager and the pending update controller through ObjectProvider instead of
 * IEikonDM. Initialize is empty and the class keeps no state.
 */
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    internal class CheckRunningProcessesCommandEx : ICommand
    {
        public string GetName()
        {
            return "CheckRunningProcesses";
        }

        public string GetHelp()
        {
            return "To get the dependent running processes.";
        }

        public string GetExample()
        {
            return "_execute=CHECKRUNNINGPROCESSES _silentMode=1 _excludeProcesses=eikon.exe|eikonbox.exe";
        }

        public string ExportToXML()
        {
            return string.Empty;
        }

        public int Exec(IEikonDM theEikonDM)
        {
            // Does no work and always reports OK, as in CheckRunningProcessesCommand.
            return (int)UpdateDialogReturnCode.OK;
        }

        public void Initialize(IEikonDM theEikonDM)
        {
        }

        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (new BlocLog(GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // If the product is installed, the pending update controller's
                // AddDependentProcesses result is returned as is.
                if (ObjectProvider.GetInstance<IProductManager>().IsProductInstalled())
                {
                    // those processes will be included into the given processes list which should be closed before product getting updated/maintained.
                    return ObjectProvider.GetInstance<IPendingUpdateXmlController>().AddDependentProcesses();
                }

                // The warning is written through a logger fetched from LogManager with an empty
                // name, because this class holds no logger of its own.
                LogManager.GetLogger(string.Empty).Warning("No product is installed on the machine.");
                // Reached only when no product is installed, and returns -2 as in
                // CheckRunningProcessesCommand.
                return -2;
            }
        }
    }
}
