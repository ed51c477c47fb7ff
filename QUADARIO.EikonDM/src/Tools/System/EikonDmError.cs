namespace QUADARIO.EikonDM.Tools.System
{
    /// <summary>
    /// Results of loading and checking the installed product.
    /// </summary>
    public enum EikonDmError
    {
        EIKONDM_S_OK = 0,
        EIKONDM_E_FAIL = 1,
        EIKONDM_E_ADMINREQ = 2,
        EIKONDM_E_UNEXPECTED = 3,
        EIKONDM_E_NOT_INSTALLED = 4
    }

    /// <summary>
    /// Results of the common data (TRD) steps of the installation workflow.
    /// </summary>
    public enum ETrdCode
    {
        TRD_SUCCESS = 0,
        TRD_ERR_EXCEPTION = 1
    }
}
