/*
 * Runs the system test as a task and returns a status code. It first adds a _title argument if
 * none is present. In a plain silent run, meaning neither watchdog nor opsconsole, it takes a
 * named machine-wide mutex so that only one silent system test runs at a time. When sign-on is
 * required it connects to the platform through RDMC before the test and disconnects afterwards,
 * and in silent mode it may also load assembly data from the Eikon library. The result stays 0
 * unless the mutex step returns -2 or the platform connection returns a nonzero code.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.SystemTest;
using QUADARIO.EikonDM.SystemTestWrapper;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Controller.Task
{
    /// <summary>
    /// This class represents system test task.
    /// </summary>
    internal class SystemTestTask : LoggableEikonDMTask
    {
        /// <summary>
        /// This field is replaced by a longer copy when a title is added, so the later
        /// ConnectToPlatform and DisconnectFromPlatform calls both receive the extra argument.
        /// </summary>
        private string[] _commands;

        /// <summary>
        /// Constructor with parameter.
        /// </summary>
        /// <param name="commands">The commands.</param>
        public SystemTestTask(string[] commands)
        {
            _commands = commands;
        }

        public override int Execute()
        {
            var result = 0;

            // add the _title to the commands when it is missing
            if (_commands != null)
            {
                // Any element containing "_title=" anywhere in it counts as a title already being
                // given.
                var itemIndex = Array.FindIndex(_commands, item => item.Contains(@"_title="));
                if (itemIndex < 0)
                {
                    var index = _commands.Length;
                    try
                    {
                        // Array.Resize allocates a new array one element longer; for example, 3
                        // commands become 4, with the title at index 3. The message is wrapped in
                        // double quotes so any spaces in it stay within a single argument.
                        Array.Resize(ref _commands, index + 1);
                        _commands[index] = string.Concat("_title=", @"""", 
                            EikonDM.Instance.GetMessage("TITLE_SYSTEMTEST"), @"""");
                    }
                    catch (Exception)
                    {
                        // do nothing, the title is optional
                    }
                }
            }

            // initialize value
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var logger = ObjectProvider.GetInstance<ILogger>();
            // Each of these flags is on only when its value is exactly "1"; a missing value or any
            // other value turns it off.
            var silentMode = parameters.GetValue("_silentMode") == "1";
            var watchdogRun = parameters.GetValue("_watchdog") == "1";
            var opsconsoleRun = parameters.GetValue("_opsconsole") == "1";

            // single instance control
            Mutex theSingleInstance = null;
            bool onlyInstance = false;

            // Watchdog and opsconsole silent runs only log a message and continue; only the plain
            // silent system test uses the mutex.
            if (silentMode)
            {
                // the silent mode
                if (watchdogRun)
                {
                    logger.Trace("Watchdog Silence Mode is starting.");
                }
                else if (opsconsoleRun)
                {
                    logger.Trace("Opsconsole Silence Mode is starting.");
                }
                else
                {
                    try
                    {
                        // The mutex is requested as initially owned. onlyInstance is true only
                        // when this call created it, which is the only case in which this thread
                        // actually holds it.
                        theSingleInstance = new Mutex(true, "{3BDCB6E4-1CA0-43BE-A6BD-4D4264514A72}", out onlyInstance);
                        if (!onlyInstance)
                        {
                            //another process is doing the system test on the same machine. Exit from this process.
                            logger.Information("Skip the silent mode system test since there is one process running it.");
                            // Returns before any platform connection, so nothing has to be
                            // disconnected.
                            result = -2;
                            return result;
                        }

                        logger.Trace("System Test Silence Mode is starting.");
                    }
                    catch (Exception systemTestMutexE)
                    {
                        logger.Warning("EikonDMStarter.Start() - SystemTest Silence Mode cannot create Mutex :{0}", systemTestMutexE.Message);
                        result = -2;
                        return result;
                    }
                }
            }

            // This value is read once and checked again at the end, so the disconnect happens only
            // when a connect happened.
            var shouldConnect = EikonDM.Instance.IsSignOnRequired;

            // connect to the platform
            if (shouldConnect)
            {
                result = RDMC.Instance.ConnectToPlatform(_commands);

                // When the connection fails, the logger is ended and the code is returned; the
                // desktop is not loaded and the test does not run.
                if (result != 0)
                {
                    // no continue chance
                    Logger.Instance.Information("Failed to connect to the platform with error code {0}", result);
                    EikonDM.Instance.Logger.end();
                    return result;
                }

                EikonDM.Instance.IsSignedOn = true;

                var value = Eikon.GetProperty("EIKONDM/USEEIKONLIBRARY/ENABLE");
                // The Eikon library is used only when the property equals "true" in any letter
                // case and the run is silent.
                var useEikonLibrary = !string.IsNullOrWhiteSpace(value) &&
                                      value.ToLower() == "true"
                                      && silentMode;
                if (useEikonLibrary)
                {
                    AssemblyResolver.AddDataFromEikonLibrary();
                    AssemblyResolver.SaveConfiguration(EikonDM.Instance.AssemblyConfigurationPath, false);
                }
            }

            LoadDesktop.Instance.LoadDesktopAll(EikonDM.Instance, null);
            
            if (!silentMode)
            {
                var systemTest = ObjectProvider.GetInstance<ISystemTest>();
                // In an interactive run, ISystemTest decides whether the test window is shown.
                SystemTestRunner.Run(silentMode, systemTest.IsSystemTestWindowRequired());
            }
            else
            {
                SystemTestRunner.Run(silentMode, false);

                // release the mutex in silent run for System Test only and the system test is called outside from other instances.
                if (!opsconsoleRun && !watchdogRun)
                {
                    // Release only when this process created, and so owns, the mutex; ReleaseMutex
                    // on a mutex the thread does not own throws.
                    if (onlyInstance) // _systemTest mode has only one instance.
                    {
                        if (theSingleInstance != null)
                        {
                            try
                            {
                                theSingleInstance.ReleaseMutex();
                                theSingleInstance = null;
                            }
                            catch (Exception systemTestEndMutexE)
                            {
                                Logger.Instance.Warning("EikonDMStarter.Start() - SystemTest Silence Mode cannot release Mutex :{0}",
                                    systemTestEndMutexE.Message);
                            }
                            finally
                            {
                                // The reference is cleared whether or not the release succeeded.
                                theSingleInstance = null;
                            }
                        }
                    }
                }
            }

            // Without sign-on there was no connection, so IsSignedOn is left unchanged.
            if (!shouldConnect)
            {
                return result;
            }

            // The disconnect result is ignored; the connect result, 0 at this point, is returned.
            RDMC.Instance.DisconnectFromPlatform(_commands);
            
            EikonDM.Instance.IsSignedOn = false;

            return result;
        }
    }
}
