/*
 * Passes the raw command-line array to the update service singleton's command processing and
 * returns its result as the task's exit value.
 */
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Controller.Task
{
    internal class ServiceRelatedTask : EikonDMTask
    {
        private readonly string[] _commands;

        public ServiceRelatedTask(string[] commands)
        {
            this._commands = commands;
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        public override int Run()
        {
            int result = UpdateService.Instance.ProcessCommands(this._commands);
            return result;
        }
    }
}
