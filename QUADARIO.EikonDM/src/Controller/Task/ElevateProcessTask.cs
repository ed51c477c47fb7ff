/*
 * Reruns EikonDM elevated and waits for it to exit, passing any return code other than -954
 * straight back. On -954 it shows an installation window with that code. The code becomes -504
 * instead when the product is installed and killing the rdmc process fails.
 */
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Pages;

namespace QUADARIO.EikonDM.Controller.Task {
    public class ElevateProcessTask : EikonDMTask {
        public override int Run() {
            //Re-start as Elevate process to handle installation
            var rerunInfo = new RerunInfo {
                Copy = false,
                AdditionalCommand = string.Empty,
                Elevate = true,
                WaitForExit = true
            };
            var returnCode = 0;
            returnCode = ObjectProvider.GetInstance<IEikonDMProcess>().ReRun(rerunInfo);
            if (-954 != returnCode) {
                return returnCode;
            }
            var installWindow = new InstallationWindowEx();
            installWindow.Initialize(EikonDM.Instance, null);
            returnCode = -954;
            var tmpState = 0;
            // KillProcess is attempted only when the product is installed, and any nonzero state
            // replaces the return code.
            if (EikonDM.Instance.PreEikon4Config.IsProductInstalled) {
                tmpState = ObjectProvider.GetInstance<ISystemTool>().KillProcess("rdmc");
                if (tmpState != 0) {
                    returnCode = -504;   
                }
            }
            installWindow.FinishExecution(0, 0, returnCode);
            installWindow.ShowDialog();            
            return returnCode;
        }
    }
}
