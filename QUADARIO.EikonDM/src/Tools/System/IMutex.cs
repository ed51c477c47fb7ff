using System;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IMutex Interface
    /// <summary>
    /// IMutex Interface
    /// </summary>
    interface IMutex : IDisposable
    {
        /// <summary>
        /// Check the current mutex is newly created
        /// </summary>
        bool IsNewlyCreated();

        /// <summary>
        /// Global mutex names are seen across all sessions, so a second instance in another session
        /// finds the same mutex.
        /// </summary>
        IMutex CreateGlobalMutex(String mutexId);
    }
    #endregion
}
