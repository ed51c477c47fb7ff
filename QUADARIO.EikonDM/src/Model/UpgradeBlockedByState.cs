/*
 * Reasons an upgrade can be blocked, from no error through check-update outcomes, download,
 * registration and install failures, to blocking processes.
 */
namespace QUADARIO.EikonDM.Model
{
    public enum UpgradeBlockedByState
    {
        NoError = 0,
        /// <summary>
        /// Each member after NoError takes the previous value plus one, so Unknown is 1, and
        /// inserting or reordering members renumbers every later one.
        /// </summary>
        Unknown,
        UnspecifiedError,
        FailedToCreateDirectWorkflowXml,
        FailedToSendPipe,
        CheckUpdateBackup,
        CheckUpdatePending,
        DownloadFailed,
        CheckUpdateNoUpdate,
        CheckUpdateNoUpdateCitrix,
        PrerequisiteFailed,
        RegistrationFailed,
        ServiceDisable,
        ServiceIsNotInstalled,
        PendingXmlIsMissing,
        UserIsNotAdmin,
        DetectedPerUserInstallation,
        FailedToDownloadFromHttp,
        DirectWorkflowIsMissing,
        ProductIsAlreadyInstalled,
        BaselineVersionIsNotInstalled,
        PreprarationFailed,
        FailedInRunStep,
        CannotFindTargetProduct,
        BlockingProcessExcel,
        BlockingProcessWord,
        BlockingProcessPowerPoint,
        BlockingProcessTrUserServiceHost,
        BlockingProcessEikon,
        BlockingProcessEikonBox,
        BlockingProcessEikonDM,
        BlockingProcessOtherProcess,
        FailedToInstallRegistryKey,
        FailedToRemoveAddOns,
        FailedToInstallMsi,
        FailedToUpdateEikonRootXml,
        FailedToCopyRootExeToInstallDir,
        FailedToExtractEikFile,
        CannotApplyBatFile,
        OverrideEikonExeXmlMissing,
        LowServicePrivilege,
        CheckUpdateNoUpdateBackup,
        /// <summary>
        /// An alias, not a new value: it equals CheckUpdateNoUpdateBackup, 41, and Enum.ToString on
        /// 41 may return either name.
        /// </summary>
        CheckUpdateNoUpdateButBackup = CheckUpdateNoUpdateBackup,
        /// <summary>
        /// Its implicit value follows the alias, so it is 42.
        /// </summary>
        CheckUpdateNoUpdateProductUpToDate
    }
}
