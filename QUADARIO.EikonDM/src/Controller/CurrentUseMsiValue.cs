namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Whether the current product was installed with MSI; Error when that can't be read.
    /// </summary>
    public enum CurrentUseMsiValue
    {
        UseMsi,
        NoMsi,
        Error
    }
}
