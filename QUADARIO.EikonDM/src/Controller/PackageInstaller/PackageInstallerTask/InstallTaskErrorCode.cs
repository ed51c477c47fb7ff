namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    /// <summary>
    /// Results of the package installer tasks; the values are the ones the workflow
    /// validation returns (see ExtractEik/ExtractEikPackagesTask).
    /// </summary>
    internal enum InstallTaskErrorCode
    {
        SUCCESS = 0,
        SMALLEIKONDM_WILL_BE_INSTALLED = 10,
        EIK_EXTRACT_FAILURE = -40,
        DIRECT_WORKFLOW_INVALID = -330,
        PRODUCT_UPGRADE_NOT_NEEDED = -507
    }

    /// <summary>
    /// Result codes reported by the direct workflow and Excel target tasks.
    /// </summary>
    internal enum RESULTCODE
    {
        EKN_Success = 0,
        EKN_ERRORPARAM = -1,
        EKN_ERROR_PARAMETER = -1,
        EKN_ERROR_DOWNLOAD = -2
    }

    /// <summary>
    /// Return value of a task that ran to its end.
    /// </summary>
    internal enum ProcessReturnEnum
    {
        Succeeded = 0
    }

    /// <summary>
    /// OpsConsole steps an install reports its status for.
    /// </summary>
    internal static class OpsConsoleProcessStepConstant
    {
        public const string EKNUPGPRST = "EKNUPGPRST";
        public const string EKNUPGSWST = "EKNUPGSWST";
    }

    internal static class OpsConsoleInstallStepEnum
    {
        public const string EKNUPGPRST = OpsConsoleProcessStepConstant.EKNUPGPRST;
    }

    /// <summary>
    /// Status texts written for an OpsConsole step.
    /// </summary>
    internal static class OpsConsoleInstallStatusEnum
    {
        public const string OK = "OK";
        public const string ErrorFileCopyFailed = "Error (File Copy Failed)";
        public const string ErrorFolderLocked = "Error (Folder Locked)";
        public const string ErrorInvalidDirectWorkflow = "Error (Invalid DirectWorkflow)";
        public const string ErrorOthers = "Error (Others)";
    }
}
