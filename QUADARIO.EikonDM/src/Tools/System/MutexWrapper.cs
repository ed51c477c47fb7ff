/*
 * Creates or opens a machine-wide named mutex, taking ownership when this call creates it, and
 * releases it on Dispose. IsNewlyCreated tells whether this call made the mutex.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace QUADARIO.EikonDM.Tools.System
{
    class MutexWrapper : IMutex, IDisposable
    {
        private Mutex _mutex;
        private bool _createdNew;

        public bool IsNewlyCreated()
        {
            return _createdNew;
        }

        public IMutex CreateGlobalMutex(string mutexId)
        {
            MutexWrapper wrapper = new MutexWrapper();
            try
            {
                // Granting FullControl to the world SID lets processes of other users and sessions
                // open the same Global\ mutex.
                MutexAccessRule mutextAccessRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                                       MutexRights.FullControl,
                                                                       AccessControlType.Allow);
                MutexSecurity mutexSecurity = new MutexSecurity();
                mutexSecurity.AddAccessRule(mutextAccessRule);
                bool createdNew;
                // Ownership is requested, but granted only if this call creates the mutex; if it
                // already existed, createdNew is false.
                Mutex mutex = new Mutex(true, @"Global\" + mutexId, out createdNew, mutexSecurity);
                wrapper.Initialize(mutex, createdNew);
            }
            catch (Exception)
            {
            }

            // On failure the wrapper stays uninitialized: IsNewlyCreated is false and Dispose does
            // nothing.
            return wrapper;
        }

        public void Dispose()
        {
            if (_mutex == null)
                return;

            try
            {
                // Release fails when this thread does not own the mutex; the error is ignored so
                // the handle is still disposed.
                _mutex.ReleaseMutex();
            }
            catch (Exception)
            {
            }
			
            _mutex.Dispose();
        }
	
        internal void Initialize(Mutex mutex, bool createdNew)
        {
            _mutex = mutex;
            _createdNew = createdNew;
        }
    }
}
