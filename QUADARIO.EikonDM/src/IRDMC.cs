namespace QUADARIO.EikonDM
{
    /// <summary>
    /// What the starter, the tasks and the commands use of the RDMC.dll wrapper.
    /// </summary>
    public interface IRDMC
    {
        int Execute(string[] commandArgs);
        int ConnectToPlatform(string[] commandArgs);
        int DisconnectFromPlatform(string[] commandArgs);
    }
}
