namespace QUADARIO.EikonDM.ErrorHandling.ReturnCode
{
    /// <summary>
    /// Return codes shared by the install tasks.
    /// </summary>
    internal static class ReturnCodeCollection
    {
        public const int NoError = 0;
    }
}
