namespace QUADARIO.EikonDM.Communication
{
    /// <summary>
    /// Results of the pipe calls and of the commands that report through them.
    /// </summary>
    public enum Error
    {
        SUCCESS = 0,
        PARAMETERS_MISSING = 1,
        CANCELLED = 2,
        CANCELLED__BY_NO_ADMIN_RIGHT = 3,
        REMOVE_INACTIVE_VERSION = 4,
        FAILED_TOSTART = 5
    }
}
