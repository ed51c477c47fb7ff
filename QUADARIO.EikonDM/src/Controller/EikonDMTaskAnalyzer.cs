/*
 * Chooses which task object should run for a given command line. GetTask splits the command line,
 * builds the shared parameter store from it, then tests conditions in a fixed priority order and
 * returns the first task that matches. The later checks read values that Build has already stored,
 * so Build must run first. Checks on raw arguments (update service, lib agent) come first,
 * parameter-based checks follow, and RDMCTask is the fallback. When the service route is wanted
 * but the update service account lacks privilege, GetTask marks _runByService and falls through to
 * the remaining checks instead of returning.
 */
using System;
using QUADARIO.EikonDM.Controller.Task;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Log;


namespace QUADARIO.EikonDM.Controller
{
    public class EikonDMTaskAnalyzer
    {
        /// <summary>
        /// Get the task based on command line.
        /// </summary>
        /// <param name="commandline">The command line.</param>
        public static QUADARIO.EikonDM.Controller.Task.EikonDMTask GetTask(string commandline)
        {
            // Each Is... helper below fetches the same IParameters instance through GetInstance
            // and reads from it, so all of them depend on the Build call made here.
            var cmd = ObjectProvider.CreateInstance<CommandLine>();
            var commands = cmd.GetArray(commandline);
            var param = ObjectProvider.GetInstance<IParameters>();
            param.Build(commands);

            // A service or lib agent argument anywhere in the raw array takes priority over every
            // parameter-based check.
            if (IsServiceRelatedTask(commands))
            {
                return new ServiceRelatedTask(commands);
            }

            if (IsLibAgentTask(commands))
            {
                return new AppLibAgentTask(commands);
            }

            if (IsUseServiceTask())
            {
                var updateService = ObjectProvider.GetInstance<IUpdateService>();
                // Defaults to true, so when no update service is registered the service route is
                // still taken.
                bool isUpdateServiceLogOnPrivilegeOk = true;
                
                if (updateService != null)
                {
                    isUpdateServiceLogOnPrivilegeOk = updateService.IsEikonUpdateServiceLogOnHasPrivilege();
                }

                if (isUpdateServiceLogOnPrivilegeOk)
                {
                    return new UseServiceTask(commands);
                }

                // Reached only when the service account lacks privilege. Setting _runByService to
                // "1" records this, and control continues to the checks below instead of
                // returning.
                ObjectProvider.GetInstance<ILogger>().Trace("Service account has low privilege.");
                param.SetValue("_runByService", "1", "n/a");
            }

            // Elevation requires a non-empty _execute, so it must be checked before
            // EikonDMCommandTask, which matches any non-empty _execute value.
            if (IsThisForProcessElevationTask())
            {
                return new ElevateProcessTask();
            }

            if (IsRDMCTask())
            {
                return new RDMCTask(commands);
            }

            if (IsSystemTestTask())
            {
                return new SystemTestTask(commands);
            }

            if (IsEikonDMCommandTask())
            {
                return new EikonDMCommandTask();
            }

            // When nothing above matches, RDMCTask is returned even if _useRDMC is not "1".
            return new RDMCTask(commands);
        }

        /// <summary>
        /// Determines whether [is user service task].
        /// </summary>
        /// <returns>True if is user service task, false otherwise.</returns>
        private static bool IsUseServiceTask()
        {
            var param = ObjectProvider.GetInstance<IParameters>();
            var systemTool = ObjectProvider.GetInstance<ISystemTool>();

            var useService = param.GetValue("_useService").ToBoolean();

            // use service if useService is true and the current process does not have admin privilege
            return useService && !systemTool.IsAdministrator();
        }

        /// <summary>
        /// Determines whether [is service related task] [the specified commands].
        /// </summary>
        /// <param name="commands">The commands.</param>
        /// <returns>True if is service related task, false otherwise.</returns>
        private static bool IsServiceRelatedTask(string[] commands)
        {
            // Array.IndexOf uses exact, case-sensitive equality, so the argument must be a whole
            // element of the array. A null array yields false.
            return commands != null && Array.IndexOf(commands, UpdateService.ARGUMENT) > -1;
        }

        private static bool IsLibAgentTask(string[] commands)
        {
            return commands != null && Array.IndexOf(commands, LibAgent.ARGUMENT) > -1;
        }

        private static bool IsEikonDMCommandTask()
        {
            var param = ObjectProvider.GetInstance<IParameters>();
            return !string.IsNullOrWhiteSpace(param.GetValue("_execute"));
        }

        private static bool IsSystemTestTask()
        {
            var param = ObjectProvider.GetInstance<IParameters>();
            // Example: _startPage "Diagnostics_PAGE" and _diagnosticsPage "DiagnosticsSimple_PAGE"
            // with no _execute select SystemTestTask. Any _execute value makes this false.
            return string.IsNullOrWhiteSpace(param.GetValue("_execute"))
                && param.GetValue("_startPage") == "Diagnostics_PAGE"
                && param.GetValue("_diagnosticsPage") == "DiagnosticsSimple_PAGE";
        }

        public static bool IsRDMCTask()
        {
            var param = ObjectProvider.GetInstance<IParameters>();
            return param.GetValue("_useRDMC") == "1";
        }
        
        static public bool IsThisForProcessElevationTask()
        {
            var param = ObjectProvider.GetInstance<IParameters>();

            var execute = param.GetValue("_execute");
            var silentMode = (param.GetValue("_silentMode") == "1");

            if (string.IsNullOrWhiteSpace(execute))
            {
                return false;
            }

            if (silentMode)
            {
                return false;
            }

            // True only for a non-silent INSTALL run by a member of the Administrators group, with
            // UAC enabled and elevation possible. Every other case goes on to the later checks.
            var systemTool = ObjectProvider.GetInstance<ISystemTool>();
            return 
                systemTool.IsUserInAdministratorsGroup() && 
                systemTool.IsUserAccountControlEnable() && 
                systemTool.CanProcessBeElevated() &&
                execute == "INSTALL";
        }
    }
}
