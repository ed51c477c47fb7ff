namespace QUADARIO.EikonDM.Controller.Task
{
    /// <summary>
    /// Return codes of the EikonDM tasks.
    /// </summary>
    internal enum HelperErrorCodes
    {
        Successful = 0,
        NotSupportedOperation = -1
    }
}
