namespace QUADARIO.EikonDM.Communication
{
    /// <summary>
    /// Exit codes of a run started by EikonDMStarter.
    /// </summary>
    public enum ResultCode
    {
        ResultSuccess = 0,
        ResultFailure = -2,
        ResultProcessingError = -504,
        ResultUserCancelation = -954,
        ResultSwitchOverToolNotPerMachineVersion = -901
    }
}
