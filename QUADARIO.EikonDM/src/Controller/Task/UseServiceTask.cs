/*
 * Asks the update service to relaunch this executable. The relaunch keeps the same arguments,
 * except any starting with _useService, and adds _runByService=1 and the caller's owner SID.
 * Returns -901 when the service is not installed, and 0 without doing anything when the service's
 * log-on account lacks privilege. On success it may wait on the EikonDM pipe for a startProduct
 * message, switches the log file name if the switching mutex timed out, and stops the service. On
 * failure it logs, handles the error, starts the product, reports to OpsConsole, and returns the
 * service's code.
 */
using System.Reflection;
using System.Security;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;
using System.Security.Principal;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Data.Product;

namespace QUADARIO.EikonDM.Controller.Task
{
    /// <summary>
    /// This class invokes Eikon Update Service to perform an action
    /// </summary>
    internal class UseServiceTask : AnimationDisplayableTask
    {
        private string[] _commands;

        /// <summary>
        /// Initializes a new instance of the <see cref="UseServiceTask"/> class.
        /// </summary>
        /// <param name="commands">the commands</param>
        public UseServiceTask(string[] commands)
        {
            _commands = commands;
        }

        /// <summary>
        /// Executes this task.
        /// </summary>
        /// <returns>The execution result.</returns>
        public override int Execute()
        {
            if (UpdateService.Instance.IsInstalled() == false)
            {
                return -901;
            }

            var updateService = ObjectProvider.GetInstance<IUpdateService>();

            // Defaults to true, so if no IUpdateService instance is provided the relaunch still
            // goes ahead.
            var updateServiceCanHasPrivilege = true;
            if (updateService != null)
            {
                updateServiceCanHasPrivilege = updateService.IsEikonUpdateServiceLogOnHasPrivilege();
            }

            if (updateServiceCanHasPrivilege)
            {
                // The process the service starts is whatever executable started this process.
                var selfPath = Assembly.GetEntryAssembly().Location;
                var arguments = string.Empty;
                if (_commands != null)
                {
                    // the original arguments
                    for (var i = 0; i < _commands.Length; i++)
                    {
                        // Each kept argument is followed by a space. For example,
                        // {"_useService=1", "_silentMode=1"} gives "_silentMode=1 ", which becomes
                        // "_silentMode=1  _runByService=1" with two spaces.
                        if (!_commands[i].StartsWith("_useService"))
                        {
                            arguments += _commands[i] + " ";
                        }
                    }
                }

                // add special argument for 'runByService'
                arguments = arguments + " _runByService=1";
                try
                {
                    // The owner SID of the current Windows identity is appended in its string
                    // form.
                    var currentSid =  WindowsIdentity.GetCurrent().Owner;
                    if (currentSid != null)
                    {
                        arguments = arguments + " _currentSid=" + currentSid;
                    }
                }
                catch (SecurityException securityException)
                {
                    // A failure here is only logged; the request is still sent, just without
                    // _currentSid.
                    Logger.Instance.Warning("Cannot get the current sid {0}", securityException.Message);
                }

                // Path and arguments are escaped before they are inserted into the XML, so
                // markup characters in a value stay text within its element.
                var requestRunNormalAppText = "<StartProcess>";
                // The arguments string is built before this line, so the escaping covers the added
                // _runByService and _currentSid as well.
                requestRunNormalAppText += "<Path>" + SecurityElement.Escape(selfPath) + "</Path>";
                requestRunNormalAppText += "<Argument>" + SecurityElement.Escape(arguments) + "</Argument>";
                requestRunNormalAppText += "</StartProcess>";

                var result = UpdateService.Instance.ExecuteMessage(requestRunNormalAppText, true);

                // Zero means the service accepted the request; any other value follows the failure
                // path below and is returned unchanged.
                if (result == 0)
                {
                    var isWaitAndPerformAction = 
                        StringUtilities.GetNotLocalizedBooleanValue(Parameters.Instance.GetValue("_waitAndPerformAction"), "false", "true")
                        == "true";
                    if (isWaitAndPerformAction)
                    {
                        var wcfMessage = string.Empty;
                        // The product starts only when the read returns 0 and the trimmed message
                        // is exactly "startProduct"; any other outcome moves on without starting
                        // it.
                        if (Pipe.ReadData(@"\\.\pipe\EikonDM", ref wcfMessage) == 0 && wcfMessage.Trim() == "startProduct")
                        {
                            ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
                        }
                    }

                    // switch the log file when the switching mutex timed out
                    if (SwitchingMutex.Instance.TimeoutHappen)
                    {
                        // the log is not proper, for this invoking is from the install instance
                        var logFile = Logger.Instance.GetDefaultFilename();
                        // Replace is case-sensitive and swaps every occurrence of "install" in the
                        // default file name for "switch".
                        logFile = logFile.Replace("install", "switch");
                        Parameters.Instance.SetValue("_logFileName", logFile, "n/a");
                        // The logger is restarted after the name change, so the exit message goes
                        // to the new file.
                        EikonDM.Instance.Logger.start();
                        Logger.Instance.Information("The EikonDM exits with the success code {0}", result);
                        EikonDM.Instance.Logger.end();
                    }

                    // stop the service started by EikonDM since it's not required.
                    UpdateService.Instance.StopService();
                    
                    return result;
                }

                // fail
                EikonDM.Instance.Logger.start();
                Parameters.Instance.LogParameters();
                EikonDM.Instance.HandleTheError(result);
                EikonDM.Instance.StartProduct();
                ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>().SetAndWriteStatResultToOpsConsole("EKNUPGPRST", "Error (UpdateService Failed)");
                Logger.Instance.Information("The EikonDM exits with the success code {0}", result);
                EikonDM.Instance.Logger.end();
                return result;
            }

            return 0;
        }
    }
}
