/*
 * Checks for product updates, reporting through completion, progress and stop events, and through
 * return codes and downloaded-package lists read afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AdminPortal.ModelsClient;
using static QUADARIO.EikonUpdater.MachineRegistration;

namespace QUADARIO.EikonDM.Tools.Download
{
    internal interface IMachineRegistration
    {
        /// <summary>
        /// Attach handlers before CheckForUpdate so that events it raises are seen.
        /// </summary>
        event EventHandler<CheckUpdateEventArgs> CheckUpdateCompleted;
        event EventHandler<ProgressChangedEventArgs> CheckUpdateProgress;
        event EventHandler CheckUpdateStopped;

        bool CheckForUpdate(EikonInfo eikonInfo, bool requestForDiff, string toInstallFolder);
        int GetCheckupdateReturnCode();
        int GetDownloadReturnCode();
        List<DownloadedPackageInfo> GetDownloadFilesWithResult();
        List<string> GetDownloadedStringIDs();
    }
}
