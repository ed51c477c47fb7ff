/*
 * Ends the processes named in the "_processes" parameter, optionally first giving them up to
 * "_timeout" to exit by themselves. Execute splits the pipe-separated name list. When the timeout
 * is positive, WaitForTheProcesses runs a timer thread and a polling thread that race to signal a
 * shared AutoResetEvent. The poller wins only if IsTargetProcessesRunning stops finding a match,
 * and in that case killing is skipped. Otherwise KillAllProcessesInTheList kills each matching
 * process, and 0 is then reported over the pipe named by "_pipename".
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Command
{
    internal class KillProcessCommandEx : ICommand
    {
        #region ICommand

        public string GetName()
        {
            return string.Empty;
        }

        public string GetHelp()
        {
            return string.Empty;
        }

        public string GetExample()
        {
            return string.Empty;
        }

        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Exec does nothing here and returns 0; the work of this command is done in Execute.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            return 0;
        }

        public void Initialize(IEikonDM theEikonDM)
        {
        }

        #endregion

        #region Members

        /// <summary>
        /// Set by whichever wait thread finishes first; volatile so the polling loop running on the
        /// other thread sees the write and leaves its loop.
        /// </summary>
        volatile bool _shouldStopChecking;
        /// <summary>
        /// Signalled by either wait thread; WaitForTheProcesses blocks on it until the timeout
        /// elapses or no matching process is left.
        /// </summary>
        AutoResetEvent _anEvent;

        #endregion
        
        #region IUICommand

        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var blocLog = new BlocLog("KillProcessCommandEx.Execute"))
            {
                var parameter = ObjectProvider.GetInstance<IParameters>();
                // Surrounding double quotes are trimmed, so a quoted value a|b becomes a|b, which
                // the split below turns into the names a and b.
                string processesToKill = parameter.GetValue("_processes").Trim('"');
                
                if (!String.IsNullOrWhiteSpace(processesToKill))
                {
                    var processesToKillList = processesToKill.Split('|');
                    if (processesToKillList.Length > 0)
                    {
                        var shouldSkipKillingProcesses = false;
                        var timeout = 0;
                        try
                        {
                            // Any value Int32.Parse rejects falls into the catch and becomes 0,
                            // and 0 or a negative value means killing at once without waiting.
                            timeout = Int32.Parse(parameter.GetValue("_timeout"));
                        }
                        catch (Exception)
                        {
                            timeout = 0;
                        }

                        if (timeout > 0)
                        {
                            // True only when the matching processes were all gone before the
                            // timeout fired.
                            shouldSkipKillingProcesses = WaitForTheProcesses(processesToKillList, timeout);
                        }
                        if (!shouldSkipKillingProcesses)
                        {
                            KillAllProcessesInTheList(processesToKillList);
                        }

                    }

                }

                // Sent whether or not anything was killed, including when the process list is
                // blank.
                SendReturnValueToThePipe(0);
            }

            return 0;
        }

        /// <summary>
        /// Does nothing when "_pipename" is blank; the error text that SendData fills in is not
        /// read.
        /// </summary>
        private static void SendReturnValueToThePipe(int ret)
        {
            var parameter = ObjectProvider.GetInstance<IParameters>();
            var pipename = parameter.GetValue("_pipename");
            if (String.IsNullOrWhiteSpace(pipename))
                return;
            string error = String.Empty;
            QUADARIO.EikonDM.Communication.Pipe.SendData(pipename, ret.ToString(System.Globalization.CultureInfo.InvariantCulture), ref error);
        }

        /// <summary>
        /// Returns true if the polling thread saw no matching process before the timer thread
        /// fired. Both lambdas capture the local shouldSkipKillingProcesses: the poller writes it,
        /// and this method reads it after the event wakes it.
        /// </summary>
        private bool WaitForTheProcesses(string[] theListOfProcessName, int timeout)
        {
            bool shouldSkipKillingProcesses = false;
            var systemTool = ObjectProvider.GetInstance<ISystemTool>();
            _anEvent = new AutoResetEvent(false);
            // Timer side: after the timeout it stops the poller and wakes the caller, leaving
            // shouldSkipKillingProcesses false so the kill goes ahead.
            Thread sleepThread = new Thread(() =>
            {
                systemTool.Sleep(timeout);
                _shouldStopChecking = true;
                _anEvent.Set();
            });
            // Poller: rescans the names, pausing through systemTool.Sleep(20) between scans, until
            // either thread sets the stop flag; the first scan that finds no match sets the skip
            // result and signals.
            Thread isRunningThread = new Thread(() =>
            {
                while (!_shouldStopChecking)
                {
                    var isRunning = IsTargetProcessesRunning(theListOfProcessName);
                    if (!isRunning)
                    {
                        _shouldStopChecking = true;
                        shouldSkipKillingProcesses = true;
                        _anEvent.Set();
                    }
                    else
                    {
                        systemTool.Sleep(20);
                    }

                }
            });
            try
            {
                sleepThread.Start();
                isRunningThread.Start();

                // Blocks until one thread signals; the AutoResetEvent resets itself after
                // releasing this single waiter.
                _anEvent.WaitOne();

                // The losing thread is still sleeping or polling and is aborted; any exception
                // from Start, WaitOne or Abort is swallowed, and the result gathered so far is
                // returned.
                if (sleepThread.IsAlive)
                {
                    sleepThread.Abort();
                }
                if (isRunningThread.IsAlive)
                {
                    isRunningThread.Abort();
                }
            }
            catch (Exception)
            {

            }

            return shouldSkipKillingProcesses;
        }

        private static void KillAllProcessesInTheList(IEnumerable<string> theListOfProcessName)
        {
            var logger = LogManager.GetLogger("");

            var currentVersion = ObjectProvider.GetInstance<IProductManager>().GetCurrentInstallFolder();
            var processInstance = ObjectProvider.GetInstance<IProcess>();

            foreach (var procName in theListOfProcessName)
                {

                var processesList = processInstance.GetProcessesByName( procName );
                foreach (var process in processesList)
                {
                    var pModulePath = process.GetMainModuleFileName();
                      
                    // A process qualifies if its main module path starts with the current install
                    // folder or with "truserservice", or if its list name is winword, excel or
                    // powerpnt, which are killed wherever they are installed.
                    if (pModulePath.StartsWith(currentVersion) || procName == "winword" || procName == "excel" || procName == "powerpnt" || pModulePath.StartsWith("truserservice"))
                    {
                        logger.Information("Going to kill : " + pModulePath);
                        // A process whose path contains dacs_snkd, in any letter case, is spared
                        // while any running process's module path contains eikon.exe, eikonbox.exe
                        // or truserservice.
                        if (pModulePath.ToLower().Contains("dacs_snkd"))
                        {
                            // Scans every running process, skipping null entries and null module
                            // names; if the list is empty, the guard is bypassed and the process
                            // is killed.
                            var system_process = processInstance.GetProcesses();
                            if (system_process.Length > 0)
                            {
                                var should_not_kill = false;
                                foreach (var p in system_process)
                                {
                                    if (p != null)
                                    {
                                        string argument = (p.GetMainModuleFileName() ?? string.Empty).ToLower();
                                        if (!string.IsNullOrEmpty(argument))
                                        {
                                            if (argument.Contains("eikon.exe") ||
                                                argument.Contains("eikonbox.exe") ||
                                                argument.Contains("truserservice"))
                                            {
                                                should_not_kill = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (should_not_kill)
                                {
                                    // Moves on to the next process of the same name without
                                    // calling Kill.
                                    continue;
                                }
                            }
                        }
                        process.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same matching as KillAllProcessesInTheList without the truserservice path test.
        /// It scans every name without stopping early and returns true if at least one process
        /// matches; an empty list returns false.
        /// </summary>
        private static bool IsTargetProcessesRunning(IEnumerable<string> theListOfProcessName)
        {
            var found = false;
            var currentVersion = ObjectProvider.GetInstance<IProductManager>().GetCurrentInstallFolder();
            var processInstance = ObjectProvider.GetInstance<IProcess>();

            foreach (var procName in theListOfProcessName)
            {

                var processesList = processInstance.GetProcessesByName(procName);
                foreach (var process in processesList)
                {
                    var pModulePath = process.GetMainModuleFileName();

                    if (pModulePath.StartsWith(currentVersion) || procName == "winword" || procName == "excel" || procName == "powerpnt")
                    {
                        found = true;
                    }
                }
            }
            return found;
        }



        #endregion
    }
}
