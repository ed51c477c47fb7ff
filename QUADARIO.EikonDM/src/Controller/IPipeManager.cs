using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Messages sent back over named pipes.
    /// </summary>
    internal interface IPipeManager
    {
        void SendToAboutBox(ComponentResponse response);
        void SendToPipe(string defaultPipename, string message);
    }
}
