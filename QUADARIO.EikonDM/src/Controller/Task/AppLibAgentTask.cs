/*
 * Runs library agent commands in one of two ways. Outside per-machine mode it calls LibAgent
 * directly. In per-machine mode it rebuilds the command line and sends it to the update service as
 * a StartProcess message for EikonDM.exe.
 */
using QUADARIO.EikonDM.Configuration;
using System;
namespace QUADARIO.EikonDM.Controller.Task {
    internal class AppLibAgentTask : EikonDMTask {
        private readonly string[] _commands;
        public AppLibAgentTask(string[] commands) { _commands = commands; }
        public override int Run() {
            var resultCode = 0;
            if (EikonDM.Instance.PerMachine) {
                var finalArgument = string.Empty;
                for (var i = 0; i < _commands.Length;i++ ) {
                    // Any element whose lowercased text contains LibAgent.ARGUMENT is replaced
                    // whole by ARGUMENT_SERVICE, and elements are joined with single spaces, so
                    // [a, b] becomes "a b".
                    if(_commands[i].ToLower().Contains(LibAgent.ARGUMENT)) {
                        finalArgument += (i == 0 ? string.Empty : " ") + LibAgent.ARGUMENT_SERVICE;
                    }
                    else {
                        finalArgument += (i == 0 ? string.Empty : " ")+_commands[i];
                    }
                }
                // Escaping keeps quotes, ampersands and angle brackets in the arguments from
                // breaking the XML of the message.
                var arg = "messagetoservice=<StartProcess><Path>EikonDM.exe</Path><Argument>" + System.Security.SecurityElement.Escape(finalArgument) + "</Argument></StartProcess>";
                resultCode = Update.UpdateService.Instance.ProcessCommands(new string[] { arg });
            }
            else {
                resultCode = LibAgent.Execute(_commands);
            }
            return resultCode;
        }
    }
}
