namespace QUADARIO.EikonDM.Tools.Process
{
    /// <summary>
    /// Exit codes of the installation run.
    /// </summary>
    public enum ExeReturnValue
    {
        OK = 0,
        FailedUnspecified = 1,
        Unexpected = 2,
        InvalidParameter = 3,
        EikonIsRunning = 4,
        NoPendingXML = 5,
        CreateNewMutexFailed = 6,
        StopRDMCProcessFailed = 7,
        DownloadFailed = 8,
        DownloadedPackageNotFound = 9,
        MachineInstallOverPerUserInstall = 10,
        IsMetaStockProRetAddOnAlreadyInstalled = 11,
        RUSNotSupported = 12,
        InvalidUpdateServiceAccount = 13,
        PauseOnSwitch = 14
    }
}
