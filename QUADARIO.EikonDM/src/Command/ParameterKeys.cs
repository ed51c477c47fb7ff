namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Names of the command-line parameters the commands read.
    /// </summary>
    internal static class ParameterKeys
    {
        public const string Key_PipeName = "_pipename";
        public const string Key_RegisterInfo = "_registerInformation";
        public const string Key_Base64Data = "_base64Data";
        public const string Key_IsRunByUpdateService = "_runByService";
        public const string Key_SetCitrixMode = "_setCitrixMode";
    }
}
