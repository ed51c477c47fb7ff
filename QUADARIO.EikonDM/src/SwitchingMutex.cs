/*
 * Holds a machine-wide named mutex so that only the process that created it owns the switching
 * lock, and frees the lock after thirty seconds if UnLock is not called first. Lock keeps the
 * mutex only when it was newly created and starts the release timer; UnLock and the timer's expiry
 * both dispose the timer and the mutex.
 */
using System.Timers;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM
{
    internal class SwitchingMutex
    {
        private const double TIMEOUT = 30*1000;

        /// <summary>
        /// Set by the timer when it forces the release; nothing in this class clears it.
        /// </summary>
        public bool TimeoutHappen;
        private IMutex _mutex;
        private Timer _timer;

        private static SwitchingMutex _instance;

        public static SwitchingMutex Instance
        {
            get { return _instance ?? (_instance = new SwitchingMutex()); }
        }

        internal bool Lock()
        {
            // A repeated Lock while the mutex is held succeeds without restarting the timer.
            if (_mutex != null)
            {
                return true;
            }

            _mutex = ObjectProvider.GetInstance<IMutex>().CreateGlobalMutex("EikonSwitchingMutex");
            if (_mutex.IsNewlyCreated())
            {
                StartReleaseTimer();
                return true;
            }

            // Another process already created the mutex, so the handle just opened is disposed and
            // the caller is refused.
            UnLock();
            return false;
        }

        private void StartReleaseTimer()
        {
            _timer = new Timer(TIMEOUT);
            _timer.Elapsed += TimerOnElapsed;
            _timer.Enabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread; because UnLock stops the timer, it fires only once.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            TimeoutHappen = true;
            ObjectProvider.GetInstance<ILogger>().Warning("The switching mutex has been released due to the unexpected long switching time.");
            UnLock();
        }

        internal void UnLock()
        {
            StopReleaseTimer();

            if (_mutex == null)
            {
                return;
            }

            _mutex.Dispose();
            _mutex = null;
        }

        private void StopReleaseTimer()
        {
            if (_timer == null)
            {
                return;
            }

            _timer.Enabled = false;
            _timer.Elapsed -= TimerOnElapsed;
            _timer.Dispose();
            _timer = null;
        }
    }
}
