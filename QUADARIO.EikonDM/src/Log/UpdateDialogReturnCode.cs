namespace QUADARIO.EikonDM.Log
{
    /// <summary>
    /// Result an update dialog reports back.
    /// </summary>
    public enum UpdateDialogReturnCode
    {
        OK = 0,
        ERROR_UNINSTALL_ADDONS
    }
}
