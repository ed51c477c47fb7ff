// Stand-in for the terminal's shared constants assembly (Minerex.EikonStudio): the message key and
// the OpsConsole step code the installer names.
namespace Minerex.EikonStudio
{
    public static class MessageConstants
    {
        public const string PROCESS_RUNNING = "PROCESS_RUNNING";
    }

    public static class OpsConsoleDataCollectConstants
    {
        public const string EKNCOPROOT = "EKNCOPROOT";
    }
}
