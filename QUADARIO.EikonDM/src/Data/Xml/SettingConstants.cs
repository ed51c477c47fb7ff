namespace QUADARIO.EikonDM.Data.Xml
{
    /// <summary>
    /// Names of the setting stores.
    /// </summary>
    public static class SettingConstants
    {
        public const string DATASTORE_MACHINE = "Machine";
    }
}
