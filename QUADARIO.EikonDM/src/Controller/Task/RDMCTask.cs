/*
 * Passes its stored command array unchanged to the IRDMC instance from ObjectProvider and returns
 * that call's result.
 */
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Configuration;
namespace QUADARIO.EikonDM.Controller.Task {
    internal class RDMCTask : EikonDMTask {
        private string[] _command;
        public RDMCTask(string[] command){ _command = command;}
        public override int Run() { return Factory.ObjectProvider.GetInstance<IRDMC>().Execute(_command); }
    }
}
