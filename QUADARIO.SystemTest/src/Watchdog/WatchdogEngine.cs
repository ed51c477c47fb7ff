/*
 * Waits in a separate process for the system test process to end. When timeout checking is on, it
 * stops waiting after 30 minutes. It then submits the results left in the watchdog file to the
 * server at the given URL, using the login cookie. The file is submitted only if it still exists,
 * and it is deleted only when the server returns a reference id. WatchCompleteEvent is raised at
 * the end with empty test lists, the reference id (empty when nothing was submitted) and the file
 * path.
 */
using System;
using System.Diagnostics;
using System.IO;
using QUADARIO.SystemTest.Core;

namespace QUADARIO.SystemTest.Watchdog
{
    /// <summary>
    /// Runs in the watchdog process: waits for the system test process to end and submits the
    /// results it left in the watchdog file, which a run that submitted them has deleted.
    /// </summary>
    public class WatchdogEngine
    {
        /// <summary>
        /// How long a silent run may take before its results so far are submitted.
        /// </summary>
        private static readonly TimeSpan SilentRunTimeout = TimeSpan.FromMinutes(30);

        private readonly int _systemTestPid;
        private readonly string _watchDogFile;
        private readonly string _trrUrl;
        private readonly string _loginCookie;
        private readonly bool _checkTimeout;

        public event EventHandler<TestCompleteEventArgs> WatchCompleteEvent;

        public WatchdogEngine(int systemTestPid, string watchDogFile, string trrUrl, string loginCookie, bool checkTimeout)
        {
            _systemTestPid = systemTestPid;
            _watchDogFile = watchDogFile;
            _trrUrl = trrUrl;
            _loginCookie = loginCookie;
            _checkTimeout = checkTimeout;
        }

        public void Run()
        {
            STTermination termination = WaitForSystemTest();
            Logger.Trace("WatchdogEngine.Run(): system test process {0} {1}", _systemTestPid, termination);

            string refId = string.Empty;
            if (File.Exists(_watchDogFile))
            {
                try
                {
                    // The document is loaded from the file before the server singleton is
                    // initialized. An exception before SubmitResult returns is logged and leaves
                    // refId empty.
                    var document = new TestResultDocument();
                    document.Initial(_watchDogFile);
                    SystemTestServer.Instance.Initialize();
                    refId = SystemTestServer.Instance.SubmitResult(document, _trrUrl, _loginCookie);
                    // An empty reference id counts as a failed submission, so the file is kept.
                    if (!string.IsNullOrEmpty(refId))
                    {
                        File.Delete(_watchDogFile);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("WatchdogEngine.Run(): cannot submit {0}: {1}", _watchDogFile, e.Message);
                }
            }

            var handler = WatchCompleteEvent;
            if (handler != null)
            {
                handler(this, new TestCompleteEventArgs(new DisplayableList(), new DisplayableList(), refId, _watchDogFile, false));
            }
        }

        private STTermination WaitForSystemTest()
        {
            Process process;
            try
            {
                process = Process.GetProcessById(_systemTestPid);
            }
            catch (ArgumentException)
            {
                // Already gone.
                return STTermination.Exited;
            }
            using (process)
            {
                if (_checkTimeout)
                {
                    // 30 minutes is 1,800,000 ms, well within the int the call takes. TimedOut
                    // means the process was still running; the watchdog submits what the file
                    // holds and does not end that process.
                    return process.WaitForExit((int)SilentRunTimeout.TotalMilliseconds) ? STTermination.Exited : STTermination.TimedOut;
                }
                process.WaitForExit();
                return STTermination.Exited;
            }
        }
    }
}
