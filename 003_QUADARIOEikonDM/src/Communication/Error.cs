namespace QUADARIO.EikonDM.Communication
{
    /// <summary>
    /// Results of the pipe calls and of the commands that report through them.
    /// </summary>
    public enum Error
    {
        SUCCESS = 0,
        PARAMETERS_MISSING = 1
    }
}
