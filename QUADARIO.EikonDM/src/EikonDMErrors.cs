namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Result codes of the EikonDM class's own steps.
    /// </summary>
    public enum EikonDMErrors
    {
        NONE = 0
    }
}
