namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Results of uninstall and switch steps: 0 is success, failures are negative.
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
        SUCCESSFUL = 0,
        PARTIAL_SUCCESSFUL = 1,
        STAY_IN_PENDING_UNDER_UPDATESERVICE = 2,
        ERROR_FAIL = -1,
        ERROR_PROCESS_FOUND = -2,
        INSUFFICIENT_PRIVILEGE = -3,
        NOT_ENOUGHT_RIGHTS_TO_SWITCH = -4
    }
}

namespace QUADARIO.EikonDM.ErrorHandling.ReturnCode
{
    public static class ReturnCodeCollection
    {
        public const int NoError = 0;
    }
}
