namespace QUADARIO.EikonDM.Communication
{
    /// <summary>
    /// Exit codes of a run started by EikonDMStarter.
    /// </summary>
    public enum ResultCode
    {
        ResultSuccess = 0,
        ResultFailure = 1,
        ResultProcessingError = 2,
        ResultUserCancelation = 3,
        ResultSwitchOverToolNotPerMachineVersion = 4
    }
}
