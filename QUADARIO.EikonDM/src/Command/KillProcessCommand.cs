/*
 * Ends the processes named in the pipe-separated _processes parameter and, when _pipename is set,
 * sends the result code over that named pipe. With a positive _timeout it waits first: one thread
 * sleeps for the timeout while another polls the targets every 100 ms. Whichever finishes first
 * sets the shared stop flag and signals anEvent, and the main thread then aborts both. A process
 * is a target when its executable path starts with the install folder or its filter name is
 * winword, excel or powerpnt. Killing is skipped only when polling found no target left.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Communication;

namespace QUADARIO.EikonDM.Command
{
    internal class KillProcessCommand : ICommand
    {
        /// <summary>
        /// Signalled by whichever worker finishes first. It is created only when a positive timeout
        /// is given, and the main thread blocks on it.
        /// </summary>
        AutoResetEvent anEvent;
        /// <summary>
        /// Written by both workers and read in the poller's loop condition; volatile keeps the
        /// poller from reading a stale cached value.
        /// </summary>
        private volatile bool ShouldStopChecking = false;

        /// <summary>
        /// Name, help, example and XML export are all empty for this command.
        /// </summary>
        public string GetName()
        {
            return (string.Empty);
        }
        public string GetHelp()
        {
            return (string.Empty);
        }
        public string GetExample()
        {
            return (string.Empty);
        }
        public string ExportToXML()
        {
            return (string.Empty);
        }
        /// <summary>
        /// Does no work and reports ROK; the kill logic runs only through Execute.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            return (exitCode.ROK);
        }
        public void Initialize(IEikonDM theEikonDM)
        {

        }
        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var log = new Log.BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Stays exitCode.ROK and is both the value sent over the pipe and the return
                // value, independent of what was killed.
                long error = exitCode.ROK;

                // Initialize is empty, so this call has no effect.
                Initialize(theEikonDM);

                string processes = theEikonDM.parameters.GetValue("_processes");
                // Quotes around the list are trimmed, so "eikon|excel" in quotes becomes two
                // filters, eikon and excel. GetProcessesByName matches names without the .exe
                // extension.
                processes = processes.Trim('"');

                if (!string.IsNullOrWhiteSpace(processes))
                {
                    string[] procFilters = processes.Split('|');

                    // Split on a non-blank string returns at least one element, so this branch is
                    // taken whenever the one above is.
                    if (procFilters.Length > 0)
                    {
                        ThreadStart th1Starter = null;
                        ThreadStart th2Starter = null;

                        bool ShouldSkipKillingProcesses = false;
                        // A missing or unparseable _timeout leaves 0, which skips the wait and
                        // goes straight to killing. The value is passed to the same Sleeps call
                        // used for the 100 ms poll.
                        int timeout = 0;
                        string strTimeout = theEikonDM.parameters.GetValue("_timeout");
                        if (!string.IsNullOrWhiteSpace(strTimeout))
                        {
                            try
                            {
                                timeout = int.Parse(strTimeout);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // If _timeout parameter is present
                        if (timeout > 0)
                        {
                            // Created unsignalled, so the WaitOne below blocks until a worker
                            // calls Set.
                            anEvent = new AutoResetEvent(false);

                            // The ThreadStart for the first thread; waits for the timeout and signals.
                            if (th1Starter == null)
                            {
                                th1Starter = delegate
                                {
                                    // After the full timeout, the timer thread stops the poller at
                                    // its next loop check and releases the main thread.
                                    // ShouldSkipKillingProcesses stays false, so killing follows.
                                    theEikonDM.systemUtilities.Sleeps(timeout);

                                    ShouldStopChecking = true;

                                    anEvent.Set();
                                };
                            }

                            // Create the first thread, but don't start it now. Can start it later also
                            var th1 = new Thread(th1Starter);

                            // The ThreadStart for the second thread; checks every 100 ms whether the target processes are still running.
                            if (th2Starter == null)
                            {
                                th2Starter = delegate
                                {
                                    bool AnyProcessStillRunning = false;
                                    while (!ShouldStopChecking)
                                    {
                                        // Reset on each pass so that only processes seen in this
                                        // pass keep the wait going.
                                        AnyProcessStillRunning = false;

                                        // Loop through the process filters
                                        for (int i = 0; i < procFilters.Length; i++)
                                        {
                                            try
                                            {
                                                Process[] proceses = Process.GetProcessesByName(procFilters[i]);

                                                // Loop through the process list
                                                for (int j = 0; j < proceses.Length; j++)
                                                {
                                                    string processPath = string.Empty;
                                                    try
                                                    {
                                                        // MainModule can throw for processes this one can't
                                                        // inspect; the exception is ignored and the path
                                                        // stays empty.
                                                        processPath = proceses[j].MainModule.FileName;
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    // Check if the current process was started from the same folder OR is a winword, excel OR powerpnt
                                                    if (processPath.StartsWith(theEikonDM.InstallFolder) || procFilters[i] == "winword" ||
                                                        procFilters[i] == "excel" || procFilters[i] == "powerpnt")
                                                    {
                                                        // If so, then wait
                                                        AnyProcessStillRunning = true;
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                // A failure for one filter is logged and the loop
                                                // moves to the next filter, keeping
                                                // AnyProcessStillRunning as set so far in this pass.
                                                theEikonDM.logger.Information("Exceptions occurred during the time killing the processes.");
                                            }
                                        }
                                        // If no target process is running anymore
                                        if (!AnyProcessStillRunning)
                                        {
                                            // Update ShouldStopChecking to true and Call Set() on AnEvent to signal the wait handle
                                            ShouldStopChecking = true;
                                            // Captured by the closure; the main thread reads it
                                            // after WaitOne and skips the kill step, since no
                                            // target remained.
                                            ShouldSkipKillingProcesses = true;
                                            anEvent.Set();

                                            break;
                                        }
                                        else
                                        {
                                            // If not, sleep for 100 ms
                                            theEikonDM.systemUtilities.Sleeps(100);
                                        }
                                    }
                                };
                            }

                            // Create the second thread. Can start it now also
                            var th2 = new Thread(th2Starter);

                            // Start all the threads
                            try
                            {
                                th1.Start();
                                th2.Start();

                                // Blocks until either worker calls Set. It has no wait limit of
                                // its own, so the timer thread bounds the wait.
                                anEvent.WaitOne();  //Wait until one of the threads time out

                                // Abort all threads after waiting
                                if (th1.IsAlive)
                                {
                                    // Abort ends the thread that lost the race: the sleeping timer
                                    // when polling won, or the poller when the timeout won. Any
                                    // exception from starting, waiting or aborting is swallowed,
                                    // and execution continues to the kill step.
                                    th1.Abort();
                                }
                                if (th2.IsAlive)
                                {
                                    th2.Abort();
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Kill the processes that are still running
                        if (!ShouldSkipKillingProcesses)
                        {
                            // Loop through the process filters
                            for (int i = 0; i < procFilters.Length; i++)
                            {
                                try
                                {
                                    // Reached without a timeout or when the timer signalled first.
                                    // The process list is fetched afresh, so targets that exited
                                    // during the wait are no longer listed.
                                    Process[] proceses = Process.GetProcessesByName(procFilters[i]);

                                    for (int j = 0; j < proceses.Length; j++)
                                    {
                                        string processPath = string.Empty;
                                        try
                                        {
                                            processPath = proceses[j].MainModule.FileName;
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        // Uses the same target test as the poller: a path under
                                        // the install folder, or one of the three office filter
                                        // names regardless of path.
                                        if (processPath.StartsWith(theEikonDM.InstallFolder) || procFilters[i] == "winword" ||
                                            procFilters[i] == "excel" || procFilters[i] == "powerpnt")
                                        {
                                            try
                                            {
                                                theEikonDM.logger.Information("Going to kill : " + processPath);

                                                // A process whose lowercased path contains
                                                // "dacs_snkd" is spared while any readable process
                                                // path contains "eikon.exe", "eikonbox.exe" or
                                                // "truserservice". In that case the continue below
                                                // skips Kill and moves to the next process of this
                                                // filter.
                                                if (processPath.ToLower().Contains("dacs_snkd"))
                                                {
                                                    var allProcesses = Process.GetProcesses();

                                                    if (allProcesses != null && allProcesses.Length > 0)
                                                    {
                                                        try
                                                        {
                                                            bool shouldNotKillNKD = false;
                                                            foreach (var process in allProcesses)
                                                            {
                                                                if (process != null)
                                                                {
                                                                    string processPathTemp;
                                                                    try
                                                                    {
                                                                        processPathTemp = process.MainModule.FileName.ToLower();
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        // Processes whose module can't be read are left out
                                                                        // of this check.
                                                                        continue;
                                                                    }
                                                                    if (!string.IsNullOrEmpty(processPathTemp))
                                                                    {
                                                                        if (processPathTemp.Contains("eikon.exe") ||
                                                                            processPathTemp.Contains("eikonbox.exe") ||
                                                                            processPathTemp.Contains("truserservice"))
                                                                        {
                                                                            shouldNotKillNKD = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            if (shouldNotKillNKD)
                                                            {
                                                                continue;
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                }

                                                // If Kill fails, the failure is logged below with
                                                // its message and the loop goes on to the next
                                                // process.
                                                proceses[j].Kill();
                                            }
                                            catch (Exception cexc)
                                            {
                                                theEikonDM.logger.Information("An exception occurred during the time killing : " + processPath + " " + cexc.Message);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // A failure for a whole filter, such as listing its processes,
                                    // is logged without detail and the next filter is tried.
                                    theEikonDM.logger.Information("Exceptions occurred during the time killing the processes.");
                                }
                            }
                        }
                    }
                }

                // Pipe reporting is independent of the kill logic and also runs when _processes is
                // blank; the reply in returnMessage is not used.
                string pipename = theEikonDM.parameters.GetValue("_pipename");
                if (!string.IsNullOrWhiteSpace(pipename))
                {
                    string returnMessage = string.Empty;
                    Pipe.SendData(pipename, error.ToString(), ref returnMessage);
                }

                // The long is narrowed to int to match the command interface.
                return ((int)error);
            }
        }
    }
}
