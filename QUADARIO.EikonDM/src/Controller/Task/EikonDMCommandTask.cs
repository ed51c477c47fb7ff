/*
 * LoggableEikonDMTask wraps a run in shared steps: localization, a startup animation, the
 * switching mutex, and the logger's start and end calls, with Execute run between them.
 * EikonDMCommandTask overrides Execute. It runs the _execute parameter through the command
 * executor and reports the result code over a named pipe.
 */
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Communication;

namespace QUADARIO.EikonDM.Controller.Task {
    internal class LoggableEikonDMTask : EikonDMTask {
        public override int Run() {
            EikonDM.Instance.DoLocalization();
            using (var animation = new Utilities.StartupAnimation(EikonDM.Instance)) {
                EikonDM.Instance.LockSwitchingMutex();
                animation.Show();

                var logger = ObjectProvider.GetInstance<ILogger>(); 
                logger.start();
                Parameters.Instance.LogParameters();
                var resultCode = Execute();
                logger.Information("The EikonDM exits with the success code {0}", resultCode);
                logger.end();
                EikonDM.Instance.UnlockSwitchingMutex();
                return resultCode;
            }
        }
        /// <summary>
        /// The base returns 0, and subclasses override it to do the real work inside the wrapper
        /// that Run sets up.
        /// </summary>
        public virtual int Execute() { return 0; }
    }
    internal class EikonDMCommandTask:LoggableEikonDMTask {
        public override int Execute() {
            var parameter = ObjectProvider.GetInstance<IParameters>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            var command = parameter.GetValue("_execute");
            var result = Command.CommandExecutor.Instance.ExecuteCommandString(command, EikonDM.Instance); 

            // Notify the result to the caller side over the default pipe (the caller may set the _pipename option).
            var pipeName = parameter.GetValue("_pipename");
            
            pipeName = string.IsNullOrEmpty(pipeName) ? "\\\\.\\pipe\\EikonDM" : pipeName;
            logger.Information("The current _pipename is " + pipeName);
            // After defaulting, a message is sent only when the name equals the default pipe, so a
            // custom _pipename is logged but gets no message.
            if (!string.IsNullOrEmpty(pipeName) && pipeName == "\\\\.\\pipe\\EikonDM") {
                var res = string.Empty;
                // A result of 3 is sent as "ReturnCode : 3".
                var message = "ReturnCode" + " : " + result;
                Pipe.SendData("\\\\.\\pipe\\EikonDM", message, ref res);
                logger.Information("Sending message [" + message + "] to Pipe  [" + pipeName + "] and got Response ["+res+"]");
            }

            return result;
        }
    }
}
