namespace QUADARIO.EikonDM.Installation
{
    /// <summary>
    /// Exit codes of the legacy install workflow's preparation.
    /// </summary>
    internal enum ExitCode
    {
        OK = 0,
        CannotOverWriteRemovableFilesBeta = -75,
        CannotOverwriteExistingMachineConfig = -113,
        UpdateServiceInsufficientPrivilegesForRegInstallationChanges = -501
    }
}
