namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Texts of QUADARIO.EikonDM.Messages.Messages, formatted with the arguments.
    /// </summary>
    internal interface IMessagesManager
    {
        string GetMessage(string messageId, params object[] arg);
    }
}
