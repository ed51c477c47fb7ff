namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Changes to the pending updates file.
    /// </summary>
    internal interface IPendingUpdateXmlController
    {
        int AddDependentProcesses();
    }
}
