namespace QUADARIO.EikonDM.Update
{
    /// <summary>
    /// The name most callers use for the update service: its arguments and its one instance.
    /// </summary>
    public static class UpdateService
    {
        public static readonly string ARGUMENT = UpdateServiceEx.ARGUMENT;
        public static readonly string INSTALLARGUMENT = UpdateServiceEx.INSTALLARGUMENT;
        public static readonly string UNINSTALLARGUMENT = UpdateServiceEx.UNINSTALLARGUMENT;

        public static UpdateServiceEx Instance
        {
            get { return UpdateServiceEx.Instance; }
        }
    }
}
