/*
 * Turns the event-driven update check of a wrapped MachineRegistration into a blocking call.
 * CheckForUpdate subscribes to the inner instance's three events and runs its check on a new
 * thread. It then waits on an auto-reset event, which is signalled by the completed or stopped
 * handler, or by the worker itself when the check returns false. Each handler re-raises its event
 * with the wrapper as sender. Handlers are removed after the wait, so subscriptions last for one
 * call only. The remaining methods return codes and download lists straight from the inner
 * instance.
 */
namespace QUADARIO.EikonDM.Tools.Download
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Threading;

    using QUADARIO.EikonUpdater;
    using QUADARIO.EikonUpdater.Interface;

    using QUADARIO.EikonDM.Configuration;
    using QUADARIO.EikonDM.Log;
    using global::System.ComponentModel;


    using QUADARIO.EikonDM.Factory;

    /// <summary>
    /// The wrapper for the updater.
    /// </summary>
    internal class MachineRegistrationWrapper : IMachineRegistration
    {
        // A wrapped MachineRegistration instance.
        private MachineRegistration _instance;

        // Raised when the update check has completed.
        public event EventHandler<MachineRegistration.CheckUpdateEventArgs> CheckUpdateCompleted;

        // Raised when the update check reports progress.
        public event EventHandler<ProgressChangedEventArgs> CheckUpdateProgress;

        // Raised when the update check has stopped.
        public event EventHandler CheckUpdateStopped;

        // Signalled when the update check has finished.
        private readonly AutoResetEvent _downloadEvent;

        internal MachineRegistrationWrapper()
        {
            this._instance = new MachineRegistration(new UpdaterLogger());
            // Created unsignalled, so WaitOne blocks until some path calls Set.
            this._downloadEvent = new AutoResetEvent(false);
        }

        public bool CheckForUpdate(MachineRegistration.EikonInfo eikonInfo, bool requestForDiff, string toInstallFolder)
        {
            // Attached per call and detached before returning, so repeated calls don't stack
            // handlers and raise each event more than once.
            this._instance.CheckUpdateCompleted += OnCheckUpdateCompleted;
            this._instance.CheckUpdateProgress += OnCheckUpdateProgress;
            this._instance.CheckUpdateStopped += OnCheckUpdateStopped;


            bool returnedResult = false;

            // Written on the worker thread and read once the thread has ended (joined after
            // WaitOne), so it holds the check's result whichever path signalled the event.
            Thread thread = new Thread(() =>
            {
                // On false the worker sets the event itself, so the caller's wait does not depend
                // on an event from the inner instance; on true the caller waits for the completed
                // or stopped handler.
                returnedResult = this._instance.CheckForUpdate(eikonInfo, requestForDiff, toInstallFolder);

                if (!returnedResult)
                {
                    this._downloadEvent.Set();
                }
            });

            // Clears any signal left from an earlier call, so the wait below belongs to this run.
            this._downloadEvent.Reset();
            thread.Start();
            this._downloadEvent.WaitOne();
            // WaitOne can return while the worker is still inside the inner call, because a
            // handler may signal first; Join waits for the worker to finish before the handlers
            // are detached.
            thread.Join();

            this._instance.CheckUpdateCompleted -= OnCheckUpdateCompleted;
            this._instance.CheckUpdateProgress -= OnCheckUpdateProgress;
            this._instance.CheckUpdateStopped -= OnCheckUpdateStopped;

            return returnedResult;
        }

        private void OnCheckUpdateStopped(object sender, EventArgs e)
        {
            // The wrapper's event is raised before the waiting caller is released, so subscribers
            // see it before CheckForUpdate returns.
            this.CheckUpdateStopped(this, e);
            this._downloadEvent.Set();
        }

        private void OnCheckUpdateProgress(object sender, ProgressChangedEventArgs e)
        {
            this.CheckUpdateProgress(this, e);
        }

        private void OnCheckUpdateCompleted(object sender, MachineRegistration.CheckUpdateEventArgs e)
        {
            // Same order as the stopped handler: notify subscribers first, then release the
            // caller.
            this.CheckUpdateCompleted(this, e);
            this._downloadEvent.Set();
        }

        public int GetCheckupdateReturnCode()
        {
            // Pass-through; the value reflects whatever the inner instance recorded during its
            // last check.
            return this._instance.GetCheckupdateReturnCode();
        }

        public int GetDownloadReturnCode()
        {
            return this._instance.GetDownloadReturnCode();
        }

        public List<AdminPortal.ModelsClient.DownloadedPackageInfo> GetDownloadFilesWithResult()
        {
            return this._instance.GetDownloadFilesWithResult();
        }

        public List<string> GetDownloadedStringIDs()
        {
            return this._instance.GetDownloadedStringIDs();
        }
    }
}
